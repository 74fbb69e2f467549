using CommunityToolkit.Mvvm.ComponentModel;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using static talreZa.Commerce.App.Common.DateTimeExtensions;
#if ANDROID
using Com.Google.Firebase.Messaging;
#endif

namespace talreZa.Commerce.App.Services
{
    public class ShoppingCartService : BaseService, IShoppingCartService
    {
        private static ShoppingCartService _instance;
        public static ShoppingCartService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShoppingCartService();
                }
                return _instance;
            }
        }

        public async Task<ShoppingCart> AddProductToCart(CartItemModel cartItem)
        {
            ShoppingCart result = null;

            if (cartItem != null)
            {
                var payload = new
                {
                    productId = cartItem.ProductId,
                    qty = cartItem.Quantity,
                    customerId = cartItem.CustomerId,
                    condiments = cartItem.Condiments,
                    appVersion = Common.Config.AppVersion
                };

                DataResult<ShoppingCart> response = await this.PostService<ShoppingCart, object>("/Plugins/Xpress/AddToCart", payload);
                if (response != null)
                {
                    if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                    {
                        result = new ShoppingCart() { StatusCode = StatusCode.Forbidden };
                    }

                    if (response.Data != null && response.Data.Count > 0)
                    {
                        result = response.Data[0];
                    }
                }
            }
            return result;
        }

        public async Task<ShoppingCart> UpdateShoppingCart(CartItemModel cartItem)
        {
            ShoppingCart result = null;

            if (cartItem != null)
            {
                var payload = new
                {
                    productId = cartItem.ProductId,
                    qty = cartItem.Quantity,
                    customerId = cartItem.CustomerId,
                    condiments = cartItem.Condiments
                };

                var response = await this.PostService<ShoppingCart, object>("/Plugins/Xpress/UpdateShoppingCart", payload);
                if (response != null && response.Data != null && response.Data.Count > 0)
                {
                    result = response.Data[0];
                }
            }
            return result;
        }

        public async Task<ShoppingCart> GetShoppingCart(int customerId)
        {
            ShoppingCart result = null;
            var response = await this.GetSingleFromService<ShoppingCart>("/Plugins/Xpress/GetShoppingCart?customerId=" + customerId.ToString() + "&appVersion=" + talreZa.Commerce.App.Common.Config.AppVersion);

            if (response != null)
            {
                if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                {
                    result = new ShoppingCart() { StatusCode = StatusCode.Forbidden };
                }
                else if (response.Data != null)
                {
                    result = response.Data.FirstOrDefault();
                }
            }

            return result;
        }

        public async Task<DataResult<Order>> ProceedOrder(int customerId, ShippingOption shippingOption, bool isNewRecurring = true)
        {
            var payload = new
            {
                customerId = customerId,
                shippingOption = shippingOption,
                IsNewOrRandomRecurringOrder = isNewRecurring,
                appVersion = Common.Config.AppVersion
            };

            var result = await this.PostService<Order, object>("/Plugins/Xpress/PlaceOrder", payload);
            return result;
        }

        public async Task<DataResult<bool>> ProceedIncompleteOrder(Guid orderGuid, ShippingOption pickupOption, int customerId)
        {
            var payload = new
            {
                orderGuid = orderGuid,
                shippingOption = pickupOption,
                customerId = customerId,
                appVersion = Common.Config.AppVersion
            };

            var result = await this.PostService<bool, object>("/Plugins/Xpress/ProcessIncompleteOrder", payload);
            return result;
        }

        public async Task<List<Order>> GetIncompleteOrders(int customerId)
        {
            List<Order> result = null;
            string url = $"/Plugins/Xpress/GetIncompleteOrder?customerId={customerId}&appVersion="+talreZa.Commerce.App.Common.Config.AppVersion;
            var response = await this.GetSingleFromService<Order>(url);
            if (response != null)
            {

                if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                {
                    result = new List<Order>();
                    result.Add(new Order() { StatusCode = response.ResultStatus.StatusCode });
                }
                else if (response.Data != null)
                {
                    result = response.Data;
                }
            }
            return result;
        }

        public async Task<DataResult<Order>> CancelOrder(int customerId, Guid orderGuid)
        {
            var payload = new
            {
                customerId = customerId,
                orderGuid = orderGuid,
                appVersion = Common.Config.AppVersion
            };

            var result = await this.PostService<Order, object>("/Plugins/Xpress/CancelOrder", payload);
            return result;

        }

        public async Task<List<Order>> GetRecurringOrders(int customerId)
        {
            List<Order> result = null;
            string url = $"/Plugins/Xpress/GetRecurringOrders?customerId={customerId}";
            var response = await this.GetSingleFromService<Order>(url);
            

            if (response != null && response.Data != null)
            {
                result = response.Data;
            }
            return result;
        }

        public async Task<Order> GetRecurringOrderDetail(Guid orderGuid)
        {
            Order result = null;
            string url = $"/Plugins/Xpress/GetRecurringOrderDetail?orderGuid={orderGuid}";
            var response = await this.GetSingleFromService<Order>(url);

            if (response != null && response.Data != null)
            {
                result = response.Data.FirstOrDefault();
            }
            return result;
        }

        public async Task<ShoppingCart> DeleteShoppingCart(int cartItemId, int customerId)
        {
            ShoppingCart result = null;
            var response = await this.GetSingleFromService<ShoppingCart>($"/Plugins/Xpress/DeleteItem?cartItemId={cartItemId}&customerId={customerId}&appVersion=" + talreZa.Commerce.App.Common.Config.AppVersion);

            if (response != null && response.Data != null)
            {
                result = response.Data.FirstOrDefault();
            }
            return result;
        }

        public async Task<Checkout> Checkout(int customerId)
        {
            Checkout result = null;
            var payload = new
            {
                customerId = customerId,
                appVersion = Common.Config.AppVersion
            };

            DataResult<Checkout> response = await this.PostService<Checkout, object>("/Plugins/Xpress/Checkout", payload);
            if(response != null && response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
            {
                result = new Checkout { StatusCode = StatusCode.Forbidden };
            }
            else if (response != null && response.Data != null)
            {
                result = response.Data.FirstOrDefault();
            }
            return result;
        }
    }
}
