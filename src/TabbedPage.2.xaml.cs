using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.TabView;

namespace talreZa.Commerce.App
{
    public partial class TabbedPage : ContentPage
    {
        /// <summary>
        /// Builds the page in code: named elements go into the page's name scope, and StyleId is
        /// set only when empty. Popups are added to mainGrid last so they draw above the tabs.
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
                Source = (ImageSource)((Microsoft.Maui.Controls.Xaml.IMarkupExtension)new ImageResourceExtension
                {
                    Source = "talreZa.Commerce.App.Resources.Images.logo.png"
                }).ProvideValue(new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider()),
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
    }
}
