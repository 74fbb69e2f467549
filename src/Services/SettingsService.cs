/*
 * Loads app configuration from two remote sources into the static Settings and Config stores, and
 * handles user logout, data clearing and account deletion. InitializeSettingService reads a
 * key/value list from the initialize endpoint into the live Settings values.
 * ReloadSettingFromAPIService reads the same list into the New* values and compares them with the
 * live ones to detect a change. InitializeSettings pulls server settings and several content
 * topics through the BaseService fetch helpers. The logout and clear-data paths call the loyalty
 * service before deleting stored users through the storage service, and failures are shown as
 * alerts on the current main page.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using Newtonsoft.Json;
using SQLite;

namespace talreZa.Commerce.App.Services;

public class SettingsService : BaseService, ISettingsService
{
    /// <summary>
    /// Both collaborators are resolved from ServiceHelper in the constructor, so every instance,
    /// including the one behind Instance, gets its own references.
    /// </summary>
    private IStorageService _storageService;
    private ILoyaltyService _loyaltyService;
    /// <summary>
    /// Backing field for Instance: it is filled on the first read and returned on later reads,
    /// while direct construction still creates separate instances.
    /// </summary>
    static SettingsService _settingService;

    public static SettingsService Instance => _settingService is not null ? _settingService : _settingService = new SettingsService();

    public SettingsService()
    {
        _storageService = ServiceHelper.GetService<IStorageService>();
        _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
    }

    /// <summary>
    /// Overwrites the live base URL, loyalty flag and express-ordering flag from the initialize
    /// endpoint, keyed by the app package name. A non-success status, an empty body, a body
    /// rejected by ValidateError or a null deserialization leaves every setting unchanged without
    /// any alert.
    /// </summary>
    public async Task InitializeSettingService()
    {
        using (var client = new HttpClient())
        {
            client.BaseAddress = new Uri(App.InitializeAPIServiceUrl);
            HttpResponseMessage response = await client.GetAsync($"/api/initialize/?id={AppInfo.PackageName}");
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                if (result != "")
                {
                    if (ValidateError(result))
                    {
                        var settingList = JsonConvert.DeserializeObject<List<AppSetting>>(result);
                        if (settingList is not null)
                        {
                            foreach (var item in settingList)
                            {
                                // Keys are lower-cased before matching, so "App.EnableLoyalty" and
                                // "app.enableloyalty" hit the same case, and unknown keys fall
                                // through to default and are ignored.
                                switch (item.Key.ToLower())
                                {
                                    case "app.baseapiserviceurl":
                                        Settings.BaseAPIServiceUrl = item.Value;
                                        break;
                                    case "app.enableloyalty":
                                        int intEnableLoyalty = 0;
                                        // If TryParse fails it yields 0, so only a value that
                                        // parses to 1 enables the flag: "1" gives true, while
                                        // "true", "2" or "" give false.
                                        int.TryParse(item.Value, out intEnableLoyalty);
                                        Settings.EnableLoyalty = intEnableLoyalty == 1 ? true : false;
                                        break;
                                    case "app.enablexpressordering":
                                        int intEnableXpressOrder = 0;
                                        int.TryParse(item.Value, out intEnableXpressOrder);
                                        Settings.EnableXpressOrdering = intEnableXpressOrder == 1 ? true : false;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the same fetch and parse as InitializeSettingService but writes into the New* settings,
    /// leaving the live values as they are so the two sets can be compared.
    /// </summary>
    public async Task ReloadSettingFromAPIService()
    {
        using (var client = new HttpClient())
        {
            client.BaseAddress = new Uri(App.InitializeAPIServiceUrl);
            HttpResponseMessage response = await client.GetAsync($"/api/initialize/?id={AppInfo.PackageName}");
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                if (result != "")
                {
                    if (ValidateError(result))
                    {
                        var settingList = JsonConvert.DeserializeObject<List<AppSetting>>(result);
                        if (settingList is not null)
                        {
                            foreach (var item in settingList)
                            {
                                switch (item.Key.ToLower())
                                {
                                    case "app.baseapiserviceurl":
                                        Settings.NewBaseAPIServiceUrl = item.Value;
                                        break;
                                    case "app.enableloyalty":
                                        int intEnableLoyalty = 0;
                                        int.TryParse(item.Value, out intEnableLoyalty);
                                        Settings.NewEnableLoyalty = intEnableLoyalty == 1 ? true : false;
                                        break;
                                    case "app.enablexpressordering":
                                        int intEnableXpressOrder = 0;
                                        int.TryParse(item.Value, out intEnableXpressOrder);
                                        Settings.NewEnableXpressOrdering = intEnableXpressOrder == 1 ? true : false;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Any difference counts as an update. For example, if live
                            // EnableLoyalty is false and the response has "app.enableloyalty" =
                            // "1", then NewEnableLoyalty is true and SettingUpdate becomes true. A
                            // key missing from the response leaves its New* value at whatever it
                            // held before, and that value is used in the comparison.
                            Settings.SettingUpdate = Settings.BaseAPIServiceUrl != Settings.NewBaseAPIServiceUrl || Settings.NewEnableLoyalty != Settings.EnableLoyalty || Settings.NewEnableXpressOrdering != Settings.EnableXpressOrdering;
                            if (Settings.SettingUpdate)
                            {
                                // The new values are not copied into the live settings here; the
                                // alert only asks the user to restart.
                                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Settings update", "The app has received an update, Please close and start the app again to continue using it.", "OK");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills Settings and Config from the server settings and four content topics. Only the
    /// settings fetch is inside a try, so an exception from any topic fetch below reaches the
    /// caller.
    /// </summary>
    public async Task InitializeSettings()
    {
        ServerSettings setting = null;
        try
        {
            var result = await GetSingleFromService<ServerSettings>("/Plugins/Xpress/GetSettings");
            if (result is not null && result.Data is not null)
            {
                // Only the first returned settings record is used; an empty list leaves setting
                // null and skips the whole assignment block.
                setting = result.Data.FirstOrDefault();
            }
        }
        catch (Exception)
        {
            // On a failed settings fetch the version fields are blanked so they do not keep values
            // from an earlier load, and the method returns before any topic is fetched.
            Settings.AndroidVersionName = string.Empty;
            Settings.AndroidVersionCode = 0;
            Settings.iOSVersionName = string.Empty;
            Settings.iOSBuildNo = 0;
            return;
        }


        if (setting is not null)
        {
            // The notification hub config is built from the same hub name, connection string and
            // project id that are also stored in Settings below.
            Config.NotificationHub = new NotificationHubConfig(setting.HubName, setting.HubConnectionString, setting.ProjectID);

            // The flag is inverted: EnableXpressOrdering false on the server gives StoreClosed
            // true.
            Settings.StoreClosed = !setting.EnableXpressOrdering;
            Settings.EnableRecurringOrder = setting.EnableRecurringOrder;
            Settings.EnableMultiLocation = setting.EnableMultiLocation;
            Settings.EnableFinalizeInStore = setting.EnableFinalizeInStore;
            Settings.CreditBasedLoyaltyEnabled = setting.CreditBasedLoyaltyEnabled;
            Settings.AllowMultipleUser = setting.AllowMultipleUser;
            Settings.AllowRedemption = setting.AllowRedemption;
            Settings.DefaultCategory = setting.DefaultCategory;
            Settings.StartTradingTime = setting.StartTradingTime;
            Settings.EndTradingTime = setting.EndTradingTime;
            Settings.ExcludeTradingTimeFrom = setting.ExcludeTradingTimeFrom;
            Settings.ExcludeTradingTimeTo = setting.ExcludeTradingTimeTo;

            Settings.HideSpecialsAnonymous = setting.HideSpecialsAnonymous;

            Settings.InstoreOrderHistoryNumberOfOrdersToKeep = setting.InstoreOrderHistoryNumberOfOrdersToKeep;
            Settings.NeedUpdate = setting.NeedUpdate;
            Settings.PickupTimeAdditional = setting.PickupTimeAdditional;
            Settings.PickupTimeIncrement = setting.PickupTimeIncrement;
            Settings.ServerModifiedDate = setting.ServerModifiedDate;
            Settings.UseSecureChannel = setting.UseSecureChannel;
            Settings.HubConnectionString = setting.HubConnectionString;
            Settings.HubName = setting.HubName;
            Settings.ProjectID = setting.ProjectID;
            Settings.StoreAddress = setting.StoreAddress;
            Settings.CheckoutCalendarRestrictMaxDaysAhead = setting.CheckoutCalendarRestrictMaxDaysAhead;
            Settings.AndroidVersionName = setting.AndroidVersionName;
            Settings.AndroidVersionCode = setting.AndroidVersionCode;
            Settings.iOSVersionName = setting.iOSVersionName;
            Settings.iOSBuildNo = setting.iOSBuildNo;
            // The server field is ForceAppUpgrade while the setting is ForceUpgradeApp; they carry
            // the same value.
            Settings.ForceUpgradeApp = setting.ForceAppUpgrade;
            Settings.UseLocalContent = setting.UseLocalContent;
            Settings.ByPassPINOnExistingUser = setting.ByPassPINOnExistingUser;

            //Shop online start
            Settings.EnableShopOnlineButton = setting.EnableShopOnlineButton;
            Settings.ShopOnlineButtonText = setting.ShopOnlineButtonText;
            Settings.ShopOnlineUrl = setting.ShopOnlineUrl;
            //Shop online end
        }

        //Terms and Condition
        Topic termsAndCond = null;
        // Each topic follows the same pattern: a null result, null Data or empty list leaves the
        // previously stored text untouched.
        var termResult = await GetSingleFromService<Topic>("/Plugins/Xpress/GetTermsAndCondition");
        if (termResult is not null && termResult.Data is not null)
        {
            termsAndCond = termResult.Data.FirstOrDefault();
        }
        if (termsAndCond is not null)
        {
            // Only terms and loyalty benefits carry a NeedUpdate flag into Config; the two payment
            // topics further down copy just their body.
            Config.NeedUpdateTermsCondition = termsAndCond.NeedUpdate;
            Settings.TermsAndCondition = termsAndCond.Body;
        }

        //Loyalty Benefits
        Topic loyaltyBenefit = null;
        var loyaltyBenefitsResult = await GetSingleFromService<Topic>("/Plugins/Xpress/GetLoyaltyBenefits");
        if (loyaltyBenefitsResult is not null && loyaltyBenefitsResult.Data is not null)
        {
            loyaltyBenefit = loyaltyBenefitsResult.Data.FirstOrDefault();
        }
        if (loyaltyBenefit is not null)
        {
            Config.NeedUpdateLoyaltyBenefit = loyaltyBenefit.NeedUpdate;
            Settings.LoyaltyBenefits = loyaltyBenefit.Body;
        }

        //Payment Result - Succeed
        Topic paymentResultSuccess = null;
        var paymentResultSuccessResult = await GetSingleFromService<Topic>("/Plugins/Xpress/GetPaymentResultSuccess");
        if (paymentResultSuccessResult is not null && paymentResultSuccessResult.Data is not null)
        {
            paymentResultSuccess = paymentResultSuccessResult.Data.FirstOrDefault();
        }
        if (paymentResultSuccess is not null)
        {
            Settings.PaymentSucceedMessage = paymentResultSuccess.Body;
        }

        //Payment Result - Fail
        Topic paymentResultFail = null;
        var paymentResultFailResult = await GetSingleFromService<Topic>("/Plugins/Xpress/GetPaymentResultFail");
        if (paymentResultFailResult is not null && paymentResultFailResult.Data is not null)
        {
            paymentResultFail = paymentResultFailResult.Data.FirstOrDefault();
        }
        if (paymentResultFail is not null)
        {
            Settings.PaymentFailedMessage = paymentResultFail.Body;
        }
    }

    /// <summary>
    /// Returns false only when the loyalty-service logout fails, after alerting the user. In every
    /// other path it returns true, and with no stored users it simply clears the user id and
    /// logged-in flag.
    /// </summary>
    public async Task<bool> HandleForceLogout()
    {
        var uniqueUsers = await _storageService.GetUniqueUsersAsync();
        if (uniqueUsers is not null && uniqueUsers.Count > 0)
        {
            int intUserId = 0;
            // An empty or non-numeric UserId parses to 0, and 0 is still sent to ForceLogout.
            int.TryParse(Settings.UserId, out intUserId);
            if (!await _loyaltyService.ForceLogout(intUserId))
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Logout Error", "Failed to logout user. Please retry again later.", "OK");
                return false;
            }

            // With multiple users, the logged-in user is removed first, then the first other stored
            // user is marked logged in and becomes the active user; with a single stored user,
            // Settings.UserId ends up empty.
            if (Settings.AllowMultipleUser)
            {
                // Limits promotion to one user: with three stored users, one logged in, the
                // logged-in one is deleted, the next is promoted, and the third is left as it was.
                bool switched = false;
                // Descending order on a bool puts true before false, which is why the delete runs
                // before any other user is promoted.
                foreach (var item in uniqueUsers.OrderByDescending(u => u.IsLogin))
                {
                    if (item.IsLogin)
                    {
                        await _storageService.DeleteUniqueUserAsync(item);
                        Settings.UserId = string.Empty;
                        Settings.IsLoggedIn = false;
                    }
                    else if (!switched)
                    {
                        switched = true;
                        item.IsLogin = true;
                        Settings.UserId = item.CustomerId;
                        Settings.IsLoggedIn = true;
                        await _storageService.SaveUniqueUserAsync(item);
                    }
                }
            }
            else
            {
                // In single-user mode only the first stored user is deleted, and the settings are
                // cleared only when the delete reports at least one affected row.
                var uniqueUser = uniqueUsers.FirstOrDefault();
                if (uniqueUser is not null)
                {
                    if (await _storageService.DeleteUniqueUserAsync(uniqueUser) > 0)
                    {
                        Settings.UserId = string.Empty;
                        Settings.UserEmail = string.Empty;
                        Settings.IsLoggedIn = false;
                    }
                }
            }
        }
        else
        {
            Settings.UserId = "";
            Settings.IsLoggedIn = false;
        }
        return true;
    }

    /// <summary>
    /// Logs out and deletes every stored user using each user's own CustomerId. On the first logout
    /// failure it returns false, so users handled earlier stay deleted while the settings keep
    /// their values. A null list returns true with nothing cleared, while an empty list still
    /// clears the settings.
    /// </summary>
    public async Task<bool> HandleClearData()
    {
        var uniqueUsers = await _storageService.GetUniqueUsersAsync();
        if (uniqueUsers is not null)
        {
            foreach (var item in uniqueUsers)
            {
                int intUserId = 0;
                int.TryParse(item.CustomerId, out intUserId);
                if (!await _loyaltyService.ForceLogout(intUserId))
                {
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Logout Error", "Failed to logout user. Please retry again later.", "OK");
                    return false;
                }

                await _storageService.DeleteUniqueUserAsync(item);
            }
            Settings.UserId = string.Empty;
            Settings.UserEmail = string.Empty;
            Settings.Special = string.Empty;
            Settings.AboutUs = string.Empty;
            Settings.IsLoggedIn = false;
        }

        return true;
    }

    /// <summary>
    /// Returns the delete token taken from the response Data. It returns an empty string when the
    /// response is null or an exception occurs; in the exception case an alert is shown first.
    /// </summary>
    public async Task<string> RequestDeleteAccount()
    {
        string deleteToken = string.Empty;
        try
        {
            int intUserId = 0;
            int.TryParse(Settings.UserId, out intUserId);
            var requestDeleteAccountDto = new { UserId = intUserId };
            var deleteAccountResult = await PostServiceSingleResult<string, object>("/Plugins/Loyalty/RequestDeleteAccount", requestDeleteAccountDto);
            if (deleteAccountResult is not null)
            {
                deleteToken = deleteAccountResult.Data;
            }
        }
        catch (Exception ex)
        {
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Request Delete Account Error", "Failed to request delete account. Please retry again later.", "OK");
        }

        return deleteToken;
    }

    /// <summary>
    /// Sends the token from RequestDeleteAccount together with the user's PIN. It returns the
    /// server's ResultStatus, or null when the response is null or the call throws.
    /// </summary>
    public async Task<ResultStatus> DeleteAccount(string deleteAccountToken, string pinNo)
    {
        ResultStatus result = null;
        try
        {
            int intUserId = 0;
            int.TryParse(Settings.UserId, out intUserId);
            var deleteAccountDto = new { UserId = intUserId, DeleteAccountToken = deleteAccountToken, PinNo = pinNo };
            var deleteAccountResult = await PostServiceSingleResult<bool, object>("/Plugins/Loyalty/DeleteAccount", deleteAccountDto);
            if (deleteAccountResult is not null)
            {
                result = deleteAccountResult.ResultStatus;
            }
        }
        catch (Exception ex)
        {
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Delete Account Error", "Failed to request delete account. Please retry again later.", "OK");
        }

        return result;
    }

    /// <summary>
    /// Exceptions are swallowed here, so null means either a failed call or no topic returned.
    /// </summary>
    public async Task<Topic> GetAboutUs()
    {
        Topic aboutUs = null;
        try
        {
            var result = await GetSingleFromService<Topic>("/Plugins/Xpress/GetAboutUs");
            if (result is not null && result.Data is not null)
            {
                aboutUs = result.Data.FirstOrDefault();
            }
        }
        catch (Exception ex)
        {

        }

        return aboutUs;
    }

    /// <summary>
    /// Calls the same endpoint as the loyalty-benefits step in InitializeSettings but only returns
    /// the topic, without storing its body or NeedUpdate flag.
    /// </summary>
    public async Task<Topic> GetLoyaltyBenefit()
    {
        Topic loyaltyBenefit = null;
        try
        {
            var result = await GetSingleFromService<Topic>("/Plugins/Xpress/GetLoyaltyBenefits");
            if (result is not null && result.Data is not null)
            {
                loyaltyBenefit = result.Data.FirstOrDefault();
            }
        }
        catch (Exception ex)
        {

        }

        return loyaltyBenefit;
    }
}
