/*
 * Opens async SQLite connections to the path from SQLiteConstants: read-write with shared cache,
 * creating the file if it is missing, and storing DateTime values as ticks.
 */
using talreZa.Commerce.App.Models;
using SQLite;

namespace talreZa.Commerce.App.Services
{
    public class SQLiteStorage : ISQLite
    {
        public string DatabasePath => SQLiteConstants.DatabasePath;

        public SQLiteAsyncConnection CreateConnection()
        {
            return new SQLiteAsyncConnection(DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, storeDateTimeAsTicks: true);
        }
    }
}
