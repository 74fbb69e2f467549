using System.ComponentModel;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Server;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Calendar;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Picker;
using Syncfusion.Maui.TabView;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using Xunit;

namespace talreZa.Commerce.App.Tests;

/// <summary>
/// Xpress ordering (issue 8), driven from the tabbed page through the bound commands, against the back-end stand-in.
/// Each test logs in a fresh customer through the app and leaves the app logged out on the Home tab.
/// </summary>
[Collection("Phone")]
public class OrderTests(Phone phone)
{
    private static Page OrderPage => App.PageContents["OrderPage"];
    private static OrderViewModel Order => (OrderViewModel)OrderPage.BindingContext;
    private static MainPageViewModel Main => (MainPageViewModel)Phone.Tabs.GetVisualTreeDescendants().OfType<MainPage>().First().BindingContext;
    private static SfTabView TabView => Phone.Tabs.GetVisualTreeDescendants().OfType<SfTabView>().First();

    [Fact]
    public async Task OrderTabOpensTheOrderPageAboveTheTabsAndHomePopsIt()
    {
        await LogIn();
        await OpenOrderTab();
        Assert.Equal(["TabbedPage", "OrderPage"], await Phone.OnMain(() => OrderPage.Navigation.NavigationStack.Skip(1).Select(p => p.GetType().Name).ToList()));
        Assert.Equal("Home", Order.PrevCommandText);

        await Press("PrevButton");
        await Phone.Until(() => Phone.Shown is TabbedPage && TabView.SelectedIndex == 0, "Home tab");
        await LogOut();
    }

    [Fact]
    public async Task CatalogListsTheServersProductsOrTheClosedMessageAndATapOpensTheProduct()
    {
        await LogIn();
        await OpenOrderTab();
        var rows = await Phone.OnMain(() => Order.CatalogViewModel.Categories.Select(c => $"{c.CategoryName}: {c.ProductName} {c.Price}").ToList());
        Assert.Equal(["Coffee: Flat White $4.50", "Coffee: Long Black $4.00", "Breakfast: Eggs on Toast $12.00", "Breakfast: Banana Bread $6.00", "Cold Drinks: Orange Juice $5.00"], rows);
        var view = await Phone.OnMain(() => new CatalogView { BindingContext = new CatalogViewModel() });
        await await Phone.OnMain(() => ((CatalogViewModel)view.BindingContext).LoadCatalog());
        Assert.Same(((CatalogViewModel)view.BindingContext).Categories, view.GetVisualTreeDescendants().OfType<SfListView>().First().ItemsSource);

        await OpenProduct("Long Black");
        Assert.Equal(["Long Black Regular $4.00", "Long Black Large $5.00"], Order.ProductOrderViewModel.Items.Select(i => $"{i.Description} {i.PriceCaption}"));
        await Press("PrevButton");
        await Phone.Until(() => Order.CatalogViewModel.Active);

        await Press("PrevButton");
        await Phone.Until(() => Phone.Shown is TabbedPage);
        await Phone.OnMain(() => Settings.StoreClosed = true);
        try
        {
            await OpenOrderTab();
            Assert.True(Order.CatalogViewModel.IsCatalogHasNoItem && !Order.CatalogViewModel.IsDisplayCatalogList && !Order.ShowCartIcon);
        }
        finally
        {
            await Phone.OnMain(() => Settings.StoreClosed = false);
        }
        await LogOut();
    }

