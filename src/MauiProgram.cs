/*
 * Builds the MAUI app: registers the App type, the community toolkit, Firebase startup on Android,
 * fonts and Syncfusion controls, then SQLite storage and the app services as singletons. The built
 * service provider is handed to ServiceHelper, which App and its helpers use to resolve services.
 */
using CommunityToolkit.Maui;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Syncfusion.Maui.Core.Hosting;

namespace talreZa.Commerce.App;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .UseMauiCommunityToolkit()
        .RegisterFirebaseServices()
        .ConfigureFonts(fonts =>
            {
                // The second argument is the alias by which styles and controls refer to each font
                // file.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("fa_solid.ttf", "FontAwesome");
            });

        builder.ConfigureSyncfusionCore();

        builder.RegisterSQLite();
        builder.RegisterAppServices();

        var app = builder.Build();
        // Initialize runs only after Build, so ServiceHelper lookups work once this line has run.
        ServiceHelper.Initialize(app.Services);

        return app;
    }

    public static MauiAppBuilder RegisterSQLite(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<ISQLite, SQLiteStorage>();
        return builder;
    }

    /// <summary>
    /// Registers model types as scoped; CreateMauiApp calls neither this method nor RegisterViews,
    /// so these types are not in the container it builds.
    /// </summary>
    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder builder)
    {
        builder.Services.AddScoped<Category>();
        builder.Services.AddScoped<Product>();
        builder.Services.AddScoped<ProductCatalogAttribute>();
        builder.Services.AddScoped<ProductCatalogAttributeValue>();
        builder.Services.AddScoped<TaxRate>();
        builder.Services.AddScoped<GiftCard>();
        builder.Services.AddScoped<ShippingOption>();
        builder.Services.AddScoped<RecurringAttribute>();
        builder.Services.AddScoped<CondimentItemModel>();
        builder.Services.AddScoped<Order>();
        builder.Services.AddScoped<OrderItem>();
        builder.Services.AddScoped<ServerSettings>();
        builder.Services.AddScoped<TransactionModel>();
        return builder;
    }

    public static MauiAppBuilder RegisterAppServices(this MauiAppBuilder builder)
    {
        // Each interface maps to one shared instance for the lifetime of the container.
        builder.Services.AddSingleton<IStorageService, StorageService>();
        builder.Services.AddSingleton<ILoyaltyService, LoyaltyService>();
        builder.Services.AddSingleton<IProductService, ProductService>();
        builder.Services.AddSingleton<ISettingsService, SettingsService>();
        builder.Services.AddSingleton<IShoppingCartService, ShoppingCartService>();
        builder.Services.AddSingleton<IPlatformMethods, PlatformService>();
        // PlatformService and ShoppingCartService are also registered with DependencyService, so
        // lookups through it get instances separate from the container's singletons.
        DependencyService.Register<IPlatformMethods, PlatformService>();
        DependencyService.Register<ShoppingCartService>();

        return builder;
    }

    public static MauiAppBuilder RegisterViews(this MauiAppBuilder builder)
    {
        return builder;
    }

    private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
    {
        // On Android, Firebase is initialized with the activity as its context each time an
        // activity is created.
        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddAndroid(android => android.OnCreate((activity, _) =>
                Firebase.FirebaseApp.InitializeApp(activity)));
        });
        return builder;
    }
}
