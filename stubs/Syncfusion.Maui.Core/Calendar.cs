// Stands in for Syncfusion's Syncfusion.Maui.Calendar: the calendar's selection event args, which the app names only.
namespace Syncfusion.Maui.Calendar;

public class CalendarSelectionChangedEventArgs : EventArgs
{
}
