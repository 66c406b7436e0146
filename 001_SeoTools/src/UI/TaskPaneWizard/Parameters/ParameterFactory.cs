/*
 * Turns one XML field element into a wizard input parameter, choosing the parameter type from the
 * element's name. Every builder first fills the shared identity, title, help and required fields,
 * then reads its own type-specific attributes. Text and single-choice list fields can also take
 * their default from a list of already-built settings parameters, matched through the
 * DefaultSettings attribute. Text fields may also get a select value from a delegate the caller
 * supplies. List items come from DataSource child elements, optionally joined by a built-in
 * language, country, locale or currency list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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

namespace SeoTools.UI.TaskPaneWizard.Parameters {
    public class ParameterFactory : IParameterFactory {
        /// <summary>
        /// Shortcut with no select-value delegate and no settings, so text fields get no
        /// SelectValue and no default is taken from settings.
        /// </summary>
        public IParameter Create(XElement xElement) {
            return Create(xElement, null, null);
        }

        public IParameter Create(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate, List<IParameter> Settings = null) {
            // Dispatch is on the exact, case-sensitive element name, so a lower-case "text" falls
            // to the ArgumentException below. Only Text, Select and Radio use the settings list,
            // and only Text uses the delegate.
            switch (xElement.Name.ToString()) {
                case "Text":
                    return BuildTextBox(xElement, buildSelectValueDelegate, Settings);
                case "Select":
                    return BuildList<ComboBoxParameter>(xElement, Settings);
                case "Radio":
                    return BuildList<RadioButtonsParameter>(xElement, Settings);
                case "ListBox":
                    return BuildListBox(xElement);
                case "Date":
                    return BuildDate(xElement);
                case "DateInterval":
                    return BuildDateInterval(xElement);
                case "Checkbox":
                    return BuildCheckBoxBox(xElement);
                case "Number":
                    return BuildNumericUpDown(xElement);
                default:
                    throw new ArgumentException($"Invalid parameter '{xElement.Name}'.", nameof(xElement));
            }
        }

        private TextBoxParameter BuildTextBox(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate, List<IParameter> Settings = null) {
            TextBoxParameter txbParameter = new TextBoxParameter();
            SetCommonProperties(txbParameter, xElement);
            txbParameter.DefaultValue = GetDefaultTextValue(xElement, Settings);
            txbParameter.Password = xElement.AttributeValueOrDefault<bool>("Password");
            txbParameter.Multiline = xElement.AttributeValueOrDefault<bool>("Multiline");
            txbParameter.MaxLines = xElement.AttributeValueOrDefault<int>("MaxLines");
            txbParameter.InsertFieldsFromConnector = xElement.AttributeValueOrDefault<string>("InsertFieldsFromConnector");
            txbParameter.Syntax = xElement.AttributeValueOrDefault<string>("Syntax");
            txbParameter.SyntaxHelpText = xElement.AttributeValueOrDefault<string>("Syntax.HelpText");
            txbParameter.Hidden = xElement.AttributeValueOrDefault<bool>("Hidden");
            txbParameter.AcceptRange = xElement.AttributeValueOrDefault<bool>("AcceptRange");
            // Invoked last so the delegate receives the parameter with all other attributes
            // already applied; with no delegate, SelectValue stays null.
            txbParameter.SelectValue = buildSelectValueDelegate?.Invoke(xElement, txbParameter);

            return txbParameter;
        }

        private T BuildList<T>(XElement xElement, List<IParameter> Settings = null) where T : ListParameter<IListParameterItem>, new() {
            T tbxParameter = new T();
            SetCommonProperties(tbxParameter, xElement);
            // Explicit DataSource items come first, then any built-in list, and items whose title
            // is null or empty are dropped. ToArray runs the lazy queries once, so the default
            // lookup below searches a fixed array.
            tbxParameter.Items = BuildListItems(xElement).Concat(BuildGeoListItems(xElement)).Where(s => !string.IsNullOrEmpty(s.Title)).ToArray();
            // Must follow the Items assignment, because the default is picked from these items by
            // identifier.
            tbxParameter.DefaultValue = GetDefaultListValue(xElement, tbxParameter.Items, Settings);
            return tbxParameter;
        }

        private ItemsListBoxParameter BuildListBox(XElement xElement) {
            ItemsListBoxParameter tbxParameter = new ItemsListBoxParameter();
            SetCommonProperties(tbxParameter, xElement);
            // Read before the items are built, since AllChecked marks every explicit item as
            // selected.
            tbxParameter.AllChecked = xElement.AttributeValueOrDefault<bool>("AllChecked");
            tbxParameter.Separator = xElement.AttributeValueOrDefault<string>("Separator", ",");
            // Built-in list entries are created without setting IsSelected, so AllChecked and
            // Checked only affect the explicit DataSource items.
            tbxParameter.Items = BuildListBoxItems(xElement, tbxParameter.AllChecked).Concat(BuildGeoListBoxItems(xElement)).Where(s => !string.IsNullOrEmpty(s.Title)).ToArray();
            return tbxParameter;
        }

        /// <summary>
        /// Only the first requested built-in source is used, checked in the order language,
        /// country, locale, currency. Entries are sorted by display name, with the code as
        /// identifier and the name as title.
        /// </summary>
        private IEnumerable<ListParameterItem> BuildGeoListItems(XElement xElement) {
            if (xElement.GetElements("DataSource.ISOLanguageCodes").Any()) {
                return ISOLanguageCodes.Codes.OrderBy(e => e.Value).Select(code => new ListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            if (xElement.GetElements("DataSource.ISOCountryCodes").Any()) {
                return ISOCountryCodes.Codes.OrderBy(e => e.Value).Select(code => new ListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            if (xElement.GetElements("DataSource.ISOLocaleCodes").Any()) {
                return ISOLocaleCodes.Codes.OrderBy(e => e.Value).Select(code => new ListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            if (xElement.GetElements("DataSource.ISOCurrencyCodes").Any()) {
                return ISOCurrencyCodes.Codes.OrderBy(e => e.Value).Select(code => new ListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            return Enumerable.Empty<ListParameterItem>();
        }

        /// <summary>
        /// Same as for single-choice lists, except that no currency list is offered, so a currency
        /// source on a list box adds no built-in items.
        /// </summary>
        private IEnumerable<ItemsListParameterItem> BuildGeoListBoxItems(XElement xElement) {
            if (xElement.GetElements("DataSource.ISOLanguageCodes").Any()) {
                return ISOLanguageCodes.Codes.OrderBy(e => e.Value).Select(code => new ItemsListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            if (xElement.GetElements("DataSource.ISOCountryCodes").Any()) {
                return ISOCountryCodes.Codes.OrderBy(e => e.Value).Select(code => new ItemsListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            if (xElement.GetElements("DataSource.ISOLocaleCodes").Any()) {
                return ISOLocaleCodes.Codes.OrderBy(e => e.Value).Select(code => new ItemsListParameterItem { Identifier = code.Key, Title = code.Value });
            }
            return Enumerable.Empty<ItemsListParameterItem>();
        }

        private IEnumerable<ListParameterItem> BuildListItems(XElement xElement) {
            return xElement.GetElements("DataSource.*")
                .Select(xO => {
                    // Id takes precedence over Identifier, and when both are missing the
                    // identifier is an empty string rather than null.
                    var id = xO.AttributeValueOrDefault<string>("Id") ?? xO.AttributeValueOrDefault<string>("Identifier", "");
                    // With FriendlyIdTitle set, any Title attribute is ignored and the title is
                    // derived from the identifier; otherwise the identifier serves as the fallback
                    // title.
                    var Title = xO.AttributeValueOrDefault<bool>("FriendlyIdTitle") ? id.FriendlyName() : xO.AttributeValueOrDefault<string>("Title", id);
                    return new ListParameterItem {
                        Identifier = id,
                        Title = Title,
                    };
                });
        }

        private IEnumerable<ItemsListParameterItem> BuildListBoxItems(XElement xElement, bool AllChecked) {
            return xElement.GetElements("DataSource.*").Select(xO => {
                var id = xO.AttributeValueOrDefault<string>("Id") ?? xO.AttributeValueOrDefault<string>("Identifier", "");
                return new ItemsListParameterItem {
                    Identifier = id,
                    Title = xO.AttributeValueOrDefault<string>("Title", id),
                    IsSelected = AllChecked || xO.AttributeValueOrDefault<bool>("Checked"),
                };
            });
        }

        private CheckBoxParameter BuildCheckBoxBox(XElement xElement) {
            CheckBoxParameter checkBoxParameter = new CheckBoxParameter();
            SetCommonProperties(checkBoxParameter, xElement);
            checkBoxParameter.DefaultValue = xElement.AttributeValueOrDefault<bool>("DefaultValue");
            return checkBoxParameter;
        }

        private DateIntervalParameter BuildDateInterval(XElement xElement) {
            DateIntervalParameter dateIntervalParameter = new DateIntervalParameter();
            SetCommonProperties(dateIntervalParameter, xElement);
            dateIntervalParameter.Nullable = xElement.AttributeValueOrDefault<bool>("Nullable");
            var defaultValue = xElement.AttributeValueOrDefault<string>("DefaultValue");
            // A missing or empty attribute gives an empty string, never null.
            dateIntervalParameter.DefaultValue = !string.IsNullOrEmpty(defaultValue) ? defaultValue : "";
            return dateIntervalParameter;
        }

        private DateParameter BuildDate(XElement xElement) {
            DateParameter dateParameter = new DateParameter();
            SetCommonProperties(dateParameter, xElement);
            dateParameter.Nullable = xElement.AttributeValueOrDefault<bool>("Nullable");
            dateParameter.OffsetDays = xElement.AttributeValueOrDefault<int>("OffsetDays");
            // A nullable date keeps its unset default when no DefaultValue is given, and text that
            // DateTime.Parse cannot read throws FormatException.
            if (dateParameter.Nullable) {
                var defaultValue = xElement.AttributeValueOrDefault<string>("DefaultValue");
                if (!string.IsNullOrEmpty(defaultValue)) {
                    dateParameter.DefaultValue = DateTime.Parse(defaultValue);
                }
            } else {
                // Falls back to the current local time, formatted and parsed back in the current
                // culture, which drops the fractional seconds.
                dateParameter.DefaultValue = DateTime.Parse(xElement.AttributeValueOrDefault<string>("DefaultValue", DateTime.Now.ToString()));
            }
            return dateParameter;
        }

        private CustomNumericUpDownParameter BuildNumericUpDown(XElement xElement) {
            var numUpDownParameter = new CustomNumericUpDownParameter();
            SetCommonProperties(numUpDownParameter, xElement);
            numUpDownParameter.DefaultValue = xElement.AttributeValueOrDefault<double>("DefaultValue");
            numUpDownParameter.Minimum = xElement.AttributeValueOrDefault<double>("Minimum");
            // The upper bound falls back to double.MaxValue, the step to 1 and the display format
            // to "G".
            numUpDownParameter.Maximum = xElement.AttributeValueOrDefault<double>("Maximum", double.MaxValue);
            numUpDownParameter.Increment = xElement.AttributeValueOrDefault<double>("Increment", 1);
            numUpDownParameter.Format = xElement.AttributeValueOrDefault<string>("Format", "G");
            return numUpDownParameter;
        }

        private void SetCommonProperties(IParameter parameter, XElement xElement) {
            // Id takes precedence; when it is absent, the Identifier attribute is read through
            // AttributeValueOrThrow.
            parameter.Identifier = xElement.AttributeValueOrDefault<string>("Id") ?? xElement.AttributeValueOrThrow<string>("Identifier");
            // The title falls back to the identifier, and HelpTooltip falls back to the HelpText
            // attribute.
            parameter.Title = xElement.AttributeValueOrDefault<string>("Title", parameter.Identifier);
            parameter.HelpTooltip = xElement.AttributeValueOrDefault<string>("HelpTooltip", xElement.AttributeValueOrDefault<string>("HelpText"));
            parameter.DefaultSettings = xElement.AttributeValueOrDefault<string>("DefaultSettings");
            parameter.HelpUrl = xElement.AttributeValueOrDefault<string>("HelpUrl");
            parameter.Required = xElement.AttributeValueOrDefault<bool>("Required");
        }


        private IListParameterItem GetDefaultListValue(XElement xElement, IEnumerable<IListParameterItem> Items, List<IParameter> Settings = null) {
            var defaultIdentifier = xElement.AttributeValueOrDefault<string>("DefaultValue");
            var defaultSettingsIdentifier = xElement.AttributeValueOrDefault<string>("DefaultSettings");
            // A settings value wins over the DefaultValue attribute, but only if it matches an
            // item identifier. Example: DefaultSettings="Country", a settings parameter Country
            // whose first value is "SE" and an item "SE" give that item; if no item is "SE", the
            // DefaultValue attribute is tried instead.
            if (defaultSettingsIdentifier != null && Settings != null) {
                // Only the first settings parameter with that identifier, and only its first
                // value, are consulted.
                var settings = Settings.FirstOrDefault(e => e.Identifier == defaultSettingsIdentifier);
                if (settings != null) {
                    var settingsValue = settings.GetValues().FirstOrDefault();
                    if (settingsValue != null) {
                        // Identifiers are compared as strings with ordinal, case-sensitive
                        // equality, so a settings value of "se" does not match "SE".
                        var item = Items.FirstOrDefault(item => item.Identifier == settingsValue.ToString());
                        if (item != null) {
                            return item;
                        }
                    }
                }
            }
            if (defaultIdentifier == null) {
                return null;
            }
            // Returns null when no item has the default identifier, which leaves the list without
            // a default.
            return Items.FirstOrDefault(item => item.Identifier == defaultIdentifier);
        }

        private string GetDefaultTextValue(XElement xElement, List<IParameter> Settings = null) {
            var defaultSettingsIdentifier = xElement.AttributeValueOrDefault<string>("DefaultSettings");
            // In debug mode, Debug.DefaultValue takes priority over DefaultValue when present.
            var defaultValue = SeoToolsSettings.Instance.DebugMode ? xElement.AttributeValueOrDefault<string>("Debug.DefaultValue") : null;
            defaultValue = defaultValue ?? xElement.AttributeValueOrDefault<string>("DefaultValue");
            // A non-empty settings value overrides both attribute defaults, and an empty one
            // leaves them in place. Example: DefaultValue="en" with a settings value of "de"
            // yields "de", while a settings value of "" keeps "en".
            if (defaultSettingsIdentifier != null && Settings != null) {
                var settings = Settings.FirstOrDefault(e => e.Identifier == defaultSettingsIdentifier);
                if (settings != null) {
                    var settingsValue = settings.GetValues().FirstOrDefault();
                    if (settingsValue != null) {
                        var value = settingsValue.ToString();
                        if (!string.IsNullOrEmpty(value)) {
                            defaultValue = value;
                        }
                    }
                }
            }
            return defaultValue;
        }
    }
}
