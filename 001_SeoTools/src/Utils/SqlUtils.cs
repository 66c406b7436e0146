using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Utils
{
    public static class SqlUtils
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(SqlUtils));

        /// <summary>
        /// Runs the SQL text on SQL Server and returns what it reads as a table; a SqlException
        /// goes to the caller. The source names the caller in the log.
        /// </summary>
        public static async Task<DataTable> RunSql(string source, string sql, string connectionString, CancellationToken ct)
        {
            _logger.Debug(source + ": " + sql);
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                await connection.OpenAsync(ct);
                using (var reader = await command.ExecuteReaderAsync(ct))
                {
                    var table = new DataTable();
                    table.Load(reader);
                    return table;
                }
            }
        }
    }
}