    [Fact]
    public async Task ProductOptionsAndQuantitySetTheItemTotalAndAddToCartFillsTheServersCart()
    {
        // The arrow buttons step back from no size chosen to the first; a tapped option keeps its UID.
        var picked = await Phone.OnMain(() =>
        {
            var model = new ProductOrderViewModel();
            model.Items.AddRange(new[] { "Regular", "Large" }.Select(size => new Item { Id = size, Description = size, CondimentGroups = [new CondimentGroup
                { CondimentGroupID = 1, Description = "Milk", Condiments = [new CondimentItem { CondimentID = "12", Description = "Skim", UID = "M-12" }] }] }));
            model.OnListViewLoaded(new SfListView { ItemsSource = model.Items });
            model.ScrollPreviousItem.Execute(null);
            model.CondimentTapCommand.Execute(new Syncfusion.Maui.ListView.ItemTappedEventArgs { DataItem = model.CondimentGroups[0] });
            return $"{model.SelectedItem.Description} {model.SelectedItem.SelectedCondiment[0].UID}";
        });
        Assert.Equal("Regular M-12", picked);

        await LogIn();
        await OpenOrderTab();
        await OpenProduct("Flat White");
        await Tap<ProductView>(0, o => ((Item)o).Description == "Flat White Large");
        Assert.Equal(["Milk", "Extras"], Order.ProductOrderViewModel.CondimentGroups.Select(g => g.Description).Distinct());
        await Press("NextButton");
        Assert.Equal("Cannot add item to the cart: - Milk", await Phone.OnMain(() => $"{Order.TitleWarning}: {Order.SubContentWarning}"));
        await Press("WarningOk");

        await Tap<ProductView>(1, o => ((CondimentGroupViewModel)o).CondimentDescription == "Oat milk");
        await Tap<ProductView>(1, o => ((CondimentGroupViewModel)o).CondimentDescription == "Extra shot");
        await Phone.OnMain(() => Order.ProductOrderViewModel.Quantity = 2);
        await Phone.Until(() => Order.LowerHeaderText == "$13.60", "item total");
        // With the store's server out of reach the item is not added: the person stays on it.
        await Offline(async () =>
        {
            await Press("NextButton");
            await Phone.Until(() => !Order.IsLoading, "add refused");
            await Task.Delay(1000);
        });
        Assert.True(Order.ProductOrderViewModel.Active && !Order.ShoppingCartViewModel.Active);
        await Press("NextButton");
        await Phone.Until(() => Order.ShoppingCartViewModel.Active, "cart");

        var line = (await Api("GetShoppingCart"))["Data"][0]["ShoppingCartItems"][0];
        Assert.Equal("Flat White Large x2: Oat milk, Extra shot", $"{line["Description"]} x{line["Quantity"]}: {string.Join(", ", line["Condiments"].AsArray().Select(c => c["Description"]))}");
        await Press("PrevButton");
        await Phone.Until(() => Order.CatalogViewModel.Active && Order.DisplayBadgeCatalog, "cart badge");
        Assert.Equal("1 $13.60", $"{Order.CatalogBadgeText} {Order.OrderTotalText}");

        // The same product with the same options once more reaches the server too.
        await AddToCart("Banana Bread");
        await AddToCart("Banana Bread");
        await Phone.Until(() => Order.LowerHeaderText == "$25.60", "two breads");
        await LogOut();
    }

