/*
 * Builds a style resource dictionary from compiled XAML and exposes one shared instance.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace talreZa.Commerce.App.Resources.Styles 
{ 
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GeneralDevicesStyle : ResourceDictionary
	{ 
        public static GeneralDevicesStyle SharedInstance { get; } = new GeneralDevicesStyle();

		public GeneralDevicesStyle() 
		{ 
			// Loads the XAML-defined entries; without this call the dictionary stays empty.
			InitializeComponent(); 
		} 
	} 
}
