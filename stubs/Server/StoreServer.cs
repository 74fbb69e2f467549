// Stands in for the store's REST back end (loyalty, Xpress ordering, the eWay payment page, receipt images),
// doing the work on in-memory state loaded from seed.json; SMS and email go to the console.
using System.Globalization;
using System.Net.Mail;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public static class StoreServer
{
    /// <summary>Builds the server from command-line args; it listens on http://localhost:5080 unless --urls says otherwise.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] is null) builder.WebHost.UseUrls("http://localhost:5080");
        builder.Services.AddSingleton(new Store(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        var app = builder.Build();
        Map(app);
        return app;
    }

    /// <summary>Test only: the billing service reports the order paid. No HTTP endpoint does this.</summary>
    public static bool MarkPaid(WebApplication app, Guid orderGuid) => app.Services.GetRequiredService<Store>().MarkPaid(orderGuid);

    /// <summary>Test only: the texts the SMS gateway stand-in sent to a phone number, oldest first.</summary>
    public static List<string> SmsTo(WebApplication app, string phone) => app.Services.GetRequiredService<Store>().SmsTo(phone);

    /// <summary>Test only: the store's staff change a store setting (GetSettings) or an initialize value. No HTTP endpoint does this.</summary>
    public static void SetSetting(WebApplication app, string key, object value)
    {
        var store = app.Services.GetRequiredService<Store>();
        lock (store)
            if (store.Seed.Initialize.ContainsKey(key)) store.Seed.Initialize[key] = value.ToString();
            else store.Seed.Settings[key] = JsonSerializer.SerializeToNode(value);
    }

    static void Map(WebApplication app)
    {
        const string L = "/Plugins/Loyalty/", X = "/Plugins/Xpress/";
        static string Self(HttpRequest r) => $"{r.Scheme}://{r.Host}";
        app.MapGet("/api/initialize", (Store s, HttpRequest r) => s.Do(() => s.Initialize(Self(r))));
        app.MapPost(L + "GetLoginUserDetails", (Store s, LoginRequest b) => s.Do(() => s.Login(b.User)));
        app.MapPost(L + "Registration", (Store s, User b) => s.Do(() => s.Register(b)));
        app.MapPost(L + "LoginAuthentication", (Store s, User b) => s.Do(() => s.CheckPin(b)));
        app.MapPost(L + "ForgotPIN", (Store s, User b) => s.Do(() => s.ForgotPin(b)));
        app.MapGet(L + "GetCustomerLoyaltySummaryByCustomerUID", (Store s, string customerId) => s.Do(() => s.Points(customerId)));
        app.MapGet(L + "ForceLogout", (Store s, string customerId) => s.Do(() => s.ForceLogout(customerId)));
        app.MapPost(L + "RequestDeleteAccount", (Store s, DeleteRequest b) => s.Do(() => s.RequestDelete(b)));
        app.MapPost(L + "DeleteAccount", (Store s, DeleteRequest b) => s.Do(() => s.Delete(b)));
        app.MapGet(X + "GetSettings", (Store s) => s.Do(() => Store.Ok(new[] { s.Seed.Settings })));
        foreach (var (path, key) in new[] { ("GetTermsAndCondition", "TermsAndCondition"), ("GetLoyaltyBenefits", "LoyaltyBenefits"),
            ("GetPaymentResultSuccess", "PaymentResultSuccess"), ("GetPaymentResultFail", "PaymentResultFail"), ("GetAboutUs", "AboutUs"), ("GetProductSpecial", "ProductSpecial") })
            app.MapGet(X + path, (Store s) => s.Do(() => s.Topic(key)));
        app.MapGet(X + "GetCategories", (Store s) => s.Do(s.Categories));
        app.MapGet(X + "GetProductDetail", (Store s, string id) => s.Do(() => s.ProductDetail(id)));
        app.MapGet(X + "GetShoppingCart", (Store s, string customerId) => s.Do(() => s.GetCart(customerId)));
        app.MapPost(X + "AddToCart", (Store s, CartRequest b) => s.Do(() => s.AddToCart(b)));
        app.MapGet(X + "DeleteItem", (Store s, string cartItemId, string customerId) => s.Do(() => s.DeleteItem(cartItemId, customerId)));
        app.MapPost(X + "Checkout", (Store s, OrderRequest b) => s.Do(() => s.Checkout(b)));
        app.MapPost(X + "PlaceOrder", (Store s, OrderRequest b) => s.Do(() => s.PlaceOrder(b)));
        app.MapPost(X + "ProcessIncompleteOrder", (Store s, OrderRequest b) => s.Do(() => s.ProcessIncomplete(b)));
        app.MapGet(X + "GetIncompleteOrder", (Store s, string customerId) => s.Do(() => s.Incomplete(customerId)));
        app.MapPost(X + "CancelOrder", (Store s, OrderRequest b) => s.Do(() => s.Cancel(b)));
        app.MapGet(X + "GetTransaction", (Store s, string customerId) => s.Do(() => s.Transactions(customerId)));
        app.MapPost(X + "SendReceipt", (Store s, ReceiptRequest b) => s.Do(() => s.SendReceipt(b)));
        app.MapGet("/Plugins/eWayRapid/Payment", (Store s, HttpRequest r, string id) => s.PaymentPage(Self(r), id));
        app.MapGet("/PaymentComplete", (Store s, HttpRequest r, string id) => s.PaymentPage(Self(r), id, completing: true));
        app.MapGet("/receipts/{id}.png", (Store s, int id) => s.Receipt(id));
    }
}

enum StatusCode { Undefined, Success, Error, Warning, Forbidden }

// Request bodies, bound by name without regard to case.
record User(string CustomerId, string FirstName, string LastName, string Phone, string Email, string PINNumber);
record LoginRequest(User User);
record DeleteRequest(int UserId, string DeleteAccountToken, string PinNo);
record CondimentRequest(string CondimentID);
record CartRequest(string ProductId, int Qty, int CustomerId, List<CondimentRequest> Condiments);
record Pickup(DateTime PickupDate, string PickupTime, bool IsRecurring);
record OrderRequest(int CustomerId, Guid OrderGuid, Pickup ShippingOption);
record ReceiptRequest(string OrderId, string Email);

// Seed.
record Topic(string Body, bool NeedUpdate, DateTime? Modified);
record Condiment(string CondimentID, string Description, string UID, bool IsChargeable, string PLUID, decimal Price);
record Group(int CondimentGroupID, string Description, bool IsMultipleOption, List<Condiment> Condiments);
record Size(int ID, string Name, decimal OriginalPrice);
record Product(string Description, string FullDescription, string ImageUrl, List<int> CondimentGroups, List<Size> Sizes);
record Category(int CategoryID, string CategoryName, List<Product> Products);
record Seed(Dictionary<string, string> Initialize, JsonObject Settings, JsonObject StoreOpenDays, decimal TaxRate,
    Dictionary<string, Topic> Topics, List<Group> CondimentGroups, List<Category> Categories);

// State.
record CartCondiment(string CondimentGroupId, string CondimentID, string Description, string PLUID, string UID, decimal Price, decimal PriceExclTax, decimal PriceInclTax);
record CartLine(int ID, string ProductId, string Description, decimal Price, int Quantity, List<CartCondiment> Condiments);
class Customer { public int Id; public string FirstName, LastName, Phone, Email, Pin, DeleteToken; public bool LoggedOut; public List<CartLine> Cart = new(); }
class Order { public int OrderId, CustomerId; public Guid OrderGuid; public decimal Total; public DateTime Pickup, PaidOn; public bool IsRecurring; public string Status = "Pending"; }

class Store(string seedPath)
{
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null, ReadCommentHandling = JsonCommentHandling.Skip };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // The receipt image: a blank 1x1 white PNG.
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");
    public readonly Seed Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json);
    readonly Dictionary<int, Customer> _customers = new();
    readonly List<Order> _orders = new();
    readonly List<(string Phone, string Text)> _sms = new();
    int _nextCustomer = 1, _nextLine = 1, _nextOrder = 1001;

    #region Envelopes
    public IResult Do(Func<object> answer) { lock (this) return Results.Text(JsonSerializer.Serialize(answer(), Json), "application/json"); }
    static object Envelope(object data, StatusCode code, string message) => new
    {
        Data = data, Count = data is System.Collections.ICollection c ? c.Count : data is null ? 0 : 1,
        ResultStatus = new { StatusCode = code, Message = message, Operation = "" }, HttpStatusCode = 200
    };
    public static object Ok(object data, string message = "") => Envelope(data, StatusCode.Success, message);
    static object Fail(StatusCode code, string message) => Envelope(null, code, message);
    static object Expired() => Fail(StatusCode.Forbidden, "Your session has expired. Please re-login.");
    static object[] One(object item) => [item];
    static string Money(decimal value) => "$" + value.ToString("#,##0.00", Inv);
    static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    #endregion

    #region Customers
    static string Digits(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
    static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    Customer Find(string id) => int.TryParse(id, out var n) && _customers.TryGetValue(n, out var c) ? c : null;
    Customer Session(string id) => Find(id) is { LoggedOut: false } c ? c : null;
    Customer Session(int id) => Session(id.ToString(Inv));

    void NewPin(Customer c)
    {
        c.Pin = Random.Shared.Next(1000, 10000).ToString(Inv);
        _sms.Add((Digits(c.Phone), $"Your PIN is {c.Pin}"));
        Console.WriteLine($"SMS to {c.Phone}: Your PIN is {c.Pin}");
    }

    public List<object> Initialize(string self) =>
        [new { Key = "App.BaseAPIServiceUrl", Value = self }, .. Seed.Initialize.Select(kv => new { kv.Key, kv.Value })];

    public object Register(User u)
    {
        if (u == null || new[] { u.FirstName, u.LastName, u.Email }.Any(string.IsNullOrWhiteSpace) || Digits(u.Phone) == "")
            return Fail(StatusCode.Error, "Please complete your details.");
        if (_customers.Values.Any(c => Digits(c.Phone) == Digits(u.Phone)))
            return Fail(StatusCode.Error, "This mobile number is already registered.");
        var customer = new Customer { Id = _nextCustomer++, FirstName = u.FirstName.Trim(), LastName = u.LastName.Trim(), Phone = u.Phone.Trim(), Email = u.Email.Trim() };
        _customers[customer.Id] = customer;
        NewPin(customer);
        return Ok(customer.Id, "Registration successful.");
    }

    public object Login(User u)
    {
        var c = _customers.Values.FirstOrDefault(c => u != null && Same(c.FirstName, u.FirstName) && Same(c.LastName, u.LastName) && Digits(c.Phone) == Digits(u.Phone));
        return c == null ? Fail(StatusCode.Error, "Customer not found.")
            : Ok(new { CustomerId = c.Id.ToString(Inv), c.FirstName, c.LastName, c.Phone, c.Email, PINNumber = "" });
    }

    public object CheckPin(User u)
    {
        var c = Find(u?.CustomerId);
        if (c == null) return Fail(StatusCode.Error, "Customer not found.");
        if (u.PINNumber?.Trim() != c.Pin) return Fail(StatusCode.Error, "The PIN is incorrect.");
        c.LoggedOut = false;
        return Ok(null, "PIN accepted.");
    }

    public object ForgotPin(User u)
    {
        var c = Find(u?.CustomerId);
        if (c == null) return Fail(StatusCode.Error, "Customer not found.");
        NewPin(c);
        return Ok(null, "A new PIN has been sent.");
    }

    public object Points(string customerId)
    {
        var c = Session(customerId);
        if (c == null) return Fail(StatusCode.Forbidden, "Customer has been forced logged out.");
        var points = Math.Floor(_orders.Where(o => o.CustomerId == c.Id && o.Status == "Paid").Sum(o => o.Total));
        return Ok(new { CustomerID = customerId, LoyaltyPoints = points.ToString(Inv), HasLoggedOut = false });
    }

    public object ForceLogout(string customerId)
    {
        if (Find(customerId) is { } c) c.LoggedOut = true;
        return Ok(true, "Logged out.");
    }

    public object RequestDelete(DeleteRequest b)
    {
        var c = Find(b.UserId.ToString(Inv));
        if (c == null) return Fail(StatusCode.Error, "Customer not found.");
        c.DeleteToken = Guid.NewGuid().ToString("N");
        Console.WriteLine($"Delete-account token for customer {c.Id}: {c.DeleteToken}");
        return Ok(c.DeleteToken);
    }

    // The app reads this answer's Data as a bool, so a refusal carries false rather than null.
    public object Delete(DeleteRequest b)
    {
        var c = Find(b.UserId.ToString(Inv));
        if (c == null) return Envelope(false, StatusCode.Error, "Customer not found.");
        if (c.DeleteToken == null || b.DeleteAccountToken != c.DeleteToken) return Envelope(false, StatusCode.Error, "The delete request has expired. Please try again.");
        if (b.PinNo?.Trim() != c.Pin) return Envelope(false, StatusCode.Error, "The code is incorrect.");
        _customers.Remove(c.Id);
        return Ok(true, "Your account has been deleted.");
    }
    #endregion

    #region Catalog and topics
    public object Topic(string key) => Seed.Topics.TryGetValue(key, out var t)
        ? Ok(One(new { t.Body, t.NeedUpdate, ServerModifiedDate = (t.Modified?.Ticks ?? 0).ToString(Inv) }))
        : Fail(StatusCode.Error, "Topic not found.");

    public object Categories() => Ok(Seed.Categories.Select(k => new
    {
        k.CategoryID, k.CategoryName,
        Products = k.Products.Select(p => new { p.Sizes[0].ID, p.Description, OriginalPrice = p.Sizes.Min(z => z.OriginalPrice) }).ToList()
    }).ToList());

    Product FindProduct(string skuId, out Size size)
    {
        size = null;
        if (!int.TryParse(skuId, out var id)) return null;
        foreach (var p in Seed.Categories.SelectMany(k => k.Products))
            if ((size = p.Sizes.Find(z => z.ID == id)) != null) return p;
        return null;
    }

    static string Name(Product p, Size z) => $"{p.Description} {z.Name}".Trim();
    List<Group> GroupsOf(Product p) => Seed.CondimentGroups.Where(g => p.CondimentGroups.Contains(g.CondimentGroupID)).ToList();

    public object ProductDetail(string id)
    {
        var p = FindProduct(id, out _);
        if (p == null) return Fail(StatusCode.Error, "Product not found.");
        return Ok(p.Sizes.Select(z => new
        {
            z.ID, Description = Name(p, z), p.FullDescription, z.OriginalPrice, p.ImageUrl,
            CondimentGroups = GroupsOf(p).Select(g => new { g.CondimentGroupID, ProductId = z.ID, g.Description, g.IsMultipleOption, g.Condiments }).ToList()
        }).ToList());
    }
    #endregion

    #region Cart and orders
    static decimal Total(List<CartLine> lines) => lines.Sum(l => l.Quantity * (l.Price + l.Condiments.Sum(c => c.Price)));
    static object Cart(Customer c) => new { ShoppingCartItems = c.Cart, Total = Money(Total(c.Cart)) };

    // A guest (customer 0) has an empty cart and no orders rather than an expired session.
    public object GetCart(string customerId) => customerId == "0" ? Ok(One(Cart(new Customer()))) : Session(customerId) is { } c ? Ok(One(Cart(c))) : Expired();

    public object AddToCart(CartRequest b)
    {
        var c = Session(b.CustomerId);
        if (c == null) return Expired();
        var p = FindProduct(b.ProductId, out var size);
        if (p == null) return Fail(StatusCode.Error, "Product not found.");
        if (b.Qty < 1) return Fail(StatusCode.Error, "Quantity must be at least 1.");
        var condiments = new List<CartCondiment>();
        foreach (var r in b.Condiments ?? [])
        {
            var g = GroupsOf(p).Find(g => g.Condiments.Any(x => x.CondimentID == r?.CondimentID));
            if (g == null) return Fail(StatusCode.Error, "That option is not available for this product.");
            var x = g.Condiments.Find(x => x.CondimentID == r.CondimentID);
            var price = x.IsChargeable ? x.Price : 0m;
            condiments.Add(new(g.CondimentGroupID.ToString(Inv), x.CondimentID, x.Description, x.PLUID, x.UID, price, Math.Round(price * 100 / (100 + Seed.TaxRate), 2), price));
        }
        c.Cart.Add(new(_nextLine++, size.ID.ToString(Inv), Name(p, size), size.OriginalPrice, b.Qty, condiments));
        return Ok(One(Cart(c)));
    }

    public object DeleteItem(string cartItemId, string customerId)
    {
        var c = Session(customerId);
        if (c == null) return Expired();
        return c.Cart.RemoveAll(l => l.ID.ToString(Inv) == cartItemId) > 0 ? Ok(One(Cart(c))) : Fail(StatusCode.Error, "Cart item not found.");
    }

    object Shipping(DateTime pickup, bool recurring) => new
    {
        ServerCurrentTime = Now.ToString("d/M/yyyy H:mm", Inv), PickupDate = pickup, PickupTime = pickup.ToString("HH:mm", Inv),
        DisableDates = new List<DateTime>(), Seed.StoreOpenDays, IsRecurring = recurring
    };

    static DateTime PickupOf(Pickup p)
    {
        var date = DateTime.SpecifyKind(p.PickupDate, DateTimeKind.Unspecified);
        return TimeSpan.TryParse(p.PickupTime, Inv, out var time) ? date.Date + time : date;
    }

    object View(Order o) => new
    {
        o.OrderId, o.OrderGuid, SummaryTotal = new { OrderTotal = Money(o.Total) }, ShippingOption = Shipping(o.Pickup, o.IsRecurring), Errors = new List<string>()
    };

    public object Checkout(OrderRequest b) => Session(b.CustomerId) == null ? Expired() : Ok(One(new { ShippingOption = Shipping(Now, false) }));

    public object PlaceOrder(OrderRequest b)
    {
        var c = Session(b.CustomerId);
        if (c == null) return Expired();
        if (c.Cart.Count == 0) return Fail(StatusCode.Warning, "Cart is empty");
        if (b.ShippingOption == null) return Fail(StatusCode.Error, "Please choose a pickup time.");
        var o = new Order
        {
            OrderId = _nextOrder++, OrderGuid = Guid.NewGuid(), CustomerId = c.Id, Total = Total(c.Cart),
            Pickup = PickupOf(b.ShippingOption), IsRecurring = b.ShippingOption.IsRecurring
        };
        _orders.Add(o);
        c.Cart.Clear();
        return Ok(One(View(o)));
    }

    Order Pending(Customer c, Guid orderGuid) => _orders.Find(o => o.OrderGuid == orderGuid && o.CustomerId == c.Id && o.Status == "Pending");

    public object ProcessIncomplete(OrderRequest b)
    {
        var c = Session(b.CustomerId);
        if (c == null) return Expired();
        var o = Pending(c, b.OrderGuid);
        if (o == null) return Fail(StatusCode.Warning, "This order can no longer be paid.");
        if (b.ShippingOption != null) { o.Pickup = PickupOf(b.ShippingOption); o.IsRecurring = b.ShippingOption.IsRecurring; }
        return Ok(One(true));
    }

    public object Incomplete(string customerId) => customerId == "0" ? Ok(new List<object>()) : Session(customerId) is { } c
        ? Ok(_orders.Where(o => o.CustomerId == c.Id && o.Status == "Pending").OrderByDescending(o => o.OrderId).Select(View).ToList())
        : Expired();

    public object Cancel(OrderRequest b)
    {
        var c = Session(b.CustomerId);
        if (c == null) return Expired();
        var o = _orders.Find(o => o.OrderGuid == b.OrderGuid && o.CustomerId == c.Id);
        var error = o == null ? "Order not found." : o.Status != "Pending" ? $"The order is already {o.Status.ToLowerInvariant()}." : null;
        if (error != null) return Envelope(One(new { b.OrderGuid, Errors = new List<string> { error } }), StatusCode.Error, error);
        o.Status = "Cancelled";
        return Ok(One(View(o)), "Order cancelled.");
    }

    public object Transactions(string customerId) => Session(customerId) is { } c
        ? Ok(_orders.Where(o => o.CustomerId == c.Id && o.Status == "Paid").OrderByDescending(o => o.PaidOn).Select(o => new
        {
            Id = o.OrderId, OrderTotal = o.Total, CreatedOn = o.PaidOn, CollectionDate = o.Pickup.ToString("H:mm", Inv),
            PaymentStatus = o.Status, InvoiceImageUrl = $"receipts.{o.OrderId}.png"
        }).ToList())
        : Expired();

    public object SendReceipt(ReceiptRequest b)
    {
        var o = int.TryParse(b.OrderId, out var id) ? _orders.Find(o => o.OrderId == id && o.Status == "Paid") : null;
        if (o == null) return Envelope(One(false), StatusCode.Error, "Receipt not found.");
        var email = b.Email?.Trim();
        if (!MailAddress.TryCreate(email, out var to) || to.Address != email || !to.Host.Contains('.'))
            return Envelope(One(false), StatusCode.Error, "Please enter a valid email address.");
        Console.WriteLine($"Email to {email}: receipt for order #{o.OrderId}, {Money(o.Total)}");
        return Ok(One(true), "Receipt sent.");
    }
    #endregion

    #region Payment and receipts
    /// <summary>
    /// The billing service stand-in takes no payment: its page sends the web view on to a URL the app reads as unpaid.
    /// An order a test marked paid goes back to the app's return address with an access code, and the completion page
    /// the app then opens reports it paid.
    /// </summary>
    public IResult PaymentPage(string self, string id, bool completing = false)
    {
        lock (this)
        {
            var status = Guid.TryParse(id, out var g) ? _orders.Find(o => o.OrderGuid == g)?.Status : null;
            var next = status == "Pending" ? $"{self}/Plugins/eWayRapid/CancelPayment"
                : status == "Paid" ? (completing ? $"{self}/PaymentCompleteMobile?id={g}" : $"http://localhost/PaymentComplete?isMobileApp=True&AccessCode={g:N}")
                : $"{self}/Plugins/eWayRapid/Result?message={Uri.EscapeDataString("This order cannot be paid.")}";
            return Results.Content($"<!DOCTYPE html><html><head><meta http-equiv=\"refresh\" content=\"0;url={next}\"></head>" +
                $"<body><p>Payment was not taken.</p><a href=\"{next}\">Continue</a></body></html>", "text/html");
        }
    }

    public IResult Receipt(int orderId) { lock (this) return _orders.Any(o => o.OrderId == orderId && o.Status == "Paid") ? Results.File(Png, "image/png") : Results.NotFound(); }

    public bool MarkPaid(Guid orderGuid)
    {
        lock (this)
        {
            var o = _orders.Find(o => o.OrderGuid == orderGuid && o.Status == "Pending");
            if (o == null) return false;
            o.Status = "Paid";
            o.PaidOn = Now;
            return true;
        }
    }

    public List<string> SmsTo(string phone) { lock (this) return _sms.Where(m => m.Phone == Digits(phone)).Select(m => m.Text).ToList(); }
    #endregion
}
