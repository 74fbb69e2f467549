using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Windows.Input;
using Server;
using Syncfusion.Maui.Barcode;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.TabView;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using Xunit;

namespace talreZa.Commerce.App.Tests;

/// <summary>
/// The loyalty jobs, driven from the tabbed page through the commands its views bind, against the
/// server stand-in; each test starts and ends on the logged-out Home. Then the rules they rest on.
/// </summary>
[Collection("Phone")]
public class LoyaltyTests(Phone phone)
{
    private static readonly Printout Screen = new();
    private static int _phones;

    [Fact]
    public async Task ANewerVersionPromptsAnUpgradeAndChangedStartSettingsAreAnnounced()
    {
        StoreServer.SetSetting(phone.Server, "AndroidVersionName", "9.9.9");
        StoreServer.SetSetting(phone.Server, "App.EnableLoyalty", "0");
        Assert.StartsWith("Settings update: The app has received an update", await Alert("Settings update", Restart));
        var tabs = TabsVm;
        var update = Phone.Tabs.FindByName<SfPopup>("UpdateMessage");
        await Phone.Until(() => tabs.DisplayUpdateMessage && update.IsOpen, "upgrade prompt");
        Assert.Equal("New Version Available", tabs.HeaderUpdateText);
        Assert.StartsWith("You are not running the latest version of this app.", tabs.ContentUpdateText);

        Assert.Equal("[browser] https://play.google.com/store/apps/details?id=talreZaPtyLimited.talreZaDemo",
            await Printed("[browser]", () => Phone.OnMain(() => Button(update, "Yes").SendClicked())));
        await Phone.OnMain(() => Button(update, "No").SendClicked());
        await Phone.Until(() => !tabs.DisplayUpdateMessage && !update.IsOpen);

        StoreServer.SetSetting(phone.Server, "AndroidVersionName", "1.0.0");
        StoreServer.SetSetting(phone.Server, "App.EnableLoyalty", "1");
        await Restart();
        await Phone.Until(() => !Settings.SettingUpdate && !tabs.DisplayUpdateMessage);
    }

    [Fact]
    public async Task HomeOpensSignUpLoginAndBenefits()
    {
        var home = Main.HomeViewModel;
        var page = Find<HomePage>();
        Assert.True(Button(page, "Loyalty Benefits").IsVisible);
        await Click(page, "Are you a New Customer?", () => Main.SignupViewModel.Active && !home.Active);
        await Go(Main.SignupViewModel.Cancel, () => home.Active);
        await Click(page, "Are you an Existing Customer?", () => Main.LoginViewModel.Active && !home.Active);
        await Go(Main.LoginViewModel.CancelCommand, () => home.Active);
        await Click(page, "Loyalty Benefits", () => Main.LoyaltyBenefitViewModel.Active && !home.Active);
        await TapTab(0, LoggedOutHome);
    }

    [Fact]
    public async Task SignUpChecksTheFormShowsTheTermsRegistersAndAsksForThePin()
    {
        var signup = Main.SignupViewModel;
        var number = NewPhone();
        await Go(Main.HomeViewModel.NewCustomerCommand, () => signup.Active);
        Assert.Equal("Registration: Please complete your details", await Alert("Registration", () => Phone.OnMain(() =>
        {
            signup.FirstName = signup.LastName = signup.MobileNumber = signup.Email = "";
            signup.SignUp.Execute(null);
        })));

        await Go(signup.TermCondCommand, () => signup.DisplayPopup);
        Assert.Contains("Points are earned on paid orders", signup.HtmlSource.Html);
        await Go(signup.CloseTermsAndCond, () => !signup.DisplayPopup);

        await StartSignUp(number, "jane");
        Assert.StartsWith("We have just sent you a PIN via SMS", Main.AccessCodeViewModel.AccessCodeInfo);
        Assert.Equal("", Main.AccessCodeViewModel.PINNumber);
        Assert.Equal("Jane Citizen", Settings.CustomerFullName);
        await Go(Main.AccessCodeViewModel.Cancel, LoggedOutHome);
    }

