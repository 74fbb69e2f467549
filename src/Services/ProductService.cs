/*
 * Wraps the remote store endpoints for categories, a dated special and product details. Each
 * method builds a query path and passes it to base-class fetch helpers. Callers reach one shared
 * instance through Instance.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services
{
    public class ProductService : BaseService, IProductService
    {
        static ProductService _instance;
        public static ProductService Instance
        {
            get
            {
                // The instance is created on first access and returned on every later call.
                if (_instance == null)
                {
                    _instance = new ProductService();
                }
                return _instance;
            }
        }
        public async Task<List<Category>> GetCategories()
        {
            // The query carries the configured default category and the current user id.
            var categories = await GetListFromService<Category>($"/Plugins/Xpress/GetCategories?id={Settings.DefaultCategory}&customerId={Settings.UserId}");
            return categories;

        }

        public async Task<Topic> GetSpecial(DateTime date)
        {
            Topic result = null;

            try
            {
                Topic special = null;

                // The date is sent as its Ticks count, the number of 100-nanosecond intervals
                // since 0001-01-01.
                var dataSpecial = await GetSingleFromService<Topic>("/Plugins/Xpress/GetProductSpecial?date=" + date.Ticks);

                if (dataSpecial != null && dataSpecial.Data != null)
                {
                    // Only the first item of the response data is kept.
                    special = dataSpecial.Data.FirstOrDefault();
                }

                if (special != null)
                {
                    result = special;
                }
            }
            catch (Exception)
            {

            }

            // Returns null when the call throws, when no response or data comes back, or when the
            // data is empty.
            return result;
        }

        public async Task<List<Product>> GetProductDetail(int id, int storeId = 0)
        {
            List<Product> result = null;

            var products = await GetListFromService<Product>($"/Plugins/Xpress/GetProductDetail?id={id}&customerId={Settings.UserId}");
            if (products != null)
            {
                result = products;
            }

            // Returns null when the service gives no list.
            return result;
        }
    }
}
