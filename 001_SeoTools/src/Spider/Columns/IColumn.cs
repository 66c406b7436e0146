using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Spider.Columns
{
    /// <summary>
    /// <para>Base interface for all columns.
    /// A column is an atomic unit of calculations for a spider.
    /// This is an asynchronous task, for multitasking.
    /// </para>
    /// <para>
    /// This will usually work from data from fetching a page.
    /// If it relies on something calculated elsewhere, use a filter object.
    /// An example would be getting the response time of a page.
    /// </para>
    /// <para>
    /// Due to the sandboxing of Excel, things like file I/O must happen on the main thread.
    /// To get around this, the Prepare method is defined.
    /// This method is part of an initialization sequence.
    /// Awaiting Prepare gives you the chance to run synchronous code safely.
    /// This gives anything requiring interaction of Excel to occur on the Main Thread.
    /// </para>
    /// </summary>
    public interface IColumn 
    {
        /// <summary>
        /// Returns the name of this column.
        /// This will be printed in the spreadsheet as the column header.
        /// </summary>
        /// <returns>Name of the column</returns>
        string GetHeader(bool asLabel);

        /// <summary>
        /// Used to tell the spider if this column needs to fetch.
        /// </summary>
        bool NeedsFetchToCalculate();

        string Name { get; }

        /// <summary>
        /// Preps the column for processing. Await this method before calculating
        /// or output to the spreadsheet, or misery ensues.
        /// </summary>
        Task<bool> Prepare();
        
        /// <summary>
        /// Given a food and or a fetch result, calculate the value and return nicely
        /// </summary>
        Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken);

        /// <summary>
        /// <para>All columns must also have the ability to save their configured state as XML.
        /// This way we can store them as a workbook and populate the UI from it.
        /// </para>
        /// </summary>
        XElement SaveConfiguration();

        /// <summary>
        /// Loads the configuration stored in XML back into the column
        /// </summary>
        void LoadConfiguration(XElement config);
        /// <summary>
        /// Each column reports its own width; the interface fixes no unit or range.
        /// </summary>
        int GetWidth();
    }
}
