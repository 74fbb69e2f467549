/*
 * A MAUI resource dictionary built from XAML, exposing one shared static instance.
 */
using Microsoft.Maui.Controls;

namespace talreZa.Commerce.App.Resources.Styles;

public partial class MediumDevicesStyle : ResourceDictionary
{
    public static MediumDevicesStyle SharedInstance { get; } = new MediumDevicesStyle();

    public MediumDevicesStyle()
    {
        // Loads the XAML-declared entries into this dictionary.
        this.InitializeComponent();
    }
}
