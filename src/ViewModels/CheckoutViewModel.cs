using Microsoft.Maui.Graphics;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using System.Collections.ObjectModel;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Picker;
using System.Windows.Input;

namespace talreZa.Commerce.App.ViewModels
{
    public class CheckoutViewModel : BaseViewModel
    {
        #region Public/Static Variables

		private bool _singleOrder;

		public bool SingleOrder
		{
			get { return _singleOrder; }
			set { SetProperty(ref _singleOrder, value); }
		}
		private bool _recurringOrder;

		public bool RecurringOrder
        {
			get { return _recurringOrder; }
			set { SetProperty(ref _recurringOrder, value); }
		}

		private bool _openDatePickup;

		public bool OpenDatePickup
        {
			get { return _openDatePickup; }
			set { SetProperty(ref _openDatePickup, value); }
		}
		private bool _openTimePickup;

		public bool OpenTimePickup
        {
			get { return _openTimePickup; }
			set { SetProperty(ref _openTimePickup, value); }
		}
		private bool _enableRecurringOrder;

		public bool EnableRecurringOrder
        {
			get { return _enableRecurringOrder; }
			set { SetProperty(ref _enableRecurringOrder, value); }
		}
		private int _minutesTimeInterval;

		public int MinutesTimeInterval
        {
			get { return _minutesTimeInterval; }
			set { SetProperty(ref _minutesTimeInterval, value); }
		}
		private DateTime _todayDate;

		public DateTime TodayDate
        {
			get { return _todayDate; }
			set { SetProperty(ref _todayDate, value); }
		}
		private DateTime _recurringStartDate;

		public DateTime RecurringStartDate
        {
			get { return _recurringStartDate; }
			set { SetProperty(ref _recurringStartDate, value); }
		}
		private string _orderPickupDateTime;

		public string OrderPickupDateTime
        {
			get { return _orderPickupDateTime; }
			set { SetProperty(ref _orderPickupDateTime, value); }
		}
		private ObservableCollection<PickupOption> _recurringOptions;

		public ObservableCollection<PickupOption> RecurringOptions
        {
			get { return _recurringOptions; }
			set { SetProperty(ref _recurringOptions, value); }
		}
		private ShippingOption _shippingOption;

		public ShippingOption ShippingOption
        {
			get { return _shippingOption; }
			set { SetProperty(ref _shippingOption, value); }
		}
		private TimeSpan _selectedTime;

		public TimeSpan SelectedTime
        {
			get { return _selectedTime; }
			set { SetProperty(ref _selectedTime, value); }
		}
		private ObservableCollection<object> _availableTime;

		public ObservableCollection<object> AvailableTime
        {
			get { return _availableTime; }
			set { SetProperty(ref _availableTime, value); }
		}

		private ObservableRangeCollection<string> _initialAvailableHours;

		public ObservableRangeCollection<string> InitialAvailableHours
        {
			get { return _initialAvailableHours; }
			set { SetProperty(ref _initialAvailableHours, value); }
		}
		private ObservableRangeCollection<string> _initialAvailableMinutes;

		public ObservableRangeCollection<string> InitialAvailableMinute
        {
			get { return _initialAvailableMinutes; }
			set { SetProperty(ref _initialAvailableMinutes, value); }
		}
		private DateTime _serverCurrentTime = DateTime.Today;

		public DateTime ServerCurrentTime
        {
			get { return _serverCurrentTime; }
			set { SetProperty(ref _serverCurrentTime, value); }
		}
		private DateTime _previousDateSelected;

		public DateTime PreviousDateSelected
        {
			get { return _previousDateSelected; }
			set { SetProperty(ref _previousDateSelected, value); }
		}
		private List<DateTime> _disabledDates;

		public List<DateTime> DisabledDates
        {
			get { return _disabledDates; }
			set { SetProperty(ref _disabledDates, value); }
		}
		private DateTime _maxDate = DateTime.MaxValue;

		public DateTime MaxDate
        {
			get { return _maxDate; }
			set { SetProperty(ref _maxDate, value); }
		}
		private DateTime _selectedDate;

		public DateTime SelectedDate
        {
			get { return _selectedDate; }
			set { SetProperty(ref _selectedDate, value); }
		}
		private string _selectedTimeString;

