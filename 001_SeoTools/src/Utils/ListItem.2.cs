namespace SeoTools.Utils
{
    /// <summary>
    /// Plain label/value pair; both properties start null, unchecked.
    /// </summary>
    public class ListItem
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
