/*
 * Checks sqlite_master for a table with the given name.
 */
using System;
using System.Threading.Tasks;
using SQLite;

namespace CalKj.Core.Extensions
{
    public static class SQLiteExtensions
    {
        public static async Task<bool> TableExists(this SQLiteAsyncConnection conn, string table)
        {
            try
            {
                var sql = "SELECT name FROM sqlite_master WHERE type='table' AND name=?;";
                var result = await conn.ExecuteScalarAsync<string>(sql, table);
                // No matching row gives a null scalar, hence false.
                return !result.IsNullOrEmpty();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                // A query error is logged and also reported as false, indistinguishable from a
                // missing table.
                return false;
            }
        }
    }
}
