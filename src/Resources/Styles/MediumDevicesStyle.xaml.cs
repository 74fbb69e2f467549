using Microsoft.Maui.Controls;

namespace talreZa.Commerce.App.Resources.Styles;

public partial class MediumDevicesStyle : ResourceDictionary
{
    public MediumDevicesStyle()
    {
        // Loads the XAML-declared styles; without it the dictionary stays empty.
        this.InitializeComponent();
    }
}
