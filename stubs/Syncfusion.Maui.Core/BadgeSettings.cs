// Stands in for Syncfusion's BadgeSettings (Syncfusion.Maui.Core), the badge look of a tab item; it only keeps its values.
namespace Syncfusion.Maui.Core;

public enum BadgeAlignment { Center }

public enum BadgePosition { TopRight, Bottom }

public class BadgeSettings
{
    public Brush Background { get; set; }
    public double FontSize { get; set; }
    public CornerRadius CornerRadius { get; set; }
    public Point Offset { get; set; }
    public BadgeAlignment BadgeAlignment { get; set; }
    public Thickness TextPadding { get; set; }
    public BadgePosition Position { get; set; }
    public FontAttributes FontAttributes { get; set; }
}
