using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace talreZa.Commerce.App.Resources.Styles 
{ 
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GeneralDevicesStyle : ResourceDictionary
	{ 
		public GeneralDevicesStyle() 
		{ 
			// Loads the compiled XAML styles; without it this dictionary stays empty.
			InitializeComponent(); 
		} 
	} 
}
