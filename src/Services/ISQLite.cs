/*
 * Provides an async SQLite connection plus the database file path.
 */
using SQLite;

namespace talreZa.Commerce.App.Services;

public interface ISQLite
{
    SQLiteAsyncConnection CreateConnection();
    string DatabasePath { get; }
}
