namespace talreZa.Commerce.App.Common;

/// <summary>
/// Loads one of the app's icons by its short name ("delete").
/// </summary>
public class ImageSourceExtension : IMarkupExtension
{
    public string ImageSource { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new ImageResourceExtension
        {
            Source = $"talreZa.Commerce.App.Resources.AppIcon.{ImageSource}.png"
        }.ProvideValue(serviceProvider);
    }
}
