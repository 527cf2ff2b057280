/*
 * Day page of the report date dialog. Three number pickers start at the date passed in the
 * arguments as ticks, and the day picker's upper bound follows the chosen month and year. FromDate
 * and ToDate both return the selected day at midnight.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
	public class WorkReportDailyPickerFragment : WorkReportPickerBaseFragment
	{
		private NumberPicker DayPicker { get; set; }
		private NumberPicker MonthPicker { get; set; }
		private NumberPicker YearPicker { get; set; }

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.layout_work_report_daily_picker, null);
			DayPicker = view.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_day);
			MonthPicker = view.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_month);
			YearPicker = view.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_year);
			DateTime date = new DateTime(Arguments.GetLong(WorkReportDatePickerDialog.KEY_DATE));

			DayPicker.MinValue = 1;
			DayPicker.MaxValue = 31;
			MonthPicker.MinValue = 1;
			MonthPicker.MaxValue = 12;
			YearPicker.MinValue = 2010;
			YearPicker.MaxValue = DateTime.Now.Year;
			DayPicker.Value = date.Day;
			MonthPicker.Value = date.Month;
			YearPicker.Value = date.Year;

			// Runs once before the listeners are attached, so the initial day range already fits
			// the initial month.
			UpdateDateRange();

			MonthPicker.ValueChanged += (sender, e) => UpdateDateRange();
			YearPicker.ValueChanged += (sender, e) => UpdateDateRange();

			return view;
		}

		/// <summary>
		/// Calendar months are zero-based, so setting the one-based picker month selects the
		/// following month, and stepping back a day from its first gives the last day of the chosen
		/// month. For February 2024, month 2 is March, and March 1 minus one day is February 29, so
		/// the maximum becomes 29. December rolls into January of the next year.
		/// </summary>
		private void UpdateDateRange()
		{
			var calendar = Android.Icu.Util.Calendar.Instance;
			calendar.Set(Android.Icu.Util.CalendarField.Year, YearPicker.Value);
			calendar.Set(Android.Icu.Util.CalendarField.Month, MonthPicker.Value);
			calendar.Set(Android.Icu.Util.CalendarField.Date, 1);
			calendar.Add(Android.Icu.Util.CalendarField.Date, -1);
			DayPicker.MaxValue = calendar.Get(Android.Icu.Util.CalendarField.Date);
		}

		public override DateTime FromDate()
		{
			return new DateTime(YearPicker.Value, MonthPicker.Value, DayPicker.Value);
		}

		public override DateTime ToDate()
		{
			return new DateTime(YearPicker.Value, MonthPicker.Value, DayPicker.Value);
		}
	}
}
