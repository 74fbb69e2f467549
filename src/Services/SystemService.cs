/*
 * Registers the application by having the injected SettingsService initialize settings, and
 * exposes a settable Token.
 */
namespace talreZa.Commerce.App.Services;

public class SystemService : BaseService
{
    #region Fields
    SettingsService _settingService;
    public string Token { get; set; }
    #endregion

    #region Constructor
    public SystemService(SettingsService settingsService)
    {
        _settingService = settingsService;
    }
    #endregion

    #region Methods    
    /// <summary>
    /// As async void, this cannot be awaited, so settings may still be initializing when it
    /// returns.
    /// </summary>
    public virtual async void RegisterApplication()
    {        
        await _settingService.InitializeSettings();        
    }    
    public async void HandleNotification(string messageTitle, string messageBody)
    {
    }
    #endregion
}
