using System.Collections.Generic;

namespace SeoTools
{
	public class WorkbookModelXml
	{
		// ReSharper disable once CollectionNeverUpdated.Global
		public List<TableXml> TableXmls;
	}
}
