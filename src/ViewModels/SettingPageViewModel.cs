using System.Windows.Input;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.ViewModels;

/// <summary>
/// The view model for the Settings page.
/// </summary>
public class SettingPageViewModel : BaseViewModel
{
    /// <summary>
    /// Resolved once at construction from the service locator rather than injected, so the service
    /// must be registered before this page is created.
    /// </summary>
    private IPlatformMethods _platformMethods = default!;

    /// <summary>
    /// Gets the settings command.
    /// </summary>
    public ICommand SettingsCommand { get; set; } = default!;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingPageViewModel"/> class.
    /// </summary>
    public SettingPageViewModel()
    {
        _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
    }
}