    [Fact]
    public async Task LoginFindsTheCustomerByNameAndMobile()
    {
        var number = NewPhone();
        await SignUp(number);
        await LogOut();
        var login = Main.LoginViewModel;
        await Go(Main.HomeViewModel.ExistingCustomerCommand, () => login.Active);
        Assert.Equal("Login: Please input your login details", await Alert("Login: Please", () => LogIn("", "", "")));
        Assert.StartsWith("Login: Unfortunately we could not find you", await Alert("Login: Unfortunately", () => LogIn("Jane", "Nobody", number)));
        await LogIn("JANE", "citizen", number);
        await Phone.Until(() => Main.AccessCodeViewModel.Active);
        Assert.StartsWith("Please enter the PIN which you received", Main.AccessCodeViewModel.AccessCodeInfo);
        await Go(Main.AccessCodeViewModel.Cancel, LoggedOutHome);
    }

    [Fact]
    public async Task ALoginAttemptShowsOneAlert()
    {
        var number = NewPhone();
        await SignUp(number);
        await LogOut();
        var login = Main.LoginViewModel;
        await Go(Main.HomeViewModel.ExistingCustomerCommand, () => login.Active);
        await LogIn("Jane", "Citizen", number);
        await Phone.Until(() => Main.AccessCodeViewModel.Active);
        await Go(Main.AccessCodeViewModel.Cancel, LoggedOutHome);
        await Go(Main.HomeViewModel.ExistingCustomerCommand, () => login.Active);
        Assert.Equal("Login: Please input your login details", Assert.Single(await Alerts(() => LogIn("", "", ""))));
        Assert.StartsWith("Login: Unfortunately we could not find you", Assert.Single(await Alerts(() => LogIn("Jane", "Nobody", number))));
        await Go(login.CancelCommand, LoggedOutHome);
    }

    [Fact]
    public async Task PinIsCheckedResentAndLogsTheCustomerIn()
    {
        var number = NewPhone();
        await StartSignUp(number);
        var pin = Main.AccessCodeViewModel;
        Assert.Equal("Authentication PIN: Please input your PIN", await Alert("Authentication PIN", () => Pin("")));
        Assert.Equal("Authentication PIN: The PIN is incorrect.", await Alert("Authentication PIN", () => Pin("0000")));
        Assert.Equal("Request PIN: Your PIN has been sent to your mobile number.", await Alert("Request PIN", () => Phone.OnMain(() => pin.ForgotPIN.Execute(null))));
        Assert.Equal(2, StoreServer.SmsTo(phone.Server, number).Count);

        await Pin(SentPin(number));
        await Phone.Until(() => Main.CustomerViewModel.Active && Settings.IsLoggedIn && TabsVm.UserAuthenticated);
        var stored = await ServiceHelper.GetService<IStorageService>().GetUniqueUserAsync(Settings.UserId);
        Assert.True(stored.IsLogin);
        Assert.Equal(number, stored.Phone);
        await LogOut();
    }

