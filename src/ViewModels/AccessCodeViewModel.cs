/*
 * Drives the PIN screen that finishes a login. It shows a message that depends on whether the user
 * is new, copies the given user into User, and on Submit sends the PIN to the loyalty service. A
 * successful login writes the user's identifiers to Settings, saves the user and navigates to the
 * loyalty page. When express ordering is on and the server cart is empty, it also checks
 * incomplete orders, and a forbidden one forces a logout. LoadAccessCodeInfo must run with a
 * non-null user before Submit or ForgotPIN, because both read User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.ViewModels;
public class AccessCodeViewModel : BaseViewModel
{
    #region Properties and Member Variables

    private IStorageService _storageService;
    private ILoyaltyService _loyaltyService;
    private IShoppingCartService _shoppingCartService;

    public bool IsNewUser
    {
        get => _isNewUser;
        set => SetProperty(ref _isNewUser, value);
    }

    private string _pinNumber = "";
    public string PINNumber
    {
        get => _pinNumber;
        set => SetProperty(ref _pinNumber, value);
    }

    private string _accessCodeInfo = "";
    public string AccessCodeInfo
    {
        get => _accessCodeInfo;
        set => SetProperty(ref _accessCodeInfo, value);
    }

    /// <summary>
    /// IsNewUser starts true until LoadAccessCodeInfo copies Settings.IsNewUser into it.
    /// </summary>
    private bool _isNewUser = true;
    private bool _isPinEnabled = true;

    public bool IsPinEnabled
    {
        get => _isPinEnabled;
        set => SetProperty(ref _isPinEnabled, value);
    }

    public ICommand Submit { get; set; }
    public ICommand Cancel { get; set; }
    public ICommand ForgotPIN { get; set; }


    private UniqueUser _user;
    public UniqueUser User
    {
        get => _user;
        set => SetProperty(ref _user, value);
    }

    #endregion

    #region Constructors

    public AccessCodeViewModel()
    {
        // This first message is overwritten by LoadAccessCodeInfo with the "PIN" wording whenever
        // a non-null user is passed.
        if (Settings.IsNewUser)
        {
            AccessCodeInfo = "We have just sent you a pin via SMS (It should arrive within 5 minutes).";
        }
        else
        {
            AccessCodeInfo = "Please enter the pin which you received during your initial registration. If you have lost your pin, please use the link below to have it sent to you again.";
        }

        // The command lambdas read the service fields when they run, not when they are created, so
        // resolving the services afterwards still works.
        InitializeCommands();
        _storageService = Services.ServiceHelper.GetService<IStorageService>();

        _loyaltyService = Services.ServiceHelper.GetService<ILoyaltyService>();
        _shoppingCartService = Services.ServiceHelper.GetService<IShoppingCartService>();
    }
    #endregion

    #region Methods
    public void LoadAccessCodeInfo(UniqueUser user)
    {
        IsNewUser = Settings.IsNewUser;

        // A null user leaves User, PINNumber and AccessCodeInfo unchanged.
        if (user != null)
        {
            // The copy keeps the later writes of the PIN and device fields in Submit away from the
            // caller's object; the device fields come from Settings, not from the passed user.
            User = new UniqueUser()
            {
                CustomerId = user.CustomerId,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Phone = user.Phone,
                Email = user.Email,
                PINNumber = user.PINNumber,
                DeviceId = Settings.DeviceId,
                DeviceModel = Settings.DeviceModel,
                Platform = Settings.DevicePlatform

            };

            // A returning user gets the stored PIN filled in, while a new user starts blank and
            // must type the PIN sent by SMS.
            if (!IsNewUser)
            {
                PINNumber = User.PINNumber;
            }

            if (IsNewUser)
            {
                PINNumber = string.Empty;
                AccessCodeInfo = "We have just sent you a PIN via SMS (It should arrive within 5 minutes).";
            }
            else
            {
                PINNumber = User.PINNumber;
                AccessCodeInfo = "Please enter the PIN which you received during your initial registration. If you have lost your PIN, please use the link below to have it sent to you again.";
            }
        }
    }

    private void InitializeCommands()
    {
        Submit = new Command(async () =>
        {
            SetBusyIndicator(true);
            try
            {
                // An empty PIN returns before any service call, and the busy indicator is cleared
                // after the alert.
                if(string.IsNullOrEmpty(PINNumber))
                {
                    await Application.Current.MainPage.DisplayAlert("Authentication PIN", "Please input your PIN", "OK");
                    SetBusyIndicator(false);
                    return;
                }

                // The device fields are read again from Settings in case they changed after
                // LoadAccessCodeInfo.
                User.PINNumber = PINNumber;
                User.DeviceId = Settings.DeviceId;
                User.DeviceModel = Settings.DeviceModel;
                User.Platform = Settings.DevicePlatform;

                ResultStatus resultStatus = null;
                resultStatus = await _loyaltyService.LoginAuthentication(User);
                // Only StatusCode.Success counts as a login; any other status shows the message
                // from the service.
                if (resultStatus != null && resultStatus.StatusCode == StatusCode.Success)
                {
                    User.IsLogin = true;
                    Settings.UserId = User.CustomerId;
                    Settings.UserEmail = User.Email;
                    Settings.UserPhone = User.Phone;

                    try
                    {
                        await _storageService.SaveUniqueUserAsync(User);
                        Settings.IsLoggedIn = true;
                    }
                    catch (Exception)
                    {
                    }
                    Settings.IsLoggedIn = true;
                    WeakReferenceMessenger.Default.Send(new Common.PageNavigationMessage(PageState.Loyalty));

                    if (Settings.EnableXpressOrdering)
                    {
                        int customerId = 0;
                        // A missing or non-numeric UserId leaves customerId at 0 and skips the
                        // cart check; for example, "42" gives 42 and the check goes ahead.
                        int.TryParse(Settings.UserId, out customerId);

                        if (customerId > 0)
                        {
                            ShoppingCart shoppingCart = await _shoppingCartService.GetShoppingCart(customerId);

                            // Incomplete orders are checked only when the cart is null, has no
                            // item list or has zero items.
                            if (!(shoppingCart != null && shoppingCart.ShoppingCartItems != null && shoppingCart.ShoppingCartItems.Count > 0))
                            {
                                List<Order> orders = await _shoppingCartService.GetIncompleteOrders(customerId);

                                // Any forbidden order counts as an expired session, so the user is
                                // logged out, shown the logged-out Home and must log in again.
                                if (orders.Any(x => x.StatusCode == StatusCode.Forbidden))
                                {
                                    await ServiceHelper.GetService<ISettingsService>().HandleForceLogout();
                                    await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                                    WeakReferenceMessenger.Default.Send(new Common.PageNavigationMessage(PageState.Home));
                                    SetBusyIndicator(false);

                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    SetBusyIndicator(false);
                    await Application.Current.MainPage.DisplayAlert("Authentication PIN", resultStatus.Message, "OK");
                }
            }
            catch (Exception)
            {
                // Any exception that the inner storage try does not catch, including one from the
                // cart or order calls, ends up here and is reported as a connection problem.
                SetBusyIndicator(false);
                await Application.Current.MainPage.DisplayAlert("Authentication PIN", "You have internet outage issue, please try again later or fix the connection problem", "OK");
            }

            // This runs after both success and failure; the early returns have already cleared the
            // indicator themselves.
            SetBusyIndicator(false);
        });

        Cancel = new Command(() =>
        {
            // Cancel navigates Home without clearing User or the typed PIN.
            WeakReferenceMessenger.Default.Send(new Common.PageNavigationMessage(PageState.Home));
        });

        ForgotPIN = new Command(async () =>
        {
            // Only the boolean returned by the service decides which alert is shown; no busy
            // indicator is set here.
            var success = await _loyaltyService.ForgotPIN(User);
            if (success)
            {
               await Application.Current.MainPage.DisplayAlert("Request PIN", "Your PIN has been sent to your mobile number.", "OK");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Request PIN", "Your PIN cannot be sent. Please contact the support or check your internet connection.", "OK");
            }
        });
    }

    #endregion
}
