namespace talreZa.Commerce.App.Views
{
    public partial class SettingsView : ContentView
    {
        public SettingsView()
        {
            // AboutMainPage replaces the XAML-declared view model with its SettingsViewModel.
            InitializeComponent();
        }
    }
}
