/*
 * Month page of the report date dialog. A year picker and a month picker start at the date passed
 * as ticks, and the selected range runs from the first of the month at midnight to its last day at
 * 23:59:59.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Icu.Util;

namespace Aid.AgriBusNavi
{
	public class WorkReportMonthlyPickerFragment : WorkReportPickerBaseFragment
	{
		private NumberPicker MonthPicker { get; set; }
		private NumberPicker YearPicker { get; set; }

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.layout_work_report_monthly_picker, null);
			MonthPicker = view.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_month);
			YearPicker = view.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_year);
			DateTime date = new DateTime(Arguments.GetLong(WorkReportDatePickerDialog.KEY_DATE));

			MonthPicker.MinValue = 1;
			MonthPicker.MaxValue = 12;
			YearPicker.MinValue = 2010;
			YearPicker.MaxValue = DateTime.Now.Year;
			
			MonthPicker.Value = date.Month;
			YearPicker.Value = date.Year;
			return view;
		}

		public override DateTime FromDate()
		{
			return new DateTime(YearPicker.Value, MonthPicker.Value, 1);
		}

		/// <summary>
		/// Subtracting one converts to the calendar's zero-based month; setting the first, adding a
		/// month and stepping back a day lands on the last day. For February 2023 this goes
		/// February 1, then March 1, then February 28, which is returned as 28 February at
		/// 23:59:59.
		/// </summary>
		public override DateTime ToDate()
		{
			var cal = Calendar.Instance;
			cal.Set(CalendarField.Year, YearPicker.Value);
			cal.Set(CalendarField.Month, MonthPicker.Value - 1);
			cal.Set(CalendarField.Date, 1);
			cal.Add(CalendarField.Month, 1);
			cal.Add(CalendarField.Date, -1);
			return new DateTime(cal.Get(CalendarField.Year), cal.Get(CalendarField.Month) + 1,
								cal.Get(CalendarField.Date), 23, 59, 59);
		}
	}
}
