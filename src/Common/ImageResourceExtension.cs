namespace talreZa.Commerce.App.Common;

/// <summary>
/// Loads an image shipped inside the app assembly by its resource name. The service provider is
/// not used, so code may pass null.
/// </summary>
[ContentProperty(nameof(Source))]
public class ImageResourceExtension : IMarkupExtension
{
    public string Source { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
    }
}