    [Fact]
    public async Task CartListsItemsWithOptionsAndChangingOrRemovingOneUpdatesTheTotal()
    {
        await LogIn();
        await OpenOrderTab();
        await AddToCart("Flat White", "Skim");
        await AddToCart("Banana Bread");
        Assert.Equal("Total $10.50", $"{Order.TopHeaderText} {Order.LowerHeaderText}");
        Assert.Equal(["Flat White Regular x1 Skim $4.50", "Banana Bread x1  $6.00"], Order.ShoppingCartViewModel.CartItems.Select(c => $"{c.Description} x{c.Quantity} {c.CondimentName} ${c.ItemTotal:0.00}"));

        // Change: the bread's quantity goes to 3.
        await Tap<ShoppingCartView>(0, o => ((CartItemModel)o).Description == "Banana Bread");
        await Phone.Until(() => Order.NextCommandText == "Update", "update");
        await Phone.OnMain(() => Order.ProductOrderViewModel.Quantity = 3);
        await Press("NextButton");
        await Phone.Until(() => Order.ShoppingCartViewModel.Active && Order.LowerHeaderText == "$22.50", "changed total");

        // Cancelling a change asks first; Yes leaves the line out of the cart.
        await Tap<ShoppingCartView>(0, o => ((CartItemModel)o).Description == "Flat White Regular");
        await Phone.Until(() => Order.NextCommandText == "Update", "update");
        await Press("PrevButton");
        await Press("CancelRemoveCartItem");
        await Task.Delay(300);
        Assert.True(Order.ProductOrderViewModel.Active && !Order.ShoppingCartViewModel.Active);
        await Press("PrevButton");
        await Press("ConfirmRemoveCartItem");
        await Phone.Until(() => Order.OrderViewState == OrderViewState.CatalogView && !Order.IsBusy, "catalog");
        await Task.Delay(300);
        Assert.Equal("1", Order.CatalogBadgeText);

        // Remove: the delete button on the last line empties the cart.
        await Phone.OnMain(() => Order.LoadOrderCommand.Execute(null));
        await Phone.Until(() => Order.ShoppingCartViewModel.Active && Order.LowerHeaderText == "$18.00", "cart");
        await Phone.OnMain(() => Order.ShoppingCartViewModel.DeleteItemCommand.Execute(Order.ShoppingCartViewModel.CartItems[0].ID.ToString()));
        await Phone.Until(() => Order.LowerHeaderText == "$0.00" && Order.ShoppingCartViewModel.CartPreviewText == "There are no products in your cart.", "empty cart");
        Assert.Empty((await Api("GetShoppingCart"))["Data"][0]["ShoppingCartItems"].AsArray());

        // A line the server cannot remove is not opened for a change (it would be added twice), and the
        // cart read again on resume keeps it; with the server back the line opens on its own size.
        await Post("AddToCart", new { productId = "102", qty = 1, customerId = int.Parse(Settings.UserId), condiments = new[] { new { CondimentID = "12" } } });
        await Phone.OnMain(() => Order.LoadOrderCommand.Execute(null));
        await Phone.Until(() => Order.ShoppingCartViewModel.Active && Order.LowerHeaderText == "$5.50", "cart");
        await Offline(async () =>
        {
            await Tap<ShoppingCartView>(0, o => ((CartItemModel)o).Description == "Flat White Large");
            await Phone.Until(() => !Order.ShoppingCartViewModel.IsLoading, "removal refused");
            await Task.Delay(1000);
            Assert.True(Order.ShoppingCartViewModel.Active && Order.OrderViewState == OrderViewState.CartView);
            await await Phone.OnMain(() => Order.ReloadOrderPage(OrderViewState.CartView));
        });
        await Tap<ShoppingCartView>(0, o => ((CartItemModel)o).Description == "Flat White Large");
        await Phone.Until(() => Order.NextCommandText == "Update" && !Order.IsLoading, "update");
        Assert.Equal("Flat White Large 1", $"{Order.ProductOrderViewModel.SelectedItem.Description} {Order.ProductOrderViewModel.Items.Count(i => i.Selected)}");
        await LogOut();
    }

    [Fact]
    public async Task CheckoutShowsTheCartsTotalWithTwoLinesOfOneProduct()
    {
        await LogIn();
        var customer = int.Parse(Settings.UserId);
        await Post("AddToCart", new { productId = "101", qty = 2, customerId = customer, condiments = new[] { new { CondimentID = "12" } } });
        await Post("AddToCart", new { productId = "101", qty = 1, customerId = customer, condiments = new[] { new { CondimentID = "13" } } });
        await Post("AddToCart", new { productId = "301", qty = 1, customerId = customer, condiments = Array.Empty<object>() });
        await Post("AddToCart", new { productId = "301", qty = 1, customerId = customer, condiments = Array.Empty<object>() });
        await OpenOrderTab();
        await Phone.OnMain(() => Order.LoadOrderCommand.Execute(null));
        await Phone.Until(() => Order.ShoppingCartViewModel.Active && Order.LowerHeaderText == "$24.30", "cart");
        await Checkout();
        Assert.Equal("$24.30", Order.LowerHeaderText);
        await LogOut();
    }

