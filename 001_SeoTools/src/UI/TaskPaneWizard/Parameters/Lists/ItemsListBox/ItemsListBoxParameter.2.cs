using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
    /// <summary>
    /// Class that holds and handles parameters which provides listbox with checkbox nad items with titles and values.
    /// </summary>
    public class ItemsListBoxParameter : Parameter
    {
        /// <summary>
        /// All avaialable items
        /// </summary>
        public IEnumerable<ItemsListParameterItem> Items { get; set; }

        /// <summary>
        /// Flag which describes checked state
        /// </summary>
        public bool AllChecked { get; set; } = false;

        /// <summary>
        /// Separator of param values
        /// </summary>
        public string Separator { get; set; }

        /// <summary>
        /// Current parameter value
        /// </summary>
        public IEnumerable<ItemsListParameterItem> Value { get; set; }

        /// <summary>
        /// Default parameter value
        /// </summary>
        public IEnumerable<ItemsListParameterItem> DefaultValue { get; set; }

        /// <inheritdoc />
        public override XElement SaveConfig()
        {
            var node = base.SaveConfig();

            // The element holds the joined identifiers, which LoadConfigFromNode reads back
            // through the CommaStringValue setter.
            node.SetValue(this.CommaStringValue);

            return node;
        }

        /// <inheritdoc />
        protected override void LoadConfigFromNode(XElement xNode) => this.CommaStringValue = xNode.Value;

        /// <inheritdoc />
        public override void Reset() => this.Value = DefaultValue?.ToArray() ?? Enumerable.Empty<ItemsListParameterItem>();

        /// <inheritdoc />
        public override object[] GetValues() => new object[] {
            this.CommaStringValue
        };

        /// <inheritdoc />
        public override Type[] GetValueTypes() => new Type[] {
            typeof(string)
        };

        /// <inheritdoc />
        public override string[] GetValueNames() => new [] {
            "Selected items"
        };

        /// <inheritdoc />
        public override void SetValues(object[] values)
        {
            // A null value leaves the current selection unchanged.
            if (values[0] != null)
            {
                this.CommaStringValue = Convert.ToString(values[0]);
            }
        }

        /// <inheritdoc />
        public override object[] ReadValues(Queue<object> args)
        {
            // Consumes exactly one argument; null becomes an empty string, so validation treats it
            // as missing.
            var val = args.Dequeue();
            return new[]
            {
                val ?? string.Empty
            };
        }

        /// <inheritdoc />
        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            errors.AddRange(
                this.ValidateInternal(
                    Convert.ToString(values[0])
                )
            );
        }

        /// <inheritdoc />
        public override IEnumerable<ValidationError> Validate()
                => this.ValidateInternal(this.CommaStringValue);

        /// <summary>
        /// Internal value validator
        /// </summary>
        /// <param name="val">Value to validate</param>
        /// <returns>Enumerable of validation errors</returns>
        private IEnumerable<ValidationError> ValidateInternal(string val)
        {
            if (this.Required)
            {
                // An empty string counts as no selection; non-required parameters never report
                // errors.
                if (string.IsNullOrEmpty(val))
                {
                    return new[]
                    {
                        new ValidationError()
                        {
                            ErrorText = $"Parameter {this.Title} is required",
                            Parameter = this
                        }
                    };
                }
            }

            return Enumerable.Empty<ValidationError>();
        }

        /// <summary>
        /// Current value in comma formated string
        /// </summary>
        public string CommaStringValue
        {
            // Joins the identifiers of the selected items, e.g. items "a" and "b" with separator
            // ";" give "a;b".
            get => string.Join(this.Separator, this.Value.Select(i => i.Identifier));
            set
            {
                // Parts are trimmed and lower-cased so matching ignores case and spaces, e.g. " A
                // ,b" with separator "," gives "a" and "b". Empty parts are kept but match
                // nothing.
                var csvParts = value.Split(new[] {this.Separator}, StringSplitOptions.None)
                    .Select(i => i.Trim().ToLower());

                // Only entries of Items whose identifier matches a part are kept, in Items order;
                // unknown identifiers are dropped and repeated ones select the item once. If Items
                // is null, Value becomes null.
                this.Value = this.Items?.Where(i => csvParts.Contains(i.Identifier.ToString().ToLower()));
            }
        }
    }
}
