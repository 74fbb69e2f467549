// Stands in for CommunityToolkit.Maui's set-up call; the stand-in toolkit needs no set-up.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