    [Fact]
    public async Task CheckoutPlacesTheOrderForTheChosenPickupSlotAndRecurrence()
    {
        await LogIn();
        await OpenOrderTab();
        await AddToCart("Orange Juice");
        await Checkout();
        await Phone.OnMain(() =>
        {
            var view = OrderPage.GetVisualTreeDescendants().OfType<CheckoutView>().First();
            var time = view.GetVisualTreeDescendants().OfType<SfPicker>().First();
            var date = view.GetVisualTreeDescendants().OfType<SfCalendar>().First();
            Order.CheckoutViewModel.DatePickupCommand.Execute(time);
            date.SelectedDate = DateTime.Today.AddDays(3);
            date.AcceptCommand.Execute(null);
            Order.CheckoutViewModel.TimePickupCommand.Execute(time);
            time.Columns[0].SelectedIndex = 3;
            time.Columns[1].SelectedIndex = 2;
            view.GetVisualTreeDescendants().OfType<SfSegmentedControl>().First().SelectedIndex = 1;
        });
        Assert.Equal("10:45 AM", Order.CheckoutViewModel.SelectedTimeString);
        Assert.True(Order.CheckoutViewModel.EnableRecurringOrder && Order.CheckoutViewModel.RecurringOrder);

        await Press("NextButton");
        await Phone.Until(() => Order.OrderViewState == OrderViewState.CheckoutViewOnCancelPayment, "back from payment");
        var shipping = (await Api("GetIncompleteOrder"))["Data"][0]["ShippingOption"];
        Assert.Equal($"{DateTime.Today.AddDays(3):yyyy-MM-dd}T10:45:00 true", $"{shipping["PickupDate"]} {shipping["IsRecurring"]}");
        await LogOut();
    }

    [Fact]
    public async Task PaymentUnpaidReturnsToCheckoutAndPaidShowsTheSuccessMessageWithTheCartCleared()
    {
        await LogIn();
        await OpenOrderTab();
        await AddToCart("Eggs on Toast", "Bacon");
        await Checkout();
        await Press("NextButton");
        await Phone.Until(() => Order.OrderViewState == OrderViewState.CheckoutViewOnCancelPayment && Order.PrevCommandText == "Cancel", "unpaid");
        Assert.True(Order.CheckoutViewModel.Active && Order.NextCommandText == "Payment");

        await PayNextOrder(() => Press("NextButton"));
        Assert.Equal("Payment Completed: <p>Thank you, your payment has been received.</p>", $"{Order.TitleWarning}: {Order.ContentWarning}");
        Assert.Empty((await Api("GetIncompleteOrder"))["Data"].AsArray());
        Assert.Empty((await Api("GetShoppingCart"))["Data"][0]["ShoppingCartItems"].AsArray());
        Assert.False(Order.ShowCartIcon || Order.HasShoppingCart || Order.HasPendingOrder);
        await Press("WarningOk");
        await LogOut();
    }

