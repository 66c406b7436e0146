/*
 * Base for wizard inputs: it holds the shared descriptive settings and the XML round trip, while
 * subclasses supply value access, validation and reset. Saving writes an element named after
 * Identifier. Loading looks that element up under a parent and passes it to the subclass only when
 * it carries data.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public abstract class Parameter : IParameter
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string HelpTooltip { get; set; }
        public string HelpUrl { get; set; }
        public bool Required { get; set; }
        public string DefaultSettings { get; set; }

        public virtual XElement SaveConfig()
        {
            return new XElement(Identifier);
        }

        public void LoadConfig(XElement parent)
        {
            XElement xNode = parent.Element(Identifier);
            // A missing element, or one with no attributes whose text is only whitespace, is
            // skipped, so the current value (for instance one set by Reset) stays; an element
            // holding just a newline changes nothing.
            if (xNode != null && (xNode.HasAttributes || !string.IsNullOrEmpty(xNode.Value.Replace("\n", "").Trim())))
            {
                LoadConfigFromNode(xNode);
            }
        }

        protected abstract void LoadConfigFromNode(XElement xNode);

        public abstract void Reset();
        public abstract object[] GetValues();
        public virtual object[] ReadValues(Queue<object> args)
        {
            return new object[]{args.Dequeue()};
        }
        public abstract void SetValues(object[] values);
        public abstract System.Type[] GetValueTypes();
        public abstract string[] GetValueNames();
        public abstract void ValidateValues(List<ValidationError> errors, object[] values);
        public abstract IEnumerable<ValidationError> Validate();
        public abstract void UpdateDefaultValue(IParameter Setting);
        public abstract void UpdateHelpText();
    }
}
