// Stands in for the item and selection event args of Syncfusion's segmented control (Syncfusion.Maui.Buttons),
// which the app names from C#.
namespace Syncfusion.Maui.Buttons;

public class SfSegmentItem
{
    public string Text { get; set; }
}

public class SelectionChangedEventArgs : EventArgs
{
    public int? NewIndex { get; set; }
}