    [Fact]
    public async Task APendingOrderShowsOnReturnAndIsCancelledAfterConfirming()
    {
        await LogIn();
        await OpenOrderTab();
        await AddToCart("Banana Bread");
        await Checkout();
        await Press("NextButton");
        await Phone.Until(() => Order.OrderViewState == OrderViewState.CheckoutViewOnCancelPayment, "unpaid");
        await Back();
        await Phone.Until(() => Phone.Shown is TabbedPage);

        await OpenOrderTab();
        Assert.Equal("1 $6.00", $"{Order.CatalogBadgeText} {Order.OrderTotalText}");
        Assert.True(Order.DisplayBadgeCatalog && Order.HasPendingOrder);
        await Phone.OnMain(() => Order.LoadOrderCommand.Execute(null));
        await Phone.Until(() => Order.OrderViewState == OrderViewState.CheckoutViewOnPendingOrder && !Order.IsLoading, "pending order");
        Assert.Equal("Cancel Payment $6.00", $"{Order.PrevCommandText} {Order.NextCommandText} {Order.LowerHeaderText}");
        // With the store's server out of reach, Payment ends its loading and stays on checkout.
        await Offline(async () =>
        {
            await Press("NextButton");
            await Phone.Until(() => !Order.IsLoading && !Order.IsBusy, "payment refused");
        });
        Assert.True(Order.CheckoutViewModel.Active);

        await Press("PrevButton");
        Assert.Equal("Cancel Order", Order.TitleWarning);
        await Press("ConfirmationNo");
        Assert.True(Order.CheckoutViewModel.Active);
        await Press("PrevButton");
        await Press("ConfirmationYes");
        await Phone.Until(() => Order.TitleWarning == "Success to Cancel Order" && Order.CatalogViewModel.Active && !Order.IsBusy, "cancelled");
        Assert.Empty((await Api("GetIncompleteOrder"))["Data"].AsArray());
        Assert.False(Order.DisplayBadgeCatalog);
        await Press("WarningOk");
        await LogOut();
    }

    [Fact]
    public async Task AnExpiredSessionLogsTheUserOutFromTheOrderPageAndOnResume()
    {
        // From the order page: the cart answers Forbidden at checkout.
        var mobile = await LogIn();
        await OpenOrderTab();
        await AddToCart("Banana Bread");
        await Api("../Loyalty/ForceLogout");
        await ExpectForcedLogout(() => Press("NextButton"));

        // On resume.
        await LogIn(mobile);
        await Api("../Loyalty/ForceLogout");
        await ExpectForcedLogout(() => Phone.OnMain(() => { ((IWindow)Application.Current.Windows[0]).Stopped(); ((IWindow)Application.Current.Windows[0]).Resumed(); }));

        await LogOut();
    }

    [Fact]
    public async Task PickupSlotsFollowTradingHoursIncrementAndLeadTime()
    {
        // Store: 7:00-20:00 (the last slot before closing), 15-minute increments, 15 minutes' lead time (the stand-in's seed).
        await Phone.Until(() => Settings.PickupTimeIncrement > 0, "store settings");
        string Slots(string now)
        {
            var model = new CheckoutViewModel { ShippingOption = new ShippingOption { ServerCurrentTime = now, StoreOpenDays = new StoreOpenDays { Monday = true, Tuesday = true } } };
            model.SetPickup().Wait();
            model.SetPickupTime().Wait();
            return $"{model.ShippingOption.PickupDate:dd HH:mm} {model.SelectedTimeString} [{string.Join(",", model.InitialAvailableHours)}] [{string.Join(",", model.InitialAvailableMinute)}]";
        }
        var slots = await Phone.OnMain(() => new[] { "14/12/2026 10:07", "14/12/2026 5:50", "14/12/2026 20:40", "14/12/2026 19:45", "14/12/2026 10:40" }.Select(Slots).ToList());
        Assert.Equal("14 10:30 10:30 AM [10,11,12,13,14,15,16,17,18,19] [30,45]", slots[0]);
        Assert.Equal("14 07:15 07:15 AM [07,08,09,10,11,12,13,14,15,16,17,18,19] [15,30,45]", slots[1]);
        Assert.Equal("15 07:15 07:15 AM [07,08,09,10,11,12,13,14,15,16,17,18,19] [15,30,45]", slots[2]);
        // The lead time takes 19:45 to closing time: the next day.
        Assert.Equal("15 07:15 07:15 AM [07,08,09,10,11,12,13,14,15,16,17,18,19] [15,30,45]", slots[3]);
        Assert.Equal("14 11:00 11:00 AM [11,12,13,14,15,16,17,18,19] [00,15,30,45]", slots[4]);

        // A break from 9:00 to 10:00 is left out of today's hours, and no default pickup lands in it.
        await Phone.OnMain(() => (Settings.ExcludeTradingTimeFrom, Settings.ExcludeTradingTimeTo) = ("9:00", "10:00"));
        try
        {
            Assert.Equal(["14 07:45 07:45 AM [07,08,10,11,12,13,14,15,16,17,18,19] [45]", "14 10:15 10:00 AM [10,11,12,13,14,15,16,17,18,19] [00,15,30,45]"],
                await Phone.OnMain(() => new[] { "14/12/2026 7:30", "14/12/2026 8:40" }.Select(Slots).ToList()));
        }
        finally
        {
            await Phone.OnMain(() => (Settings.ExcludeTradingTimeFrom, Settings.ExcludeTradingTimeTo) = ("", ""));
        }
    }

