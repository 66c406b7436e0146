using RazorEngine.Configuration;
using RazorEngine.Templating;
using RazorEngine.Text;

namespace SeoTools.Razor
{
    /// <summary>
    /// Renders the Razor templates of connectors (URL templates, Expr of computed fields, skip
    /// expressions) over RazorEngine. The model is dynamic: a template reads @Model.name for each
    /// value of the connector model, and may begin with an @functions block. Values are written
    /// as they are, not HTML-encoded, as the output is a URL, a request body or a cell value.
    /// </summary>
    public static partial class RazorMethods
    {
        private static readonly TemplateService Service = new TemplateService(
            new TemplateServiceConfiguration { EncodedStringFactory = new RawStringFactory() });

        public static string Render(string template, object model)
        {
            // The template text names its compiled copy, so a template is compiled once.
            return Service.Parse(template, model, null, template);
        }
    }
}
