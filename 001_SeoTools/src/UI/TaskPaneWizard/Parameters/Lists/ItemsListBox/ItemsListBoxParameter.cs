/*
 * Holds a subset of a fixed item list, with the separator-joined identifiers in CommaStringValue
 * as its saved and exchanged form. SaveConfig writes that string as the element's text and
 * LoadConfigFromNode reads it back; GetValues, SetValues and ReadValues pass it as the single
 * string value named "Values". Setting the string matches identifiers against Items ignoring case
 * and surrounding spaces, and drops identifiers not in Items, so Items must already be set.
 * Validation fails only when the parameter is required and the string is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
	public class ItemsListBoxParameter : Parameter
	{
		public IEnumerable<ItemsListParameterItem> Items { get; set; }

		public bool AllChecked { get; set; }

		public string Separator { get; set; }
		public IEnumerable<ItemsListParameterItem> Value { get; set; }
		public IEnumerable<ItemsListParameterItem> DefaultValue { get; set; }

		public override XElement SaveConfig()
		{
			var configSection = base.SaveConfig();
			configSection.SetValue(CommaStringValue);
			return configSection;
		}

		protected override void LoadConfigFromNode(XElement xNode)
		{
			// The text is matched against Items, so the item list has to be in place before
			// loading.
			CommaStringValue = xNode.Value;
		}

		public override void Reset()
		{
			// ToArray fixes the defaults as a snapshot; with no defaults the selection becomes
			// empty.
			Value = DefaultValue?.ToArray() ?? Enumerable.Empty<ItemsListParameterItem>();
		}

		public override object[] GetValues()
		{
			return new object[] { CommaStringValue };
		}

		public override Type[] GetValueTypes()
		{
			return new Type[] { typeof(string) };
		}

		public override string[] GetValueNames()
		{
			return new string[] { "Values" };
		}

		public override void SetValues(object[] values)
		{
			// A null value keeps the current selection.
			if (values[0] != null)
				CommaStringValue = Convert.ToString(values[0]);
		}

		public override object[] ReadValues(Queue<object> args)
		{
			var arg = args.Dequeue();
			// A missing argument becomes an empty string, which selects no items.
			return new object[] { arg ?? string.Empty };
		}

		public override void ValidateValues(List<ValidationError> errors, object[] values)
		{
			errors.AddRange(Validate(Convert.ToString(values[0])));
		}

		public override IEnumerable<ValidationError> Validate()
		{
			return Validate(CommaStringValue);
		}

		private IEnumerable<ValidationError> Validate(string value)
		{
			// E.g. required with "" gives one error; not required, or any non-empty string, gives
			// none.
			if(!Required || !string.IsNullOrEmpty(value))
				return Enumerable.Empty<ValidationError>();

			var error = new ValidationError[] {
					new ValidationError {
						ErrorText = $"Select at least one item from '{Title}'.",
						Parameter = this
					}
				};

			return error;
		}

		public string CommaStringValue
		{
			get
			{
				// E.g. Separator "," with selected items "a" and "b" gives "a,b"; no selection
				// gives "".
				return string.Join(Separator, Value.Select(item => item.Identifier));
			}
			set
			{
				var identifiers = value
				.Split(new string[] { Separator }, System.StringSplitOptions.None)
				.Select(e => e.Trim().ToLower());

				// E.g. " A ,c" with items "a" and "b" selects only "a"; item identifiers are
				// lowercased but not trimmed.
				Value = Items?.Where(item => identifiers.Contains(item.Identifier.ToString().ToLower()));
			}
		}

		public override void UpdateDefaultValue(IParameter setting)
		{ }

		public override void UpdateHelpText()
		{ }
	}
}
