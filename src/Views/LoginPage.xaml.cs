/*
 * Code-behind whose constructor only builds the controls declared in its XAML markup.
 */
namespace talreZa.Commerce.App.Views;
public partial class LoginPage : ContentView
{
	public LoginPage()
	{
		InitializeComponent();
	}
}
