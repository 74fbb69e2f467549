/*
 * Async settings operations: initialising, reloading from the API, forced logout, clearing data,
 * fetching two topics, and requesting and performing account deletion.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services;

public interface ISettingsService
{
    Task InitializeSettingService();
    Task ReloadSettingFromAPIService();
    Task InitializeSettings();
    Task<bool> HandleForceLogout();
    Task<bool> HandleClearData();
    Task<string> RequestDeleteAccount();
    Task<Topic> GetAboutUs();
    Task<Topic> GetLoyaltyBenefit();
    Task<ResultStatus> DeleteAccount(string deleteAccountToken, string pinNo);
}
