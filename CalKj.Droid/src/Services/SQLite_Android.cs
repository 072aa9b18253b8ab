/*
 * Provides the SQLite database file and connections for the app on Android. The user database is
 * calkj.db in the personal folder. A bundled default database in the app assets can be copied over
 * it, and a RefreshDatabaseConnectionsMessage then tells subscribers to reconnect. Synchronous
 * callers get a new connection on each call and async callers get a sqlite-net
 * SQLiteAsyncConnection. DeleteDatabase and CloseConnection both reset sqlite-net's async
 * connection pool and close and clear the _conn field.
 */
using Android.App;
using CalKj.Core;
using CalKj.Core.Helpers;
using CalKj.Core.Services.Contracts;
using System;
using System.IO;
using System.Threading.Tasks;
using TinyMessenger;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;
using SQLite;
using CalKj.Core.Extensions;
using CalKj.Core.Models.Messages;

namespace CalKj.Droid.Services
{
    public class SQLite_Android : ISQLite
    {
        SQLiteConnectionWithLock _conn;
        /// <summary>
        /// Used to tell other components to refresh their connections after the database file is
        /// replaced.
        /// </summary>
        protected readonly ITinyMessengerHub MessengerHub;

        public SQLite_Android(ITinyMessengerHub messengerHub)
        {
            MessengerHub = messengerHub;
        }

        public string DefaultDatabasePath
        {
            // This path is relative to the app's Android assets and is opened through the asset
            // manager in ReplaceDatabaseWithDefault.
            get { return "Data/CalKjDefaultDatabase.db"; }
        }

        public string UserDatabasePath
        {
            get
            {
                // Computed on each access, and ExportService_Android reads this same path to copy
                // the database.
                string docFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string dbPath = Path.Combine(docFolder, "calkj.db");
                return dbPath;
            }
        }

        public SQLiteConnection GetConnection()
        {
            // Each call opens a new connection, and the second argument stores DateTime values as
            // ticks.
            return new SQLiteConnection(UserDatabasePath, true);
        }

        public SQLiteAsyncConnection GetAsyncConnection()
        {
            var dbPath = UserDatabasePath;

            var connectionFunc =  new Func<SQLiteConnectionWithLock>(() =>
            {
                if (_conn == null)
                {
                    _conn =
                        new SQLiteConnectionWithLock(
                            new SQLiteConnectionString(dbPath, 
                                                       SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, 
                                                       true));
                }
                return _conn;
            });
            
            // The async connection uses the same path and ticks setting, so both kinds of
            // connection read the same file with the same date format.
            return new SQLiteAsyncConnection(dbPath, storeDateTimeAsTicks: true);
        }

        public void DeleteDatabase()
        {
            var dbPath = UserDatabasePath;

            try
            {
                // Errors while closing are ignored so that the file deletion below still runs.
                _conn?.Close();
                // The async connections in use come from sqlite-net's pool: close them too.
                SQLiteAsyncConnection.ResetPool();
            }
            catch
            {
            }

            // A missing file is not an error, and the method still clears _conn.
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }

            _conn = null;
        }

        public void CloseConnection()
        {
            // The pool is reset even when _conn is null.
            SQLiteAsyncConnection.ResetPool();
            if (_conn != null)
            {
                _conn?.Close();
                _conn?.Dispose();
                _conn = null;
                // Forcing a collection and waiting makes finalizers of unreferenced objects run
                // before this method returns.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        public Task<bool> ReplaceDatabaseWithDefault()
        {
            using (new PerfTimerLogger("Replacing user database with default"))
            {
                try
                {
                    var dbPath = UserDatabasePath;

                    // The bundled default database is copied in 4096-byte chunks until Read
                    // returns 0.
                    using (var reader = new BinaryReader(Android.App.Application.Context.Assets.Open(DefaultDatabasePath)))
                    {
                        // FileMode.Create truncates any existing user database, so the default
                        // replaces it completely.
                        using (var writer = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                        {
                            byte[] buffer = new byte[4096];
                            int count;
                            while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                                writer.Write(buffer, 0, count);
                        }
                    }

                    // The message is published only after both streams are closed, so subscribers
                    // reconnect to the complete file.
                    MessengerHub.Publish(new RefreshDatabaseConnectionsMessage(this));

                    return Task.FromResult(true);
                }
                catch (Exception ex)
                {
                    Logging.LogError(ex);
                    // Failures are logged and reported as false, and a failure during the write
                    // can leave the user database partly overwritten.
                    return Task.FromResult(false);
                }
            }
        }
    }
}
