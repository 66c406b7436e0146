using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public interface IParameter
    {
        string Identifier { get; set; }
        string Title { get; set; }
        string HelpTooltip { get; set; }
        string HelpUrl { get; set; }
        bool Required { get; set; }
        string DefaultSettings { get; set; }

        XElement SaveConfig();
        void LoadConfig(XElement parent);

        void Reset();

        object[] GetValues();
        void SetValues(object[] values);

        /// <summary>
        /// Dequeues this parameter's arguments from the front; anything left stays for whoever
        /// reads next, so consumption order matters.
        /// </summary>
        object[] ReadValues(Queue<object> args);
        Type[] GetValueTypes();
        string[] GetValueNames();

        void ValidateValues(List<ValidationError> errors, object[] values);

        IEnumerable<ValidationError> Validate();

        void UpdateDefaultValue(IParameter Setting);
        void UpdateHelpText();
    }
}
