using System.Collections.ObjectModel;
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// Process-wide state shared by the services and view models.
/// </summary>
public static class Config
{
    public static string AppVersion { get; set; }
    public static bool NewSpecial { get; set; }
    public static bool NeedUpdateAboutUs { get; set; }
    public static bool NeedUpdateLoyaltyBenefit { get; set; }
    public static bool NeedUpdateTermsCondition { get; set; }

    /// <summary>
    /// The catalogue cache; null or empty means it is fetched again.
    /// </summary>
    public static ObservableCollection<Category> Categories { get; set; }
    public static bool IsCategoryAvailable { get; set; }
    public static NotificationHubConfig NotificationHub { get; set; }

    /// <summary>
    /// Runs in the App constructor, before any page exists. The initialize service answers with
    /// the base API URL the app uses afterwards.
    /// </summary>
    public static void InitializeDefaults()
    {
        App.InitializeAPIServiceUrl = "http://localhost:5080";
    }
}
