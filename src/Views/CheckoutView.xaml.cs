/*
 * Code-behind for a checkout view that passes control events to the CheckoutViewModel in
 * BindingContext. The order-type control switches between single and recurring order, cancelling
 * the time picker closes it, and picking a time writes the pickup time and its display text. Each
 * handler with a body casts BindingContext, so it must already hold a CheckoutViewModel when these
 * events fire.
 */
using talreZa.Commerce.App.ViewModels;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Picker;
using Syncfusion.Maui.Buttons;             // SfSegmentedControl
using Syncfusion.Maui.Calendar;            // SfCalendar & event args

#nullable enable

namespace talreZa.Commerce.App.Views
{
    public partial class CheckoutView : ContentView
    {
        public CheckoutView()
        {
            InitializeComponent();
        }

        private void PickupDate_SelectionChanged(object sender, CalendarSelectionChangedEventArgs e)
        {
        }

        private void PickupTime_CancelButtonClicked(object sender, PickerSelectionChangedEventArgs e)
        {
            ((CheckoutViewModel)BindingContext).OpenTimePickup = false;
        }

        private void orderType_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
        {
            // Index 0 means single and 1 means recurring. All three flags are set together so they
            // stay consistent, and any other index leaves them unchanged.
            switch (e.NewIndex)
            {
                case 0:
                    ((CheckoutViewModel)BindingContext).SingleOrder = true;
                    ((CheckoutViewModel)BindingContext).RecurringOrder = false;
                    ((CheckoutViewModel)BindingContext).ShippingOption.IsRecurring = false;
                    break;

                case 1:
                    ((CheckoutViewModel)BindingContext).SingleOrder = false;
                    ((CheckoutViewModel)BindingContext).RecurringOrder = true;
                    ((CheckoutViewModel)BindingContext).ShippingOption.IsRecurring = true;
                    break;

                default:
                    break;

            }
        }

        /// <summary>
        /// The hour and minute chosen in the picker's two columns become the pickup time ordered,
        /// shown as SetPickupTime shows it.
        /// </summary>
        private void pickupTime_SelectionChanged(object sender, PickerSelectionChangedEventArgs e)
        {
            var model = (CheckoutViewModel)BindingContext;
            // Column 0 indexes InitialAvailableHours and column 1 indexes InitialAvailableMinute,
            // so each selected index must lie within its list.
            string hour = model.InitialAvailableHours[pickupTime.Columns[0].SelectedIndex];
            model.ShippingOption.PickupTime = hour + ":" + model.InitialAvailableMinute[pickupTime.Columns[1].SelectedIndex];
            // "hh" formats as a 12-hour clock, so the suffix comes from the hour string. For
            // example, "14" parses to 14, which is not below 12, giving " PM".
            model.SelectedTimeString = DateTime.Today.Add(model.ParseTime(model.ShippingOption.PickupTime)).ToString("hh:mm") + (int.Parse(hour) < 12 ? " AM" : " PM");
        }
    }
}
