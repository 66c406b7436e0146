using System.Collections.Generic;

namespace SeoTools
{
    public class WorkbookModelXml
    {
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public List<TableXml> TableXmls;

        public WorkbookModelXml()
        {
        }
    }
}