		public string SelectedTimeString
        {
			get { return _selectedTimeString; }
			set { SetProperty(ref _selectedTimeString, value); }
		}
		private bool _changedDate;

		public bool ChangedDate
        {
			get { return _changedDate; }
			set { SetProperty(ref _changedDate, value); }
		}
        private List<SfSegmentItem> _orderTypes;

        public List<SfSegmentItem> OrderTypes
        {
            get { return _orderTypes; }
            set { SetProperty(ref _orderTypes, value); }
        }
        #endregion

        #region Command Variables

        public ICommand DatePickupCommand { get; set; }
		public ICommand TimePickupCommand { get; set; }
		public ICommand RecurringTimePickupCommand { get; set; }
		public ICommand ConfirmDateSelection { get; set; }
		public ICommand CancelDateSelection { get; set; }

		#endregion
		#region Constructor

		public CheckoutViewModel()
        {
			DatePickupCommand = new Command(param =>
			{
				// Opening the date picker closes the time picker passed in.
				if(param is SfPicker)
                {
					OpenDatePickup = true;
					OpenTimePickup = false;
					((SfPicker)param).IsOpen = false;
                }
			});

			TimePickupCommand = new Command(param =>
			{
				if(param is SfPicker)
                {
					OpenTimePickup = true;
					OpenDatePickup = false;
				}
			});

			RecurringTimePickupCommand = new Command<string>(async day =>
			{
				await OpenRecurringTimePickupCommand(day);
			});

			// ChangedDate is true only while the new date's time lists are rebuilt.
			ConfirmDateSelection = new Command(async () =>
			{
				ChangedDate = true;
				ShippingOption.PickupDate = SelectedDate;
				await SetPickupTime();
				OrderPickupDateTime = string.Format("{0:dd/MM/yyyy} {1}", ShippingOption.PickupDate, ShippingOption.PickupTime);
				OpenDatePickup = false;
				ChangedDate = false;
			});

			CancelDateSelection = new Command(async () =>
			{
				// Cancel restores the date saved in PreviousDateSelected and rebuilds the time
				// lists for it.
				ShippingOption.PickupDate = PreviousDateSelected;
				SelectedDate = PreviousDateSelected;
				await SetPickupTime();
				OrderPickupDateTime = string.Format("{0:dd/MM/yyyy} {1}", ShippingOption.PickupDate, ShippingOption.PickupTime);
				OpenDatePickup = false;
			});

			AvailableTime = new ObservableCollection<object>();
			DisabledDates = new List<DateTime>();
			InitialAvailableHours = new ObservableRangeCollection<string>();
			InitialAvailableMinute = new ObservableRangeCollection<string>();
            OrderTypes = new List<SfSegmentItem>()
            {
                new SfSegmentItem() { Text = "Single" },
                new SfSegmentItem() { Text = "Recurring" }
            };
            // LoadPickupDefaults contains no awaits, so it completes before the constructor
            // returns.
            LoadPickupDefaults();
		}
		#endregion
		#region Public/Static Functions
		public async Task LoadPickupDefaults()
		{
			EnableRecurringOrder = Settings.EnableRecurringOrder;

			// Recurring mode is kept only when the feature is enabled and RecurringOrder was
			// already set. Otherwise the order falls back to single.
			if(!EnableRecurringOrder || !RecurringOrder)
            {
				SingleOrder = true;
				RecurringOrder = false;
			}
			else
            {
				SingleOrder = false;
				RecurringOrder = EnableRecurringOrder;
			}
			MinutesTimeInterval = Settings.PickupTimeIncrement;
			if (EnableRecurringOrder)
			{
				RecurringOptions = new ObservableCollection<PickupOption>();
				RecurringOptions.Add(new PickupOption() { Day = Day.Monday});
				RecurringOptions.Add(new PickupOption() { Day = Day.Tuesday });
				RecurringOptions.Add(new PickupOption() { Day = Day.Wednesday });
				RecurringOptions.Add(new PickupOption() { Day = Day.Thursday });
				RecurringOptions.Add(new PickupOption() { Day = Day.Friday });
				RecurringOptions.Add(new PickupOption() { Day = Day.Saturday });
				RecurringOptions.Add(new PickupOption() { Day = Day.Sunday });
			}
		}
		public async Task SetPickup()
		{
			if (ShippingOption != null)
			{
				if (!string.IsNullOrEmpty(ShippingOption.ServerCurrentTime))
				{
					// The server time is expected as "day/month/year hour:minute", split on one
					// space, then on '/' and ':'. Any other shape leaves the pickup untouched.
					var splitDateTime = ShippingOption.ServerCurrentTime.Split(' ');
					if (splitDateTime.Length == 2 && !string.IsNullOrEmpty(splitDateTime[0]) && !string.IsNullOrEmpty(splitDateTime[1]))
					{
						var splitDate = splitDateTime[0].Split('/');
						var splitTime = splitDateTime[1].Split(':');

						if (splitDate.Length == 3 && splitTime.Length == 2)
						{
							var day = 0;
							var month = 0;
							var year = 0;
							var hour = 0;
							var minute = 0;
							// A part that fails to parse stays 0, and a zero day, month or year
							// skips all pickup defaulting below.
							int.TryParse(splitDate[0], out day);
							int.TryParse(splitDate[1], out month);
							int.TryParse(splitDate[2], out year);
							int.TryParse(splitTime[0], out hour);
							int.TryParse(splitTime[1], out minute);

							var timeAdditional = Settings.PickupTimeAdditional;
							bool isOpenDay = true;

							if (day > 0 && month > 0 && year > 0)
							{
								// ServerCurrentTime keeps the unrounded minute. The rounded day,
								// month, year, hour and minute are used only when building the
								// default pickup below.
								ServerCurrentTime = new DateTime(year, month, day, hour, minute, 0);

								// Rounds the server minute up to the next multiple of
								// MinutesTimeInterval, carrying into hour, day, month and year.
								// With an interval of 15, minute 7 becomes 15, and 14:52 becomes
								// 15:00. MinutesTimeInterval must be non-zero here, or the modulo
								// throws.
								if (minute % MinutesTimeInterval != 0)
                                {
									minute = MinutesTimeInterval * ((minute / MinutesTimeInterval) + 1);
									if (minute >= 60)
									{
										hour = hour + 1;
										minute = minute - 60;
									}
									if (hour >= 24)
									{
										day = day + 1;
										hour = hour - 24;
									}
									// The month length check only handles the single-day overflow
									// caused by an hour carry. February uses year % 4 alone, so
									// every year divisible by 4 is treated as a leap year.
									switch (month)
									{
										case 1: //31
										case 3: //31
										case 5: //31
										case 7: //31
										case 8: //31
										case 10: //31
										case 12: //31
											if (day > 31)
											{
												month = month + 1;
												day = day - 31;
											}
											break;
										case 2: //Feb
											if (year % 4 == 0)
											{
												//leap year
												if (day > 29)
												{
													month = month + 1;
													day = day - 29;
												}
											}
											else
											{
												if (day > 28)
												{
													month = month + 1;
													day = day - 28;
												}
											}
											break;
										case 4: //30
										case 6: //30
										case 9: //30
										case 11: //30
											if (day > 30)
											{
												month = month + 1;
												day = day - 30;
											}
											break;
									}

									if (month > 12)
									{
										year = year + 1;
										month = month - 12;
									}
								}

								// An unset pickup date, or one before the server's date, starts
								// from the server time.
								if(ShippingOption.PickupDate == DateTime.MinValue || ShippingOption.PickupDate.Date < ServerCurrentTime.Date)
                                {
									ShippingOption.PickupDate = ServerCurrentTime;
                                }

								DisabledDates = new List<DateTime>();

								if(ShippingOption.DisableDates != null && ShippingOption.DisableDates.Count > 0)
                                {
									ShippingOption.DisableDates.ForEach(x =>
									{
										// Each blocked date is stored one day after the value
										// received. A date already present is not added twice.
										if (!DisabledDates.Any(o => o.Date == x.Date.AddDays(1)))
										{
											DisabledDates.Add(x.AddDays(1));
										}
									});

									if(DisabledDates.Any(x => x.Date == ShippingOption.PickupDate.Date))
                                    {
										isOpenDay = false;
									}
								}

								if (isOpenDay)
								{
									// Reads the StoreOpenDays property whose name matches the
									// weekday, for example "Monday", and parses it as a bool. A
									// null value leaves isOpenDay unchanged, and an unparsable one
									// makes it false. The check uses the weekday of the rounded date,
									// which becomes the pickup's.
									var storeopendaysvalue = ShippingOption.StoreOpenDays.GetType().GetProperty(new DateTime(year, month, day).DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);
									if (storeopendaysvalue != null)
									{
										bool.TryParse(storeopendaysvalue.ToString(), out isOpenDay);
									}

								}

								//For Closed days, change to the next allowed day to order
								if (!isOpenDay)
								{
									ShippingOption.PickupDate = GetNextAllowedDate(ServerCurrentTime);
								}
								else
								{
									if (year > 0 && month > 0 && day > 0)
									{
										// On an open day the pickup becomes the rounded server
										// time.
										ShippingOption.PickupDate = new DateTime(year, month, day, hour, minute, 0);
									}
									else
                                    {
										ShippingOption.PickupDate = GetNextAllowedDate(ServerCurrentTime);
									}

								}

								DateTime pickupdate = ShippingOption.PickupDate;

								//If Start Trading Time is present and less than Start trading time on same day then default one on this day
								if (!string.IsNullOrEmpty(Settings.StartTradingTime))
								{
									// A pickup on a later day, or before opening time today, is
									// moved to the start trading time on its own date.
									if (ShippingOption.PickupDate.Date > ServerCurrentTime.Date ||
										pickupdate.TimeOfDay < ParseTime(Settings.StartTradingTime))
									{
										pickupdate = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.StartTradingTime).Hours, ParseTime(Settings.StartTradingTime).Minutes, 0);
										ShippingOption.PickupDate = pickupdate;
									}
								}

								//If End Trading Time is present and greater than End trading time on today already
								//then allow for next day
								// and for next day, default at start trading time
								if (!string.IsNullOrEmpty(Settings.EndTradingTime))
								{
									// A pickup that, with its lead minutes, reaches closing time
									// today moves to the next allowed date at the start trading
									// time. An empty StartTradingTime parses as 00:00.
									if (ShippingOption.PickupDate.Date == ServerCurrentTime.Date && pickupdate.TimeOfDay.Add(TimeSpan.FromMinutes(timeAdditional)) >= ParseTime(Settings.EndTradingTime))
									{
										ShippingOption.PickupDate = GetNextAllowedDate(ShippingOption.PickupDate);
										pickupdate = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.StartTradingTime).Hours, ParseTime(Settings.StartTradingTime).Minutes, 0);
										ShippingOption.PickupDate = pickupdate;
									}
								}

								//If the PickupTime falls within ExcludeTradingTimeFrom and ExcludeTradingTimeTo, common between Start and End trading time
								//then default selection of PickupTime will be start of ExcludeTradingTimeTo
								if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
								{
										// The excluded window is half-open and holds the pickup with
										// its lead minutes. A time equal to ExcludeTradingTimeFrom is
										// moved to ExcludeTradingTimeTo, while one equal to
										// ExcludeTradingTimeTo stays.
										if (pickupdate.TimeOfDay.Add(TimeSpan.FromMinutes(timeAdditional)) >= ParseTime(Settings.ExcludeTradingTimeFrom) && pickupdate.TimeOfDay.Add(TimeSpan.FromMinutes(timeAdditional)) < ParseTime(Settings.ExcludeTradingTimeTo))
										{
											pickupdate = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.ExcludeTradingTimeTo).Hours, ParseTime(Settings.ExcludeTradingTimeTo).Minutes, 0);
											ShippingOption.PickupDate = pickupdate;
										}
								}

