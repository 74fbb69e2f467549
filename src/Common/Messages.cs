using CommunityToolkit.Mvvm.Messaging.Messages;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// Switches the sub-view shown on the main (loyalty) tab.
/// </summary>
public class PageNavigationMessage : ValueChangedMessage<PageState>
{
    public PageNavigationMessage(PageState value) : base(value)
    {
    }
}

/// <summary>
/// Switches the sub-view shown on the About Us tab.
/// </summary>
public class AboutPageNavigationMessage : ValueChangedMessage<PageState>
{
    public AboutPageNavigationMessage(PageState value) : base(value)
    {
    }
}

/// <summary>
/// Carries "UPGRADE" when the app version changed since the last start.
/// </summary>
public class AppUpgradeMessage : ValueChangedMessage<string>
{
    public AppUpgradeMessage(string value) : base(value)
    {
    }
}
