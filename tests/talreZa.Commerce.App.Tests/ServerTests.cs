using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Server;
using Xunit;

namespace talreZa.Commerce.App.Tests;

/// <summary>
/// The back-end stand-in's rules that the app's jobs rest on, through HTTP on 127.0.0.1 (a fresh server per test).
/// </summary>
public class ServerTests : IAsyncLifetime
{
    private const int Success = 1, Error = 2, Forbidden = 4;
    private WebApplication _app;
    private HttpClient _http;

    public async Task InitializeAsync()
    {
        _app = StoreServer.Build(["--urls", "http://127.0.0.1:0"]);
        await _app.StartAsync();
        _http = new HttpClient { BaseAddress = new Uri(_app.Urls.First()) };
    }

    public async Task DisposeAsync()
    {
        _http.Dispose();
        await _app.DisposeAsync();
    }

    [Fact]
    public async Task OnlyTheSentPinIsAcceptedAndAPhoneRegistersOnce()
    {
        var id = await Register("0400111222");
        var pin = SentPin("0400111222");

        Assert.Equal(Error, Status(await Post("/Plugins/Loyalty/LoginAuthentication", new { CustomerId = id, PINNumber = pin == "1234" ? "4321" : "1234" })));
        Assert.Equal(Success, Status(await Post("/Plugins/Loyalty/LoginAuthentication", new { CustomerId = id, PINNumber = pin })));
        Assert.Equal(Error, Status(await Post("/Plugins/Loyalty/Registration", new { FirstName = "Other", LastName = "Person", Phone = "0400 111 222", Email = "o@example.com" })));
    }

    [Fact]
    public async Task CartTotalCountsQuantityAndChargeableCondiments()
    {
        var id = await SignIn("0400333444");

        // Flat White Regular 4.50 with oat milk 0.80 and an extra shot 0.50, twice; then banana bread 6.00.
        var cart = await Post("/Plugins/Xpress/AddToCart", new { productId = "101", qty = 2, customerId = int.Parse(id), condiments = new[] { new { CondimentID = "13" }, new { CondimentID = "21" } } });
        Assert.Equal("$11.60", (string)cart["Data"][0]["Total"]);
        cart = await Post("/Plugins/Xpress/AddToCart", new { productId = "211", qty = 1, customerId = int.Parse(id), condiments = Array.Empty<object>() });
        Assert.Equal("$17.60", (string)cart["Data"][0]["Total"]);

        var bread = (int)cart["Data"][0]["ShoppingCartItems"][1]["ID"];
        cart = await Get($"/Plugins/Xpress/DeleteItem?cartItemId={bread}&customerId={id}");
        Assert.Equal("$11.60", (string)cart["Data"][0]["Total"]);
    }

    [Fact]
    public async Task CancellingAnUnknownOrderAnswersAnErrorAndAPendingOneIsCancelled()
    {
        var id = int.Parse(await SignIn("0400555666"));
        var unknown = await Post("/Plugins/Xpress/CancelOrder", new { customerId = id, orderGuid = Guid.NewGuid() });
        Assert.NotEmpty(unknown["Data"][0]["Errors"].AsArray());

        var order = await PlaceOrder(id);
        var cancelled = await Post("/Plugins/Xpress/CancelOrder", new { customerId = id, orderGuid = order });
        Assert.Empty(cancelled["Data"][0]["Errors"].AsArray());
        Assert.Empty((await Get($"/Plugins/Xpress/GetIncompleteOrder?customerId={id}"))["Data"].AsArray());
    }

    [Fact]
    public async Task PointsComeFromPaidOrdersAndAForcedLogoutEndsTheSession()
    {
        var id = int.Parse(await SignIn("0400777888"));
        var order = await PlaceOrder(id);
        var points = $"/Plugins/Loyalty/GetCustomerLoyaltySummaryByCustomerUID?customerId={id}&deviceId=d&appVersion=1.0.0";
        Assert.Equal("0", (string)(await Get(points))["Data"]["LoyaltyPoints"]);

        Assert.True(StoreServer.MarkPaid(_app, order));
        Assert.Equal("11", (string)(await Get(points))["Data"]["LoyaltyPoints"]);

        Assert.True((bool)(await Get($"/Plugins/Loyalty/ForceLogout?customerId={id}"))["Data"]);
        Assert.Contains("Customer has been forced logged out.", await _http.GetStringAsync(points));
        var cart = await Get($"/Plugins/Xpress/GetShoppingCart?customerId={id}");
        Assert.Equal(Forbidden, Status(cart));
        Assert.Null(cart["Data"]);
    }

    private async Task<Guid> PlaceOrder(int id)
    {
        await Post("/Plugins/Xpress/AddToCart", new { productId = "101", qty = 2, customerId = id, condiments = new[] { new { CondimentID = "13" }, new { CondimentID = "21" } } });
        var shipping = (await Post("/Plugins/Xpress/Checkout", new { customerId = id }))["Data"][0]["ShippingOption"];
        var placed = await Post("/Plugins/Xpress/PlaceOrder", new { customerId = id, shippingOption = shipping, IsNewOrRandomRecurringOrder = false });
        return Guid.Parse((string)placed["Data"][0]["OrderGuid"]);
    }

    private async Task<string> Register(string phone)
    {
        Assert.Equal(Success, Status(await Post("/Plugins/Loyalty/Registration", new { FirstName = "Jane", LastName = "Citizen", Phone = phone, Email = "jane@example.com" })));
        var user = await Post("/Plugins/Loyalty/GetLoginUserDetails", new { user = new { FirstName = "jane", LastName = "citizen", Phone = phone } });
        return (string)user["Data"]["CustomerId"];
    }

    private async Task<string> SignIn(string phone)
    {
        var id = await Register(phone);
        Assert.Equal(Success, Status(await Post("/Plugins/Loyalty/LoginAuthentication", new { CustomerId = id, PINNumber = SentPin(phone) })));
        return id;
    }

    private string SentPin(string phone) => StoreServer.SmsTo(_app, phone).Last().Split(' ').Last();

    private static int Status(JsonNode answer) => (int)answer["ResultStatus"]["StatusCode"];

    private Task<JsonNode> Get(string path) => Post(path, null, get: true);

    private async Task<JsonNode> Post(string path, object body, bool get = false)
    {
        var response = get ? await _http.GetAsync(path) : await _http.PostAsJsonAsync(path, body);
        response.EnsureSuccessStatusCode();
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }
}
