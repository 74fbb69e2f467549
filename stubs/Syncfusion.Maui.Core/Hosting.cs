// Stands in for Syncfusion's Syncfusion.Maui.Core.Hosting set-up call; the stand-in controls need no handlers.
namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}
