using Syncfusion.Maui.TabView;
using talreZa.Commerce.App.Models;
using Xunit;

namespace talreZa.Commerce.App.Tests;

[Collection("Phone")]
public class StartTests(Phone phone)
{
    [Fact]
    public async Task StartLoadsTheSettingsAndShowsTheTabbedPage()
    {
        await Phone.Until(() => Settings.BaseAPIServiceUrl == phone.Server.Urls.First() && !string.IsNullOrEmpty(Settings.AboutUs), "settings");
        var headers = await Phone.OnMain(() => Phone.Tabs.GetVisualTreeDescendants().OfType<SfTabView>().First().Items.Select(t => t.Header).ToList());
        Assert.Equal(["Home", "Order", "Specials", "About Us"], headers);
        Assert.False(string.IsNullOrEmpty(Settings.NewSpecial));
    }
}