    [Fact]
    public async Task CartTotalsCountQuantityTimesPriceAndChargedOptions()
    {
        await LogIn();
        var customer = int.Parse(Settings.UserId);
        await Post("AddToCart", new { productId = "101", qty = 2, customerId = customer, condiments = new[] { new { CondimentID = "13" }, new { CondimentID = "21" } } });
        var cart = await Post("AddToCart", new { productId = "211", qty = 1, customerId = customer, condiments = Array.Empty<object>() });

        var model = await Phone.OnMain(() => new ShoppingCartViewModel());
        await await Phone.OnMain(() => model.LoadShoppingCart());
        Assert.Equal(["Oat milk $1.60 $11.60", "Extra shot $1.00 $11.60", "  $6.00"], model.CartItems.Select(c => $"{c.CondimentName} {c.CondimentTotalPrice} ${c.ItemTotal:0.00}"));
        decimal total = -1;
        MessagingCenter.Subscribe<ShoppingCartViewModel, decimal>(this, "UpdateItemTotalAfterRemoveItem", (_, value) => total = value, model);
        await await Phone.OnMain(() => model.ExecuteDeleteItemCommand(cart["Data"][0]["ShoppingCartItems"][1]["ID"].ToString()));
        Assert.Equal(11.60m, total);
        await LogOut();
    }

    [Fact]
    public async Task PaymentPageUrlsAreReadAsTheirOutcomes()
    {
        var order = Guid.NewGuid();
        var outcomes = await Phone.OnMain(() =>
        {
            var model = new PaymentViewModel { OrderGuid = order };
            var heard = new List<string>();
            foreach (var name in new[] { "PaymentCompleted", "PaymentConfirmed", "PaymentFailed", "PaymentNotCompleted", "PaymentCancelled" })
                MessagingCenter.Subscribe<PaymentViewModel, Guid>(heard, name, (_, g) => heard.Add(name), model);
            MessagingCenter.Subscribe<PaymentViewModel, string>(heard, "PaymentFailedWithSpecificMessage", (_, m) => heard.Add(m), model);
            var web = (IWebView)new PaymentView { BindingContext = model }.GetVisualTreeDescendants().OfType<WebView>().First();
            return new[] { "http://localhost/PaymentComplete?isMobileApp=True&AccessCode=A1", "http://x/PaymentCompleteMobile?id=1&error=1", "http://x/PaymentCompleteMobile?id=1",
                "http://x/Plugins/eWayRapid/CancelPayment", "http://x/Result?message=Card%20declined", "about:page", "http://x/Plugins/eWayRapid/Payment?id=1" }
                .Select(url => { heard.Clear(); return $"{web.Navigating(WebNavigationEvent.NewPage, url)} {string.Join(",", heard)}"; })
                .ToList().Append(model.PaymentUrl);
        });
        Assert.Equal(["True PaymentCompleted", "True PaymentFailed", "True PaymentConfirmed", "True PaymentCancelled", "True Card%20declined", "True PaymentNotCompleted", "False ",
            $"{App.BaseAPIServiceUrl}/PaymentComplete?isMobileApp=true&id={order}&AccessCode=A1"], outcomes);

        // The order page heard them too: it is left on its catalog with no message open.
        await Phone.Until(() => !Order.IsBusy);
        await Phone.OnMain(() => Order.CloseWarningAddToCart.Execute(null));
    }

