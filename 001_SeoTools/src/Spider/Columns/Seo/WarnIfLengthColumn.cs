/*
 * Base for text columns that warn when the text length falls outside a range. The constructor
 * takes the default bounds; the editor can switch the warning off or change them, and they are
 * saved with the column.
 */
using System.Xml.Linq;

namespace SeoTools.Spider.Columns.Seo
{
	public abstract class WarnIfLengthColumn : Column
	{
		public bool WarnIfLengthEnabled { get; set; }
		public int WarnIfLengthMin { get; set; }
		public int WarnIfLengthMax { get; set; }

		protected WarnIfLengthColumn(int warnIfLengthMin, int warnIfLengthMax)
		{
			WarnIfLengthEnabled = true;
			WarnIfLengthMin = warnIfLengthMin;
			WarnIfLengthMax = warnIfLengthMax;
		}

		public override int GetWidth()
		{
			return 50;
		}

		/// <summary>
		/// Sets the cell's warning when the value (null counts as empty) is shorter than the minimum
		/// or longer than the maximum.
		/// </summary>
		protected void WarnIfLength(CellResult cell, string label, string value)
		{
			if (!WarnIfLengthEnabled)
				return;

			var length = (value ?? "").Length;
			if (length < WarnIfLengthMin)
				cell.Warning = label + " is too short (" + length + " < " + WarnIfLengthMin + ").";
			else if (length > WarnIfLengthMax)
				cell.Warning = label + " is too long (" + length + " > " + WarnIfLengthMax + ").";
		}

		public override XElement SaveConfiguration()
		{
			var xel = base.SaveConfiguration();
			xel.Add(new XElement("WarnIfLengthEnabled", WarnIfLengthEnabled ? "true" : "false"));
			xel.Add(new XElement("WarnIfLengthMin", WarnIfLengthMin));
			xel.Add(new XElement("WarnIfLengthMax", WarnIfLengthMax));
			return xel;
		}

		public override void LoadConfiguration(XElement config)
		{
			base.LoadConfiguration(config);

			var xEnabled = config.Element("WarnIfLengthEnabled");
			if (xEnabled != null)
				WarnIfLengthEnabled = xEnabled.Value == "true";
			var xMin = config.Element("WarnIfLengthMin");
			if (xMin != null)
				WarnIfLengthMin = int.Parse(xMin.Value);
			var xMax = config.Element("WarnIfLengthMax");
			if (xMax != null)
				WarnIfLengthMax = int.Parse(xMax.Value);
		}
	}
}
