/*
 * Keeps local app data in SQLite through one async connection that an injected ISQLite supplies,
 * and creates the entity tables on first initialization. Each record type has its own group of
 * query, save and delete methods, and all of them share the single _db connection. Save methods
 * choose between insert and update themselves: users by looking up their CustomerId first, items
 * by checking their Id. Callers should build the service with an ISQLite and call
 * InitializeDatabase before running queries.
 */
using talreZa.Commerce.App.Models;
using SQLite;

namespace talreZa.Commerce.App.Services;

public class StorageService : IStorageService
{
    #region Fields
    private SQLiteAsyncConnection _db;
    private ISQLite _sqLite;
    private static StorageService _storageService;
    #endregion
    #region Constructor
    /// <summary>
    /// The lazily built shared instance uses the parameterless constructor, so its _db stays null;
    /// InitializeDatabase then does nothing, and the data methods have no database to reach.
    /// </summary>
    public static StorageService Instance
    {
        get
        {
            if (_storageService == null)
                _storageService = new StorageService();
            return _storageService;
        }
    }
    public StorageService()
    {

    }
    public StorageService(ISQLite sqLite)
    {
        _sqLite = sqLite;
        _db = _sqLite.CreateConnection();
    }
    #endregion
    #region Methods
    public async Task InitializeDatabase()
    {
        if (_db != null)
        {            
            // Tables are created only while the connection has no table mappings registered, so
            // repeated calls after creation skip the work.
            if (_db.TableMappings.Count() == 0)
            {
                await CreateTables();
            }
        }        
    }
    public async Task DropTables()
    {
        await _db.DropTableAsync<Dictionary>();
        await _db.DropTableAsync<ErrorCode>();        
        await _db.DropTableAsync<ForgotPINRequest>();
        await _db.DropTableAsync<UniqueUser>();
        await _db.DropTableAsync<Topic>();
    }    
    public void DeleteDataFromTable(string userId)
    {

    }
    public async Task CreateTables()
    {
        await _db.CreateTableAsync<Dictionary>();
        await _db.CreateTableAsync<ErrorCode>();
        await _db.CreateTableAsync<ForgotPINRequest>();
        await _db.CreateTableAsync<UniqueUser>();
        await _db.CreateTableAsync<Topic>();
        await _db.CreateTableAsync<Item>();
    }
    #endregion

    #region Contacts    
    public async Task<List<UniqueUser>> GetUniqueUsersAsync()
    {
        return await _db.Table<UniqueUser>().ToListAsync();
    }
    public async Task<UniqueUser> GetUniqueUserAsync(string id)
    {
        return await _db.Table<UniqueUser>().Where(o => o.CustomerId == id).FirstOrDefaultAsync();
    }
    /// <summary>
    /// When the CustomerId already has a row, the row is updated with a fresh UpdatedAt and
    /// CreatedAt stays as sent; a new CustomerId gets both stamps. A null or empty CustomerId is
    /// inserted with no timestamps. The result is sqlite-net's affected-row count.
    /// </summary>
    public async Task<int> SaveUniqueUserAsync(UniqueUser item)
    {
        if (!string.IsNullOrEmpty(item.CustomerId))
        {
            if (await GetUniqueUserAsync(item.CustomerId) != null)
            {
                item.UpdatedAt = DateTime.Now;
                return await _db.UpdateAsync(item);
            }
            else
            {
                item.CreatedAt = DateTime.Now;
                item.UpdatedAt = DateTime.Now;
                return await _db.InsertAsync(item);
            }
        }
        else
        {
            return await _db.InsertAsync(item);
        }

    }
    public Task<int> DeleteUniqueUserAsync(UniqueUser item)
    {
        return _db.DeleteAsync(item);
    }
    #endregion

    #region Items
    public Task<List<Item>> GetItemsAsync()
    {
        return _db.Table<Item>().ToListAsync();
    }
    public Task<List<Item>> GetItemsNotDoneAsync()
    {
        //SQL queries are also possible
        return _db.QueryAsync<Item>("SELECT * FROM [Item] WHERE [Done] = 0");
    }
    public Task<Item> GetItemAsync(string id)
    {
        // Get a specific item.
        return _db.Table<Item>().Where(i => i.Id == id).FirstOrDefaultAsync();
    }
    public Task<int> SaveItemAsync(Item item)
    {
        // Only an Id equal to Guid.Empty's string form is inserted; any other value, null
        // included, goes to UpdateAsync.
        if (item.Id != Guid.Empty.ToString())
        {
            // Update an existing item.
            return _db.UpdateAsync(item);
        }
        else
        {
            // Save a new item.
            return _db.InsertAsync(item);
        }
    }

    public Task<int> DeleteItemAsync(Item item)
    {
        return _db.DeleteAsync(item);
    }
    #endregion
}
