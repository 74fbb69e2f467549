// Stands in for CommunityToolkit.Maui's CommunityToolkit.Maui.Core.Extensions namespace, which the app imports
// but takes nothing from; C# needs one public type in it for the using line to resolve.
namespace CommunityToolkit.Maui.Core.Extensions;

public static class CoreExtensionsNamespace
{
}
