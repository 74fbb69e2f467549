using CommunityToolkit.Maui.Core.Extensions;
using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views
{
    public partial class HomePage : ContentView
    {
        public HomePage()
        {
            // Builds the XAML view, including its HomeViewModel, which drives visibility and
            // commands.
            InitializeComponent();
        }
    }
}
