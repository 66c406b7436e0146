using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Fetch.Web;
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
  public abstract class Column : IColumn
  {
    public abstract string Name { get; }

    public string Header { get; set; }

    protected Column()
    {
      // Name is virtual and is read here in the base constructor, before any derived constructor
      // body runs, so an override must not depend on derived-constructor state.
      Header = this.Name;
    }

    public virtual string GetHeader(bool asLabel)
    {
      // The label shows a renamed header with its type name, e.g. Header "Title", Name "PageTitle"
      // gives "Title (PageTitle)". An unrenamed header shows alone.
      return asLabel && this.Name != this.Header ? string.Format("{0} ({1})", (object) this.Header, (object) this.Name) : this.Header;
    }

    public abstract int GetWidth();

    public virtual XElement SaveConfiguration()
    {
      return new XElement((XName) "column", (object) new XAttribute((XName) "name", (object) this.Name), (object) new XElement((XName) nameof (Header), (object) this.GetHeader(false)));
    }

    public virtual void LoadConfiguration(XElement config)
    {
      // Reset first, so a config without a Header element drops an earlier rename.
      this.Header = this.Name;
      XElement xelement = config.Element((XName) nameof (Header));
      if (xelement == null)
        return;
      this.Header = xelement.Value;
    }

    public abstract Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken);

    public abstract bool NeedsFetchToCalculate();

    public virtual Task<bool> Prepare()
    {
      return Task.FromResult<bool>(true);
    }
  }
}
