namespace SeoTools.Connectors.Wizard.UI
{
    /// <summary>
    /// Values follow member order, so All is 0 and the default.
    /// </summary>
    public enum FilterType
    {
        All,
        New,
        Updates,
        Category
    }
}
