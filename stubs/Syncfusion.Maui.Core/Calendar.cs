// Stands in for Syncfusion's Syncfusion.Maui.Calendar: the calendar shown as a dialog, which holds the selected date
// and its limits and runs its accept/decline commands; it draws nothing.
using System.Windows.Input;

namespace Syncfusion.Maui.Calendar;

public enum CalendarMode
{
    Default,
    Dialog
}

public class SfCalendar : View
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfCalendar), false, BindingMode.TwoWay);
    public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SfCalendar)bindable).SelectionChanged?.Invoke(bindable, new CalendarSelectionChangedEventArgs()));
    public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(SfCalendar), DateTime.MinValue);
    public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(SfCalendar), DateTime.MaxValue);
    public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(SfCalendar), null);
    public static readonly BindableProperty DeclineCommandProperty = BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(SfCalendar), null);

    public CalendarMode Mode { get; set; }
    public bool ShowActionButtons { get; set; }
    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
    public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
    public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
    public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
    public ICommand DeclineCommand { get => (ICommand)GetValue(DeclineCommandProperty); set => SetValue(DeclineCommandProperty, value); }

    public event EventHandler<CalendarSelectionChangedEventArgs> SelectionChanged;
}

public class CalendarSelectionChangedEventArgs : EventArgs
{
}
