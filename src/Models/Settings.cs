/*
 * Keeps the app's settings and cached server values in the platform key-value store through the
 * Preferences API, one key per property, with each key's text matching its property name. Every
 * typed property is static and reads or writes storage on each access, so values survive restarts
 * and there is no in-memory copy to go stale. The single instance, created on first use of
 * Instance, is needed only for the string indexer, which reaches the same keys by name. A key that
 * has never been written yields the default passed to that Get, mostly false, zero or an empty
 * string.
 */
using FirebaseAdmin.Messaging;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Carries no instance fields besides the cached singleton, so any Settings object would behave
    /// the same. The private constructor keeps Instance as the sole way to obtain one.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Null until Instance is first read; from then on every read of Instance returns this same
        /// object.
        /// </summary>
        private static Settings _instance;

        /// <summary>
        /// Private, so callers cannot create extra copies with new and must go through Instance.
        /// </summary>
        private Settings() { }

        public static Settings Instance
        {
            get
            {
                // Created lazily on the first access; later calls skip construction and return the
                // stored object.
                if (_instance == null)
                {
                    _instance = new Settings();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Static, like every typed setting below, so it is used as Settings.IsLoggedIn without
        /// Instance. It reads false on a fresh install until something sets it. The setter writes
        /// to storage at once, so the flag survives an app restart.
        /// </summary>
        public static bool IsLoggedIn
        {
            // The key string is what persists on the device. Changing it would make existing
            // installs read the default instead of their stored value, even though the property
            // name stays the same.
            get => Preferences.Get("IsLoggedIn", false);
            set => Preferences.Set("IsLoggedIn", value);
        }

        /// <summary>
        /// Empty string, not null, when no user id has been stored, so callers testing for a
        /// signed-in user should check for empty rather than null.
        /// </summary>
        public static string UserId
        {
            get => Preferences.Get("UserId", string.Empty);
            set => Preferences.Set("UserId", value);
        }

        public static string CustomerFullName
        {
            get => Preferences.Get("CustomerFullName", string.Empty);
            set => Preferences.Set("CustomerFullName", value);
        }

        /// <summary>
        /// Stored separately from NewBaseAPIServiceUrl. The two keys are independent, and writing
        /// one never changes the other. It stays empty until set, so code building request
        /// addresses from it gets an empty base before it is configured.
        /// </summary>
        public static string BaseAPIServiceUrl
        {
            get => Preferences.Get("BaseAPIServiceUrl", string.Empty);
            set => Preferences.Set("BaseAPIServiceUrl", value);
        }

        /// <summary>
        /// Boolean flags like this one read false until written, so a feature guarded by such a
        /// flag stays off on a fresh install.
        /// </summary>
        public static bool UseSecureChannel
        {
            get => Preferences.Get("UseSecureChannel", false);
            set => Preferences.Set("UseSecureChannel", value);
        }

        public static bool EnableRecurringOrder
        {
            get => Preferences.Get("EnableRecurringOrder", false);
            set => Preferences.Set("EnableRecurringOrder", value);
        }

        public static bool EnableXpressOrdering
        {
            get => Preferences.Get("EnableXpressOrdering", false);
            set => Preferences.Set("EnableXpressOrdering", value);
        }

        public static bool EnableFinalizeInStore
        {
            get => Preferences.Get("EnableFinalizeInStore", false);
            set => Preferences.Set("EnableFinalizeInStore", value);
        }

        /// <summary>
        /// Integer settings default to 0 when the key has never been written, so a stored 0 cannot
        /// be told apart from an unset value.
        /// </summary>
        public static int DefaultCategory
        {
            get => Preferences.Get("DefaultCategory", 0);
            set => Preferences.Set("DefaultCategory", value);
        }

        public static bool AllowRedemption
        {
            get => Preferences.Get("AllowRedemption", false);
            set => Preferences.Set("AllowRedemption", value);
        }

        public static bool CreditBasedLoyaltyEnabled
        {
            get => Preferences.Get("CreditBasedLoyaltyEnabled", false);
            set => Preferences.Set("CreditBasedLoyaltyEnabled", value);
        }

        public static string StoreAddress
        {
            get => Preferences.Get("StoreAddress", string.Empty);
            set => Preferences.Set("StoreAddress", value);
        }

        /// <summary>
        /// The four trading-time values are kept as raw strings, with no parsing or validation
        /// here. Each is empty until set, and any format rules belong to the code that writes and
        /// reads them.
        /// </summary>
        public static string StartTradingTime
        {
            get => Preferences.Get("StartTradingTime", string.Empty);
            set => Preferences.Set("StartTradingTime", value);
        }

        public static string ExcludeTradingTimeFrom
        {
            get => Preferences.Get("ExcludeTradingTimeFrom", string.Empty);
            set => Preferences.Set("ExcludeTradingTimeFrom", value);
        }

        public static string ExcludeTradingTimeTo
        {
            get => Preferences.Get("ExcludeTradingTimeTo", string.Empty);
            set => Preferences.Set("ExcludeTradingTimeTo", value);
        }

        public static string EndTradingTime
        {
            get => Preferences.Get("EndTradingTime", string.Empty);
            set => Preferences.Set("EndTradingTime", value);
        }

        public static string PaymentSucceedMessage
        {
            get => Preferences.Get("PaymentSucceedMessage", string.Empty);
            set => Preferences.Set("PaymentSucceedMessage", value);
        }

        public static string PaymentFailedMessage
        {
            get => Preferences.Get("PaymentFailedMessage", string.Empty);
            set => Preferences.Set("PaymentFailedMessage", value);
        }

        public static string TermsAndCondition
        {
            get => Preferences.Get("TermsAndCondition", string.Empty);
            set => Preferences.Set("TermsAndCondition", value);
        }
        public static bool EnableLoyalty
        {
            get => Preferences.Get("EnableLoyalty", false);
            set => Preferences.Set("EnableLoyalty", value);
        }

        public static string AboutUs
        {
            get => Preferences.Get("AboutUs", string.Empty);
            set => Preferences.Set("AboutUs", value);
        }

        public static string LoyaltyBenefits
        {
            get => Preferences.Get("LoyaltyBenefits", string.Empty);
            set => Preferences.Set("LoyaltyBenefits", value);
        }

        public static bool AllowMultipleUser
        {
            get => Preferences.Get("AllowMultipleUser", false);
            set => Preferences.Set("AllowMultipleUser", value);
        }

        /// <summary>
        /// Kept as text, not a DateTime, so any comparison against it depends on the string format
        /// chosen by whoever stores it.
        /// </summary>
        public static string ServerModifiedDate
        {
            get => Preferences.Get("ServerModifiedDate", string.Empty);
            set => Preferences.Set("ServerModifiedDate", value);
        }

        public static bool NeedUpdate
        {
            get => Preferences.Get("NeedUpdate", false);
            set => Preferences.Set("NeedUpdate", value);
        }

        public static bool EnableMultiLocation
        {
            get => Preferences.Get("EnableMultiLocation", false);
            set => Preferences.Set("EnableMultiLocation", value);
        }

        public static int PickupTimeAdditional
        {
            get => Preferences.Get("PickupTimeAdditional", 0);
            set => Preferences.Set("PickupTimeAdditional", value);
        }

        public static int PickupTimeIncrement
        {
            get => Preferences.Get("PickupTimeIncrement", 0);
            set => Preferences.Set("PickupTimeIncrement", value);
        }

        public static bool HideSpecialsAnonymous
        {
            get => Preferences.Get("HideSpecialsAnonymous", false);
            set => Preferences.Set("HideSpecialsAnonymous", value);
        }

        public static string HubName
        {
            get => Preferences.Get("HubName", string.Empty);
            set => Preferences.Set("HubName", value);
        }

        public static string HubConnectionString
        {
            get => Preferences.Get("HubConnectionString", string.Empty);
            set => Preferences.Set("HubConnectionString", value);
        }

        public static string ProjectID
        {
            get => Preferences.Get("ProjectID", string.Empty);
            set => Preferences.Set("ProjectID", value);
        }

        /// <summary>
        /// Reads 0 until a count is stored, and that 0 comes back whenever the key is absent.
        /// </summary>
        public static int InstoreOrderHistoryNumberOfOrdersToKeep
        {
            get => Preferences.Get("InstoreOrderHistoryNumberOfOrdersToKeep", 0);
            set => Preferences.Set("InstoreOrderHistoryNumberOfOrdersToKeep", value);
        }

        /// <summary>
        /// Like the other integer settings, this reads 0 when unset. A caller that treats it as a
        /// day limit gets zero days ahead unless it handles that case.
        /// </summary>
        public static int CheckoutCalendarRestrictMaxDaysAhead
        {
            get => Preferences.Get("CheckoutCalendarRestrictMaxDaysAhead", 0);
            set => Preferences.Set("CheckoutCalendarRestrictMaxDaysAhead", value);
        }

        public static string SubscriptionTags
        {
            get => Preferences.Get("SubscriptionTags", string.Empty);
            set => Preferences.Set("SubscriptionTags", value);
        }

        public static string Special
        {
            get => Preferences.Get("Special", string.Empty);
            set => Preferences.Set("Special", value);
        }

        public static string NotificationHubId
        {
            get => Preferences.Get("NotificationHubId", string.Empty);
            set => Preferences.Set("NotificationHubId", value);
        }

        public static string UserEmail
        {
            get => Preferences.Get("UserEmail", string.Empty);
            set => Preferences.Set("UserEmail", value);
        }

        /// <summary>
        /// Unlike most flags here, this defaults to true, so the badge counts as visible before any
        /// value is stored.
        /// </summary>
        public static bool SpecialBadgeVisible
        {
            get => Preferences.Get("SpecialBadgeVisible", true);
            set => Preferences.Set("SpecialBadgeVisible", value);
        }

        public static string DeviceToken
        {
            get => Preferences.Get("DeviceToken", string.Empty);
            set => Preferences.Set("DeviceToken", value);
        }

        /// <summary>
        /// Version names are stored as text and version or build numbers as integers. The numbers
        /// read 0 and the names read empty until they are written.
        /// </summary>
        public static string AndroidVersionName
        {
            get => Preferences.Get("AndroidVersionName", string.Empty);
            set => Preferences.Set("AndroidVersionName", value);
        }

        public static int AndroidVersionCode
        {
            get => Preferences.Get("AndroidVersionCode", 0);
            set => Preferences.Set("AndroidVersionCode", value);
        }

        public static string iOSVersionName
        {
            get => Preferences.Get("iOSVersionName", string.Empty);
            set => Preferences.Set("iOSVersionName", value);
        }

        public static int iOSBuildNo
        {
            get => Preferences.Get("iOSBuildNo", 0);
            set => Preferences.Set("iOSBuildNo", value);
        }

        public static bool ForceUpgradeApp
        {
            get => Preferences.Get("ForceUpgradeApp", false);
            set => Preferences.Set("ForceUpgradeApp", value);
        }

        public static string LastModifiedSpecial
        {
            get => Preferences.Get("LastModifiedSpecial", "");
            set => Preferences.Set("LastModifiedSpecial", value);
        }

        public static bool UseLocalContent
        {
            get => Preferences.Get("UseLocalContent", false);
            set => Preferences.Set("UseLocalContent", value);
        }

        /// <summary>
        /// Reads false on a fresh install unless set, so the getter by itself does not mark a first
        /// launch.
        /// </summary>
        public static bool FirstInstallation
        {
            get => Preferences.Get("FirstInstallation", false);
            set => Preferences.Set("FirstInstallation", value);
        }

        public static bool ByPassPINOnExistingUser
        {
            get => Preferences.Get("ByPassPINOnExistingUser", false);
            set => Preferences.Set("ByPassPINOnExistingUser", value);
        }

        public static bool EnableShopOnlineButton
        {
            get => Preferences.Get("EnableShopOnlineButton", false);
            set => Preferences.Set("EnableShopOnlineButton", value);
        }

        /// <summary>
        /// Falls back to the text Shop Online Now when no label has been stored, so the button has
        /// a caption even before any label is saved.
        /// </summary>
        public static string ShopOnlineButtonText
        {
            get => Preferences.Get("ShopOnlineButtonText", "Shop Online Now");
            set => Preferences.Set("ShopOnlineButtonText", value);
        }

        public static string ShopOnlineUrl
        {
            get => Preferences.Get("ShopOnlineUrl", "");
            set => Preferences.Set("ShopOnlineUrl", value);
        }

        public static string NewBaseAPIServiceUrl
        {
            get => Preferences.Get("NewBaseAPIServiceUrl", string.Empty);
            set => Preferences.Set("NewBaseAPIServiceUrl", value);
        }

        public static string DeviceId
        {
            get => Preferences.Get("DeviceId", string.Empty);
            set => Preferences.Set("DeviceId", value);
        }

        public static string DeviceModel
        {
            get => Preferences.Get("DeviceModel", string.Empty);
            set => Preferences.Set("DeviceModel", value);
        }

        public static string DevicePlatform
        {
            get => Preferences.Get("DevicePlatform", string.Empty);
            set => Preferences.Set("DevicePlatform", value);
        }

        /// <summary>
        /// Defaults to true, so with no stored value the store reads as closed until something
        /// writes false.
        /// </summary>
        public static bool StoreClosed
        {
            get => Preferences.Get("StoreClosed", true);
            set => Preferences.Set("StoreClosed", value);
        }

        public static bool RunCheckVersion
        {
            get => Preferences.Get("RunCheckVersion", false);
            set => Preferences.Set("RunCheckVersion", value);
        }

        public static string UserPhone
        {
            get => Preferences.Get("UserPhone", string.Empty);
            set => Preferences.Set("UserPhone", value);
        }

        public static bool IsNewUser
        {
            get => Preferences.Get("IsNewUser", false);
            set => Preferences.Set("IsNewUser", value);
        }

        /// <summary>
        /// These are separate keys from EnableLoyalty and EnableXpressOrdering. Each pair is stored
        /// independently, and neither setter touches its counterpart.
        /// </summary>
        public static bool NewEnableLoyalty
        {
            get => Preferences.Get("NewEnableLoyalty", false);
            set => Preferences.Set("NewEnableLoyalty", value);
        }

        public static bool NewEnableXpressOrdering
        {
            get => Preferences.Get("NewEnableXpressOrdering", false);
            set => Preferences.Set("NewEnableXpressOrdering", value);
        }

        public static string PreviousAppVersion
        {
            get => Preferences.Get("PreviousAppVersion", string.Empty);
            set => Preferences.Set("PreviousAppVersion", value);
        }

        public static bool SettingUpdate
        {
            get => Preferences.Get("SettingUpdate", false);
            set => Preferences.Set("SettingUpdate", value);
        }

        /// <summary>
        /// Kept in storage rather than memory, so the saved index outlives the running app and
        /// reads 0 when never written.
        /// </summary>
        public static int CurrentSelectedTabIndex
        {
            get => Preferences.Get("CurrentSelectedTabIndex", 0);
            set => Preferences.Set("CurrentSelectedTabIndex", value);
        }

        public static bool SpecialFirstLoading
        {
            get => Preferences.Get("SpecialFirstLoading", false);
            set => Preferences.Set("SpecialFirstLoading", value);
        }

        /// <summary>
        /// NewSpecial and NewAboutUs are keys distinct from Special and AboutUs; nothing here
        /// copies one into the other.
        /// </summary>
        public static string NewSpecial
        {
            get => Preferences.Get("NewSpecial", string.Empty);
            set => Preferences.Set("NewSpecial", value);
        }

        public static string NewAboutUs
        {
            get => Preferences.Get("NewAboutUs", string.Empty);
            set => Preferences.Set("NewAboutUs", value);
        }

        /// <summary>
        /// Instance indexer over the same store, reached as Settings.Instance[key]. A key that
        /// matches a property's key string, for example Settings.Instance["UserId"], reads and
        /// writes the same stored value as the UserId property. Missing keys return an empty
        /// string.
        /// </summary>
        public string this[string key]
        {
            get => Preferences.Get(key, string.Empty);
            // Stores the value as a string under whatever key is given. Keys used by the string
            // properties therefore stay compatible with this indexer, while bool and int settings
            // are read through their typed properties.
            set => Preferences.Set(key, value);
        }
    }
}
