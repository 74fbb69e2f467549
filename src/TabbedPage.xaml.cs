/*
 * Builds the main screen entirely in code. It has a logo header, a tab view with Home, Specials
 * and About Us tabs, and an Order tab that is inserted only when Xpress ordering is on. A Settings
 * button sits beside the tabs, and two popups cover loading and app updates. The selected tab
 * index is kept in Settings.CurrentSelectedTabIndex. Each tap stores that index, resets every tab
 * caption and icon to its default color through SetTabViewItemColor, and then lets
 * SetContentTabview highlight the chosen tab, load its content and refresh the view model's topic.
 * OnAppearing restores the saved tab, runs the one-time version check and reloads settings; theme
 * colors come from the first merged resource dictionary, while icon images are recolored in
 * whichever merged dictionary holds them.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.TabView;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using System;
using System.Linq;

namespace talreZa.Commerce.App;
public partial class TabbedPage : ContentPage
{
    int count = 0;
    IPlatformMethods _platformMethods;
    ISettingsService _settingsService;
    /// <summary>
    /// Set to the page itself, so the Settings command binding can reach
    /// BindingContext.SettingsCommand through it.
    /// </summary>
    TabbedPage mainTabPage;
    Grid mainGrid;
    SfTabView navTab;
    SfTabItem tabAboutUs;
    /// <summary>
    /// Created in InitializeComponent but kept out of the tab view until OnAppearing inserts it.
    /// </summary>
    SfTabItem orderTab;
    Grid settingIcon;
    /// <summary>
    /// Loading popup whose IsOpen is bound to the view model's IsLoading.
    /// </summary>
    SfPopup indicator;
    /// <summary>
    /// Update popup whose IsOpen is bound to DisplayUpdateMessage, which OnAppearing sets after a
    /// version check.
    /// </summary>
    SfPopup UpdateMessage;
    public TabbedPage()
	{
        _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
        _settingsService = ServiceHelper.GetService<ISettingsService>();
        // InitializeComponent creates the TabbedPageViewModel and assigns it as BindingContext, so
        // it must run before the casts that follow.
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // Reads only the first merged dictionary; a missing key makes the indexer throw, and a
        // value that isn't a Color gives null.
        var color = (Application.Current.Resources.MergedDictionaries.FirstOrDefault()["BackgroundPrimary"] as Color);
        ((TabbedPageViewModel)BindingContext).SetWebViewBackgroundColor(color);
    }
    public void AddMessage(string title, string messageBody)
    {
        // Queued on the main thread so callers on other threads can raise alerts; this returns
        // before the alert is shown or dismissed.
        MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert(title, messageBody, "OK"));
    }
    protected override void OnAppearing()
    {
        // With Xpress ordering the Order tab comes second; the setting may arrive after the page
        // is built.
        if (Settings.EnableXpressOrdering && !navTab.Items.Contains(orderTab))
        {
            // The Contains check stops repeated appearances from adding the tab twice; inserting
            // at 1 moves Specials to index 2 and About Us to index 3.
            navTab.Items.Insert(1, orderTab);
        }
        // After the order page is popped this is 0, because case 3 of SetContentTabview stored 0
        // before pushing.
        navTab.SelectedIndex = Settings.CurrentSelectedTabIndex;
        ((TabbedPageViewModel)BindingContext).UserAuthenticated = Settings.IsLoggedIn;
        // Colors are reset to defaults first and the selected tab is highlighted afterwards; the
        // reverse order would wipe out the highlight.
        SetTabViewItemColor();
        SetContentTabview();
        Settings.FirstInstallation = false;
        if (Connectivity.NetworkAccess == NetworkAccess.None)
        {
            // While offline, both the version check and the settings reload are skipped, and
            // RunCheckVersion stays set, so the check runs on a later appearance.
            return;
        }

        if (Settings.RunCheckVersion)
        {
            // The flag is cleared before the check, so the prompt appears at most once each time
            // the flag is set, even if the page appears again.
            Settings.RunCheckVersion = false;
            if (_platformMethods.NewVersionAvailable())
            {
                // The forced and optional cases differ only in wording; both open the same popup.
                if (!Settings.ForceUpgradeApp)
                {
                    ((TabbedPageViewModel)BindingContext).HeaderUpdateText = "New Version Available";
                    ((TabbedPageViewModel)BindingContext).ContentUpdateText = "You are not running the latest version of this app. Do you want to update now?";
                }
                else
                {
                    ((TabbedPageViewModel)BindingContext).HeaderUpdateText = "New Version Available - Upgrade Required";
                    ((TabbedPageViewModel)BindingContext).ContentUpdateText = "You must update this app to the latest version to continue using it. Do you want to update now?";
                }

                ((TabbedPageViewModel)BindingContext).DisplayUpdateMessage = true;
            }
        }

        // Runs on every appearance while online, whether or not a version check took place.
        _settingsService.ReloadSettingFromAPIService();
    }

    protected override bool OnBackButtonPressed()
    {
        var exit = false;
        // Exit is offered only on the Home tab while the tab view is visible.
        if (navTab.IsVisible && navTab.SelectedIndex == 0)
        {
            exit = true;
        }
        if (exit)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("Exit", "Do you really want to exit?", "Yes", "No");
                if (result)
                {
                    _platformMethods.CloseApp();
                }
            });
        }
        // Returning true always consumes the back press, so on other tabs nothing happens, and the
        // app closes only when the user answers Yes.
        return true;
    }
    public void SetTabviewIndex(int index)
    {
        // Only 0 has an effect, and it reapplies the saved tab index rather than index 0 itself;
        // any other value is ignored.
        if (index == 0)
        {
            navTab.SelectedIndex = Settings.CurrentSelectedTabIndex;
        }
    }
    public async void SetContentTabview()
    {
        var res = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
        var tabIconImageActive = res["TabIconImageActive"] as Color;
        var tabIconCaptionActive = res["TabIconCaptionActive"] as Color;
        // Highlights the caption at the saved index, which matches SelectedIndex once OnAppearing
        // or a tap has stored it.
        navTab.Items[Settings.CurrentSelectedTabIndex].TextColor = tabIconCaptionActive;
        if (!string.IsNullOrEmpty(Settings.NewSpecial))
        {
            // Pending text replaces the current Specials and About Us content only when it is
            // non-empty, so an empty NewSpecial keeps the old value.
            Settings.Special = Settings.NewSpecial;
        }
        if (!string.IsNullOrEmpty(Settings.NewAboutUs))
        {
            Settings.AboutUs = Settings.NewAboutUs;
        }
        // With Xpress ordering Specials and About Us sit one place on, and the Order tab (index 1)
        // is handled as case 3.
        var index = navTab.SelectedIndex;
        if (Settings.EnableXpressOrdering && index > 0)
        {
            // Example with Xpress on: the tabs are Home 0, Order 1, Specials 2 and About Us 3, so
            // 1 maps to 3, 2 to 1 and 3 to 2, while Home stays 0 because index > 0 fails.
            index = index == 1 ? 3 : index - 1;
        }
        switch (index)
        {
            case 1:
                {
                    foreach (var resource in Application.Current.Resources.MergedDictionaries)
                    {
                        // Each merged dictionary is tried in turn. A missing key throws on the
                        // indexer and a value that isn't a FontImageSource gives null; either is
                        // swallowed and the next dictionary is tried, and the first success breaks
                        // the loop.
                        try
                        {
                            (resource["TabIconSpecials"] as FontImageSource).Color = tabIconImageActive;
                            break;
                        }
                        catch { }
                    }
                    // This assumes the selected tab hosts a SpecialMainPage. If it doesn't, the 'as' casts
                    // give null and LoadSpecials throws.
                    var vm = ((navTab.Items[navTab.SelectedIndex].Content as SpecialMainPage).BindingContext as SpecialMainPageViewModel);
                    // Remove badge count for Specials tab
                    ((TabbedPageViewModel)BindingContext).SpecialBadgeText = string.Empty;
                    // The badge text is cleared before loading, so the count disappears as soon as
                    // the tab is opened.
                    vm.LoadSpecials();
                }

                SetSettingIconBackgroundColor(false);
                break;
            case 2:
                {
                    // Reset tab appearance colors
                    foreach (var resource in Application.Current.Resources.MergedDictionaries)
                    {
                        try
                        {
                            (resource["TabIconAboutUs"] as FontImageSource).Color = tabIconImageActive;
                            break;
                        }
                        catch { }
                    }
                    // Load About Us Topic
                    var vm = (navTab.Items[navTab.SelectedIndex].Content as AboutMainPage).BindingContext as AboutMainPageViewModel;
                    vm.LoadAboutUs();
                    // Passing true recolors the Settings icon image. For a logged-out user, the
                    // About Us check in SetSettingIconBackgroundColor also gives the Settings grid
                    // the selected color.
                    if (Settings.IsLoggedIn)
                    {
                        // Set Settings icon background color
                        SetSettingIconBackgroundColor(false);
                    }
                    else
                    {
                        // Set About Us icon background color
                        SetSettingIconBackgroundColor(true);
                    }
                }
                break;
            case 3:
                // The order page opens above this page; coming back shows the Home tab.
                Settings.CurrentSelectedTabIndex = 0;
                // LoadTopic after the switch runs only once this push has completed.
                await Navigation.PushAsync(App.PageContents["OrderPage"]);
                break;
            // When Home tab is clicked
            case 0:
            // Any unmapped index also ends up here and is treated as Home.
            default:
                // Reset tab appearance colors
                foreach (var resource in Application.Current.Resources.MergedDictionaries)
                {
                    try
                    {
                        (resource["TabIconHome"] as FontImageSource).Color = tabIconImageActive;
                        break;
                    }
                    catch { }
                }
                if (!Settings.IsLoggedIn)
                {
                    // Reload Claim Code and BarCode view when Tab view is changed to Home            
                    WeakReferenceMessenger.Default.Send<PageNavigationMessage>(new PageNavigationMessage(PageState.Home));
                }
                else
                {
                    // Reload Redemption view when Tab view is changed to Home
                    WeakReferenceMessenger.Default.Send<PageNavigationMessage>(new PageNavigationMessage(PageState.Loyalty));
                }
                SetSettingIconBackgroundColor(false);
                break;
        }
        // Runs after every branch.
        await ((TabbedPageViewModel)BindingContext).LoadTopic();
    }

    public void SetTabViewItemColor()
    {
        // Defaults come from the first merged dictionary, like the other theme colors.
        var imageColorDefault = Application.Current.Resources.MergedDictionaries.FirstOrDefault()["TabIconImageDefault"] as Color;
        var captionColorDefault = Application.Current.Resources.MergedDictionaries.FirstOrDefault()["TabIconCaptionDefault"] as Color;
        // Reset tab view caption colors
        foreach (var item in navTab.Items)
        {
            // The selected tab is skipped here because SetContentTabview sets its active caption
            // color next.
            if (!item.IsSelected)
            {
                item.TextColor = captionColorDefault;
            }
        }
        foreach (var resource in Application.Current.Resources.MergedDictionaries)
        {
            try
            {
                // All four icons are reset in the first dictionary where every lookup succeeds. A
                // missing key throws partway through, leaving that dictionary's earlier icons
                // already reset, and the loop moves on to the next dictionary.
                FontImageSource home = resource["TabIconHome"] as FontImageSource;
                if (home != null)
                {
					home.Color = imageColorDefault;
                }
                FontImageSource specials = resource["TabIconSpecials"] as FontImageSource;
                if (specials != null)
                {
					specials.Color = imageColorDefault;
                }
                FontImageSource about = resource["TabIconAboutUs"] as FontImageSource;
                if (about != null)
                {
					about.Color = imageColorDefault;
                }
                FontImageSource settings = resource["TabIconSettings"] as FontImageSource;
                if (settings != null)
                {
					settings.Color = imageColorDefault;
                }
                break;
            }
            catch
            {
            }
        }
    }

    // When tab item is tapped
    private void navTab_TabItemTapped(object sender, TabItemTappedEventArgs e)
    {
        // Remember last selected tab item
        Settings.CurrentSelectedTabIndex = Convert.ToInt32(navTab.SelectedIndex);

        // Set WebView background color to app body color
        var backgroundColor = (Application.Current.Resources.MergedDictionaries.FirstOrDefault()["BackgroundPrimary"] as Color);
        ((TabbedPageViewModel)BindingContext).SetWebViewBackgroundColor(backgroundColor);

        // Same reset-then-highlight order as OnAppearing; the WebView color is set before either
        // step.
        SetTabViewItemColor();
        // Set selected tab item color and change content page
        SetContentTabview();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The recognizer's bound SettingsCommand is separate from this handler; here only
        // signed-in users get the Settings highlight.
        if (Settings.IsLoggedIn && sender is Grid)
        {
            // The About Us caption and all icons return to their defaults before the Settings icon
            // is lit.
            SetTabViewAboutUsColor();
            SetSettingIconBackgroundColor(true);
        }
    }

    private void SetSettingIconBackgroundColor(bool selected)
    {
        var res = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
        // Default state: the Settings grid uses the footer color and the tab indicator uses the
        // selected color.
        var backgroundColor = res["FooterBackgroud"] as Color;
        var tabIconLightColor = res["TabIconImageActive"] as Color;
        // Set default indicator (non-Settings) background color
        navTab.IndicatorBackground = (res["FooterSelected"] as Color);
        if (selected)
        {
            // For a signed-in user the colors swap: the Settings grid takes FooterSelected, the
            // tab indicator takes the footer color, and every caption goes to its default, so no
            // tab looks selected.
            if (Settings.IsLoggedIn)
            {
                // Select Settings button
                // Set Settings background color
                backgroundColor = res["FooterSelected"] as Color;
                // Set default indicator (non-Settings) background color
                navTab.IndicatorBackground = (res["FooterBackgroud"] as Color);
                var tabIconCaption = res["TabIconCaptionDefault"] as Color;
                // Clear tab view selection
                foreach (var item in navTab.Items)
                {
                    item.TextColor = tabIconCaption;
                }
            }
            // Set Settings icon to 'selected'
            foreach (var resource in Application.Current.Resources.MergedDictionaries)
            {
                try
                {
                    (resource["TabIconSettings"] as FontImageSource).Color = tabIconLightColor;
                    break;
                }
                catch
                { }
            }
        }
        
        if (Settings.IsLoggedIn)
        {
            // Set Settings background color
            settingIcon.BackgroundColor = backgroundColor;            
        }
        else
        {
            // Set Settings background color
            settingIcon.BackgroundColor = backgroundColor;
            // For when About Us tab is open
            if ((!Settings.EnableXpressOrdering && navTab.SelectedIndex == 2) ||
                (Settings.EnableXpressOrdering && navTab.SelectedIndex == 3))
            {
                // For a logged-out user, an open About Us tab also gives the Settings grid the
                // selected color, whatever selected was.
                settingIcon.BackgroundColor = res["FooterSelected"] as Color;
            }
        }        
    }

    private void SetTabViewAboutUsColor()
    {
        var res = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
        var imageColorDefault = res["TabIconImageDefault"] as Color;
        var captionColorDefault = res["TabIconCaptionDefault"] as Color;
        if (!Settings.EnableXpressOrdering)
        {
            // About Us sits at 2, or at 3 once the Order tab has been inserted at 1.
            navTab.Items[2].TextColor = captionColorDefault;
        }
        else
        {
            navTab.Items[3].TextColor = captionColorDefault;
        }
        foreach (var resource in Application.Current.Resources.MergedDictionaries)
        {
            try
            {
                FontImageSource home = resource["TabIconHome"] as FontImageSource;
                if (home != null)
                {
                    home.Color = imageColorDefault;
                }
                FontImageSource specials = resource["TabIconSpecials"] as FontImageSource;
                if (specials != null)
                {
                    specials.Color = imageColorDefault;
                }
                FontImageSource about = resource["TabIconAboutUs"] as FontImageSource;
                if (about != null)
                {
                    about.Color = imageColorDefault;
                }
                FontImageSource settings = resource["TabIconSettings"] as FontImageSource;
                if (settings != null)
                {
                    settings.Color = imageColorDefault;
                }
                break;
            }
            catch { }
        }
    }

    private void SetWebViewBackgroundColor()
    {
        WebViewHandler.Mapper.AppendToMapping("WebViewCustomisation", (handler, view) =>
        {
            Utility.ToNativeColor(Application.Current.Resources.MergedDictionaries.FirstOrDefault()["BackgroundPrimary"] as Color);
        });
    }

    /// <summary>
    /// Builds the whole visual tree in code and sets BindingContext; the MemberNotNull attributes
    /// let the compiler treat the listed fields as assigned once this returns. The local
    /// StaticResource helper looks in page resources first, then in application resources, and
    /// throws if neither has the key. Register adds each element to the page's name scope and fills
    /// StyleId when it is empty. Tabs are added in the order Home, Specials, About Us, which is
    /// what the index mapping in SetContentTabview relies on.
    /// </summary>
    [MemberNotNull(nameof(mainTabPage))]
    [MemberNotNull(nameof(mainGrid))]
    [MemberNotNull(nameof(navTab))]
    [MemberNotNull(nameof(tabAboutUs))]
    [MemberNotNull(nameof(settingIcon))]
    [MemberNotNull(nameof(indicator))]
    [MemberNotNull(nameof(UpdateMessage))]
    private void InitializeComponent()
    {
        T StaticResource<T>(string key) =>
            (T)(Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key]);

        mainTabPage = this;
        mainGrid = new Grid();
        navTab = new SfTabView();
        tabAboutUs = new SfTabItem();
        settingIcon = new Grid();
        indicator = new SfPopup();
        UpdateMessage = new SfPopup();

        var nameScope = Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this)
            ?? new Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);

        void Register(string name, Element element)
        {
            nameScope.RegisterName(name, element);
            element.StyleId ??= name;
        }

        Register("mainTabPage", mainTabPage);
        Register("mainGrid", mainGrid);
        Register("navTab", navTab);
        Register("tabAboutUs", tabAboutUs);
        Register("settingIcon", settingIcon);
        Register("indicator", indicator);
        Register("UpdateMessage", UpdateMessage);

        SetDynamicResource(BackgroundColorProperty, "BackgroundPrimary");
        HideSoftInputOnTapped = true;
        Behaviors.Add(new StatusBarBehavior
        {
            StatusBarColor = StaticResource<Color>("BackgroundPrimary"),
            StatusBarStyle = StatusBarStyle.DarkContent
        });
        Resources.Add("TabContentItemTemplateConverter", new TabContentItemTemplateConverter());
        Resources.Add("TabContentIconConverter", new TabContentIconConverter());
        BindingContext = new TabbedPageViewModel();

        mainGrid.BackgroundColor = Colors.Black;
        mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(120)));
        mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        // Header with the logo
        var logoGrid = new Grid
        {
            Style = StaticResource<Style>("ImageLogo"),
            BackgroundColor = Colors.Transparent
        };
        Grid.SetRow(logoGrid, 0);
        logoGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        logoGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(10)));
        logoGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        logoGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(10)));

        var logo = new Image
        {
            Source = (ImageSource)new ImageResourceExtension
            {
                Source = "talreZa.Commerce.App.Resources.Images.logo.png"
            }.ProvideValue(new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider()),
            Style = StaticResource<Style>("AppLogo")
        };
        Grid.SetColumn(logo, 1);
        logoGrid.Children.Add(logo);
        mainGrid.Children.Add(logoGrid);

        // Tabs
        var contentGrid = new Grid
        {
            BackgroundColor = StaticResource<Color>("BackgroundPrimary")
        };
        Grid.SetRow(contentGrid, 1);
        contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        contentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        navTab.Style = StaticResource<Style>("TabView");
        navTab.TabBarPlacement = TabBarPlacement.Top;
        navTab.TabBarHeight = 70;
        navTab.TabItemTapped += navTab_TabItemTapped;
        navTab.HorizontalOptions = LayoutOptions.FillAndExpand;
        navTab.VerticalOptions = LayoutOptions.FillAndExpand;
        navTab.TabWidthMode = TabWidthMode.Default;

        var homeTab = new SfTabItem
        {
            Header = "Home",
            AutomationId = "TabHome",
            ImageSource = StaticResource<ImageSource>("TabIconHome"),
            Style = StaticResource<Style>("TabItem"),
            Content = new MainPage()
        };
        navTab.Items.Add(homeTab);

        orderTab = new SfTabItem
        {
            Header = "Order",
            AutomationId = "TabOrder",
            ImageSource = StaticResource<ImageSource>("TabIconOrder"),
            Style = StaticResource<Style>("TabItem")
        };

        var specialTab = new SfTabItem
        {
            Header = "Specials",
            AutomationId = "TabSpecials",
            ImageSource = StaticResource<ImageSource>("TabIconSpecials"),
            Style = StaticResource<Style>("TabItem"),
            WidthRequest = 100,
            BadgeSettings = new BadgeSettings
            {
                Background = Brush.Teal,
                FontSize = 10,
                CornerRadius = new CornerRadius(5),
                Offset = new Point(-23, 0),
                BadgeAlignment = BadgeAlignment.Center,
                TextPadding = new Thickness(2),
                Position = BadgePosition.TopRight,
                FontAttributes = FontAttributes.Bold
            },
            Content = new SpecialMainPage()
        };
        specialTab.SetBinding(SfTabItem.BadgeTextProperty, "SpecialBadgeText");
        navTab.Items.Add(specialTab);

        tabAboutUs.Header = "About Us";
        tabAboutUs.AutomationId = "TabAboutUs";
        tabAboutUs.ImageSource = StaticResource<ImageSource>("TabIconAboutUs");
        tabAboutUs.Style = StaticResource<Style>("TabItem");
        tabAboutUs.Content = new AboutMainPage();
        navTab.Items.Add(tabAboutUs);

        contentGrid.Children.Add(navTab);

        // Settings button
        var footerGrid = new Grid
        {
            AutomationId = "TabSettings",
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.End,
            BackgroundColor = StaticResource<Color>("FooterBackgroud")
        };
        footerGrid.RowDefinitions.Add(new RowDefinition(new GridLength(70)));
        footerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(20)));

        settingIcon.VerticalOptions = LayoutOptions.End;
        settingIcon.HorizontalOptions = LayoutOptions.End;
        settingIcon.HeightRequest = 69.5;

        var settingsTap = new TapGestureRecognizer
        {
            CommandParameter = navTab
        };
        settingsTap.Tapped += TapGestureRecognizer_Tapped;
        settingsTap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("BindingContext.SettingsCommand", source: mainTabPage));
        settingIcon.GestureRecognizers.Add(settingsTap);

        settingIcon.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        settingIcon.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(20)));

        var settingsImage = new Image
        {
            Source = StaticResource<ImageSource>("TabIconSettings"),
            Aspect = Aspect.AspectFit,
            Margin = new Thickness(0, 0, 10, 15),
            BackgroundColor = Colors.Transparent
        };
        settingsImage.SetBinding(IsVisibleProperty, "UserAuthenticated");

        settingIcon.Children.Add(settingsImage);
        footerGrid.Children.Add(settingIcon);
        contentGrid.Children.Add(footerGrid);
        mainGrid.Children.Add(contentGrid);

        // Loading indicator
        indicator.SetBinding(SfPopup.IsOpenProperty, "IsLoading");
        indicator.BackgroundColor = Colors.Transparent;
        indicator.StaysOpen = true;
        indicator.ShowCloseButton = false;
        indicator.ShowFooter = false;
        indicator.ShowHeader = false;

        var indicatorContent = new DataTemplate();
        indicatorContent.LoadTemplate = new IndicatorContentTemplate
        {
            root = this,
            parentValues = new object[] { indicatorContent, indicator, mainGrid, this }
        }.LoadDataTemplate;
        indicator.ContentTemplate = indicatorContent;

        indicator.PopupStyle = new PopupStyle
        {
            Stroke = Colors.Transparent,
            StrokeThickness = 1,
            CornerRadius = new CornerRadius(1),
            MessageBackground = Brush.Transparent,
            PopupBackground = Brush.Transparent
        };
        mainGrid.Children.Add(indicator);

        // Update message
        UpdateMessage.SetBinding(SfPopup.IsOpenProperty, "DisplayUpdateMessage");
        UpdateMessage.StaysOpen = true;
        UpdateMessage.ShowCloseButton = false;
        UpdateMessage.ShowFooter = true;

        var updateHeader = new DataTemplate();
        updateHeader.LoadTemplate = new UpdateMessageHeaderTemplate
        {
            root = this,
            parentValues = new object[] { updateHeader, UpdateMessage, mainGrid, this }
        }.LoadDataTemplate;
        UpdateMessage.HeaderTemplate = updateHeader;

        var updateContent = new DataTemplate();
        updateContent.LoadTemplate = new UpdateMessageContentTemplate
        {
            root = this,
            parentValues = new object[] { updateContent, UpdateMessage, mainGrid, this }
        }.LoadDataTemplate;
        UpdateMessage.ContentTemplate = updateContent;

        var updateFooter = new DataTemplate();
        updateFooter.LoadTemplate = new UpdateMessageFooterTemplate
        {
            root = this,
            parentValues = new object[] { updateFooter, UpdateMessage, mainGrid, this }
        }.LoadDataTemplate;
        UpdateMessage.FooterTemplate = updateFooter;

        mainGrid.Children.Add(UpdateMessage);

        Content = mainGrid;
    }

    /// <summary>
    /// Content of the loading popup; both its visibility and its animation follow IsLoading, the
    /// same property that opens the popup.
    /// </summary>
    private StackLayout LoadBusyIndicatorTemplate() {
        var busyindicator = new SfBusyIndicator {
            StyleId = "busyindicator",
            AnimationType = AnimationType.DoubleCircle,
            WidthRequest = 100d,
            HeightRequest = 100d,
            SizeFactor = 0.7,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = Colors.Transparent,
            IndicatorColor = GetResourceColor("BackgroundSelected"),
            OverlayFill = Brush.Transparent
        };
        busyindicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        busyindicator.SetBinding(SfBusyIndicator.IsRunningProperty, "IsLoading");
        busyindicator.DurationFactor = 0.4;

        var layout = new StackLayout {
            Padding = new Thickness(5d),
            BackgroundColor = Colors.Transparent
        };
        layout.Children.Add(busyindicator);
        return layout;
    }

    /// <summary>
    /// Looks in page resources, then application resources; returns null when neither has the key,
    /// and the cast throws if the value isn't a Color.
    /// </summary>
    private Color GetResourceColor(string key) {
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false)) {
            return (Color)value;
        }
        return null;
    }

    /// <summary>
    /// The label shows HeaderUpdateText, which OnAppearing sets before opening the popup.
    /// </summary>
    private DataTemplate CreateHeaderUpdateTemplate()
    {
        return new DataTemplate(() =>
        {
            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var label = new Label();
            label.SetBinding(Label.TextProperty, "HeaderUpdateText");
            label.Style = FindStyle("LabelUpgradeAppTitle");

            stackLayout.Children.Add(label);
            return stackLayout;
        });
    }

    /// <summary>
    /// Unlike GetResourceColor, a value of the wrong type gives null here instead of throwing, and
    /// a page entry that isn't a Style still falls through to the application lookup.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value) && value is Style pageStyle)
            return pageStyle;

        if (Application.Current?.Resources.TryGetValue(key, out value) == true && value is Style appStyle)
            return appStyle;

        return null;
    }

    /// <summary>
    /// Each template holder calls back into its page whenever the popup asks for content, building
    /// new views on every load.
    /// </summary>
    private sealed class IndicatorContentTemplate
    {
        internal TabbedPage root;
        internal object[] parentValues;

        internal object LoadDataTemplate() => root.LoadBusyIndicatorTemplate();
    }

    private sealed class UpdateMessageHeaderTemplate
    {
        internal TabbedPage root;
        internal object[] parentValues;

        /// <summary>
        /// A new DataTemplate is built and expanded on every load.
        /// </summary>
        internal object LoadDataTemplate() => root.CreateHeaderUpdateTemplate().CreateContent();
    }

    private sealed class UpdateMessageContentTemplate
    {
        internal TabbedPage root;
        internal object[] parentValues;

        /// <summary>
        /// ContentUpdateText holds the optional or forced-upgrade wording chosen in OnAppearing;
        /// word wrap lets the long sentence fit the popup.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var label = new Label { Padding = new Thickness(10), LineBreakMode = LineBreakMode.WordWrap };
            label.SetBinding(Label.TextProperty, "ContentUpdateText");
            return label;
        }
    }

    private sealed class UpdateMessageFooterTemplate
    {
        internal TabbedPage root;
        internal object[] parentValues;

        internal object LoadDataTemplate() => new UpdateMessageFooter();
    }
}

/// <summary>
/// The upgrade popup's Yes/No footer (TabbedPage.xaml).
/// </summary>
public partial class UpdateMessageFooter : ContentView
{
    /// <summary>
    /// A new instance is created each time the update popup loads its footer.
    /// </summary>
    public UpdateMessageFooter()
    {
        InitializeComponent();
    }
}