    [Fact]
    public async Task CardShowsNamePointsQrCodeTermsAndItsButtons()
    {
        var id = await SignUp(NewPhone());
        await PaidOrder(id);
        var card = Main.CustomerViewModel;
        await TapTab(0, () => card.IsFinishedLoading && card.CurrentPoints == 6);
        Assert.Equal(("Jane Citizen", "Your Loyalty Points:"), (card.CustomerFullName, card.LoyaltyPointTitle));
        Assert.Equal(id, Find<CustomerView>().FindByName<SfBarcodeGenerator>("barcode").Value);

        await Go(card.TermCondCommand, () => card.DisplayPopup);
        var terms = Find<CustomerView>().FindByName<SfPopup>("popup");
        Assert.Contains("Points are earned on paid orders", ((HtmlWebViewSource)terms.GetVisualTreeDescendants().OfType<WebView>().Single().Source).Html);
        await Phone.OnMain(() => Button(terms, "Close").SendClicked());
        await Phone.Until(() => !card.DisplayPopup && !terms.IsOpen);

        await StoreSettings(("ShopOnlineUrl", "https://shop.example.com/"));
        Assert.Equal("[launcher] https://shop.example.com/", await Printed("[launcher]", () => Phone.OnMain(() => card.ShopOnline.Execute(null))));
        await StoreSettings(("ShopOnlineUrl", "shop.example.com"));
        Assert.Equal("Invalid Shop URL: Unable to open Shop, the URL was invalid.", await Alert("Invalid Shop URL", () => Phone.OnMain(() => card.ShopOnline.Execute(null))));
        await StoreSettings(("ShopOnlineUrl", ""));

        await Go(card.LoyaltyBenefits, () => Main.LoyaltyBenefitViewModel.Active && !card.Active);
        await TapTab(0, () => card.Active);
        await Go(card.ViewHistory, () => Main.TransactionHistoryViewModel.Active && !card.Active);
        await TapTab(0, () => card.Active);
        await LogOut();
    }

    [Fact]
    public async Task BenefitsPageShowsTheBenefitsTopic()
    {
        await Go(Main.HomeViewModel.LoyaltyBenefitCommand, () => Main.LoyaltyBenefitViewModel.Active);
        Assert.Contains("<h3>Loyalty benefits</h3>", Main.LoyaltyBenefitViewModel.HtmlSource.Html);
        await TapTab(0, LoggedOutHome);
    }

    [Fact]
    public async Task HistoryListsTransactionsAndAReceiptIsShownAndEmailed()
    {
        var id = await SignUp(NewPhone());
        await PaidOrder(id);
        var history = Main.TransactionHistoryViewModel;
        await Go(Main.CustomerViewModel.ViewHistory, () => history.Active && history.Transactions?.Count == 1);
        var row = history.Transactions[0];
        Assert.Equal(("Purchase", 6.00m), (row.TransactionType, row.TotalAmount));

        // The grid's receipt cell for the row, tapped.
        var view = Find<TransactionHistoryView>();
        await Phone.OnMain(() =>
        {
            var cell = (View)view.FindByName<SfDataGrid>("dataGrid").Columns.OfType<DataGridTemplateColumn>().Last().CellTemplate.CreateContent();
            cell.BindingContext = row;
            cell.GetVisualTreeDescendants().OfType<SfButton>().Single().SendClicked();
        });
        var popup = view.FindByName<SfPopup>("popup");
        await Phone.Until(() => history.DisplayPopup && popup.IsOpen);
        Assert.Contains($"/receipts/{row.OrderId}.png", history.ReceiptHtml);
        Assert.Equal("jane@example.com", history.Email);

        await Phone.OnMain(() => { history.Email = "jane@example"; Button(popup, "Send").SendClicked(); });
        await Phone.Until(() => history.SendFail && history.SendEnabled);
        await Phone.OnMain(() => { history.Email = "jane@example.com"; Button(popup, "Send").SendClicked(); });
        await Phone.Until(() => history.SendSuccess && !history.SendFail && !history.SendEnabled);
        await Phone.OnMain(() => Button(popup, "Close").SendClicked());
        await Phone.Until(() => !history.DisplayPopup && !popup.IsOpen);

        // The login message, built while the history shows, leaves the login section alone on show.
        await Phone.OnMain(() => new NavigateToLoginPageMessage(Main));
        Assert.True(Main.LoginViewModel.Active && !history.Active);
        await TapTab(0, () => Main.CustomerViewModel.Active);
        await LogOut();
    }

    [Fact]
    public async Task SpecialsShowsTheSpecialAndClearsItsNewBadgeAndAboutUsShowsAboutUs()
    {
        var badge = Tabs.Items[2];
        await Phone.Until(() => !string.IsNullOrEmpty(Settings.Special) && badge.BadgeText == "new", "the new badge");
        var specials = ((SpecialMainPageViewModel)Find<SpecialMainPage>().BindingContext).SpecialsViewModel;
        await TapTab(2, () => specials.Active && badge.BadgeText == "");
        Assert.Contains("This week's special", specials.HtmlSource.Html);
        await TapTab(3, () => About.AboutViewModel.Active && !About.SettingsViewModel.Active);
        Assert.Contains("<h3>About us</h3>", About.AboutViewModel.HtmlSource.Html);
        await TapTab(0, LoggedOutHome);
    }

