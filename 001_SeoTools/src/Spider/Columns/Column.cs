/*
 * Base for spider result columns. Each has a fixed Name and an editable Header that defaults to
 * it, which is saved to and loaded from XML. An optional Prepare step can stop a crawl.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns
{
    public abstract class Column : IColumn
    {
        public string Header { get; set; }

        protected Column()
        {
            // Name is read in the base constructor, before the derived constructor body runs, so
            // an override must not depend on derived fields.
            this.Header = this.Name;
        }

        public abstract string Name { get; }
        public abstract int GetWidth();
        public abstract Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, System.Threading.CancellationToken cancelToken);

        public virtual string GetHeader(bool asLabel)
        {
            // Header "Page title" with Name "Title" labels as "Page title(Title)"; otherwise just
            // the header.
            return asLabel && this.Name != this.Header
                ? this.Header + "(" + this.Name + ")"
                : this.Header;
        }

        public abstract bool NeedsFetchToCalculate();

        public virtual XElement SaveConfiguration()
        {
            XElement xel = new XElement("Column");
            xel.Add(new XAttribute("Name", Name));
            xel.Add(new XElement("Header", GetHeader(false)));
            return xel;
        }

        public virtual void LoadConfiguration(XElement config)
        {
            // Reset first so an element without Header restores the default.
            Header = Name;

            var xHeader = config.Element("Header");
            if (xHeader != null)
            {
                Header = xHeader.Value;
            }
        }

        public virtual Task<bool> Prepare()
        {
            return Task.FromResult(true);
        }
    }
}