    #region The user's steps
    private async Task<string> LogIn(string mobile = null)
    {
        if (mobile == null)
        {
            mobile = "04" + Random.Shared.Next(10000000, 99999999);
            using var http = new HttpClient { BaseAddress = new Uri(phone.Server.Urls.First()) };
            (await http.PostAsJsonAsync("/Plugins/Loyalty/Registration", new { FirstName = "Olive", LastName = "Order", Phone = mobile, Email = "olive@example.com" })).EnsureSuccessStatusCode();
        }
        await Phone.OnMain(() =>
        {
            Main.HomeViewModel.ExistingCustomerCommand.Execute(null);
            (Main.LoginViewModel.FirstName, Main.LoginViewModel.LastName, Main.LoginViewModel.MobileNumber) = ("Olive", "Order", mobile);
            Main.LoginViewModel.SubmitCommand.Execute(null);
        });
        await Phone.Until(() => Main.AccessCodeViewModel.Active, "PIN page");
        await Phone.OnMain(() =>
        {
            Main.AccessCodeViewModel.PINNumber = StoreServer.SmsTo(phone.Server, mobile).Last().Split(' ').Last();
            Main.AccessCodeViewModel.Submit.Execute(null);
        });
        await Phone.Until(() => Settings.IsLoggedIn && Main.CustomerViewModel.Active && !Main.CustomerViewModel.IsLoading, "logged in");
        return mobile;
    }

    /// <summary>Back, only while the order page shows: on the Home tab it would ask to close the app.</summary>
    private static Task Back() => Phone.OnMain(() => { if (Phone.Shown is OrderPage) Application.Current.MainPage.SendBackButtonPressed(); });

    private static async Task LogOut()
    {
        await Back();
        await Phone.Until(() => Phone.Shown is TabbedPage);
        if (Settings.IsLoggedIn)
            await Phone.OnMain(() => ((SettingsViewModel)Phone.Tabs.GetVisualTreeDescendants().OfType<SettingsView>().First().BindingContext).ForceLogoutCommand.Execute(null));
        await Phone.Until(() => !Settings.IsLoggedIn);
        await Phone.OnMain(() => TabView.SendTabItemTapped(0));
        await Phone.Until(() => Main.HomeViewModel.Active, "logged-out Home");
    }

    private const string Expired = "[alert] Login Required: Your session has expired. Please re-login.";

    /// <summary>The action ends the session; the test goes on once the app is quiet again, since the card (on the Home
    /// tab and in its copy on the settings page) finds the session ended a little later too.</summary>
    private static async Task ExpectForcedLogout(Func<Task> act)
    {
        var shown = await Printed(async () =>
        {
            await act();
            await Phone.Until(() => !Settings.IsLoggedIn && Phone.Shown is TabbedPage && Main.HomeViewModel.Active, "logged out");
        }, quiet: true);
        Assert.Contains(Expired, shown);
    }