    [Fact]
    public async Task SettingsClearDataAndDeleteAccountReturnToTheLoggedOutHome()
    {
        var number = NewPhone();
        await SignUp(number);
        var settings = await OpenSettings();
        await Go(settings.ClearData, () => settings.DisplayPopup);
        await Go(settings.Reject, () => !settings.DisplayPopup);
        Assert.True(Settings.IsLoggedIn);
        await Go(settings.ClearData, () => settings.DisplayPopup);
        await Go(settings.Accept, LoggedOutHome);
        Assert.Empty(await ServiceHelper.GetService<IStorageService>().GetUniqueUsersAsync());

        await SignUp(NewPhone());
        await OpenSettings();
        Assert.Equal("Delete Account: The code is incorrect.", await Alert("Delete Account", () => DeleteAccount("0000")));
        Assert.EndsWith($"ending in {Settings.UserPhone[^3..]}", settings.VerificationDeleteAccountMessage);
        Assert.StartsWith("Delete Account: Your account has been deleted.", await Alert("Delete Account", () => DeleteAccount(SentPin(Settings.UserPhone))));
        await Phone.Until(LoggedOutHome);
    }

    [Fact]
    public async Task SeveralUsersAreAddedAndChangedOnTheCard()
    {
        await StoreSettings(("AllowMultipleUser", true));
        var first = await SignUp(NewPhone(), "Anne");
        var card = Main.CustomerViewModel;
        await Go(card.AddUser, LoggedOutHome);
        var second = await SignUp(NewPhone(), "Bill");
        await Go(card.ChangeUser, () => Settings.UserId == first && card.IsFinishedLoading && card.CustomerFullName == "Anne Citizen");
        Assert.Equal(first, card.BarcodeText);

        // Logging out the current user makes the other stored user current.
        await Go((await OpenSettings()).ForceLogoutCommand, () => Settings.UserId == second && card.Active && card.IsFinishedLoading && card.CustomerFullName == "Bill Citizen");
        await LogOut();
        await StoreSettings(("AllowMultipleUser", false));
    }

    [Fact]
    public async Task LoggingOutTheUserStoredLastShowsTheOtherUsersCard()
    {
        await StoreSettings(("AllowMultipleUser", true));
        var first = await SignUp(NewPhone(), "Anne");
        var card = Main.CustomerViewModel;
        await Go(card.AddUser, LoggedOutHome);
        await SignUp(NewPhone(), "Bill");
        await Go((await OpenSettings()).ForceLogoutCommand, () => Settings.UserId == first && Settings.IsLoggedIn && card.Active && card.IsFinishedLoading && card.CustomerFullName == "Anne Citizen");
        await LogOut();
        await StoreSettings(("AllowMultipleUser", false));
    }

    [Fact]
    public async Task ALoggedInStateWithoutAUserIdDoesNotThrow()
    {
        // What an expired session at the PIN step or at start leaves: logged in, no user id.
        Settings.IsLoggedIn = true;
        Settings.UserId = "";
        Assert.Equal("Login Required: Your session has expired. Please re-login.", await Alert("Login Required", () => TapTab(0, LoggedOutHome)));
    }

    [Theory]
    [InlineData("jane@example.com", true)]
    [InlineData("jane.citizen+loyalty@mail.example.com.au", true)]
    [InlineData("jane@example", false)]
    [InlineData("jane example.com", false)]
    [InlineData(" jane@example.com", false)]
    [InlineData("", false)]
    public async Task AReceiptGoesOnlyToAWholeEmailAddress(string email, bool sent)
    {
        // A refused address fails at once; an accepted one waits for the server.
        var refused = await Phone.OnMain(() =>
        {
            var history = new TransactionHistoryViewModel { Email = email };
            history.SendEmail.Execute("1");
            return history.SendFail;
        });
        Assert.Equal(!sent, refused);
    }

