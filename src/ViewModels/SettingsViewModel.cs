using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.ViewModels;

/// <summary>
/// SettingsViewModel.
/// </summary>
public class SettingsViewModel : BaseViewModel
{
    private ISettingsService _settingService = default!;
    private IStorageService _storageService = default!;
    private IPlatformMethods _platformMethods = default!;
    private bool _displayPopup;
    private string _appVersion = string.Empty;
    private string _deleteAccountToken = string.Empty;
    private bool _isRequestDeleteAccount;
    private bool _isConfirmDeleteAccount;
    private string _verificationDeleteAccountMessage = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
    /// </summary>
    public SettingsViewModel()
    {
        _settingService = ServiceHelper.GetService<ISettingsService>();
        _storageService = ServiceHelper.GetService<IStorageService>();
        _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
        // Navigation runs only after a successful logout; any exception while switching to the
        // home tab is swallowed so the busy indicator is still cleared.
        ForceLogoutCommand = new Command(async () =>
        {
            SetBusyIndicator(true);
            var success = await _settingService.HandleForceLogout();
            if (success)
            {
                try
                {
                    // The tab index is reset before the message is sent so the home page appears
                    // on the first tab.
                    Settings.CurrentSelectedTabIndex = 0;
                    WeakReferenceMessenger.Default.Send(new AboutPageNavigationMessage(PageState.Home));
                }
                catch (Exception)
                {
                }
            }

            SetBusyIndicator(false);
        });
        // Clearing data is two-step: this only shows the confirmation popup, and the work happens
        // in Accept.
        ClearData = new Command(() =>
        {
            DisplayPopup = true;
        });
        Accept = new Command(async () =>
        {
            // The popup is hidden before the await so it cannot be accepted twice while the clear
            // is running.
            DisplayPopup = false;
            SetBusyIndicator(true);
            var success = await _settingService.HandleClearData();
            if (success)
            {
                try
                {
                    Settings.CurrentSelectedTabIndex = 0;
                    WeakReferenceMessenger.Default.Send(new AboutPageNavigationMessage(PageState.Home));
                }
                catch (Exception)
                {
                }
            }

            SetBusyIndicator(false);
        });
        Reject = new Command(() =>
        {
            DisplayPopup = false;
        });
        // First step of deletion: the server returns a token that must be kept for the final
        // DeleteAccount call; an empty or null result counts as failure.
        DeleteAccount = new Command(async () =>
        {
            SetBusyIndicator(true);

            // request delete account
            var requestDeleteAccountResult = await _settingService.RequestDeleteAccount();
            if (!string.IsNullOrEmpty(requestDeleteAccountResult))
            {
                DeleteAccountToken = requestDeleteAccountResult;
                IsRequestDeleteAccount = true;
                IsConfirmDeleteAccount = false;
            }
            else
            {
                await Application.Current!.MainPage!.DisplayAlert("Request Delete Account Error", $"Failed to request delete account. Please retry again later.", "OK");
            }

            SetBusyIndicator(false);
        });

        // Moves from the request dialog to the SMS code dialog; the two flags are set together so
        // only one dialog shows at a time.
        ConfirmDeleted = new Command(async () =>
        {
            SetBusyIndicator(true);
            IsRequestDeleteAccount = false;
            IsConfirmDeleteAccount = true;

            // The phone number is taken from local storage when settings have none; if both are
            // empty the message stays unchanged.
            if (string.IsNullOrEmpty(Settings.UserPhone))
            {
                // get from local by user id
                var storedUser = await _storageService.GetUniqueUserAsync(Settings.UserId);
                if (storedUser != null)
                {
                    Settings.UserPhone = storedUser.Phone;
                }
            }

            if (!string.IsNullOrEmpty(Settings.UserPhone))
            {
                // Needs at least three characters; a shorter stored phone makes Substring throw.
                // For "0412345678" this shows "678".
                var phoneLastThreeDigits = Settings.UserPhone.Substring(Settings.UserPhone.Length - 3, 3);
                VerificationDeleteAccountMessage = $"To proceed with account deletion, please enter the SMS code we have sent to your mobile number ending in {phoneLastThreeDigits}";
            }

            SetBusyIndicator(false);
        });

        UnconfirmDeleted = new Command(() =>
        {
            IsRequestDeleteAccount = false;
        });

        // Final step: sends the token from the request step together with the entered SMS code.
        ProceedDeleteAccount = new Command(async () =>
        {
            SetBusyIndicator(true);
            IsConfirmDeleteAccount = false;

            var result = await _settingService.DeleteAccount(DeleteAccountToken, PINNumber);
            // A null result or a status other than Success or Error ends silently apart from
            // clearing the busy indicator.
            if (result != null)
            {
                if (result.StatusCode == StatusCode.Success)
                {
                    // to delete account successfully, inform the user to unistall the app as well to stop all push notification
                    //  delete data locally as well
                    {
                        await Application.Current!.MainPage!.DisplayAlert("Delete Account", $"Your account has been deleted. If you wish to stop receiving push notifications, please uninstall the app.", "OK");

                        // Local data is cleared only after the user dismisses the alert, and
                        // navigation happens only if that clear succeeds.
                        if (await _settingService.HandleClearData())
                        {
                            try
                            {
                                Settings.CurrentSelectedTabIndex = 0;
                                WeakReferenceMessenger.Default.Send(new AboutPageNavigationMessage(PageState.Home));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                else if (result.StatusCode == StatusCode.Error)
                {
                    await Application.Current!.MainPage!.DisplayAlert("Delete Account", result.Message, "OK");
                }
            }

            SetBusyIndicator(false);
        });

        CancelDeleteAccount = new Command(() =>
        {
            IsConfirmDeleteAccount = false;
        });

        // The return value is ignored; the shown version comes from Config.AppVersion, e.g.
        // "1.2.3" is shown as "v1.2.3".
        _platformMethods.GetAppVersion();
        AppVersion = "v" + Config.AppVersion;
    }

    /// <summary>
    /// Gets the force logout command.
    /// </summary>
    /// <value>The force logout command.</value>
    public ICommand ForceLogoutCommand { get; set; } = default!;

    /// <summary>
    /// Gets the clear data command.
    /// </summary>
    /// <value>The clear data.</value>
    public ICommand ClearData { get; set; } = default!;

    /// <summary>
    /// Gets the reject command.
    /// </summary>
    /// <value>The reject.</value>
    public ICommand Reject { get; set; } = default!;

    /// <summary>
    /// Gets the accept command.
    /// </summary>
    /// <value>The accept.</value>
    public ICommand Accept { get; set; } = default!;

    /// <summary>
    /// Gets the delete account.
    /// </summary>
    /// <value>The delete account.</value>
    public ICommand DeleteAccount { get; set; } = default!;

    /// <summary>
    /// Gets the confirm deleted.
    /// </summary>
    /// <value>The confirm deleted.</value>
    public ICommand ConfirmDeleted { get; set; } = default!;

    /// <summary>
    /// Gets the unconfirm deleted.
    /// </summary>
    /// <value>The unconfirm deleted.</value>
    public ICommand UnconfirmDeleted { get; set; } = default!;

    /// <summary>
    /// Gets the cancel delete account.
    /// </summary>
    /// <value>The cancel delete account.</value>
    public ICommand CancelDeleteAccount { get; set; } = default!;

    /// <summary>
    /// Gets the proceed delete account.
    /// </summary>
    /// <value>The proceed delete account.</value>
    public ICommand ProceedDeleteAccount { get; set; } = default!;

    /// <summary>
    /// Gets or sets the pin number.
    /// </summary>
    /// <value>The pin number.</value>
    public string PINNumber { get; set; } = default!;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SettingsViewModel"/> display popup.
    /// </summary>
    /// <value><c>true</c> if display popup; otherwise, <c>false</c>.</value>
    public bool DisplayPopup
    {
        get
        {
            return _displayPopup;
        }

        set
        {
            SetProperty(ref _displayPopup, value);
        }
    }

    public string AppVersion
    {
        get
        {
            return _appVersion;
        }

        set
        {
            SetProperty(ref _appVersion, value);
        }
    }

    /// <summary>
    /// Gets or sets the delete account token.
    /// </summary>
    /// <value>The delete account token.</value>
    public string DeleteAccountToken
    {
        get { return _deleteAccountToken; }
        set
        {
            SetProperty(ref _deleteAccountToken, value);
        }
    }

    /// <summary>
    /// Gets or sets whether the account deletion is requested.
    /// </summary>
    /// <value>Whether the account deletion is requested.</value>
    public bool IsRequestDeleteAccount
    {
        get { return _isRequestDeleteAccount; }
        set
        {
            SetProperty(ref _isRequestDeleteAccount, value);
        }
    }

    /// <summary>
    /// Gets or sets whether the account deletion is confirmed.
    /// </summary>
    /// <value>Whether the account deletion is confirmed.</value>
    public bool IsConfirmDeleteAccount
    {
        get { return _isConfirmDeleteAccount; }
        set
        {
            SetProperty(ref _isConfirmDeleteAccount, value);
        }
    }

    /// <summary>
    /// Gets or sets the verification delete account message.
    /// </summary>
    /// <value>The verification delete account message.</value>
    public string VerificationDeleteAccountMessage
    {
        get { return _verificationDeleteAccountMessage; }
        set
        {
            SetProperty(ref _verificationDeleteAccountMessage, value);
        }
    }
}
