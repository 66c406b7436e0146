using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public class ValidationError
    {
        #region Required Data

        public string ErrorText { get; set; }

        public IParameter Parameter { get; set; }

        #endregion
    }

    public abstract class Parameter : IParameter
    {
        #region Required Data

        public string Identifier { get; set; }

        public string Title { get; set; }

        public string HelpTooltip { get; set; }

        public string HelpUrl { get; set; }

        public bool Required { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes an empty element named after Identifier, which must be a valid XML name.
        /// Overrides add their settings to it.
        /// </summary>
        public virtual XElement SaveConfig()
        {
            var config = new XElement(Identifier);
            return config;
        }

        /// <summary>
        /// If the element is missing, the current values are kept rather than reset.
        /// </summary>
        public void LoadConfig(XElement parent)
        {
            var config = parent.Element(Identifier);
            if (config != null)
            {
                LoadConfigFromNode(config);
            }
        }

        /// <summary>
        /// Consumes one argument by default. Overrides that span several values must dequeue
        /// exactly that many. Dequeue throws on an empty queue.
        /// </summary>
        public virtual object[] ReadValues(Queue<object> args)
        {
            return new object[] { args.Dequeue() };
        }

        public abstract object[] GetValues();

        public abstract void SetValues(object[] values);

        public abstract Type[] GetValueTypes();

        public abstract string[] GetValueNames();

        public abstract void ValidateValues(List<ValidationError> errors, object[] values);

        public abstract IEnumerable<ValidationError> Validate();
        
        #endregion

        #region Protected Methods

        protected abstract void LoadConfigFromNode(XElement xNode);

        public abstract void Reset();

        #endregion
    }
}