								// The additional lead minutes are applied last; the checks above
								// counted them, so the result stays before closing and outside the
								// excluded window. For example, 17:45 plus 30 gives 18:15.
								pickupdate = pickupdate.AddMinutes(timeAdditional);
                                ShippingOption.PickupDate = ShippingOption.PickupDate.AddMinutes(timeAdditional);
                                ShippingOption.PickupTime = pickupdate.ToString("HH:mm");
								SelectedTimeString = pickupdate.ToString("hh:mm tt");
								
								OrderPickupDateTime = string.Format("{0:dd/MM/yyyy} {1:hh:mm tt}", ShippingOption.PickupDate, pickupdate);

								TodayDate = ShippingOption.PickupDate;
								SelectedDate = ShippingOption.PickupDate;
								SelectedTime = ShippingOption.PickupDate.TimeOfDay;
								
								// A zero or negative limit falls back to one year ahead.
								if(Settings.CheckoutCalendarRestrictMaxDaysAhead > 0)
                                {
									MaxDate = TodayDate.AddDays(Settings.CheckoutCalendarRestrictMaxDaysAhead);
								}
                                else
                                {
									MaxDate = TodayDate.AddYears(1);
								}

								var diff = (MaxDate.Date - TodayDate.Date);
								if (diff.Days > 0)
								{
									//For disabling dates after a ORder is placed with a pickup date on the future
									var numDays = diff.Days;
									var myDate = ShippingOption.PickupDate;
									// Blocks every closed weekday from the day after the pickup up
									// to MaxDate. Days whose open flag is null stay selectable.
									for (int i = 1; i <= numDays; i++)
									{
										myDate = ShippingOption.PickupDate.AddDays(i);

										var isAvailableDays = true;
										var storeopendaysvalue = ShippingOption.StoreOpenDays.GetType().GetProperty(myDate.DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);
										if (storeopendaysvalue != null)
										{
											bool.TryParse(storeopendaysvalue.ToString(), out isAvailableDays);
											if (!isAvailableDays)
											{
												if (!DisabledDates.Any(x => x.Date == myDate.Date))
												{
													DisabledDates.Add(myDate);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
            {
				await Application.Current.MainPage.DisplayAlert("Checkout Error", "Cannot proceed to checkout. Please retry again later.", "OK");
            }
		}

		public async Task SetPickupTime()
		{
			if (ShippingOption != null)
			{
				AvailableTime.Clear();
				ObservableCollection<string> hours = new ObservableCollection<string>();
				ObservableCollection<string> minutes = new ObservableCollection<string>();

				var startHour = 0;
				var startMinute = 0;
				if (!string.IsNullOrEmpty(Settings.StartTradingTime))
				{
					var startTime = ParseTime(Settings.StartTradingTime);
					startHour = startTime.Hours;
					startMinute = startTime.Minutes;
				}

				var endHour = 0;
				if (!string.IsNullOrEmpty(Settings.EndTradingTime))
				{
					endHour = ParseTime(Settings.EndTradingTime).Hours;
				}

				var excludeFromHour = 0;
				if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom))
				{
					excludeFromHour = ParseTime(Settings.ExcludeTradingTimeFrom).Hours;
				}

				var excludeToHour = 0;
				var excludeToMinute = 0;
				if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
				{
					var excludeTo = ParseTime(Settings.ExcludeTradingTimeTo);
					excludeToHour = excludeTo.Hours;
					excludeToMinute = excludeTo.Minutes;
				}

				// Only a pickup on the server's date is limited by the current time. Later days
				// start at the start trading time.
				var isToday = ShippingOption.PickupDate.Date == ServerCurrentTime.Date;

				var startingHour = ShippingOption.PickupDate.Hour;
				var startingMinute = ShippingOption.PickupDate.Minute;

				int firstMinute = 0;
				int minutesincrement = Settings.PickupTimeIncrement;

				//To decide on what time selection to show
				//StartTradingTime, StartTime and CurrentTime have different impacts.
				//If PickupDate is greater than either one then consider this to avoid PickupTime error on windows as we have only have start from Start time
				//hours first, before minutes, we need to decide on PickupDate vs startingHour/Minute comparison first, so we can determine
				//if passing time selections when selecting allowable start minute/hour
				if ((!string.IsNullOrEmpty(Settings.StartTradingTime) && ServerCurrentTime.TimeOfDay < ParseTime(Settings.StartTradingTime)) || !isToday)
				{
					startingHour = startHour;
					startingMinute = startMinute;
				}
				else
                {
					startingHour = ServerCurrentTime.Hour;
					startingMinute = ServerCurrentTime.Minute;
				}

				firstMinute = startingMinute;

				if (isToday)
                {
					if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
					{
						// Starting inside the excluded hours today jumps to the end of the
						// exclusion, for example 13:xx with an exclusion of 13:00 to 14:30 becomes
						// 14:30. Only whole hours are compared.
						if (startingHour >= excludeFromHour && startingHour < excludeToHour)
						{
							startingHour = excludeToHour;
							startingMinute = excludeToMinute;
						}
					}

					//Comparison of dates starting minutes and hour
					//If PickupDate < current date, it is a Past Date
					//if equal but current time is less than current date's = Past Time, we will go with ServerCurrentTime time
					if (new DateTime(ServerCurrentTime.Year, ServerCurrentTime.Month, ServerCurrentTime.Day, startingHour, startingMinute, 0).Ticks < ServerCurrentTime.Ticks)
                    {
						startingHour = ServerCurrentTime.Hour;
						startingMinute = ServerCurrentTime.Minute;
                    }

					//Current time check
					firstMinute = startingMinute;
					// Rounds up to the increment, for example minute 37 with an increment of 15
					// becomes 45. On other days firstMinute keeps the start trading minute unrounded.
					if (startingMinute % minutesincrement != 0)
					{
						firstMinute = minutesincrement * ((startingMinute / minutesincrement) + 1);
					}

				}

				// Lead minutes carry into hours as often as needed. For example, a first minute of 50 plus
				// 30 gives 80, which becomes hour plus 1 and minute 20.
				firstMinute += Settings.PickupTimeAdditional;

				while (firstMinute >= 60)
				{
					startingHour = startingHour + 1;
					firstMinute = firstMinute - 60;
                }

				// Hours run up to endHour, which is left out when closing is on its full hour, and
				// up to 23 when no end time is set. Only today's list filters by startingHour. Every
				// day skips the excluded hours, and a starting hour inside the exclusion is already
				// moved past it.
				for (int hr = startingHour; hr < 24; hr++)
				{
					if (!string.IsNullOrEmpty(Settings.EndTradingTime))
					{ 
						if (hr > endHour || hr == endHour && ParseTime(Settings.EndTradingTime).Minutes == 0)
						{
							break;
						}
					}
					
					if (hr < 10)
                    { 
						if(isToday)
                        { 
							if(hr >= startingHour && !(hr >= excludeFromHour && hr < excludeToHour))
                            {
								hours.Add("0" + hr.ToString());
							}
						}
                        else
                        {
							if(!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
							{
								if(hr >= excludeFromHour && hr < excludeToHour)
                                {
									//Do Nothing
								}
                                else
                                {
									hours.Add("0" + hr.ToString());
								}
							}
							else
                            {
								hours.Add("0" + hr.ToString());
							}
                        }
					}
                    else
                    {
						if (isToday)
						{
							if (hr >= startingHour && !(hr >= excludeFromHour && hr < excludeToHour))
							{
								hours.Add(hr.ToString());
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
							{
								if (hr >= excludeFromHour && hr < excludeToHour)
								{
									//Do Nothing
								}
								else
								{
									hours.Add(hr.ToString());
								}
							}
							else
							{
								hours.Add(hr.ToString());
							}
						}
					}
					
				}

                bool isfirsttime = true;
                // The list starts at firstMinute; after that the increment is added each step,
                // stopping before 60. With firstMinute 20 and increment 15 this gives 20, 35, 50. With firstMinute
                // 0 it gives 00, 15, 30, 45. The same minute list serves every hour.
                for (int min = firstMinute; min < 60;)
				{
					// The increment is read again from Settings here. A zero increment would loop
					// forever.
					if (!isfirsttime)
					{
						min += minutesincrement;
					}
                    if (min >= 60)
                    {
						break;
					}
					else
					{
						// Minutes under 10, 0 included, get a leading zero.
						if (min < 10)
						{
							minutes.Add(string.Format("0{0}", min));
						}
						else
						{
							minutes.Add(string.Format("{0}", min));
						}
					}
                    isfirsttime = false;
				}


				AvailableTime.Add(hours);
				AvailableTime.Add(minutes);

                InitialAvailableHours.Clear();
                InitialAvailableHours.AddRange(hours);
                InitialAvailableMinute.Clear();
                InitialAvailableMinute.AddRange(minutes);

                // Neither list is empty: SetPickup keeps today as the first date offered only while
                // a slot is left before closing.
                ShippingOption.PickupTime = hours.First() + ":" + minutes.First();
                var displaytime = DateTime.Today.Add(ParseTime(ShippingOption.PickupTime)).ToString("hh:mm");
                int firstHour;
                int.TryParse(hours.First(), out firstHour);
                // The display uses 12-hour digits with an AM or PM suffix, as SetPickup shows it,
                // so 14:30 shows as "02:30 PM".
                if (firstHour < 12)
                    displaytime += " AM";
                else
                    displaytime += " PM";

                SelectedTimeString = displaytime;
			}
            else
            {
				await Application.Current.MainPage.DisplayAlert("Checkout Error - Set PickupTime", "Cannot proceed to checkout. Please retry again later.", "OK");
			}
        }

		private async Task OpenRecurringTimePickupCommand(string day)
        {
			if (!string.IsNullOrEmpty(day))
            {
				// The day name is matched case-insensitively against the Day enum's name. An
				// unknown day does nothing.
				PickupOption option = RecurringOptions.Where(p => p.Day.ToString().ToLower() == day.ToLower()).FirstOrDefault();
				if (option != null)
				{
					option.OpenRecurringTimePickup = true;
				}
			}
		}

		/// <summary>
		/// Searches up to seven days after sourceDate for a weekday marked open that is not in
		/// DisabledDates. If it finds a blocked open day, it returns what a search from that day
		/// finds. If nothing matches, it returns sourceDate plus seven days. A null or unparsable
		/// flag counts as closed.
		/// </summary>
		private DateTime GetNextAllowedDate(DateTime sourceDate)
        {
			DateTime allowedDate = sourceDate;
			for (int i = 1; i <= 7; i++)
			{
				allowedDate = sourceDate.AddDays(i);

				var isAvailableDays = false;
				var storeopendaysvalue = ShippingOption.StoreOpenDays.GetType().GetProperty(allowedDate.DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);
				if (storeopendaysvalue != null)
				{
					bool.TryParse(storeopendaysvalue.ToString(), out isAvailableDays);
					if (isAvailableDays)
					{
						if (!DisabledDates.Any(x => x.Date == allowedDate.Date))
						{
							break;
						}
						else
						{
							return GetNextAllowedDate(allowedDate);
						}
					}
				}
			}
			return allowedDate;
		}

		/// <summary>
		/// Expects "hours:minutes". Any other shape yields 00:00. Hours and minutes parse as float,
		/// and the total wraps at a day through TimeOfDay, so "25:30" gives 01:30 and "9.5:00"
		/// gives 09:30.
		/// </summary>
		public TimeSpan ParseTime(string time)
		{
			DateTime dt = DateTime.Today;
			var splitTime = time.Split(':');

			if (splitTime.Length == 2)
			{
				float hour = 0;
				float minute = 0;
				float.TryParse(splitTime[0], out hour);
				dt = dt.AddHours(hour);
				float.TryParse(splitTime[1], out minute);
				dt = dt.AddMinutes(minute);
			}

			return dt.TimeOfDay;

		}
		#endregion
	}

    public class PickupOption : BaseDataObject
	{

		private Day _day;

		public Day Day
        {
			get { return _day; }
			set { SetProperty(ref _day, value); }
		}
		private bool _enable;

		public bool Enable
        {
			get { return _enable; }
			set { SetProperty(ref _enable, value); }
		}
		private bool _selected;

		public bool Selected
        {
			get { return _selected; }
			set { SetProperty(ref _selected, value); }
		}
		private TimeSpan _pickupTime;

		public TimeSpan PickupTime
        {
			get { return _pickupTime; }
			set { SetProperty(ref _pickupTime, value); }
		}
		private bool _openRecurringTimePickup;

		public bool OpenRecurringTimePickup
        {
			get { return _openRecurringTimePickup; }
			set { SetProperty(ref _openRecurringTimePickup, value); }
		}
		private string _recurringTime;

		public string RecurringTime
        {
			get { return _recurringTime; }
			set { SetProperty(ref _recurringTime, value); }
		}

	}
}
