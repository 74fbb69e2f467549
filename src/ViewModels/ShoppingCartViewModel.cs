/*
 * Keeps the shopping cart as a flat list of rows for a grouped list view. LoadShoppingCart fetches
 * the user's cart and adds one row per condiment of each cart line, or one plain row for a line
 * without condiments, so one cart line ID can span several rows. Deleting calls the cart service,
 * removes every row with that ID, recomputes the cart total and broadcasts it through
 * MessagingCenter. Tapping a row or group header rebuilds the product with its chosen condiments
 * and deletes its line. It then sends the product on for editing only if the delete took effect.
 * The size query collapses plain rows to zero height.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Data;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace talreZa.Commerce.App.ViewModels;

public class ShoppingCartViewModel : BaseViewModel
{
    /// <summary>
    /// Resolved once in the constructor and used for deletes; LoadShoppingCart creates its own
    /// ShoppingCartService instead of using this field.
    /// </summary>
    private IShoppingCartService _shoppingService = default!;
    private ObservableCollection<CartItemModel> _cart = default!;
    private SfListView cartListView = default!;
    private Command<ItemTappedEventArgs>? _tapCommand;
    private Command<QueryItemSizeEventArgs> queryItemSizeCommand = default!;
    /// <summary>
    /// Only the delete path changes this text, switching between the empty-cart message and this
    /// default.
    /// </summary>
    private string cartPreviewText = "Review / adjust your order & proceed to checkout";
    /// <summary>
    /// Starts true. DeleteItemCommand sets it true and the tap-to-edit path sets it false; nothing
    /// in this class reads it.
    /// </summary>
    private bool _reloadCart = true;
   

    public ShoppingCartViewModel()
    {
        _shoppingService = ServiceHelper.GetService<IShoppingCartService>();

        // The view passes the cart line ID as a string, and ExecuteDeleteItemCommand parses it.
        DeleteItemCommand = new Command<string>(async (string id) =>
        {
            ReloadCart = true;
            await ExecuteDeleteItemCommand(id);
        });

        TapCommand = new Command<ItemTappedEventArgs>(OnTapped);
        QueryItemSizeCommand = new Command<QueryItemSizeEventArgs>(OnCartItemQueryItemSize);

        // Starting with an empty collection lets the first load and delete work without a null
        // check. LoadShoppingCart still recreates it if the public setter was given null.
        this.CartItems = new ObservableCollection<CartItemModel>();
      
    }

    public ObservableCollection<CartItemModel> CartItems
    {
        get { return _cart; }
        set
        {
            SetProperty(ref _cart, value);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the shopping cart should be reload after deleting
    /// </summary>
    /// <value>A value indicating whether the shopping cart should be reload after deleting</value>
    public bool ReloadCart
    {
        get
        {
            return _reloadCart;
        }

        set
        {
            SetProperty(ref _reloadCart, value);
        }
    }

    public string CartPreviewText
    {
        get => cartPreviewText;
        set
        {
            SetProperty(ref cartPreviewText , value);
             
        }
    }

    public SfListView CartListView
    {
        get { return cartListView; }
        set { SetProperty(ref cartListView, value); }
    }

    public ICommand DeleteItemCommand { get; set; } = default!;

    public Command<ItemTappedEventArgs>? TapCommand
    {
        get => _tapCommand;
        protected set => _tapCommand = value;
    }

    public Command<QueryItemSizeEventArgs> QueryItemSizeCommand
    {
        get { return queryItemSizeCommand; }
        protected set
        {
            queryItemSizeCommand = value;
        }
    }

    /// <summary>
    /// An id that does not parse leaves cartId at 0. The service is still called even when no row
    /// matches, because an empty match list still passes the check below.
    /// </summary>
    public async Task ExecuteDeleteItemCommand(string id)
    {
        IsLoading = true;
        if (CartItems != null && !string.IsNullOrEmpty(id))
        {
            var cartId = 0;
            int.TryParse(id, out cartId);

            var removedCartItems = CartItems.Where(c => c.ID == cartId).ToList();
            if (removedCartItems != null)
            {
                var userId = 0;
                // A non-numeric or missing user id is sent as 0.
                int.TryParse(Models.Settings.UserId, out userId);
                try
                {
                    // Rows are removed only after the service returns a non-null result, so a
                    // failed or throwing call leaves the list as it was.
                    var result = await _shoppingService.DeleteShoppingCart(cartId, userId);
                    if (result != null)
                    {
                        foreach (var removedItem in removedCartItems)
                        {
                            CartItems.Remove(removedItem);
                        }

                        if (CartItems.Count == 0)
                        {
                            CartPreviewText = "There are no products in your cart.";
                        }
                        else
                        {
                            CartPreviewText = "Review / adjust your order & proceed to checkout";
                        }
                        /* Update the item total amount of the cart page after removing an item*/
                        List<string> countedIds = new List<string>();
                        // Each cart line is counted once, even though it may span several rows.
                        // For example, a line with quantity 2 and price 4.00 has rows with
                        // CondimentPrice "$0.50" and "$1.00". Its condiment sum is 1.50, so it
                        // adds 2 × (4.00 + 1.50) = 11.00.
                        decimal totalAmount = 0;
                        foreach (var cartItem in CartItems)
                        {
                            if (!countedIds.Any(x => x == cartItem.ID.ToString()))
                            {
                                decimal condimentPrice = 0;
                                var cartItemList = CartItems.Where(x => x.ID == cartItem.ID).ToList();
                                if (cartItemList != null && cartItemList.Count > 0)
                                {
                                    foreach (var indCartItem in cartItemList)
                                    {
                                        if (!string.IsNullOrEmpty(indCartItem.CondimentName) && !string.IsNullOrEmpty(indCartItem.CondimentPrice))
                                        {
                                            decimal condPriceInDecimal = 0;
                                            // The '$' that LoadShoppingCart prepends is trimmed
                                            // before parsing. A value that does not parse adds 0.
                                            decimal.TryParse(indCartItem.CondimentPrice.Trim('$'), out condPriceInDecimal);
                                            condimentPrice = condimentPrice + condPriceInDecimal;
                                        }
                                    }
                                }

                                totalAmount = totalAmount + ((cartItem.Quantity * (cartItem.Price + condimentPrice)));
                                countedIds.Add(cartItem.ID.ToString());
                            }
                        }
                        // The recomputed total goes to whatever subscribes to this message name;
                        // an empty cart sends 0.
                        MessagingCenter.Send<ShoppingCartViewModel, decimal>(this, "UpdateItemTotalAfterRemoveItem", totalAmount);
                    }
                    else
                    {
                        await Application.Current!.MainPage!.DisplayAlert("Delete Cart Item", "Failed to removing item from cart", "OK");

                    }
                }   
                catch (Exception)
                {
                    // Any exception from the delete call lands here, and no rows are removed.
                    await Application.Current!.MainPage!.DisplayAlert("Delete Cart Item", "Failed to removing item from cart. Exception Occurred", "OK");
                }

                
            }
        }

        
        // Reset on every path that returns normally, including an empty id or a null CartItems.
        IsLoading = false;
    }


    /// <summary>
    /// Performs an action when the event ItemTapped occurs.
    /// </summary>
    /// <param name="eventArgs">The event arguments.</param>
    public async void OnTapped(ItemTappedEventArgs eventArgs)
    {
        // A header tap edits the group's first row, because each row carries the same line fields.
        // If the tapped item is neither a header nor a CartItemModel, cartItem stays null and
        // UpdateCartItem returns at once.
        CartItemModel? cartItem = null;
        if (eventArgs.ItemType == ItemType.GroupHeader)
        {
            var itemsInGroup = ((GroupResult)eventArgs.DataItem).Items.ToList<CartItemModel>();
            if (itemsInGroup != null)
            {
                cartItem = itemsInGroup.First();
            }
        }

        if (eventArgs.DataItem is CartItemModel)
        {
            cartItem = eventArgs.DataItem as CartItemModel;
        }

        await UpdateCartItem(cartItem);
    }

    private async Task UpdateCartItem(CartItemModel? cartItem)
    {
        if (cartItem == null) return;

        // The product fields come from the tapped row. The condiments are collected separately,
        // since each row holds only one.
        Item item = new Item
        {
            Id = cartItem.ProductId,
            Description = cartItem.Description,
            Quantity = cartItem.Quantity,
            Price = cartItem.Price,
            Selected = true,
        };

        if (!string.IsNullOrEmpty(cartItem.CondimentName))
        {
            // Every row of the same cart line and product contributes one condiment. Only the name
            // and group id are copied, not the price.
            var cartItemList = CartItems.Where(x => x.ID == cartItem.ID && x.ProductId == cartItem.ProductId).ToList(); 
            if (cartItemList != null && cartItemList.Count > 0)
            {
                foreach(var itemInGroup in cartItemList)
                {
                    CondimentItem condiment = new CondimentItem
                    {
                        Description = itemInGroup.CondimentName,
                        CondimentGroupId = itemInGroup.CondimentGroupId
                    };
                    item.SelectedCondiment.Add(condiment);
                }
                
            }
            
        }

        // Unlike the DeleteItemCommand path, this path clears ReloadCart before deleting.
        ReloadCart = false;

        // The item is removed from the cart before the edit page receives it, so the edited item
        // replaces it when added again. A line still in the cart was not removed (the alert said
        // so), and is not opened, which would add it a second time.
        await ExecuteDeleteItemCommand(cartItem.ID.ToString());
        if (CartItems.Any(x => x.ID == cartItem.ID)) return;

        MessagingCenter.Send<ShoppingCartViewModel, Item>(this, "UpdateCartItem", item);
    }

    /// <summary>
    /// Record rows with an empty CondimentName come from cart lines without condiments. They get
    /// zero height, and all other rows keep the list view's own sizing.
    /// </summary>
    public void OnCartItemQueryItemSize(QueryItemSizeEventArgs eventArgs)
    {
        if (eventArgs.ItemType == ItemType.Record && (eventArgs.DataItem as CartItemModel).CondimentName == string.Empty)
        {
            eventArgs.ItemSize = 0;
            eventArgs.Handled = true;
        }
    }

    /// <summary>
    /// Load shopping cart api and populate item in the list view
    /// </summary>
    /// <returns></returns>
    public async Task LoadShoppingCart(bool refresh = false)
    {
        var userId = 0;
        int.TryParse(Models.Settings.UserId, out userId);

        // A fresh service instance is used here rather than _shoppingService.
        ShoppingCartService shoppingCartService = new ShoppingCartService();
        var response = await shoppingCartService.GetShoppingCart(userId);

        if (CartItems == null)
        {
            CartItems = new ObservableCollection<CartItemModel>();
        }

        // A null or empty response leaves CartItems as it is. This method only adds rows and never
        // clears or updates existing ones.
        if (response != null && response.ShoppingCartItems != null && response.ShoppingCartItems.Count > 0)
        {
            var itemTotalAmount = decimal.Zero;
            foreach (var cartItem in response.ShoppingCartItems)
            {
                if (cartItem.Condiments != null && cartItem.Condiments.Count > 0)
                {
                    // Zero-priced condiments are left out of the line total here, but they still
                    // get their own rows below.
                    var condimentWithPrice = cartItem.Condiments.Where(x => x.Price != decimal.Zero).ToList(); 
                    decimal condimentQuantityPrice = 0;
                           
                    foreach (var cond in condimentWithPrice)
                    {
                        condimentQuantityPrice = condimentQuantityPrice + Convert.ToDecimal(cartItem.Quantity) * cond.Price;
                    }
                    // For quantity 2, price 3.00 and condiments priced 0.50 and 0, the condiment
                    // sum is 1.00 and the item total is 6.00 + 1.00 = 7.00. Each row of the line
                    // carries this same ItemTotal.
                    itemTotalAmount = Convert.ToDecimal(cartItem.Quantity) * cartItem.Price + condimentQuantityPrice;
                    foreach (var cond in cartItem.Condiments)
                    {
                        // The variable is reused here for this one condiment's quantity-scaled
                        // price, for example 2 × 0.50 = 1.00.
                        condimentQuantityPrice = Convert.ToDecimal(cartItem.Quantity) *cond.Price;
                        CartItemModel perCondiment = new CartItemModel
                        {
                            ID = cartItem.ID,
                            ProductId = cartItem.ProductId,
                            Description = cartItem.Description,
                            Price = cartItem.Price,
                            Quantity = cartItem.Quantity,
                            ItemTotal = itemTotalAmount,
                            CondimentGroupId = cond.CondimentGroupId,
                            CondimentName = cond.Description,
                            CondimentPrice = "$" + cond.Price.ToString("###,##0.00"),
                            CondimentTotalPrice = "$" + condimentQuantityPrice.ToString("###,##0.00")
                            
                        };
                        // Every row of the line gets a copy of the full condiment list, not just
                        // its own condiment.
                        foreach (var c in cartItem.Condiments)
                        {
                            perCondiment.Condiments.Add(new CondimentItemModel
                            {
                                CondimentGroupId = c.CondimentGroupId,
                                Description = c.Description,
                                CondimentID = c.CondimentID,
                                PLUID = c.PLUID,
                                Price = c.Price,
                                PriceExclTax = c.PriceExclTax,
                                PriceInclTax = c.PriceInclTax,
                                UID = c.UID,

                            });
                        }
                        // A row is skipped when the same cart line already has a condiment with
                        // this name, compared case-insensitively and trimmed, so repeated loads do
                        // not duplicate rows.
                        if (!CartItems.Any(x => x.ID == cartItem.ID && x.ProductId == cartItem.ProductId && x.CondimentName.ToLower().Trim() == cond.Description.ToLower().Trim()))
                        {
                            CartItems.Add(perCondiment);
                        }
                    }
                }
               
                else
                {
                    // Items without condiments are deduplicated by their cart line's ID, so a
                    // second cart line for the same product is added too.
                    if (!CartItems.Any(x => x.ID == cartItem.ID))
                    {
                        // Plain rows have empty condiment fields, so OnCartItemQueryItemSize
                        // collapses them, and the delete total adds no condiment price for them.
                        CartItems.Add(new CartItemModel
                        {
                            ID = cartItem.ID,
                            ProductId = cartItem.ProductId,
                            Description = cartItem.Description,
                            Price = cartItem.Price,
                            Quantity = cartItem.Quantity,
                            ItemTotal = Convert.ToDecimal(cartItem.Quantity) * cartItem.Price,
                            CondimentGroupId = string.Empty,
                            CondimentName = string.Empty,
                            CondimentPrice = string.Empty
                        });
                    }
                }
            }
        }
    }
}
