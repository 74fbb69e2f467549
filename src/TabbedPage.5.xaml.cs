using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace talreZa.Commerce.App
{
    public partial class TabbedPage : ContentPage { }
}
