/*
 * Platform SQLite access giving sync and async connections from the sqlite-net library, paths for
 * a user and a default database, and calls to close, delete, or replace it with the default.
 */
using System.Threading.Tasks;
using SQLite;

namespace CalKj.Core.Services.Contracts
{
    public interface ISQLite
    {
        string UserDatabasePath { get; }
        string DefaultDatabasePath { get; }
        void CloseConnection();

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns>The Connection</returns>
        SQLiteConnection GetConnection();

        SQLiteAsyncConnection GetAsyncConnection();

        void DeleteDatabase();

        Task<bool> ReplaceDatabaseWithDefault();
    }
}
