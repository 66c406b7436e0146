using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Date;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public class ParameterFactory : IParameterFactory
    {
        public IParameter Create(XElement xElement)
        {
            // Without a delegate, text box parameters get no SelectValue.
            return Create(xElement, null);
        }

        public IParameter Create(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate)
        {
            // The element name is compared case-sensitively. A namespaced element renders as
            // "{ns}name" and falls through to the exception.
            switch (xElement.Name.ToString())
            {
                case "textbox":
                    return CreateTextBoxParameter(xElement, buildSelectValueDelegate);
                case "checkbox":
                    return CreateCheckBoxParameter(xElement);
                case "radiobuttons":
                    return CreateListParameter<RadioButtonsParameter>(xElement);
                case "combobox":
                    return CreateListParameter<ComboBoxParameter>(xElement);
                case "customnumericupdown":
                    return CreateCustomNumericUpDownParameter(xElement);
                case "itemslistbox":
                    return CreateItemsListBoxParameter(xElement);
                case "date":
                    return CreateDateParameter(xElement);
                case "dateinterval":
                    return CreateDateIntervalParameter(xElement);
                default:
                    {
                        throw new ArgumentException(string.Format("UnsupportedParameter: {0}", xElement.Name), "xElement");
                    }
            }
        }

        private TextBoxParameter CreateTextBoxParameter(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate)
        {
            var parameter = new TextBoxParameter();

            InitParameter(parameter, xElement);

            // In debug mode, debugvalue is preferred. When it is absent, or outside debug mode,
            // the value attribute is used.
            parameter.DefaultValue = SeoToolsSettings.Instance.DebugMode ? xElement.AttributeValueOrDefault<string>("debugvalue") : null;
            if (parameter.DefaultValue == null)
			{
                parameter.DefaultValue = xElement.AttributeValueOrDefault<string>("value");
            }
			parameter.Syntax = xElement.AttributeValueOrDefault<string>("syntax");
            parameter.SyntaxHelpText = xElement.AttributeValueOrDefault<string>("syntaxhelptext");
            parameter.AcceptRange = xElement.AttributeValueOrDefault<bool>("acceptrange");
            parameter.Password = xElement.AttributeValueOrDefault<bool>("password");
            parameter.Multiline = xElement.AttributeValueOrDefault<bool>("multiline");
            parameter.Hidden = xElement.AttributeValueOrDefault<bool>("hidden");
            // This runs last because the delegate receives the fully configured parameter. Without
            // a delegate, SelectValue is null.
            parameter.SelectValue = buildSelectValueDelegate != null ? buildSelectValueDelegate(xElement, parameter) : null;

            return parameter;
        }

        private T CreateListParameter<T>(XElement parameterElement)
            where T : ListParameter<IListParameterItem>, new()
        {
            var defaultValue = parameterElement.AttributeValueOrDefault<string>("value");

            var parameter = new T();
            InitParameter(parameter, parameterElement);

            // User items come before any built-in code set. Items whose title ends up null or
            // empty are dropped, which includes entries with no id, value or title.
            parameter.Items = CreateUserParameterItems(parameterElement)
                .Concat(CreateSystemParameterItems(parameterElement))
                .Where(x => !string.IsNullOrEmpty(x.Title))
                .ToArray();

            // The default is matched against the filtered items using case-sensitive equality. If
            // the value matches no item, or only an item that was dropped, the default is null
            // rather than an error.
            parameter.DefaultValue = defaultValue != null ? parameter.Items.FirstOrDefault(x => x.Identifier == defaultValue) : null;

            return parameter;
        }

        private ItemsListBoxParameter CreateItemsListBoxParameter(XElement parameterElement)
        {
            var parameter = new ItemsListBoxParameter();

            InitParameter(parameter, parameterElement);

            parameter.AllChecked = parameterElement.AttributeValueOrDefault<bool>("allchecked");
            // Checked items are joined with ", " unless a separator attribute is given.
            parameter.Separator = parameterElement.AttributeValueOrDefault<string>("separator", ", ");           

            parameter.Items = CreateUserItems(parameterElement, parameter.AllChecked)
                .Concat(CreateSystemItemsListItems(parameterElement))
                .Where(x => !string.IsNullOrEmpty(x.Title))
                .ToArray();

            return parameter;
        }


        /// <summary>
        /// Only the first code set found is used, checked in this order: languages, countries,
        /// locales, currencies. Entries are sorted by display title, not by code.
        /// </summary>
        private IEnumerable<ListParameterItem> CreateSystemParameterItems(XElement parameterElement)
        {
            if (parameterElement.GetElements("languagecodes").Any())
            {
                return ISOLanguageCodes.Codes.OrderBy(x => x.Value).Select(x => new ListParameterItem { Identifier = x.Key, Title = x.Value });
            }
            else if (parameterElement.GetElements("countrycodes").Any())
            {
                return ISOCountryCodes.Codes.OrderBy(x => x.Value).Select(x => new ListParameterItem { Identifier = x.Key, Title = x.Value });
            }
            else if (parameterElement.GetElements("localecodes").Any())
            {
                return ISOLocaleCodes.Codes.OrderBy(x => x.Value).Select(x => new ListParameterItem { Identifier = x.Key, Title = x.Value });
            }
            else if (parameterElement.GetElements("currencycodes").Any())
            {
                return ISOCurrencyCodes.Codes.OrderBy(x => x.Value).Select(x => new ListParameterItem { Identifier = x.Key, Title = x.Value });
            }

            return Enumerable.Empty<ListParameterItem>();
        }

        /// <summary>
        /// This has no currency branch, so a currencycodes element adds no items to an items list
        /// box.
        /// </summary>
        private IEnumerable<ItemsListParameterItem> CreateSystemItemsListItems(XElement parameterElement)
        {
            if (parameterElement.GetElements("languagecodes").Any())
            {
                return ISOLanguageCodes.Codes.OrderBy(x => x.Value).Select(x => new ItemsListParameterItem { Identifier = x.Key, Title = x.Value });
            }
            else if (parameterElement.GetElements("countrycodes").Any())
            {
                return ISOCountryCodes.Codes.OrderBy(x => x.Value).Select(x => new ItemsListParameterItem { Identifier = x.Key, Title = x.Value });
            }
            else if (parameterElement.GetElements("localecodes").Any())
            {
                return ISOLocaleCodes.Codes.OrderBy(x => x.Value).Select(x => new ItemsListParameterItem { Identifier = x.Key, Title = x.Value });
            }

            return Enumerable.Empty<ItemsListParameterItem>();
        }

        private IEnumerable<ListParameterItem> CreateUserParameterItems(XElement parameterElement)
        {
            return parameterElement.GetElements("itemslist").Select(x =>
            {
                // The id attribute wins over value. With neither, the identifier is an empty
                // string.
                var identifier = x.AttributeValueOrDefault<string>("id") ?? x.AttributeValueOrDefault<string>("value") ?? "";
                return new ListParameterItem
                {
                    Identifier = identifier,
                    Title = x.AttributeValueOrDefault<string>("title", identifier)
                };
            });
        }

        private IEnumerable<ItemsListParameterItem> CreateUserItems(XElement parameterElement, bool allChecked)
        {
            return parameterElement.GetElements("itemslist").Select(x =>
            {
                var identifier = x.AttributeValueOrDefault<string>("id") ?? x.AttributeValueOrDefault<string>("value") ?? "";
                return new ItemsListParameterItem
                {
                    Identifier = identifier,
                    Title = x.AttributeValueOrDefault<string>("title", identifier),
                    IsSelected = allChecked || x.AttributeValueOrDefault<bool>("checked")
                };
            });
        }

        private CheckBoxParameter CreateCheckBoxParameter(XElement parameterElement)
        {
            var parameter = new CheckBoxParameter();

            InitParameter(parameter, parameterElement);

            parameter.DefaultValue = parameterElement.AttributeValueOrDefault<bool>("value");

            return parameter;
        }

        private DateIntervalParameter CreateDateIntervalParameter(XElement parameterElement)
        {
            var parameter = new DateIntervalParameter();

            InitParameter(parameter, parameterElement);

            parameter.Nullable = parameterElement.AttributeValueOrDefault<bool>("nullable");
            var defaultValue = parameterElement.AttributeValueOrDefault<string>("value");
            // Both a missing and an empty value become an empty string, so DefaultValue is never
            // null.
            parameter.DefaultValue = !string.IsNullOrEmpty(defaultValue) ? defaultValue : "";

            return parameter;
        }

        private DateParameter CreateDateParameter(XElement parameterElement)
        {
            var parameter = new DateParameter();

            InitParameter(parameter, parameterElement);

            parameter.Nullable = parameterElement.AttributeValueOrDefault<bool>("nullable");
            parameter.OffsetDays = parameterElement.AttributeValueOrDefault<int>("offsetdays");

            // A nullable date with a missing or empty value leaves DefaultValue unset.
            if (parameter.Nullable)
            {
                var stringValue = parameterElement.AttributeValueOrDefault<string>("value");

                if (!string.IsNullOrEmpty(stringValue))
                {
                    // DateTime.Parse uses the current culture. Text it cannot read throws a
                    // FormatException.
                    parameter.DefaultValue = DateTime.Parse(stringValue);
                }
            }
            else
            {
                // The fallback is the current date and time, formatted and then parsed in the same
                // culture, so it keeps the time of day.
                parameter.DefaultValue = DateTime.Parse(parameterElement.AttributeValueOrDefault<string>("value", DateTime.Now.ToString()));
            }

            return parameter;
        }

        private CustomNumericUpDownParameter CreateCustomNumericUpDownParameter(XElement parameterElement)
        {
            var parameter = new CustomNumericUpDownParameter();

            InitParameter(parameter, parameterElement);

            parameter.DefaultValue = parameterElement.AttributeValueOrDefault<double>("value", 0);
            parameter.Minimum = parameterElement.AttributeValueOrDefault<double>("minimum", 0);
            // With no maximum attribute, the upper bound is double.MaxValue. With no minimum
            // attribute, the lower bound is 0, so negative values need an explicit minimum.
            parameter.Maximum = parameterElement.AttributeValueOrDefault<double>("maximum", double.MaxValue);
            parameter.Increment = parameterElement.AttributeValueOrDefault<double>("increment", 1);
            // The default format "#,##0" shows group separators and no decimals. For example,
            // 1234.5 appears as "1,235".
            parameter.Format = parameterElement.AttributeValueOrDefault<string>("format", "#,##0");

            return parameter;
        }

        private void InitParameter(IParameter parameter, XElement parameterElement)
        {
            // An id attribute takes precedence. The name attribute is read only when id is absent.
            parameter.Identifier = parameterElement.AttributeValueOrDefault<string>("id") ?? parameterElement.AttributeValueOrThrow<string>("name");
            // The title falls back to the identifier, so every parameter has a label.
            parameter.Title = parameterElement.AttributeValueOrDefault<string>("title", parameter.Identifier);
            // The helptooltip attribute wins over tooltip. The tooltip lookup runs even when
            // helptooltip is present.
            parameter.HelpTooltip = parameterElement.AttributeValueOrDefault<string>("helptooltip", parameterElement.AttributeValueOrDefault<string>("tooltip"));
            parameter.HelpUrl = parameterElement.AttributeValueOrDefault<string>("helpurl");
            parameter.Required = parameterElement.AttributeValueOrDefault<bool>("required");
        }
    }
}
