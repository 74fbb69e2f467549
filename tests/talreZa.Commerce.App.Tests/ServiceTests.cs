using SQLite;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using Xunit;

namespace talreZa.Commerce.App.Tests;

/// <summary>The services' own rules, apart from the screens.</summary>
[Collection("Phone")]
public class ServiceTests
{
    private sealed class TempDatabase : ISQLite
    {
        public string DatabasePath { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
        public SQLiteAsyncConnection CreateConnection() => new(DatabasePath);
    }

    [Fact]
    public async Task SavingAUserAgainUpdatesItsRow()
    {
        var storage = new StorageService(new TempDatabase());
        await storage.CreateTables();

        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "7", FirstName = "Ann" });
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "7", FirstName = "Anne" });
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "8", FirstName = "Bob" });

        Assert.Equal("Anne", (await storage.GetUniqueUserAsync("7")).FirstName);
        Assert.Equal(2, (await storage.GetUniqueUsersAsync()).Count);
    }

    [Fact]
    public async Task ANewDatabaseKeepsItems()
    {
        var storage = new StorageService(new TempDatabase());
        await storage.CreateTables();

        await storage.SaveItemAsync(new Item { Id = Guid.Empty.ToString(), Text = "Milk" });
        Assert.Equal("Milk", (await storage.GetItemsNotDoneAsync()).Single().Text);
    }

    [Fact]
    public void ANewerStoreVersionIsOnlyOneWithThreeHigherParts()
    {
        var platform = new PlatformService();
        var installed = AppInfo.Version;
        var stored = Settings.AndroidVersionName;
        try
        {
            bool Newer(string storeVersion)
            {
                Settings.AndroidVersionName = storeVersion;
                return platform.NewVersionAvailable();
            }
            Assert.True(Newer($"{installed.Major}.{installed.Minor}.{installed.Build + 1}"));
            Assert.True(Newer($"{installed.Major}.{installed.Minor + 1}.0"));
            Assert.False(Newer($"{installed.Major}.{installed.Minor}.{installed.Build}"));
            Assert.False(Newer($"{installed.Major - 1}.{installed.Minor + 9}.99"));
            Assert.False(Newer($"{installed.Major + 1}.0"));
        }
        finally
        {
            Settings.AndroidVersionName = stored;
        }
    }
}
