using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml; // Needed for [XamlFilePath]

namespace talreZa.Commerce.App.Resources.Styles
{
    [XamlFilePath("Resources\\Styles\\MediumDevicesStyle.xaml")]
    public partial class MediumDevicesStyle : ResourceDictionary
    {
        /// <summary>
        /// Created once per process at type initialization; every screen gets this same dictionary
        /// object.
        /// </summary>
        public static MediumDevicesStyle SharedInstance { get; } = new MediumDevicesStyle();
    }
}
