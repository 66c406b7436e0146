namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>
    /// What kind of result the function whose HTTP settings are edited returns; the callers pass
    /// it to the HTTP settings window. All names the callers use are listed.
    /// </summary>
    public enum UIResultMode
    {
        ConfigureManually,
        Default,
        Single,
        Collection,
        Text,
        Object,
        Auto,
        Path,
        UIResultModeXmlString,
    }
}
