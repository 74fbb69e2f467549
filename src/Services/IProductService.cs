/*
 * Async catalog lookups for categories, a date-based special and product details, where storeId
 * defaults to 0.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services;

public interface IProductService
{
    Task<List<Category>> GetCategories();
    Task<Topic> GetSpecial(DateTime date);
    Task<List<Product>> GetProductDetail(int id, int storeId = 0);
}
