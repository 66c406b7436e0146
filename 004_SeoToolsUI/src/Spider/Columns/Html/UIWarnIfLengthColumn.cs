namespace SeoToolsUI.Spider.Columns.Html
{
    /// <summary>
    /// A text column that can warn when the text is shorter than WarnIfLengthMin or longer than
    /// WarnIfLengthMax.
    /// </summary>
    public class UIWarnIfLengthColumn : UISpiderColumn
    {
        private bool _isWarnEnabled;
        private int _warnIfLengthMin, _warnIfLengthMax;

        public bool IsWarnEnabled { get { return _isWarnEnabled; } set { Set(ref _isWarnEnabled, value); } }
        public int WarnIfLengthMin { get { return _warnIfLengthMin; } set { Set(ref _warnIfLengthMin, value); } }
        public int WarnIfLengthMax { get { return _warnIfLengthMax; } set { Set(ref _warnIfLengthMax, value); } }
    }
}