    [Theory]
    [InlineData("", "Citizen", "0400000001", "jane@example.com")]
    [InlineData("Jane", "", "0400000001", "jane@example.com")]
    [InlineData("Jane", "Citizen", "", "jane@example.com")]
    [InlineData("Jane", "Citizen", "0400000001", "")]
    public async Task SignUpNeedsEveryField(string first, string last, string mobile, string email)
    {
        Assert.Equal("Registration: Please complete your details", await Alert("Registration", () =>
            Phone.OnMain(() => new SignupViewModel { FirstName = first, LastName = last, MobileNumber = mobile, Email = email }.SignUp.Execute(null))));
        Assert.Empty(StoreServer.SmsTo(phone.Server, mobile));
    }

    [Theory]
    [InlineData("", "Citizen", "0400000002")]
    [InlineData("Jane", "", "0400000002")]
    [InlineData("Jane", "Citizen", "")]
    public async Task LoginNeedsNameAndMobile(string first, string last, string mobile)
    {
        Assert.Equal("Login: Please input your login details", await Alert("Login: Please", () =>
            Phone.OnMain(() => new LoginViewModel { FirstName = first, LastName = last, MobileNumber = mobile }.SubmitCommand.Execute(null))));
    }

    [Fact]
    public async Task LogoutOfTheOnlyUserForgetsIt()
    {
        var storage = ServiceHelper.GetService<IStorageService>();
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "9001", Email = "a@example.com", IsLogin = true });
        (Settings.UserId, Settings.UserEmail, Settings.IsLoggedIn) = ("9001", "a@example.com", true);
        Assert.True(await ServiceHelper.GetService<ISettingsService>().HandleForceLogout());
        Assert.Empty(await storage.GetUniqueUsersAsync());
        Assert.Equal(("", "", false), (Settings.UserId, Settings.UserEmail, Settings.IsLoggedIn));
    }

    [Fact]
    public async Task LogoutWithSeveralUsersMakesTheOtherCurrent()
    {
        var storage = ServiceHelper.GetService<IStorageService>();
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "9002", IsLogin = true });
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "9003" });
        await storage.SaveUniqueUserAsync(new UniqueUser { CustomerId = "9004" });
        (Settings.UserId, Settings.IsLoggedIn, Settings.AllowMultipleUser) = ("9002", true, true);
        try
        {
            Assert.True(await ServiceHelper.GetService<ISettingsService>().HandleForceLogout());
            Assert.Equal([("9003", true), ("9004", false)], (await storage.GetUniqueUsersAsync()).Select(u => (u.CustomerId, u.IsLogin)));
            Assert.Equal(("9003", true), (Settings.UserId, Settings.IsLoggedIn));
            Assert.True(await ServiceHelper.GetService<ISettingsService>().HandleForceLogout());
            Assert.Equal(("9004", true), (Settings.UserId, Settings.IsLoggedIn));
            Assert.True(await ServiceHelper.GetService<ISettingsService>().HandleForceLogout());
            Assert.Equal(("", false), (Settings.UserId, Settings.IsLoggedIn));
        }
        finally
        {
            Settings.AllowMultipleUser = false;
        }
    }

    #region Helpers
    private static T Find<T>() where T : Element => Phone.Tabs.GetVisualTreeDescendants().OfType<T>().First();

    private static MainPageViewModel Main => (MainPageViewModel)Find<MainPage>().BindingContext;

    private static AboutMainPageViewModel About => (AboutMainPageViewModel)Find<AboutMainPage>().BindingContext;

    private static TabbedPageViewModel TabsVm => (TabbedPageViewModel)Phone.Tabs.BindingContext;

    private static SfTabView Tabs => Find<SfTabView>();

    private static SfButton Button(Element within, string text) => within.GetVisualTreeDescendants().OfType<SfButton>().Single(b => b.Text == text);

    private static string NewPhone() => "0455" + Interlocked.Increment(ref _phones).ToString("000000");

    private string SentPin(string number) => StoreServer.SmsTo(phone.Server, number).Last().Split(' ').Last();

    private static async Task Go(ICommand command, Func<bool> shown)
    {
        await Phone.OnMain(() => command.Execute(null));
        await Phone.Until(shown);
    }

    private static Task Click(Element within, string text, Func<bool> shown) => Go(new Command(() => Button(within, text).SendClicked()), shown);

    private static Task TapTab(int index, Func<bool> shown) => Go(new Command(() => Tabs.SendTabItemTapped(index)), shown);

    private static bool LoggedOutHome() => Main.HomeViewModel.Active && !Main.CustomerViewModel.Active && !Settings.IsLoggedIn
        && !TabsVm.UserAuthenticated && Tabs.SelectedIndex == 0 && !About.SettingsViewModel.Active;

    private async Task StartSignUp(string number, string first = "Jane")
    {
        var signup = Main.SignupViewModel;
        await Go(Main.HomeViewModel.NewCustomerCommand, () => signup.Active);
        await Phone.OnMain(() =>
        {
            (signup.FirstName, signup.LastName, signup.MobileNumber, signup.Email) = (first, "Citizen", number, "jane@example.com");
            signup.SignUp.Execute(null);
        });
        await Phone.Until(() => Main.AccessCodeViewModel.Active && StoreServer.SmsTo(phone.Server, number).Count == 1, "the PIN step");
    }

    private static Task Pin(string pin) => Phone.OnMain(() =>
    {
        Main.AccessCodeViewModel.PINNumber = pin;
        Main.AccessCodeViewModel.Submit.Execute(null);
    });

    /// <summary>Signs a new customer up through Home and the PIN step; returns the customer id once the card shows.</summary>
    private async Task<string> SignUp(string number, string first = "Jane")
    {
        await StartSignUp(number, first);
        await Pin(SentPin(number));
        await Phone.Until(() => Main.CustomerViewModel.Active && Main.CustomerViewModel.IsFinishedLoading, "the card");
        return Settings.UserId;
    }

    private static Task LogIn(string first, string last, string mobile) => Phone.OnMain(() =>
    {
        var login = Main.LoginViewModel;
        (login.FirstName, login.LastName, login.MobileNumber) = (first, last, mobile);
        login.SubmitCommand.Execute(null);
    });

    /// <summary>The footer's settings icon, tapped: the About Us tab shows the settings. First the card's points
    /// have loaded, here and in the copy of the Home tab on the SettingPage the app keeps (which would otherwise
    /// find the session ended and log out again later).</summary>
    private static async Task<SettingsViewModel> OpenSettings()
    {
        await Phone.Until(() => new Page[] { Phone.Tabs, App.PageContents["SettingPage"] }
            .All(p => ((MainPageViewModel)p.GetVisualTreeDescendants().OfType<MainPage>().First().BindingContext).CustomerViewModel.IsFinishedLoading), "the card's points");
        var tap = (TapGestureRecognizer)Phone.Tabs.FindByName<Grid>("settingIcon").GestureRecognizers[0];
        await Phone.OnMain(() => tap.Command.Execute(tap.CommandParameter));
        await Phone.Until(() => About.SettingsViewModel.Active && !About.AboutViewModel.Active && Tabs.SelectedIndex == 3);
        return About.SettingsViewModel;
    }

    private static async Task LogOut()
    {
        await Go((await OpenSettings()).ForceLogoutCommand, LoggedOutHome);
    }

    private static async Task DeleteAccount(string code)
    {
        var settings = About.SettingsViewModel;
        await Go(settings.DeleteAccount, () => settings.IsRequestDeleteAccount);
        await Go(settings.ConfirmDeleted, () => settings.IsConfirmDeleteAccount && !settings.IsRequestDeleteAccount);
        settings.PINNumber = code;
        await Phone.OnMain(() => settings.ProceedDeleteAccount.Execute(null));
    }

    /// <summary>What the next start does with the store's settings: App.SetMainPage arms the version check,
    /// App.OnStart loads the settings; then the tabbed page appears again (Order tab, then Back).</summary>
    private static async Task Restart()
    {
        Settings.RunCheckVersion = true;
        await ServiceHelper.GetService<ISettingsService>().InitializeSettings();
        await Phone.OnMain(() => Tabs.SendTabItemTapped(1));
        await Phone.Until(() => Phone.Shown is OrderPage);
        // Back only while the order page shows: on the Home tab it would ask to close the app.
        await Phone.OnMain(() => { if (Phone.Shown is OrderPage) Application.Current.MainPage.SendBackButtonPressed(); });
        await Phone.Until(() => Phone.Shown is TabbedPage);
    }

    /// <summary>The store's staff change settings; the app loads them as a start does.</summary>
    private async Task StoreSettings(params (string Key, object Value)[] settings)
    {
        foreach (var (key, value) in settings)
            StoreServer.SetSetting(phone.Server, key, value);
        await ServiceHelper.GetService<ISettingsService>().InitializeSettings();
    }

    /// <summary>The customer buys a banana bread ($6.00) through the server's API and the billing service takes the payment.</summary>
    private async Task PaidOrder(string customerId)
    {
        using var http = new HttpClient { BaseAddress = new Uri(phone.Server.Urls.First()) };
        var id = int.Parse(customerId);
        await http.PostAsJsonAsync("/Plugins/Xpress/AddToCart", new { productId = "211", qty = 1, customerId = id });
        var placed = await http.PostAsJsonAsync("/Plugins/Xpress/PlaceOrder", new { customerId = id, shippingOption = new { PickupDate = DateTime.Today, PickupTime = "12:00" } });
        var order = JsonNode.Parse(await placed.Content.ReadAsStringAsync())["Data"][0]["OrderGuid"];
        Assert.True(StoreServer.MarkPaid(phone.Server, Guid.Parse((string)order)));
    }

    /// <summary>Runs the action, then waits for the phone to print a line starting with the text; returns that line.</summary>
    private static async Task<string> Printed(string start, Func<Task> act)
    {
        var mark = Screen.Count;
        await act();
        string line = null;
        await Phone.Until(() => (line = Screen.After(mark).FirstOrDefault(l => l.StartsWith(start))) != null, start);
        return line;
    }

    /// <summary>The alert the action brings up, as "Title: Message".</summary>
    private static async Task<string> Alert(string title, Func<Task> act)
    {
        var line = await Printed("[alert] " + title, act);
        return line["[alert] ".Length..line.LastIndexOf(" [")];
    }

    /// <summary>Every alert the action brings up, as "Title: Message" (those that follow the first within half a second too).</summary>
    private static async Task<List<string>> Alerts(Func<Task> act)
    {
        var mark = Screen.Count;
        await Alert("", act);
        await Task.Delay(500);
        return Screen.After(mark).Where(l => l.StartsWith("[alert] ")).Select(l => l["[alert] ".Length..l.LastIndexOf(" [")]).ToList();
    }

    /// <summary>A copy of what the phone prints; Phone.Alert sees only the alerts with two buttons.</summary>
    private sealed class Printout : TextWriter
    {
        private readonly TextWriter _console = Console.Out;
        private readonly List<string> _lines = new();

        public Printout() => Console.SetOut(Synchronized(this));

        public override System.Text.Encoding Encoding => _console.Encoding;

        public int Count
        {
            get { lock (_lines) return _lines.Count; }
        }

        public List<string> After(int mark)
        {
            lock (_lines) return _lines.Skip(mark).ToList();
        }

        public override void Write(char value) => _console.Write(value);

        public override void WriteLine(string value)
        {
            lock (_lines) _lines.Add(value);
            _console.WriteLine(value);
        }
    }
    #endregion
}
