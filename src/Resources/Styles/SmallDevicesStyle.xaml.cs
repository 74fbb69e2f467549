/*
 * A MAUI resource dictionary filled from its paired XAML, with one shared instance for reuse.
 */
namespace talreZa.Commerce.App.Resources.Styles
{
    public partial class SmallDevicesStyle : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        /// <summary>
        /// Created once per type initialization; the public constructor still allows separate
        /// instances.
        /// </summary>
        public static SmallDevicesStyle SharedInstance { get; } = new SmallDevicesStyle();

        public SmallDevicesStyle()
        {
            InitializeComponent();
        }
    }
}
