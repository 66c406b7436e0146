/*
 * Runs a SQL query taken from an XML definition and returns its rows as a grid of result cells.
 * Init reads the query, its ORDER BY clause and the column definitions, and sets up paging.
 * GetResult builds the model and wraps the query in an outer SELECT that uses the model's Take and
 * the selected columns. It then runs the query on the model's connection string and copies the
 * rows, with an optional header row, into the grid. Init must run before GetResult, because the
 * query, the order and the columns are only set in Init.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public class SqlConnector : AbstractConnector
    {
        public SeoTools.UI.TaskPaneWizard.ResultField[] Columns { get; set; }
        public string SqlTemplate { get; set; }

        public string SqlOrderBy { get; set; }

        public SqlConnector(XElement xmlDefinition, Suite suite)
            : base(xmlDefinition, suite)
        {
        }

        public override void Init()
        {
            var sqlXml = XmlUtils.ElementOrThrow(XmlDefinition, "Sql");
            SqlTemplate = sqlXml.Value;
            SqlOrderBy = XmlUtils.AttributeValueOrDefault<string>(sqlXml, "OrderBy");
            Columns = XmlDefinition
                .GetElements("Columns.*")
                .Select(SeoTools.UI.TaskPaneWizard.ResultField.Build)
                .ToArray();

            // Results are paged 100 rows at a time.
            Paging = new Paging.SqlPaging() { PageSize = 100 };
            base.Init();
        }

        public override async Task<SeoTools.UI.TaskPaneWizard.ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
        {
            var model = await GetModel(values, cursor);
            var headers = GetHeaders();
            var selectedHeaders = GetSelectedHeaders(model, headers);
            var includeHeaders = GetIncludeHeaders(model, headers);

            var connStr = (string)model.Dictionary["ConnectionString"];
            var sql = RenderSql(model, selectedHeaders, cursor);

            DataTable table = null;

            try
            {
                table = await SqlUtils.RunSql(nameof(SqlConnector), sql, connStr, ct);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                SeoToolsUtils.Error(FullIdentifier, sql, e);
                // SQL errors are reported and turn into a null result rather than a partial grid;
                // other exceptions propagate.
                return null;
            }

            var nbRows = table.Rows.Count;
            var nbCols = selectedHeaders.Length;

            // The extra first row is reserved whenever headers are included, even on pages where
            // it is not filled.
            var res = new SeoTools.UI.TaskPaneWizard.ResultCell[nbRows + (includeHeaders ? 1 : 0), nbCols];

            // Titles are written only when there is no cursor or on page 0, so on later pages row
            // 0 stays null. For example, 3 rows on page 2 give a 4-row grid with an empty first
            // row.
            if (includeHeaders && (cursor == null || cursor.Page == 0))
            {
                for (var i = 0; i < nbCols; i++)
                {
                    res[0, i] = new SeoTools.UI.TaskPaneWizard.ResultCell(selectedHeaders[i].Title);
                }
            }

            for (var i = 0; i < nbRows; i++)
            {
                var row = table.Rows[i];

                for (var j = 0; j < nbCols; j++)
                {
                    // Values are read by position, which matches the order of the selected columns
                    // in the generated SELECT list.
                    res[i + (includeHeaders ? 1 : 0), j] = new SeoTools.UI.TaskPaneWizard.ResultCell(row[j] ?? SeoToolsConfig.ERROR_VALUE_NOT_FOUND);
                }
            }

            Tracking.Tracker.Connector(FullIdentifier, "sql", Suite != null && Suite.IsFromDirectory);

            return res;
        }

        public override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
        {
            // SQL connectors always refuse the debugger.
            throw new NotSupportedException("The debugger is not available for SQL connectors.");
        }

        public override SeoTools.UI.TaskPaneWizard.ResultField[] GetHeaders()
        {
            return Columns;
        }

        private string RenderSql(ConnectorModel model, SeoTools.UI.TaskPaneWizard.ResultField[] selectedColumns, PageCursor cursor)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT ");
            // The row limit comes from the model's Take property, read dynamically at run time.
            sb.Append("TOP ").Append(((dynamic)model).Take).Append(" ");


            // With columns Url,Title, Take 50 and order Url, the statement becomes "SELECT TOP 50
            // Url,Title FROM (template) S0 ORDER BY Url".
            sb.Append(string.Join(",", selectedColumns.Select(e => e.Identifier).ToArray()));
            sb.Append(" FROM (");
            sb.Append(SqlTemplate);
            sb.Append(") S0 ORDER BY ");
            sb.Append(SqlOrderBy);

            // The whole assembled statement, including the raw template and ORDER BY text, goes
            // through CompileTemplate with the model.
            return CompileTemplate(model, sb.ToString());
        }
    }
}
