/*
 * Per-platform device actions: closing and updating the app, base URL, safe-area insets, device ID
 * and list scrolling.
 */
namespace talreZa.Commerce.App.Services;

public interface IPlatformMethods
{
    void CloseApp();
    bool NewVersionAvailable();
    void UpdateApp();
    void GetAppVersion();
    string GetBaseUrl();
    Thickness GetSafeAreaInset();
    string GetDeviceID();
    void DisableScrolling(Syncfusion.Maui.ListView.SfListView listView);
}
