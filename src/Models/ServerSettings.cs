namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// The store's settings as the server returns them; each is copied into Settings.
    /// </summary>
    public class ServerSettings
    {
        public string HubName { get; set; }
        public string HubConnectionString { get; set; }
        public string ProjectID { get; set; }
        public bool EnableXpressOrdering { get; set; }
        public bool EnableRecurringOrder { get; set; }
        public bool EnableMultiLocation { get; set; }
        public bool EnableFinalizeInStore { get; set; }
        public bool CreditBasedLoyaltyEnabled { get; set; }
        public bool AllowMultipleUser { get; set; }
        public bool AllowRedemption { get; set; }
        public int DefaultCategory { get; set; }
        public string StartTradingTime { get; set; }
        public string EndTradingTime { get; set; }
        public string ExcludeTradingTimeFrom { get; set; }
        public string ExcludeTradingTimeTo { get; set; }
        public bool HideSpecialsAnonymous { get; set; }
        public int InstoreOrderHistoryNumberOfOrdersToKeep { get; set; }
        public bool NeedUpdate { get; set; }
        public int PickupTimeAdditional { get; set; }
        public int PickupTimeIncrement { get; set; }
        public string ServerModifiedDate { get; set; }
        public bool UseSecureChannel { get; set; }
        public string StoreAddress { get; set; }
        public int CheckoutCalendarRestrictMaxDaysAhead { get; set; }
        public string AndroidVersionName { get; set; }
        public int AndroidVersionCode { get; set; }
        public string iOSVersionName { get; set; }
        public int iOSBuildNo { get; set; }
        public bool ForceAppUpgrade { get; set; }
        public bool UseLocalContent { get; set; }
        public bool ByPassPINOnExistingUser { get; set; }
        public bool EnableShopOnlineButton { get; set; }
        public string ShopOnlineButtonText { get; set; }
        public string ShopOnlineUrl { get; set; }
    }
}