    /// <summary>What the phone prints while the steps run, alerts included.</summary>
    private static async Task<string> Printed(Func<Task> steps, bool quiet = false)
    {
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(screen));
        try
        {
            await steps();
            // Quiet: nothing more printed (alerts, the server's requests) for two seconds.
            for (var seen = ""; quiet && seen != screen.ToString(); await Task.Delay(2000))
                seen = screen.ToString();
        }
        finally
        {
            Console.SetOut(console);
        }
        return screen.ToString();
    }

    private static async Task OpenOrderTab()
    {
        var shown = await Phone.OnMain(() => Order.CatalogViewModel.Categories);
        await Phone.OnMain(() => TabView.SendTabItemTapped(1));
        await Phone.Until(() => Phone.Shown is OrderPage && Order.CatalogViewModel.Categories != shown, "catalog");
        await Task.Delay(300);
        await Phone.Until(() => !Order.IsBusy && Order.OrderViewState == OrderViewState.CatalogView && Order.PrevCommandText == "Home", "catalog state");
    }

    private static async Task OpenProduct(string name)
    {
        await Tap<CatalogView>(0, o => ((CategoryViewModel)o).ProductName == name);
        await Phone.Until(() => Order.ProductOrderViewModel.Active && Order.ProductOrderViewModel.SelectedItem?.Description.StartsWith(name) == true && !Order.IsLoading, name);
    }

    private static async Task AddToCart(string product, string option = null)
    {
        if (Order.ShoppingCartViewModel.Active)
        {
            await Press("PrevButton");
            await Phone.Until(() => Order.CatalogViewModel.Active && !Order.IsBusy, "catalog");
        }
        await OpenProduct(product);
        if (option != null)
            await Tap<ProductView>(1, o => ((CondimentGroupViewModel)o).CondimentDescription == option);
        await Press("NextButton");
        await Phone.Until(() => Order.ShoppingCartViewModel.Active && Order.ShoppingCartViewModel.CartItems.Any(c => c.Description.StartsWith(product)) && !Order.IsLoading, "cart with " + product);
    }

    private static async Task Checkout()
    {
        await Press("NextButton");
        await Phone.Until(() => Order.CheckoutViewModel.Active && Order.NextCommandText == "Payment", "checkout");
    }

    /// <summary>The billing service takes the payment as the payment page opens (the test's own call marks the order paid).</summary>
    private async Task PayNextOrder(Func<Task> openPaymentPage)
    {
        PropertyChangedEventHandler pay = (_, e) =>
        {
            if (e.PropertyName == nameof(PaymentViewModel.PaymentUrl) && Order.PaymentViewModel.PaymentUrl.Contains("eWayRapid"))
                StoreServer.MarkPaid(phone.Server, Order.PaymentViewModel.OrderGuid);
        };
        await Phone.OnMain(() => Order.PaymentViewModel.PropertyChanged += pay);
        try
        {
            await openPaymentPage();
            await Phone.Until(() => Order.TitleWarning == "Payment Completed" && Order.CatalogViewModel.Active && !Order.IsBusy, "paid");
        }
        finally
        {
            await Phone.OnMain(() => Order.PaymentViewModel.PropertyChanged -= pay);
        }
    }

    private static Task Tap<TView>(int list, Func<object, bool> which) where TView : Element => Phone.OnMain(() =>
    {
        var view = OrderPage.GetVisualTreeDescendants().OfType<TView>().First().GetVisualTreeDescendants().OfType<SfListView>().ElementAt(list);
        view.SendItemTapped(view.ItemsSource.Cast<object>().First(which));
    });

    private static Task Press(string button) => Phone.OnMain(() => OrderPage.GetVisualTreeDescendants().OfType<SfButton>().First(b => b.AutomationId == button && b.IsVisible).SendClicked());

    /// <summary>The server's own answer for the logged-in customer, e.g. "GetShoppingCart" or "../Loyalty/ForceLogout".</summary>
    private async Task<JsonNode> Api(string call)
    {
        using var http = new HttpClient { BaseAddress = new Uri(phone.Server.Urls.First() + "/Plugins/Xpress/") };
        return JsonNode.Parse(await http.GetStringAsync($"{call}?customerId={Settings.UserId}"));
    }

    /// <summary>The steps run while the store's server cannot be reached: the phone's saved address points nowhere.</summary>
    private static async Task Offline(Func<Task> steps)
    {
        var address = await Phone.OnMain(() => Settings.BaseAPIServiceUrl);
        await Phone.OnMain(() => Settings.BaseAPIServiceUrl = "http://127.0.0.1:9");
        try
        {
            await steps();
        }
        finally
        {
            await Phone.OnMain(() => Settings.BaseAPIServiceUrl = address);
        }
    }

    private async Task<JsonNode> Post(string call, object body)
    {
        using var http = new HttpClient { BaseAddress = new Uri(phone.Server.Urls.First() + "/Plugins/Xpress/") };
        return JsonNode.Parse(await (await http.PostAsJsonAsync(call, body)).Content.ReadAsStringAsync());
    }
    #endregion
}
