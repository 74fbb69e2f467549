/*
 * Local storage contract covering database setup and table management, plus async get, save and
 * delete for UniqueUser and Item records.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services;

public interface IStorageService
{
    Task InitializeDatabase();

    Task DropTables();

    /// <summary>
    /// Unlike the other members, this runs synchronously and returns nothing to await.
    /// </summary>
    void DeleteDataFromTable(string userId);

    Task CreateTables();

    Task<List<UniqueUser>> GetUniqueUsersAsync();

    Task<UniqueUser> GetUniqueUserAsync(string id);

    Task<int> SaveUniqueUserAsync(UniqueUser item);

    Task<int> DeleteUniqueUserAsync(UniqueUser item);

    Task<List<Item>> GetItemsAsync();

    Task<List<Item>> GetItemsNotDoneAsync();

    Task<Item> GetItemAsync(string id);

    Task<int> SaveItemAsync(Item item);

    Task<int> DeleteItemAsync(Item item);
}
