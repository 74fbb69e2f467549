namespace talreZa.Commerce.App.Resources.Styles
{
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\SmallDevicesStyle.xaml")]
    public partial class SmallDevicesStyle : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        public SmallDevicesStyle()
        {
            // Loads the XAML-declared styles; skipping it leaves this dictionary empty.
            InitializeComponent();
        }
    }
}
