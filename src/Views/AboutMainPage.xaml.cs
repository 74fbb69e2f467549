namespace talreZa.Commerce.App.Views
{
    public partial class AboutMainPage : ContentView
    {
        public AboutMainPage()
        {
            // Builds the view's elements from its XAML markup, so named elements exist only after
            // this call.
            this.InitializeComponent();
        }
    }
}
