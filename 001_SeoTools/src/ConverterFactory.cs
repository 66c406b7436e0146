using SeoTools.Connectors.Converters;
using SeoTools.Utils;
using System.Xml.Linq;

internal class ConverterFactory
{
    public static IConverter CreateConverter(XElement c)
    {
        string converterName = c.AttributeValueOrDefault("converter", DefaultValues.DefaultConverterName);
        return CreateConverter(converterName, c);
    }

    /// <summary>
    /// Name matching ignores case and surrounding spaces. Any unknown name falls back to
    /// StringConverter, so a misspelled converter gives text instead of an error.
    /// </summary>
    public static IConverter CreateConverter(string s, XElement config = null)
    {
        string name = s.Trim().ToLower();
        switch (name)
        {
            case "bool":
                return new BoolConverter(config);
            case "float":
                return new DoubleConverter(config);
            case "int":
                return new IntConverter(config);
            case "auto":
                return new AutoConverter(config);
            case "datetime":
                return new DateTimeConverter(config);
            default:
                return new StringConverter(config);
        }
    }
}
