namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Where the app's local database lives: a file in the app's data folder.
    /// </summary>
    public static class SQLiteConstants
    {
        public static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "talreZaCommerce.db3");
    }
}
