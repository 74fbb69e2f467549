/*
 * Runs the ordering page as a series of steps (catalog, product detail, cart, checkout, payment),
 * each backed by a child view model whose Active flag that step turns on and the others off. The
 * current step lives in OrderViewState. SetViewState stores it and then rewrites the header texts,
 * stage flags and button visibility, and the Prev and Next commands read it back to pick their
 * action. Messages from the child view models, such as a product picked, a total changed or a
 * payment outcome, move the page to another step. Cart and pending-order data come from the
 * shopping cart service, and ReloadCartIcon copies them onto the view model bound to the
 * registered order page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.ListView;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace talreZa.Commerce.App.ViewModels
{
    /// <summary>
    /// Serves as the page's binding context. ReloadCartIcon writes cart data to whichever
    /// OrderViewModel is bound to the "OrderPage" entry of App.PageContents, which need not be this
    /// instance. NavigateToHome reaches the home page through the "MainPage" entry.
    /// </summary>
    public class OrderViewModel : BaseViewModel
    {
        #region Members
        /// <summary>
        /// Button and header captions. SetViewStateSafe rewrites the two command captions on each
        /// step. The header texts are set by the load methods and message handlers, most often as a
        /// "$" amount.
        /// </summary>
        private string _prevCommandText = String.Empty;
        private string _nextCommandText = String.Empty;
        private string _topHeaderText = String.Empty;
        private string _lowerHeaderText = String.Empty;
        /// <summary>
        /// Stage flags bound by the page. Each state that SetViewStateSafe handles turns exactly
        /// one of catalog, order, cart and checkout on.
        /// </summary>
        private bool _catalogStage = false;
        private bool _cartStage = false;
        private bool _orderStage = false;
        private bool _orderOptionStage = false;
        private bool _checkoutStage = false;
        /// <summary>
        /// Whether the Prev and Next buttons are usable. SetViewStateSafe sets these first and then
        /// copies them into the visibility flags of the buttons shown in that state.
        /// </summary>
        private bool _allowPrevCommand = false;
        private bool _allowNextCommand = false;
        /// <summary>
        /// These decide which badge the catalog shows. When both are true, the cart branch in
        /// SetViewStateSafe wins and the pending order is not shown.
        /// </summary>
        private bool _hasPendingOrder = false;
        private bool _hasShoppingCart = false;
        /// <summary>
        /// Shared warning and confirmation dialog. DisplayWarning opens it, the title and content
        /// fields fill it, and the Sub fields carry a second block such as the list of missing
        /// condiment groups.
        /// </summary>
        private bool _displayWarning = false;
        private bool _showCartIcon = false;
        private bool _nonPaymentStage = false;
        private string _titleWarning = String.Empty;
        private string _subTitleWarning = String.Empty;
        private string _contentWarning = String.Empty;
        private string _subContentWarning = String.Empty;
        private int _orderId = 0;
        /// <summary>
        /// Sent with every cart and order service call. It stays 0 when the saved user id is
        /// missing or not a number.
        /// </summary>
        private int _customerId = 0;
        /// <summary>
        /// Totals and counts kept as display text, for example a cart total exactly as the service
        /// returned it and item counts made with ToString.
        /// </summary>
        private string _orderTotalText = String.Empty;
        private string _numberOfCartItems = String.Empty;
        private string _numberOfIncompleteOrders = String.Empty;
        private string _incompleteOrderTotal = String.Empty;
        private string _shoppingCartTotal = String.Empty;
        /// <summary>
        /// 80 on every non-payment step and 0 while the payment view is active.
        /// </summary>
        private int _headerHeight;
        private bool _displayBadgeCatalog = false;
        /// <summary>
        /// Top safe-area inset from the platform, copied once in InitializeModels.
        /// </summary>
        public int _safeAreaTop;
        private string _catalogBadgeText = String.Empty;
        /// <summary>
        /// Teal while the badge counts cart items, orange while it counts pending orders.
        /// </summary>
        private Color _catalogBadgeColor = Colors.Transparent;
        private bool _displayRemoveCartItemConfirmation = false;
        /// <summary>
        /// Set when the Next command submits an order. ReloadOrderPage reads it to decide whether
        /// to run checkout again or go back to the catalog.
        /// </summary>
        private bool _isOrderSubmitted = false;
        private bool _confirmationStyle = false;
        private bool _warningStyle = false;
        /// <summary>
        /// Parameter bound to the confirmation dialog's Yes button. ExecutePrevCommand sets it to
        /// "CancelOrder", the only value ConfirmationYes acts on.
        /// </summary>
        private object _commandParam = null;
        /// <summary>
        /// HTML body for the dialog's web content. HtmlEnable and CommonLabelEnable are always set
        /// as an opposite pair, so exactly one of the web content and the plain label is enabled.
        /// </summary>
        private string _htmlContent;
        private bool _htmlEnable;
        private bool _commonLabelEnable;
        /// <summary>
        /// Last cart loaded for this page. ExecuteLoadOrderCommand opens the cart when this is set
        /// and falls back to the pending Order otherwise.
        /// </summary>
        private ShoppingCart _cart;
        /// <summary>
        /// Container and list supplied by the page. LoadShoppingCartViewState swaps a fresh
        /// ShoppingCartView into CartView when a reload is requested.
        /// </summary>
        private ContentView _cartView;
        private SfListView _cartListView;

        /// <summary>
        /// Child view models, one per step, created in InitializeModels.
        /// </summary>
        private CatalogViewModel _catalogViewModel;
        private ProductOrderViewModel _productOrderViewModel;
        private ShoppingCartViewModel _shoppingCartViewModel;
        private CheckoutViewModel _checkoutViewModel;
        private PaymentViewModel _paymentViewModel;
        /// <summary>
        /// _shoppingCartService is first resolved in the constructor and then replaced in
        /// InitializeServices. ReloadCartIcon and LoadCheckoutViewState resolve their own
        /// ShoppingCartService instead of using this field.
        /// </summary>
        private IShoppingCartService _shoppingCartService;
        private ISettingsService _settingService;
        /// <summary>
        /// The pending order, set by ReloadCartIcon or by a successful ProceedOrder. Its guid
        /// identifies the order to cancel, resume and pay.
        /// </summary>
        private Order _order;
        #endregion

        #region Container
        /// <summary>
        /// Visibility of each header button. For each state it handles, SetViewStateSafe hides the
        /// buttons it doesn't use before showing the rest.
        /// </summary>
        private bool _isHomeVisible;
        private bool _isMenuVisible;
        private bool _isCancelVisible;
        private bool _isCartVisible;
        private bool _isAddToCartVisible;
        private bool _isCheckoutVisible;
        private bool _isPaymentVisible;
        #endregion

        #region Constructor
        /// <summary>
        /// The children are created before SubscribeMessaging, so every handler finds them set.
        /// InitializeServices runs last, so _shoppingCartService ends up holding the
        /// ShoppingCartService constructed there, not the one resolved here.
        /// </summary>
        public OrderViewModel()
        {
            _settingService = ServiceHelper.GetService<ISettingsService>();
            _shoppingCartService = ServiceHelper.GetService<IShoppingCartService>();
            InitializeCommands();
            InitializeModels();
            SubscribeMessaging();
            InitializeServices();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Bound to the header buttons and the dialogs' buttons, and all created in
        /// InitializeCommands.
        /// </summary>
        public ICommand PrevCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand CloseWarningAddToCart { get; set; }
        public ICommand LoadOrderCommand { get; set; }
        public ICommand ConfirmRemoveCartItem { get; set; }
        public ICommand CancelRemoveCartItem { get; set; }
        public ICommand ConfirmationYes { get; set; }
        public ICommand ConfirmationNo { get; set; }

        /// <summary>
        /// Prev, Next and LoadOrder hand off to the Execute methods below, which branch on
        /// OrderViewState. The remaining commands close or answer the two dialogs.
        /// </summary>
        void InitializeCommands()
        {
            PrevCommand = new Command(async () => await ExecutePrevCommand());
            NextCommand = new Command(async () => await ExecuteNextCommand());
            LoadOrderCommand = new Command(async () => await ExecuteLoadOrderCommand());
            CloseWarningAddToCart = new Command(() => DisplayWarning = false);
            CancelRemoveCartItem = new Command(() => DisplayRemoveCartItemConfirmation = false);
            // Leaves the item-update step for the catalog. It drops the product selection, clears
            // the header amount and closes the remove dialog. It then refreshes the badge data
            // before LoadCatalogViewState reads it.
            ConfirmRemoveCartItem = new Command(async () =>
            {
                this.CatalogViewModel.Active = true;
                this.ProductOrderViewModel.SelectedItem = null;
                this.ProductOrderViewModel.Active = false;
                LowerHeaderText = "";
                DisplayRemoveCartItemConfirmation = false;
                await ReloadCartIcon();
                await LoadCatalogViewState();
            });
            ConfirmationNo = new Command(() => DisplayWarning = false);
            // The command parameter is the dialog's CommandParam. The dialog is closed and its sub
            // texts are cleared first, whatever the parameter is. Only "CancelOrder" goes any
            // further.
            ConfirmationYes = new Command(async (commandType) =>
            {
                DisplayWarning = false;
                SubTitleWarning = String.Empty;
                SubContentWarning = String.Empty;
                if (commandType.ToString() == "CancelOrder")
                {
                    // Cancels the pending order identified by Order's guid for the current
                    // customer.
                    DataResult<Order> result = await _shoppingCartService.CancelOrder(CustomerId, Order.OrderGuid);

                    // A null result or empty Data shows no dialog, and the page still returns to
                    // the catalog below.
                    if (result != null)
                    {
                        if (result.Data != null && result.Data.Count > 0)
                        {
                            var order = result.Data.First();
                            // The service reports a refusal through the order's Errors list. A
                            // null or empty list counts as a cancelled order.
                            if (order.Errors != null && order.Errors.Count > 0)
                            {
                                //
                                // Failed cancelled order
                                //
                                TitleWarning = "Failed to Cancel Order";
                                // Errors are joined one per line, so ["Paid", "Locked"] becomes
                                // "Paid\r\nLocked".
                                ContentWarning = "Your Order cannot be cancelled. Message: " + string.Join("\r\n", order.Errors);
                                // Warning style with the plain label makes the dialog a notice
                                // rather than a yes/no question.
                                WarningStyle = true; ConfirmationStyle = false;
                                DisplayWarning = true;
                                CommonLabelEnable = true;
                                HtmlEnable = false;
                            }
                            else
                            {
                                //
                                // Cancelled order
                                //
                                TitleWarning = "Success to Cancel Order";
                                ContentWarning = "Your Order has been cancelled.";
                                WarningStyle = true; ConfirmationStyle = false;
                                DisplayWarning = true;
                                CommonLabelEnable = true;
                                HtmlEnable = false;

                            }
                        }
                    }
                    // Runs whatever the cancel outcome was, so the page ends on the catalog with
                    // refreshed badge data.
                    this.CatalogViewModel.Active = true;
                    this.CheckoutViewModel.Active = false;
                    LowerHeaderText = "";
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                }
            });
        }

        /// <summary>
        /// Creates the child view models and reads the saved user id. A missing or non-numeric id
        /// leaves CustomerId at 0, which stops the ProductChange handler from recomputing totals.
        /// </summary>
        void InitializeModels()
        {
            this.CatalogViewModel = new CatalogViewModel();
            this.ProductOrderViewModel = new ProductOrderViewModel();
            this.ShoppingCartViewModel = new ShoppingCartViewModel();
            this.CheckoutViewModel = new CheckoutViewModel();
            this.PaymentViewModel = new PaymentViewModel();

            int customerId = 0;
            int.TryParse(talreZa.Commerce.App.Models.Settings.UserId, out customerId);
            if (customerId != 0)
                CustomerId = customerId;

            // Starts outside the payment step with the 80-unit header. The payment step later sets
            // NonPaymentStage to false and the height to 0.
            NonPaymentStage = true;

            // The platform service comes from DependencyService. Its top inset is rounded to an
            // int by Convert.ToInt32, so 47.6 becomes 48.
            var iPlatform = DependencyService.Get<IPlatformMethods>();
            var safeArea = iPlatform.GetSafeAreaInset();
            SafeAreaTop = Convert.ToInt32(safeArea.Top);
            HeaderHeight = 80;
        }

        /// <summary>
        /// Runs last in the constructor, so this instance's cart calls go to this newly constructed
        /// ShoppingCartService.
        /// </summary>
        void InitializeServices()
        {
            _shoppingCartService = new ShoppingCartService();
        }

        /// <summary>
        /// Offers "Add To Cart" and enables Next once a product is picked. A cleared selection
        /// leaves the caption and Next as they were.
        /// </summary>
        void ProductOrderViewModel_SelectedItemChange(object sender, EventArgs e)
        {
            if (this.ProductOrderViewModel.SelectedItem != null)
            {
                NextCommandText = "Add To Cart";
                AllowNextCommand = true;
            }
        }

        //
        // Constant Messaging Initialization
        //
        void SubscribeMessaging()
        {
            #region Catalog Messaging
            // The catalog sends the chosen product id as a string. It is wrapped in an Item with
            // only Id set, so LoadProductViewState runs in add mode and pre-selects the SKU whose
            // id matches.
            MessagingCenter.Subscribe<CatalogViewModel, string>(this, "SelectItem", async (sender, arg) =>
            {
                Item item = new Item() { Id = arg };

                await LoadProductViewState(item);
            });
            #endregion

            #region Product Messaging
            // Recomputes the header amount after the product view changes its selection, quantity
            // or condiments. Nothing happens while logged out or while CustomerId is 0.
            MessagingCenter.Subscribe<ProductOrderViewModel, string>(this, "ProductChange", async (sender, arg) =>
            {
                if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                    return;

                if (CustomerId != 0)
                {
                    if (this.ProductOrderViewModel.SelectedItem != null)
                    {
                        // A selection switches to the state whose Next button adds to the cart. No
                        // selection returns to the plain product state and shows $0.00.
                        await SetViewState(OrderViewState.OrderViewSelected);

                        decimal itemQtyTotal = 0;
                        decimal condimentTotal = 0;

                        // Condiment prices are per unit. They are added to the base price before
                        // multiplying by quantity.
                        if (this.ProductOrderViewModel.SelectedItem.SelectedCondiment != null
                            && this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Count > 0)
                        {
                            condimentTotal = this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Sum(x => x.Price);
                        }

                        // For example, quantity 2, price 5.00 and condiments 1.50 and 0.50 give 2
                        // × (5.00 + 2.00) = 14.00.
                        itemQtyTotal = this.ProductOrderViewModel.SelectedItem.Quantity *
                            (this.ProductOrderViewModel.SelectedItem.Price + condimentTotal);

                        // The "###,##0.00" format groups thousands and keeps two decimals, so
                        // 1234.5 shows as "$1,234.50" and 0 as "$0.00".
                        LowerHeaderText = "$" + itemQtyTotal.ToString("###,##0.00");

                    }
                    else
                    {
                        await SetViewState(OrderViewState.OrderView);
                        LowerHeaderText = "$0.00";
                    }
                }
            });

            // The product view sends a finished total, which is shown as it arrives.
            MessagingCenter.Subscribe<ProductOrderViewModel, decimal>(this, "UpdateItemTotal", (sender, arg) =>
            {
                LowerHeaderText = "$" + arg.ToString("###,##0.00");
            });

            // Shows the total the cart view sends after one of its lines is removed.
            MessagingCenter.Subscribe<ShoppingCartViewModel, decimal>(this, "UpdateItemTotalAfterRemoveItem", async (sender, arg) =>
            {
                LowerHeaderText = "$" + arg.ToString("###,##0.00");
                // A line taken out to be changed (ReloadCart false) opens in the product view instead.
                if (this.ShoppingCartViewModel.ReloadCart)
                    await LoadShoppingCartViewState();
            });
            #endregion

            #region Payment Messaging
            MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentCompleted", (sender, arg) =>
            {
                // Nothing to do here: the web view loads the completion page from PaymentUrl through
                // its binding, and that page's outcome arrives as "PaymentConfirmed" or "PaymentFailed".
            });

            // A confirmed payment closes the payment step, restores the normal header and clears
            // the pending-order badge. It then shows the outcome and returns to the catalog.
            MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentConfirmed", async (sender, arg) =>
            {
                this.PaymentViewModel.Active = false;
                this.CatalogViewModel.Active = true;
                TopHeaderText = "Menu";
                LowerHeaderText = "";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                // A configured success message replaces the built-in text when it is non-empty.
                var message = !String.IsNullOrEmpty(talreZa.Commerce.App.Models.Settings.PaymentSucceedMessage)
                    ? talreZa.Commerce.App.Models.Settings.PaymentSucceedMessage
                    : "Your payment has completed. Thank You";

                // The message is wrapped in a minimal HTML page with a viewport tag for the
                // dialog's web content. HtmlEnable below shows this page in place of the plain
                // label, and ContentWarning carries the same text.
                HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body>" +
                                    "<div style=\"padding:5px !important;\">" +
                                    message +
                                    "</div></body></html>";

                HtmlEnable = true;
                CommonLabelEnable = false;

                WarningStyle = true;
                TitleWarning = "Payment Completed";
                ContentWarning = message;
                DisplayWarning = true;
                SubTitleWarning = String.Empty;
                SubContentWarning = String.Empty;

                // Badge data is refreshed before the catalog step reads HasShoppingCart and
                // HasPendingOrder.
                await ReloadCartIcon();
                await LoadCatalogViewState();
            });
            #endregion

            #region Shopping Cart Messaging
            // Opens a cart line for changes. The product view loads in update mode, and this
            // handler then overrides the header and sets ReloadCart, so the cart view is rebuilt
            // the next time the cart is shown.
            MessagingCenter.Subscribe<ShoppingCartViewModel, Item>(this, "UpdateCartItem", async (sender, arg) =>
            {
                if (arg != null)
                {
                    // LoadProductViewState also sets the Active flags and the view state. The
                    // lines after it set them again for the update step.
                    await LoadProductViewState(arg, true);

                    this.ProductOrderViewModel.Active = true;
                    this.ShoppingCartViewModel.Active = false;

                    TopHeaderText = "Item Total";
                    // The changed item's own total, counted as the product view counts it; the
                    // cart's other lines are no part of it.
                    var selected = this.ProductOrderViewModel.SelectedItem;
                    // For example, quantity 3, price 2.00 and one 0.50 condiment give 3 × (2.00 +
                    // 0.50) = 7.50. No selection gives 0.00.
                    decimal itemTotal = selected == null ? 0 : selected.Quantity * (selected.Price + selected.SelectedCondiment.Sum(x => x.Price));
                    LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");
                    this.ShoppingCartViewModel.ReloadCart = true;

                    // In this state the Prev button asks whether to drop the change, and Next
                    // reads "Update" when logged in.
                    await SetViewState(OrderViewState.UpdateCartItem);
                }
            });
            #endregion

            #region Checkout Messaging
            // A payment that was not completed drops every step back to the catalog with the
            // normal header and shows no dialog.
            MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentNotCompleted", async (sender, arg) =>
            {
                this.CatalogViewModel.Active = true;
                this.ProductOrderViewModel.Active = false;
                this.ShoppingCartViewModel.Active = false;
                this.CheckoutViewModel.Active = false;
                this.PaymentViewModel.Active = false;

                TopHeaderText = "Menu";
                LowerHeaderText = "";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                await ReloadCartIcon();
                await LoadCatalogViewState();
            });

            // A cancelled payment returns to checkout for the same order instead of the catalog.
            // The payment URL is cleared and pickup is applied again. LoadCheckoutViewState is
            // called with cartEnabled false and isCancelPayment true. While OrderViewState is
            // still PaymentView, it takes the cancel-payment branch and reads the pending order
            // again.
            MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentCancelled", async (sender, arg) =>
            {
                this.CatalogViewModel.Active = false;
                this.ProductOrderViewModel.Active = false;
                this.ShoppingCartViewModel.Active = false;
                this.PaymentViewModel.Active = false;
                this.CheckoutViewModel.Active = true;

                TopHeaderText = "Total";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                // Cleared here. The Next command builds a new URL when the order is submitted
                // again.
                this.PaymentViewModel.PaymentUrl = "";

                await ReloadCartIcon();

                // Pickup is set again only when checkout already holds shipping details.
                if (this.CheckoutViewModel.ShippingOption != null)
                {
                    await this.CheckoutViewModel.SetPickup();
                }

                await LoadCheckoutViewState(false, true);
            });

            // Same reset as a confirmed payment, but with the failure message, taken from settings
            // when one is configured.
            MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentFailed", async (sender, arg) =>
            {
                this.PaymentViewModel.Active = false;
                this.CatalogViewModel.Active = true;

                TopHeaderText = "Menu";
                LowerHeaderText = "";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                var message = !String.IsNullOrEmpty(talreZa.Commerce.App.Models.Settings.PaymentFailedMessage)
                    ? talreZa.Commerce.App.Models.Settings.PaymentFailedMessage
                    : "Payment cannot be made, please contact administrator.";

                HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body>" +
                                    "<div style=\"padding:5px !important;\">" +
                                    message +
                                    "</div></body></html>";

                HtmlEnable = true;
                CommonLabelEnable = false;

                WarningStyle = true;
                TitleWarning = "Payment Failed";
                ContentWarning = message;
                DisplayWarning = true;

                SubTitleWarning = String.Empty;
                SubContentWarning = String.Empty;

                await ReloadCartIcon();
                await LoadCatalogViewState();
            });

            // The payment view reports its navigation. True hides the loading overlay and false
            // shows it.
            MessagingCenter.Subscribe<PaymentViewModel, bool>(this, "PaymentURLNavigated", (sender, arg) =>
            {
                IsLoading = arg ? false : true;
            });
            #endregion

            #region Show Failed Payment Message
            // A failure with its own text. The message arrives URL-encoded, so it is decoded and
            // then HTML-encoded for the web content: "Card%20declined" shows as "Card declined".
            // ContentWarning keeps the text exactly as received.
            MessagingCenter.Subscribe<PaymentViewModel, string>(this, "PaymentFailedWithSpecificMessage", async (sender, message) =>
            {
                this.PaymentViewModel.Active = false;
                this.CatalogViewModel.Active = true;

                TopHeaderText = "Menu";
                LowerHeaderText = "";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                SubTitleWarning = String.Empty;
                SubContentWarning = String.Empty;

                HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body>" +
                                    "<div style=\"padding:5px !important;\">" +
                                    WebUtility.HtmlEncode(WebUtility.UrlDecode(message)) +
                                    "</div></body></html>";

                HtmlEnable = true;
                CommonLabelEnable = false;

                WarningStyle = true;
                TitleWarning = "Payment Failed";
                ContentWarning = message;
                DisplayWarning = true;

                await ReloadCartIcon();
                await LoadCatalogViewState();
            });
            #endregion
        }
        #endregion

        #region Properties
        /// <summary>
        /// Child view models that the page binds its step views to.
        /// </summary>
        public CatalogViewModel CatalogViewModel
        {
            get { return _catalogViewModel; }
            set { SetProperty(ref _catalogViewModel, value); }
        }

        public ProductOrderViewModel ProductOrderViewModel
        {
            get { return _productOrderViewModel; }
            set { SetProperty(ref _productOrderViewModel, value); }
        }

        public ShoppingCartViewModel ShoppingCartViewModel
        {
            get { return _shoppingCartViewModel; }
            set { SetProperty(ref _shoppingCartViewModel, value); }
        }

        public CheckoutViewModel CheckoutViewModel
        {
            get { return _checkoutViewModel; }
            set { SetProperty(ref _checkoutViewModel, value); }
        }

        public PaymentViewModel PaymentViewModel
        {
            get { return _paymentViewModel; }
            set { SetProperty(ref _paymentViewModel, value); }
        }

        public string PrevCommandText
        {
            get { return _prevCommandText; }
            set { SetProperty(ref _prevCommandText, value); }
        }

        public string NextCommandText
        {
            get { return _nextCommandText; }
            set { SetProperty(ref _nextCommandText, value); }
        }

        public string TopHeaderText
        {
            get { return _topHeaderText; }
            set { SetProperty(ref _topHeaderText, value); }
        }

        public string LowerHeaderText
        {
            get { return _lowerHeaderText; }
            set { SetProperty(ref _lowerHeaderText, value); }
        }

        public int OrderId
        {
            get { return _orderId; }
            set { SetProperty(ref _orderId, value); }
        }

        public int CustomerId
        {
            get { return _customerId; }
            set { SetProperty(ref _customerId, value); }
        }

        public string TitleWarning
        {
            get => _titleWarning;
            set { SetProperty(ref _titleWarning, value); }
        }

        public string SubTitleWarning
        {
            get { return _subTitleWarning; }
            set { SetProperty(ref _subTitleWarning, value); }
        }

        public string ContentWarning
        {
            get => _contentWarning;
            set { SetProperty(ref _contentWarning, value); }
        }

        public string SubContentWarning
        {
            get { return _subContentWarning; }
            set { SetProperty(ref _subContentWarning, value); }
        }

        public bool DisplayWarning
        {
            get { return _displayWarning; }
            set { SetProperty(ref _displayWarning, value); }
        }

        public bool ShowCartIcon
        {
            get { return _showCartIcon; }
            set { SetProperty(ref _showCartIcon, value); }
        }

        public bool HasPendingOrder
        {
            get { return _hasPendingOrder; }
            set { SetProperty(ref _hasPendingOrder, value); }
        }

        public bool HasShoppingCart
        {
            get { return _hasShoppingCart; }
            set { SetProperty(ref _hasShoppingCart, value); }
        }

        /// <summary>
        /// Plain auto-property with no change notification. SetViewState stores it and then updates
        /// the bound flags, and the Prev and Next commands branch on it.
        /// </summary>
        public OrderViewState OrderViewState { get; set; }

        public bool CatalogStage
        {
            get { return _catalogStage; }
            set { SetProperty(ref _catalogStage, value); }
        }

        public bool OrderStage
        {
            get { return _orderStage; }
            set { SetProperty(ref _orderStage, value); }
        }

        public bool OrderOptionStage
        {
            get { return _orderOptionStage; }
            set { SetProperty(ref _orderOptionStage, value); }
        }

        public bool CartStage
        {
            get { return _cartStage; }
            set { SetProperty(ref _cartStage, value); }
        }

        public bool CheckoutStage
        {
            get { return _checkoutStage; }
            set { SetProperty(ref _checkoutStage, value); }
        }

        public bool AllowPrevCommand
        {
            get { return _allowPrevCommand; }
            set { SetProperty(ref _allowPrevCommand, value); }
        }

        public bool AllowNextCommand
        {
            get { return _allowNextCommand; }
            set { SetProperty(ref _allowNextCommand, value); }
        }

        public string IncompleteOrderTotal
        {
            get { return _incompleteOrderTotal; }
            set { SetProperty(ref _incompleteOrderTotal, value); }
        }

        public string CartTotal
        {
            get { return _shoppingCartTotal; }
            set { SetProperty(ref _shoppingCartTotal, value); }
        }

        public string OrderTotalText
        {
            get { return _orderTotalText; }
            set { SetProperty(ref _orderTotalText, value); }
        }

        public string NumberOfCartItems
        {
            get { return _numberOfCartItems; }
            set { SetProperty(ref _numberOfCartItems, value); }
        }

        public string NumberOfIncompleteOrders
        {
            get { return _numberOfIncompleteOrders; }
            set { SetProperty(ref _numberOfIncompleteOrders, value); }
        }

        public bool DisplayBadgeCatalog
        {
            get { return _displayBadgeCatalog; }
            set { SetProperty(ref _displayBadgeCatalog, value); }
        }

        public string CatalogBadgeText
        {
            get { return _catalogBadgeText; }
            set { SetProperty(ref _catalogBadgeText, value); }
        }

        public bool DisplayRemoveCartItemConfirmation
        {
            get { return _displayRemoveCartItemConfirmation; }
            set { SetProperty(ref _displayRemoveCartItemConfirmation, value); }
        }

        public Color CatalogBadgeColor
        {
            get { return _catalogBadgeColor; }
            set { SetProperty(ref _catalogBadgeColor, value); }
        }

        public Order Order
        {
            get { return _order; }
            set { SetProperty(ref _order, value); }
        }

        public ShoppingCart Cart
        {
            get { return _cart; }
            set { SetProperty(ref _cart, value); }
        }

        /// <summary>
        /// False while the payment view is up. Each payment outcome handler and ReloadOrderPage set
        /// it back to true.
        /// </summary>
        public bool NonPaymentStage
        {
            get { return _nonPaymentStage; }
            set { SetProperty(ref _nonPaymentStage, value); }
        }

        public int HeaderHeight
        {
            get { return _headerHeight; }
            set { SetProperty(ref _headerHeight, value); }
        }

        public int SafeAreaTop
        {
            get { return _safeAreaTop; }
            set { SetProperty(ref _safeAreaTop, value); }
        }

        public bool IsOrderSubmitted
        {
            get { return _isOrderSubmitted; }
            set { SetProperty(ref _isOrderSubmitted, value); }
        }

        /// <summary>
        /// Style pair for the shared dialog: the warning style for notices and the confirmation
        /// style for the yes/no cancel question. Callers set the two together.
        /// </summary>
        public bool WarningStyle
        {
            get => _warningStyle;
            set => SetProperty(ref _warningStyle, value);
        }

        public bool ConfirmationStyle
        {
            get => _confirmationStyle;
            set => SetProperty(ref _confirmationStyle, value);
        }

        public object CommandParam
        {
            get { return _commandParam; }
            set { SetProperty(ref _commandParam, value); }
        }

        public string HTMLContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }

        /// <summary>
        /// Every place that fills the shared warning dialog sets this opposite to
        /// CommonLabelEnable.
        /// </summary>
        public bool HtmlEnable
        {
            get { return _htmlEnable; }
            set { SetProperty(ref _htmlEnable, value); }
        }
        public bool CommonLabelEnable
        {
            get { return _commonLabelEnable; }
            set { SetProperty(ref _commonLabelEnable, value); }
        }

        /// <summary>
        /// Supplied by the page. While it is null, LoadShoppingCartViewState does not rebuild the
        /// cart view.
        /// </summary>
        public ContentView CartView
        {
            get => _cartView;
            set { SetProperty(ref _cartView, value); }
        }
        public SfListView CartListView
        {
            get => _cartListView;
            set { SetProperty(ref _cartListView, value); }
        }

        #region Container
        public bool IsHomeVisible { get => _isHomeVisible; set => SetProperty(ref _isHomeVisible, value); }
        public bool IsMenuVisible { get => _isMenuVisible; set => SetProperty(ref _isMenuVisible, value); }
        public bool IsCancelVisible { get => _isCancelVisible; set => SetProperty(ref _isCancelVisible, value); }
        public bool IsCartVisible { get => _isCartVisible; set => SetProperty(ref _isCartVisible, value); }
        public bool IsAddToCartVisible { get => _isAddToCartVisible; set => SetProperty(ref _isAddToCartVisible, value); }
        public bool IsCheckoutVisible { get => _isCheckoutVisible; set => SetProperty(ref _isCheckoutVisible, value); }
        public bool IsPaymentVisible { get => _isPaymentVisible; set => SetProperty(ref _isPaymentVisible, value); }
        public bool IsCartLoading { get => _isCartLoading; set => SetProperty(ref _isCartLoading, value); }
        #endregion

        #region Body
        bool _isCartLoading;
        #endregion

        #region Primitives
        /// <summary>
        /// The page's own multi-SKU flag. LoadProductViewState sets the product view model's
        /// IsMultiSKU, not this one.
        /// </summary>
        bool _isMultiSKU;

        public bool IsMultiSKU
        {
            get { return _isMultiSKU; }
            set { SetProperty(ref _isMultiSKU, value); }
        }
        #endregion
        #endregion

        #region Public
        /// <summary>
        /// Refreshes the page for the current user. The user id is parsed straight into the backing
        /// field, so no change is raised for CustomerId, and an unparseable id sets it to 0. The
        /// cart rows are emptied, the badge data is reloaded, and the catalog step is set up on the
        /// main thread.
        /// </summary>
        public async Task InitializeCatalogModel()
        {
            // The page is built once: whoever is logged in now, with their cart and pending order,
            // is read again each time it opens.
            int.TryParse(Models.Settings.UserId, out _customerId);
            // Emptied here. LoadShoppingCart fills a new collection when the cart is loaded.
            this.ShoppingCartViewModel.CartItems.Clear();
            await ReloadCartIcon();
            await Device.InvokeOnMainThreadAsync(LoadCatalogViewState);
        }

        /// <summary>
        /// Puts the page on the catalog step: the header is reset, the state and buttons are set,
        /// and then only the catalog view is active.
        /// </summary>
        public async Task LoadCatalogViewState()
        {
            TopHeaderText = "Menu";
            LowerHeaderText = "";
            await SetViewState(OrderViewState.CatalogView);

            this.CatalogViewModel.Active = true;
            this.ProductOrderViewModel.Active = false;
            this.ShoppingCartViewModel.Active = false;
            this.CheckoutViewModel.Active = false;
            this.PaymentViewModel.Active = false;
        }

        /// <summary>
        /// Binds a cart view to the shared cart view model. Nothing is awaited, so the returned
        /// task completes at once.
        /// </summary>
        public async Task InitializeCartModel(ContentView view)
        {
            view.BindingContext = this.ShoppingCartViewModel;
        }

        //
        // Load Cart Previously opened
        //
        public async Task LoadShoppingCart()
        {
            // The id is read again only when none is known yet. An unparseable id stays 0 and is
            // still sent to the service.
            if (CustomerId == 0)
            {
                int customerId = 0;
                int.TryParse(Models.Settings.UserId, out customerId);
                CustomerId = customerId;
            }
            ShoppingCart cart = await _shoppingCartService.GetShoppingCart(CustomerId);
            // When the service returns no cart or no items, the current CartItems collection and
            // the totals are left as they were.
            if (cart != null && cart.ShoppingCartItems != null && cart.ShoppingCartItems.Count > 0)
            {
                // A new collection replaces the old rows, so the duplicate checks below only see
                // rows from this cart.
                this.ShoppingCartViewModel.CartItems = new ObservableCollection<CartItemModel>();

                foreach (var item in cart.ShoppingCartItems)
                {
                    // A line with condiments becomes one row per condiment. Each row repeats the
                    // line's data, the full line total and a copy of all of the line's condiments.
                    if (item.Condiments != null && item.Condiments.Count > 0)
                    {
                        // Only priced condiments count towards the line total. Free ones still get
                        // their own row.
                        List<CondimentItemModel> others = item.Condiments.Where(x => x.Price != 0.00m).ToList();
                        decimal totalOthersCondimentPrice = 0;
                        foreach (var other in others)
                        {
                            totalOthersCondimentPrice += Convert.ToDecimal(item.Quantity) * other.Price;
                        }

                        // For example, quantity 2, price 4.00 and condiments priced 0.00 and 1.00:
                        // others holds the 1.00 condiment, so 2 × 4.00 + 2 × 1.00 = 10.00 on both
                        // rows.
                        var itemTotal = Convert.ToDecimal(item.Quantity) * item.Price + totalOthersCondimentPrice;

                        foreach (var cond in item.Condiments)
                        {
                            // The row's own condiment cost for the whole quantity, so the example
                            // above gives "$0.00" and "$2.00".
                            var totalCondimentPrice = Convert.ToDecimal(item.Quantity) * cond.Price;

                            CartItemModel cartModel = new CartItemModel()
                            {
                                ID = item.ID,
                                ProductId = item.ProductId,
                                Description = item.Description,
                                Price = item.Price,
                                Quantity = item.Quantity,
                                ItemTotal = itemTotal,
                                CondimentGroupId = cond.CondimentGroupId,
                                CondimentName = cond.Description,
                                CondimentPrice = "$" + cond.Price.ToString("###,##0.00"),
                                CondimentTotalPrice = "$" + totalCondimentPrice.ToString("###,##0.00"),
                            };

                            foreach (var otherCond in item.Condiments)
                            {
                                cartModel.Condiments.Add(new CondimentItemModel()
                                {
                                    CondimentGroupId = otherCond.CondimentGroupId,
                                    Description = otherCond.Description,
                                    CondimentID = otherCond.CondimentID,
                                    PLUID = otherCond.PLUID,
                                    Price = otherCond.Price,
                                    PriceExclTax = otherCond.PriceExclTax,
                                    PriceInclTax = otherCond.PriceInclTax,
                                    UID = otherCond.UID
                                }
                                );
                            }

                            // A row is skipped when one with the same line id, product and
                            // condiment name already exists. Names are compared trimmed and
                            // case-insensitively.
                            if (!this.ShoppingCartViewModel.CartItems.Any(x => x.ID == item.ID
                                && x.ProductId == item.ProductId
                                && x.CondimentName.ToLower().Trim() == cond.Description.ToLower().Trim()))
                            {
                                this.ShoppingCartViewModel.CartItems.Add(cartModel);
                            }
                        }
                    }
                    else
                    {
                        // A line without condiments gives a single row with empty condiment
                        // fields, deduplicated on the line id alone.
                        if (!this.ShoppingCartViewModel.CartItems.Any(x => x.ID == item.ID))
                        {
                            this.ShoppingCartViewModel.CartItems.Add(
                                new CartItemModel()
                                {
                                    ID = item.ID,
                                    ProductId = item.ProductId,
                                    Description = item.Description,
                                    Price = item.Price,
                                    Quantity = item.Quantity,
                                    ItemTotal = Convert.ToDecimal(item.Quantity) * item.Price,
                                    CondimentGroupId = String.Empty,
                                    CondimentName = String.Empty,
                                    CondimentPrice = String.Empty
                                });
                        }
                    }
                }

                // NumberOfCartItems counts the service's cart lines, not the condiment rows built
                // above.
                this.Cart = cart;
                this.CartTotal = cart.Total;
                this.OrderTotalText = cart.Total;
                this.HasShoppingCart = cart.ShoppingCartItems.Count > 0;
                this.NumberOfCartItems = cart.ShoppingCartItems.Count.ToString();

                // At least one row exists whenever this block runs, so the first text is the one
                // shown.
                this.ShoppingCartViewModel.CartPreviewText = this.ShoppingCartViewModel.CartItems.Count > 0
                    ? "Review / adjust your order & proceed to checkout"
                    : "There are no products in your cart.";

            }
        }
        #endregion

        /// <summary>
        /// Public entry point that opens a product in add mode, never for updating a cart line.
        /// </summary>
        public async Task LoadProductView(Item item)
        {
            await LoadProductViewState(item);
        }

        #region Private
        /// <summary>
        /// Builds the product step for an item. It fetches the item's SKUs and turns each into a
        /// selectable Item with its condiment groups. It then refreshes the lists and sets the
        /// header amount. With isUpdate true, the quantity and condiment choices of the passed cart
        /// line carry over.
        /// </summary>
        async Task LoadProductViewState(Item item, bool isUpdate = false)
        {
            IsLoading = true;

            // A null item shows an alert and stops before any view changes.
            if (item == null)
            {
                await Application.Current.MainPage.DisplayAlert("Catalog", "Invalid item", "OK");
                return;
            }

            int prodId = 0;
            decimal itemTotal = 0;
            // A non-numeric id gives product id 0 for the detail request.
            int.TryParse(item.Id, out prodId);
            List<Product> products = await ProductService.Instance.GetProductDetail(prodId, 0);
            // SKUs are listed cheapest first by OriginalPrice.
            products = products.OrderBy(x => x.OriginalPrice).ToList();

            if (products != null && products.Count > 0)
            {
                // More than one SKU marks the product as multi-SKU.
                this.ProductOrderViewModel.IsMultiSKU = products.Count > 1;

                ObservableCollection<Item> tempList = new ObservableCollection<Item>();

                foreach (var product in products)
                {
                    // Pre-Select SKU
                    var isSelected = product.ID == prodId;
                    // New selections start at quantity 1. In update mode, the matching SKU takes
                    // the cart line's quantity when it is positive.
                    int prodQuantity = 1;

                    if (isUpdate)
                    {
                        if (item.Quantity > 0 && isSelected)
                        {
                            prodQuantity = item.Quantity;
                        }
                        // When updating a cart line, the SKU matching its id is selected only while
                        // the passed item is.
                        isSelected = isSelected && item.Selected;
                    }

                    Item itemModel = new Item()
                    {
                        Id = product.ID.ToString(),
                        Text = product.FullDescription,
                        Description = product.Description,
                        Price = product.OriginalPrice,
                        PriceCaption = "$" + product.OriginalPrice.ToString("###,##0.00"),
                        ImageUrl = product.ImageUrl,
                        Selected = isSelected,
                        Quantity = prodQuantity,
                    };

                    if (itemModel.Selected)
                    {
                        // Only the SKU matching the id is selected, so this runs at most once.
                        itemTotal += (itemModel.Price * prodQuantity);
                        this.ProductOrderViewModel.SelectedItem = itemModel;
                        this.ProductOrderViewModel.SelectedProductImageUrl = itemModel.ImageUrl;
                    }

                    // Condiment groups and their items are copied into new objects, so the product
                    // view works on its own copies.
                    foreach (var cond in product.CondimentGroups)
                    {
                        CondimentGroup condimentGroup = new CondimentGroup()
                        {
                            CondimentGroupID = cond.CondimentGroupID,
                            ProductId = cond.ProductId,
                            Description = cond.Description,
                            IsMultipleOption = cond.IsMultipleOption
                        };
                        condimentGroup.Condiments = new List<CondimentItem>();

                        foreach (var condiment in cond.Condiments)
                        {
                            var selected = false;

                            if (isUpdate)
                            {
                                // A condiment is pre-selected when the cart line has one in the
                                // same group with the same description, compared
                                // case-insensitively.
                                selected = item.SelectedCondiment.FirstOrDefault(x => x.CondimentGroupId == cond.CondimentGroupID.ToString()
                                                                && x.Description.ToLower() == condiment.Description.ToLower()) != null;
                            }

                            condimentGroup.Condiments.Add(new CondimentItem()
                            {
                                CondimentGroupId = cond.CondimentGroupID.ToString(),
                                CondimentID = condiment.CondimentID,
                                Description = condiment.Description,
                                UID = condiment.UID,
                                IsChargeable = condiment.IsChargeable,
                                PLUID = condiment.PLUID,
                                Price = condiment.Price,
                                Selected = selected
                            });
                        }
                        itemModel.CondimentGroups.Add(condimentGroup);
                    }

                    tempList.Add(itemModel);
                }

                // List height is 50 per SKU, so 3 SKUs give 150.
                this.ProductOrderViewModel.ProductListHeight = double.Parse(tempList.Count.ToString()) * 50;
                this.ProductOrderViewModel.Items.Clear();
                this.ProductOrderViewModel.Items.AddRange(tempList);

                // The image area is hidden only when every SKU's ImageUrl contains
                // "default-image". A single real image keeps it visible.
                var noImageProducts = products.Where(x => x.ImageUrl.Contains("default-image")).ToList();
                this.ProductOrderViewModel.IsProductImageVisible = noImageProducts.Count == products.Count ? false : true;
            }

            // The list views are set by the product view once they are built. Until then only the
            // Items collection is refreshed.
            if (this.ProductOrderViewModel.ProductListView != null)
            {
                this.ProductOrderViewModel.ProductListView.SelectedItem = item;
                this.ProductOrderViewModel.OnListViewLoaded(this.ProductOrderViewModel.ProductListView);
            }

            if (this.ProductOrderViewModel.CondimentListView != null)
            {
                this.ProductOrderViewModel.OnCondimentListViewLoaded(this.ProductOrderViewModel.CondimentListView);
            }

            // Update mode, or any pre-selected SKU, gives the state whose Next button adds to the
            // cart when logged in. Otherwise Next stays off until a selection is made.
            if (this.ProductOrderViewModel.Items.Any(x => x.Selected == true) || isUpdate)
                await SetViewState(OrderViewState.OrderViewSelected);
            else
                await SetViewState(OrderViewState.OrderView);

            decimal condimentTotal = 0;

            // When the passed item is itself selected, the total is recomputed from its own
            // quantity, price and condiments, replacing the SKU sum above. For example, quantity
            // 2, price 3.00 and condiments 0.50 and 1.00 give 2 × 0.50 + 2 × 1.00 + 2 × 3.00 =
            // 9.00.
            if (item.Selected)
            {
                foreach (var condiment in item.SelectedCondiment)
                {
                    condimentTotal += decimal.Parse(item.Quantity.ToString()) * condiment.Price;
                }
                itemTotal = decimal.Parse(item.Quantity.ToString()) * item.Price + condimentTotal;
            }

            TopHeaderText = "Item Total";
            LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");

            // Only the product view stays active.
            this.CatalogViewModel.Active = false;
            this.ProductOrderViewModel.Active = true;
            this.ShoppingCartViewModel.Active = false;
            this.CheckoutViewModel.Active = false;
            this.PaymentViewModel.Active = false;

            IsLoading = false;
        }

        /// <summary>
        /// Back button. Its meaning depends on the step, from leaving the page to asking whether to
        /// cancel an order.
        /// </summary>
        async Task ExecutePrevCommand()
        {
            switch (this.OrderViewState)
            {
                // From the catalog, the page is popped back to home.
                case OrderViewState.CatalogView:
                    await NavigateToHome();
                    break;

                // Leaving a product drops the selection before the catalog is shown.
                case OrderViewState.OrderView:
                case OrderViewState.OrderViewSelected:
                    this.ProductOrderViewModel.SelectedItem = null;

                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                    break;

                case OrderViewState.CartView:
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                    break;

                // From checkout, goes back to the cart view without calling the service.
                case OrderViewState.CheckoutView:
                    await LoadShoppingCartViewState();
                    break;

                // With a pending order, back offers to cancel it. ConfirmationYes performs the
                // cancel when this dialog is confirmed with "CancelOrder".
                case OrderViewState.CheckoutViewOnCancelPayment:
                case OrderViewState.CheckoutViewOnPendingOrder:
                    TitleWarning = "Cancel Order";
                    ContentWarning = "Are you sure you want to cancel your order?";
                    WarningStyle = false; ConfirmationStyle = true;
                    DisplayWarning = true;
                    CommonLabelEnable = true;
                    HtmlEnable = false;
                    CommandParam = "CancelOrder";
                    SubTitleWarning = String.Empty;
                    SubContentWarning = String.Empty;
                    break;
                
                // During an update, back asks whether to drop the change. ConfirmRemoveCartItem
                // then returns to the catalog.
                case OrderViewState.UpdateCartItem:
                    DisplayRemoveCartItemConfirmation = true;
                    break;
            }

        }

        /// <summary>
        /// Forward button. Depending on the step, it adds to the cart, starts checkout, or submits
        /// the order and opens payment.
        /// </summary>
        async Task ExecuteNextCommand()
        {
            switch (this.OrderViewState)
            {
                // Adding and updating share one path: check that each single-choice condiment
                // group has a pick, send the item to the cart, then show the cart.
                case OrderViewState.OrderViewSelected:
                case OrderViewState.UpdateCartItem:
                    IsLoading = true;
                    if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                        return;

                    if (this.ProductOrderViewModel.SelectedItem != null)
                    {
                        bool selectionAdded = true;

                        // Only groups that allow a single option are required. Multi-option groups
                        // may be left empty.
                        var cgWithoutMultipleOptions = this.ProductOrderViewModel.SelectedItem.CondimentGroups.Where(x => !x.IsMultipleOption);
                        if (cgWithoutMultipleOptions != null)
                        {
                            string missingGroups = "";
                            foreach (var cg in cgWithoutMultipleOptions)
                            {
                                // A group counts as filled when any selected condiment carries its
                                // id. With groups "Size" and "Sauce" and only a sauce chosen,
                                // missingGroups becomes "- Size".
                                if (!this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Any(x => x.CondimentGroupId == cg.CondimentGroupID.ToString()))
                                {
                                    if (!String.IsNullOrEmpty(missingGroups))
                                        missingGroups += Environment.NewLine;
                                    missingGroups += "- " + cg.Description;
                                }
                            }

                            // The dialog text is filled whether or not anything is missing, but it
                            // is shown only when a group is missing.
                            selectionAdded = String.IsNullOrEmpty(missingGroups);

                            TitleWarning = "Cannot add item to the cart";
                            WarningStyle = true; ConfirmationStyle = false;
                            ContentWarning = "Please make a selection from the following options: " + Environment.NewLine;
                            SubContentWarning = missingGroups;
                            CommonLabelEnable = true;
                            HtmlEnable = false;
                        }

                        if (!selectionAdded)
                        {
                            DisplayWarning = true;
                            IsLoading = false;
                            return;
                        }

                        // The cart is shown only when the service accepted the item. On every
                        // other outcome AddToCart has already shown an alert.
                        if (await AddToCart())
                            await LoadShoppingCartViewState();
                    }


                    IsLoading = false;
                    break;

                // Checkout asks the service for shipping details. A forbidden status logs the user
                // out, and no details shows an alert and keeps the cart view.
                case OrderViewState.CartView:
                    if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                        return;

                    var result = await _shoppingCartService.Checkout(CustomerId);

                    if (result != null && result.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
                    {
                        await Application.Current.MainPage.DisplayAlert("Login Required",
                            "Your session has expired. Please re-login.", "OK");
                        await _settingService.HandleForceLogout();
                        await NavigateToHome(true);
                        return;
                    }
                    else if (result != null && result.ShippingOption != null)
                    {
                        this.CheckoutViewModel.ShippingOption = result.ShippingOption;
                        await LoadCheckoutViewState();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Cannot checkout the item. Please contact the store.", "OK");
                        return;
                    }
                    break;

                // Submits the order, from plain checkout or from checkout reached with a pending
                // order or after a cancelled payment.
                case OrderViewState.CheckoutView:
                case OrderViewState.CheckoutViewOnCancelPayment:
                case OrderViewState.CheckoutViewOnPendingOrder:
                    if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                        return;
                    IsLoading = true;
                    LoadingText = "Processing Order.\r\nPlease Wait.";
                    // Marks the order as sent, so ReloadOrderPage returns to the catalog instead
                    // of running checkout again.
                    IsOrderSubmitted = true;

                    // IsBusy blocks a second submit while one is running. A tap during that time
                    // changes only the loading text and the flags above.
                    if (!IsBusy)
                    {
                        IsBusy = true;

                        // With no cart rows but a pending order, that order is resumed instead of
                        // placing a new one. With neither, the code continues to ProceedOrder.
                        if (this.ShoppingCartViewModel.CartItems == null || this.ShoppingCartViewModel.CartItems.Count == 0)
                        {
                            if (Order != null)
                            {
                                // No answer is taken as an empty one, which the checks below report.
                                DataResult<bool> checkoutResult = await _shoppingCartService.ProceedIncompleteOrder(Order.OrderGuid, this.CheckoutViewModel.ShippingOption, CustomerId) ?? new DataResult<bool>();
                                if (checkoutResult != null)
                                {
                                    if (checkoutResult.Data != null)
                                    {

                                        // The service reports success as a single true value in
                                        // Data. Anything else leaves the view on checkout, with the
                                        // loading ended and the person told.
                                        if (checkoutResult.Data.Count > 0 && checkoutResult.Data[0])
                                        {
                                            // Shipping comes from the pending order. The payment
                                            // URL is built from App.BaseAPIServiceUrl and the
                                            // order guid, with a flag marking the mobile app. The
                                            // payment view then becomes the only active one, and
                                            // the header is hidden.
                                            this.PaymentViewModel.OrderGuid = Order.OrderGuid;
                                            this.CheckoutViewModel.ShippingOption = Order.ShippingOption;
                                            this.PaymentViewModel.PaymentUrl = $"{App.BaseAPIServiceUrl}/Plugins/eWayRapid/Payment?id={Order.OrderGuid}&isMobileApp=true";
                                            this.CatalogViewModel.Active = false;
                                            this.ProductOrderViewModel.Active = false;
                                            this.ShoppingCartViewModel.Active = false;
                                            this.CheckoutViewModel.Active = false;
                                            this.PaymentViewModel.Active = true;
                                            NonPaymentStage = false;
                                            HeaderHeight = 0;
                                            await SetViewState(OrderViewState.PaymentView);
                                        }
                                        else
                                        {
                                            IsLoading = false;
                                            await Application.Current.MainPage.DisplayAlert("Proceed Order", "Cannot proceed with the order. Please try again later.", "OK");
                                        }
                                    }
                                    else
                                    {
                                        IsLoading = false; IsBusy = false;

                                        if (checkoutResult.ResultStatus != null)
                                        {
                                            if (checkoutResult.ResultStatus.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
                                            {
                                                await Application.Current.MainPage.DisplayAlert("Login Required",
                                                    "Your session has expired. Please re-login.", "OK");
                                                await _settingService.HandleForceLogout();
                                                await NavigateToHome(true);
                                                return;
                                            }
                                            else if (checkoutResult.ResultStatus.StatusCode == talreZa.Commerce.App.Services.StatusCode.Warning)
                                            {
                                                await Application.Current.MainPage.DisplayAlert("Proceed Order", checkoutResult.ResultStatus.Message, "OK");
                                                await ReloadCartIcon();
                                                await LoadCatalogViewState();
                                            }
                                            else if (!String.IsNullOrEmpty(checkoutResult.ResultStatus.Message))
                                            {
                                                await Application.Current.MainPage.DisplayAlert("Proceed Order", checkoutResult.ResultStatus.Message, "OK");
                                            }
                                        }
                                    }
                                }
                                // The resumed-order path ends here, so ProceedOrder never runs for
                                // it.
                                IsBusy = false;
                                break;
                            }
                        }

                        // Places a new order from the cart with the chosen shipping and the
                        // recurring-order choice.
                        DataResult<Order> proceedResult = await _shoppingCartService.ProceedOrder(CustomerId, this.CheckoutViewModel.ShippingOption, this.CheckoutViewModel.RecurringOrder) ?? new DataResult<Order>();

                        if (proceedResult != null)
                        {
                            if (proceedResult.Data != null)
                            {
                                if (proceedResult.Data.Count > 0)
                                {
                                    var order = proceedResult.Data[0];
                                    // The first returned order becomes the pending Order, and the
                                    // local cart rows are emptied.
                                    Order = order; this.ShoppingCartViewModel.CartItems.Clear();
                                    this.PaymentViewModel.OrderGuid = order.OrderGuid;
                                    this.PaymentViewModel.PaymentUrl = $"{App.BaseAPIServiceUrl}/Plugins/eWayRapid/Payment?id={order.OrderGuid}&isMobileApp=true";
                                    this.CatalogViewModel.Active = false;
                                    this.ProductOrderViewModel.Active = false;
                                    this.ShoppingCartViewModel.Active = false;
                                    this.CheckoutViewModel.Active = false;
                                    this.PaymentViewModel.Active = true;
                                    NonPaymentStage = false;
                                    HeaderHeight = 0;
                                    await SetViewState(OrderViewState.PaymentView);
                                }
                                else
                                {
                                    IsLoading = false;
                                    await Application.Current.MainPage.DisplayAlert("Placing Order", "Cannot place the order. Please try again later.", "OK");
                                }
                            }
                            else
                            {
                                IsLoading = false; IsBusy = false;

                                if (proceedResult.ResultStatus != null)
                                {
                                    if (proceedResult.ResultStatus.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Login Required",
                                            "Your session has expired. Please re-login.", "OK");
                                        await _settingService.HandleForceLogout();
                                        await NavigateToHome(true);
                                        return;
                                    }
                                    else if (proceedResult.ResultStatus.StatusCode == talreZa.Commerce.App.Services.StatusCode.Warning)
                                    {
                                        var responseMessage = proceedResult.ResultStatus.Message;
                                        await Application.Current.MainPage.DisplayAlert("Proceed Order", responseMessage, "OK");
                                        // A "cart is empty" warning, in any letter case, also
                                        // empties the local rows before the page returns to the
                                        // catalog.
                                        if (responseMessage.ToLower() == "cart is empty")
                                            this.ShoppingCartViewModel.CartItems.Clear();
                                        await ReloadCartIcon();
                                        await LoadCatalogViewState();
                                    }
                                    else if (!String.IsNullOrEmpty(proceedResult.ResultStatus.Message))
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Placing Order", proceedResult.ResultStatus.Message, "OK");
                                    }
                                }
                            }
                        }

                        // Released here. The logout branches above released it before returning.
                        IsBusy = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Opens whatever the badge stands for: the cart when one is loaded, otherwise the pending
        /// order at checkout.
        /// </summary>
        async Task ExecuteLoadOrderCommand()
        {
            IsLoading = true;
            if (Cart != null)
            {
                TopHeaderText = "Total";
                LowerHeaderText = CartTotal;
                await LoadShoppingCartViewState();
            }
            else if (Order != null)
            {
                TopHeaderText = "Total";
                LowerHeaderText = IncompleteOrderTotal;

                PrevCommandText = "Menu";

                this.CheckoutViewModel.ShippingOption = Order.ShippingOption;
                // A pending order without shipping details shows an alert instead of opening
                // checkout.
                if (Order.ShippingOption != null)
                {
                    await LoadCheckoutViewState(false);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Cannot checkout the item. Please contact the store.", "OK");
                    return;
                }
            }

            // Thread.Sleep blocks the current thread for 300 ms before the overlay is hidden.
            Thread.Sleep(300);
            IsLoading = false;
        }

        /// <summary>
        /// The state is stored before the main-thread call, so OrderViewState already holds the new
        /// value when SetViewStateSafe reads it.
        /// </summary>
        public async Task SetViewState(OrderViewState orderViewState)
        {
            this.OrderViewState = orderViewState;
            await Device.InvokeOnMainThreadAsync(SetViewStateSafe);
        }

        /// <summary>
        /// Sets captions, stage flags and button visibility for the current state. The switch runs
        /// inside Task.Run, so these setters run on a thread-pool thread. PaymentView has no case
        /// and leaves them all as they were.
        /// </summary>
        async Task SetViewStateSafe()
        {
            await Task.Run(() =>
            {
                switch (this.OrderViewState)
                {
                    case OrderViewState.CatalogView:
                        PrevCommandText = "Home";
                        NextCommandText = "";
                        CatalogStage = true;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = false;
                        // A cart takes the badge over a pending order. Either badge and the cart
                        // icon are hidden while Settings.StoreClosed is true.
                        if (HasShoppingCart)
                        {
                            OrderTotalText = CartTotal;
                            ShowCartIcon = !Models.Settings.StoreClosed;
                            DisplayBadgeCatalog = !Models.Settings.StoreClosed;
                            CatalogBadgeText = NumberOfCartItems;
                            CatalogBadgeColor = Colors.Teal;
                        }
                        else if (HasPendingOrder)
                        {
                            OrderTotalText = IncompleteOrderTotal;
                            ShowCartIcon = !Models.Settings.StoreClosed;
                            DisplayBadgeCatalog = !Models.Settings.StoreClosed;
                            CatalogBadgeText = NumberOfIncompleteOrders;
                            CatalogBadgeColor = Colors.Orange;
                        }
                        else
                        {
                            // With neither a cart nor a pending order, only the badge is hidden,
                            // and ShowCartIcon keeps its last value.
                            DisplayBadgeCatalog = false;
                        }

                        AllowPrevCommand = true;
                        AllowNextCommand = false;

                        IsMenuVisible = false;
                        IsCancelVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false; 
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        
                        IsHomeVisible = AllowPrevCommand;
                        break;

                    case OrderViewState.OrderView:
                        PrevCommandText = "Cancel";
                        NextCommandText = "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;

                        AllowNextCommand = false;

                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        
                        IsCancelVisible = AllowPrevCommand;
                        break;

                    case OrderViewState.OrderViewSelected:
                        PrevCommandText = "Cancel";
                        // Adding needs a login, so a logged-out user sees no Next caption and no
                        // add button.
                        NextCommandText = talreZa.Commerce.App.Models.Settings.IsLoggedIn ? "Add to Cart" : "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;
                        AllowNextCommand = talreZa.Commerce.App.Models.Settings.IsLoggedIn;

                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;

                        IsCancelVisible = AllowPrevCommand;
                        IsAddToCartVisible = AllowNextCommand;
                        break;

                    case OrderViewState.CartView:
                        PrevCommandText = "Menu";
                        NextCommandText = "Checkout";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = true;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        IsHomeVisible = false;
                        IsCancelVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsPaymentVisible = false;

                        // The other buttons are hidden first. Thread.Sleep then blocks 200 ms
                        // before Menu and Checkout are shown.
                        Thread.Sleep(200);

                        IsMenuVisible = AllowPrevCommand;
                        IsCheckoutVisible = AllowNextCommand;
                        break;

                    case OrderViewState.CheckoutView:
                        PrevCommandText = "Cart";
                        NextCommandText = "Payment";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = true;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCancelVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;
                        
                        // Same pattern, with a 300 ms pause before Cart and Payment appear.
                        Thread.Sleep(300);
                        
                        IsCartVisible = AllowPrevCommand;
                        IsPaymentVisible = AllowNextCommand;
                        break;

                    case OrderViewState.CheckoutViewOnCancelPayment:
                    case OrderViewState.CheckoutViewOnPendingOrder:
                        PrevCommandText = "Cancel";
                        NextCommandText = "Payment";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = true;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false; 
                        IsCheckoutVisible = false;
                        
                        IsCancelVisible = AllowPrevCommand;
                        IsPaymentVisible = AllowNextCommand;
                        break;

                    case OrderViewState.UpdateCartItem:
                        PrevCommandText = "Cancel";
                        NextCommandText = talreZa.Commerce.App.Models.Settings.IsLoggedIn ? "Update" : "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        // The cart icon stays visible while a cart or pending order exists, unlike
                        // in the plain product states.
                        ShowCartIcon = HasShoppingCart || HasPendingOrder;
                        DisplayBadgeCatalog = false;
                        AllowPrevCommand = true;
                        AllowNextCommand = talreZa.Commerce.App.Models.Settings.IsLoggedIn;

                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;

                        IsCancelVisible = AllowPrevCommand;
                        IsAddToCartVisible = AllowNextCommand;
                        break;
                }
            });
        }

        /// <summary>
        /// Sends the selected product, quantity and chosen condiments to the cart service and
        /// reloads the cart. Returns true only when the service accepted the item, and false after
        /// a logout, a null answer or an exception.
        /// </summary>
        async Task<bool> AddToCart()
        {
            IsLoading = true;
            // Set once the service has taken the item; the cart is shown only then.
            var added = false;
            try
            {
                ObservableCollection<CartItem> condimentItems = new ObservableCollection<CartItem>();

                // The model sent to the service: product id, quantity and customer, plus one
                // condiment entry per selected condiment.
                CartItemModel cartItemModel = new CartItemModel()
                {
                    ProductId = this.ProductOrderViewModel.SelectedItem.Id,
                    Quantity = this.ProductOrderViewModel.SelectedItem.Quantity,
                    CustomerId = CustomerId
                };

                if (this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Count > 0)
                {
                    foreach (var cond in this.ProductOrderViewModel.SelectedItem.SelectedCondiment)
                    {
                        // One display row per condiment, each listing all selected condiments, in
                        // the same shape LoadShoppingCart builds from the service.
                        var cartItem = new CartItem()
                        {
                            ProductId = this.ProductOrderViewModel.SelectedItem.Id,
                            ProductName = this.ProductOrderViewModel.SelectedItem.Description,
                            Quantity = this.ProductOrderViewModel.SelectedItem.Quantity,
                            Price = this.ProductOrderViewModel.SelectedItem.Price,
                            ItemTotal = this.ProductOrderViewModel.SelectedItem.ItemTotal,
                            CondimentName = cond.Description,
                            CondimentPrice = "$" + cond.Price.ToString("###,##0.00"),
                            CondimentTotalPrice = "$" + ((decimal)this.ProductOrderViewModel.SelectedItem.Quantity * cond.Price).ToString("###,##0.00"),
                            CondimentGroupId = cond.CondimentGroupId
                        };

                        foreach (var selectedCondiment in this.ProductOrderViewModel.SelectedItem.SelectedCondiment)
                        {
                            cartItem.Condiments.Add(new CondimentItem()
                            {
                                UID = selectedCondiment.UID,
                                CondimentGroupId = selectedCondiment.CondimentGroupId,
                                CondimentID = selectedCondiment.CondimentID,
                                Description = selectedCondiment.Description,
                                PLUID = selectedCondiment.PLUID,
                                Price = selectedCondiment.Price
                            });

                        }
                        condimentItems.Add(cartItem);

                        cartItemModel.Condiments.Add(new CondimentItemModel()
                        {
                            UID = cond.UID,
                            CondimentID = cond.CondimentID,
                            Description = cond.Description,
                            PLUID = cond.PLUID,
                            Price = cond.Price,
                            CondimentGroupId = cond.CondimentGroupId,
                        });

                    }
                }
                else
                {
                    condimentItems.Add(new CartItem()
                    {
                        ProductId = this.ProductOrderViewModel.SelectedItem.Id,
                        ProductName = this.ProductOrderViewModel.SelectedItem.Description,
                        Quantity = this.ProductOrderViewModel.SelectedItem.Quantity,
                        Price = this.ProductOrderViewModel.SelectedItem.Price,
                        ItemTotal = this.ProductOrderViewModel.SelectedItem.ItemTotal
                    });
                }

                var result = await _shoppingCartService.AddProductToCart(cartItemModel);

                if (result != null)
                {
                    // A forbidden status means the session ended: an alert, a forced logout, and
                    // then back to home.
                    if (result.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
                    {
                        await Application.Current.MainPage.DisplayAlert("Login Required",
                            "Your session has expired. Please re-login.", "OK");
                        await _settingService.HandleForceLogout();
                        await NavigateToHome(true);
                    }
                    else
                    {
                        // Any other non-null answer counts as added, and the rows are rebuilt from
                        // the service's cart.
                        added = true;
                        await LoadShoppingCart();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Add to Cart", "Cannot add the item to the cart. Please try again later.", "OK");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Add to Cart", "Cannot add the item to the cart. Error: " + ex.Message, "OK");
            }

            IsLoading = false;
            return added;
        }

        //
        // Show the cart icon in the header if there are items in the shopping cart
        //
        public async Task ReloadCartIcon(bool updateHomePage = false)
        {
            // Refreshes the badge data on the registered order page's view model. A cart with
            // items wins, then the first pending order, and otherwise all cart and order fields
            // are reset. With updateHomePage true the page updates on those branches are skipped,
            // but the session checks and logout still run.
            IsBusy = true;

            ContentPage orderPage = null;
            ContentPage homePage = null;


            if (App.PageContents.ContainsKey("OrderPage"))
            {
                orderPage = App.PageContents["OrderPage"];
            }

            if (App.PageContents.ContainsKey("MainPage"))
            {
                homePage = App.PageContents["MainPage"];
            }

            // Resolves its own ShoppingCartService rather than using _shoppingCartService.
            ShoppingCartService shoppingCartService = DependencyService.Resolve<ShoppingCartService>();

            int customerId = 0;
            int.TryParse(talreZa.Commerce.App.Models.Settings.UserId, out customerId);

            // Without a user id, the order page's cart fields are cleared first. The service is
            // still asked for customer 0 below.
            if (customerId == 0 && orderPage != null)
            {
                ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                ((OrderViewModel)orderPage.BindingContext).Cart = null;
                ((OrderViewModel)orderPage.BindingContext).CartTotal = String.Empty;
                ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = String.Empty;
                ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = false;
            }

            ShoppingCart cart = await shoppingCartService.GetShoppingCart(customerId);

            // A forbidden cart ends the session and stops here.
            if (cart != null && cart.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
            {
                await Application.Current.MainPage.DisplayAlert("Login Required",
                    "Your session has expired. Please re-login.", "OK");
                await _settingService.HandleForceLogout();
                await NavigateToHome(true);
                IsBusy = false;
                return;
            }
            else if (cart != null && cart.ShoppingCartItems != null && cart.ShoppingCartItems.Count > 0)
            {
                if (orderPage != null && !updateHomePage)
                {
                    ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = true;
                    ((OrderViewModel)orderPage.BindingContext).Cart = cart;
                    ((OrderViewModel)orderPage.BindingContext).CartTotal = cart.Total;
                    ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = cart.ShoppingCartItems.Count.ToString();
                    ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = true;
                }
            }
            else
            {
                // With no cart items, pending orders are checked. Any forbidden order ends the
                // session.
                List<Order> incompleteOrders = await shoppingCartService.GetIncompleteOrders(customerId);

                if (incompleteOrders != null && incompleteOrders.Count > 0)
                {
                    if (incompleteOrders.Any(x => x.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden))
                    {
                        await Application.Current.MainPage.DisplayAlert("Login Required",
                            "Your session has expired. Please re-login.", "OK");
                        await _settingService.HandleForceLogout();
                        await NavigateToHome(true);
                    }
                    else
                    {
                        // Only the first pending order is kept as Order, but the badge shows the
                        // count of all of them.
                        Order order = incompleteOrders[0];
                        if (orderPage != null && !updateHomePage)
                        {
                            ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                            ((OrderViewModel)orderPage.BindingContext).Cart = null;
                            ((OrderViewModel)orderPage.BindingContext).CartTotal = "$0.00";
                            ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = "";
                            // The total is copied only when the order has a summary. Otherwise
                            // IncompleteOrderTotal keeps its previous text.
                            if (order.SummaryTotal != null)
                                ((OrderViewModel)orderPage.BindingContext).IncompleteOrderTotal = order.SummaryTotal.OrderTotal;
                            ((OrderViewModel)orderPage.BindingContext).Order = order;
                            ((OrderViewModel)orderPage.BindingContext).HasPendingOrder = true;
                            ((OrderViewModel)orderPage.BindingContext).NumberOfIncompleteOrders = incompleteOrders.Count.ToString();
                            ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = true;
                        }
                    }
                }
                else if (orderPage != null && !updateHomePage)
                {
                    ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                    ((OrderViewModel)orderPage.BindingContext).Cart = null;
                    ((OrderViewModel)orderPage.BindingContext).CartTotal = "$0.00";
                    ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = "0";
                    ((OrderViewModel)orderPage.BindingContext).IncompleteOrderTotal = "$0.00";
                    ((OrderViewModel)orderPage.BindingContext).Order = null;
                    ((OrderViewModel)orderPage.BindingContext).HasPendingOrder = false;
                    ((OrderViewModel)orderPage.BindingContext).NumberOfIncompleteOrders = "0";
                    ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = false;
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Applies a step again when the page is shown, refreshing from the service as that step
        /// needs. Most paths clear IsOrderSubmitted, so a later checkout can run.
        /// </summary>
        public async Task ReloadOrderPage(OrderViewState orderViewState)
        {
            switch (orderViewState)
            {
                case OrderViewState.CatalogView:
                    IsOrderSubmitted = false;
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                    break;
                case OrderViewState.OrderView:
                case OrderViewState.OrderViewSelected:
                    IsOrderSubmitted = false;
                    await LoadProductViewState(this.ProductOrderViewModel.SelectedItem);
                    break;
                // The cart step reloads the badge data and the rows before showing the cart.
                case OrderViewState.CartView:
                    IsOrderSubmitted = false;
                    await ReloadCartIcon();
                    await LoadShoppingCart();
                    await LoadShoppingCartViewState();
                    break;
                // Checkout runs again only if the order has not been submitted. After a submit,
                // the page goes back to the catalog, and IsOrderSubmitted stays true on that path.
                case OrderViewState.CheckoutView:
                    if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                    {
                        IsOrderSubmitted = false;
                        await LoadCatalogViewState();
                        return;
                    }

                    if (!IsOrderSubmitted)
                    {
                        var result = await _shoppingCartService.Checkout(CustomerId);

                        if (result != null && result.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden)
                        {
                            await Application.Current.MainPage.DisplayAlert("Login Required",
                                "Your session has expired. Please re-login.", "OK");
                            await _settingService.HandleForceLogout();
                            await NavigateToHome(true);
                            return;
                        }
                        else if (result != null && result.ShippingOption != null)
                        {
                            this.CheckoutViewModel.ShippingOption = result.ShippingOption;
                            await LoadCheckoutViewState();
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Failed to Checkout", 
                                                                            "Cannot checkout the item. Please contact the store.", 
                                                                            "OK");
                            return;
                        }
                    }
                    else
                    {
                        await ReloadCartIcon();
                        await LoadCatalogViewState();
                    }
                    break;

                // Leaving the payment view resets the page as a completed payment does, without a
                // dialog, and returns to the catalog.
                case OrderViewState.PaymentView:
                    if (!talreZa.Commerce.App.Models.Settings.IsLoggedIn)
                    {
                        await LoadCatalogViewState();
                        return;
                    }
                    
                    IsOrderSubmitted = false;
                    this.PaymentViewModel.Active = false;
                    TopHeaderText = "Menu";
                    LowerHeaderText = "";
                    HeaderHeight = 80;
                    NonPaymentStage = true;
                    HasPendingOrder = false;
                    ShowCartIcon = false;
                    DisplayBadgeCatalog = false;
                    CatalogBadgeText = "";

                    await ReloadCartIcon();

                    await LoadCatalogViewState();
                    break;
            }
        }

        //
        // Load Cart View once Add Item to Cart is success / Preview before proceed to Checkout
        //
        async Task LoadShoppingCartViewState()
        {
            // Shows the cart step. It rebuilds the cart view if requested, totals the rows per
            // cart line, and makes only the cart view model active.
            decimal itemTotal = 0;

            // ReloadCart is set by the update handler. A new ShoppingCartView is loaded and
            // swapped in only while CartView exists.
            if (this.CartView != null && this.ShoppingCartViewModel.ReloadCart)
            {
                ShoppingCartView view = new ShoppingCartView();
                view.BindingContext = this.ShoppingCartViewModel;
                await view.LoadCart();
                CartView.Content = view;
            }

            // Rows of one cart line share its ID. Each ID is counted once, with the sum of its
            // rows' per-unit condiment prices.
            List<string> productIdProcessed = new List<string>();
            foreach (var item in this.ShoppingCartViewModel.CartItems)
            {
                if (!productIdProcessed.Any(x => x == item.ID.ToString()))
                {
                    decimal totalOthersPrice = 0;
                    var others = this.ShoppingCartViewModel.CartItems.Where(x => x.ID == item.ID).ToList();
                    if (others != null && others.Count > 0)
                    {
                        foreach (var o in others)
                        {
                            if (!String.IsNullOrEmpty(o.CondimentName) && !String.IsNullOrEmpty(o.CondimentPrice))
                            {
                                decimal condimentPrice = 0;
                                // Prices are stored as "$"-prefixed text. The sign is trimmed
                                // before parsing, and a failed parse counts as 0.
                                decimal.TryParse(o.CondimentPrice.Trim('$'), out condimentPrice);
                                totalOthersPrice += condimentPrice;
                            }
                        }
                    }
                    // For example, two rows for ID 7 with quantity 2, price 4.00 and condiments
                    // "$0.00" and "$1.00" give 2 × (4.00 + 1.00) = 10.00.
                    itemTotal += (decimal)item.Quantity * (item.Price + totalOthersPrice);
                    productIdProcessed.Add(item.ID.ToString());
                }
            }

            TopHeaderText = "Total";
            LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");
            await SetViewState(OrderViewState.CartView);

            this.CatalogViewModel.Active = false;
            this.ProductOrderViewModel.Active = false;
            this.CheckoutViewModel.Active = false;
            this.PaymentViewModel.Active = false;
            this.ShoppingCartViewModel.Active = true;
        }

        //
        // Load Checkout View once Proceed
        //
        async Task LoadCheckoutViewState(bool cartEnabled = true, bool isCancelPayment = false)
        {
            // Sets up checkout: pickup details when shipping is known, then one of three states.
            // cartEnabled true is the normal step from cart to checkout. Otherwise a current state
            // of PaymentView leads to the cancelled-payment state, and any other state to the
            // pending-order state.
            if (this.CheckoutViewModel.ShippingOption != null)
            {
                try
                {
                    // The store's pickup settings arrive after this page is built.
                    await this.CheckoutViewModel.LoadPickupDefaults();
                    await this.CheckoutViewModel.SetPickup();
                    await this.CheckoutViewModel.SetPickupTime();

                    // The pickup date already on the shipping option is kept as the previous
                    // choice.
                    this.CheckoutViewModel.PreviousDateSelected = this.CheckoutViewModel.ShippingOption.PickupDate;
                }
                catch (Exception ex)
                {
                    // A failure shows its message and leaves the view state and the active views
                    // unchanged.
                    await Application.Current.MainPage.DisplayAlert("Failed to Checkout", 
                        "Unable to checkout items. Error:"  + ex.Message, "OK");
                    return;
                }
            }

            if (cartEnabled)
            {
                if (HasShoppingCart)
                {
                    List<string> productIdProcessed = new List<string>();
                    decimal itemTotal = 0;
                    foreach (var item in this.ShoppingCartViewModel.CartItems)
                    {
                        // Rows are grouped by the cart line's ID, as the cart view does.
                        if (!productIdProcessed.Any(x => x == item.ID.ToString()))
                        {
                            decimal totalOthersPrice = 0;
                            var others = this.ShoppingCartViewModel.CartItems.Where(x => x.ID == item.ID).ToList();
                            if (others != null && others.Count > 0)
                            {
                                foreach (var o in others)
                                {
                                    if (!String.IsNullOrEmpty(o.CondimentName) && !String.IsNullOrEmpty(o.CondimentPrice))
                                    {
                                        decimal condimentPrice = 0;
                                        decimal.TryParse(o.CondimentPrice.Trim('$'), out condimentPrice);
                                        totalOthersPrice += condimentPrice;
                                    }
                                }
                            }
                            itemTotal += (decimal)item.Quantity * (item.Price + totalOthersPrice);

                            productIdProcessed.Add(item.ID.ToString());
                        }
                    }
                    // Same per-line total as the cart view, so the example there shows $10.00.
                    LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");
                }
                else if (HasPendingOrder && Order != null)
                {
                    // A pending order shows its summary total text as given.
                    LowerHeaderText = Order.SummaryTotal.OrderTotal;
                }

                TopHeaderText = "Total";
                await SetViewState(OrderViewState.CheckoutView);
            }
            else if (this.OrderViewState == OrderViewState.PaymentView)
            {
                // After a cancelled payment, the header total is read again for the current Order
                // from the list of pending orders.
                ShoppingCartService shoppingCartService = DependencyService.Resolve<ShoppingCartService>();

                int customerId = 0;
                int.TryParse(talreZa.Commerce.App.Models.Settings.UserId, out customerId);

                List<Order> incompleteOrders = await shoppingCartService.GetIncompleteOrders(customerId);

                if (incompleteOrders != null && incompleteOrders.Count > 0)
                {
                    if (!incompleteOrders.Any(x => x.StatusCode == talreZa.Commerce.App.Services.StatusCode.Forbidden))
                    {
                        var order = incompleteOrders.FirstOrDefault(x => x.OrderGuid == Order.OrderGuid);
                        if (order != null)
                        {
                            LowerHeaderText = order.SummaryTotal.OrderTotal;
                        }
                    }

                    if (isCancelPayment)
                    {
                        // On a cancel, Order becomes the pending order with the highest OrderId,
                        // so ConfirmationYes and the next submit act on it.
                        Order = incompleteOrders.OrderByDescending(x => x.OrderId).FirstOrDefault();
                    }
                }
                await SetViewState(OrderViewState.CheckoutViewOnCancelPayment);
            }
            else
            {
                await SetViewState(OrderViewState.CheckoutViewOnPendingOrder);
            }
            // Whichever state was chosen, only the checkout view model stays active.
            this.CatalogViewModel.Active = false;
            this.ProductOrderViewModel.Active = false;
            this.ShoppingCartViewModel.Active = false;
            this.CheckoutViewModel.Active = true;
            this.PaymentViewModel.Active = false;
        }

        /// <summary>
        /// Returns to the home page. It shows the home page's loading overlay and refreshes
        /// customer details when logged in. Unless the session just ended, it refreshes badge data
        /// in home mode. It then pops this page.
        /// </summary>
        async Task NavigateToHome(bool hasLoggedOut = false)
        {
            if (App.PageContents.ContainsKey("MainPage"))
            {
                ContentPage homePage = App.PageContents["MainPage"];
                if (homePage != null)
                {
                    ((BaseViewModel)homePage.BindingContext).IsLoading = true;

                    if (Models.Settings.IsLoggedIn && App.TabContents.ContainsKey("Customer"))
                    {
                        await ((CustomerView)App.TabContents["Customer"]).LoadCustomerInfo();
                    }

                    // Skipped when hasLoggedOut is true, which every forced-logout path here
                    // passes.
                    if (!hasLoggedOut)
                    {
                        await ReloadCartIcon(updateHomePage: true);
                    }
                    // Pops the top page of the main navigation stack.
                    await Application.Current.MainPage.Navigation.PopAsync();

                    ((BaseViewModel)homePage.BindingContext).IsLoading = false;
                }
            }
        }
        #endregion
    }
}
