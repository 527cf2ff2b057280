/*
 * Week page of the report date dialog. For the chosen year it lists Sunday-to-Saturday weeks up to
 * the current moment, storing each week's Sunday in weeks and showing date ranges as labels. The
 * picker index selects an entry in weeks, and the range runs from that Sunday at midnight to the
 * following Saturday at 23:59:59.
 */
using System;
using System.Collections.Generic;
using Android.Icu.Util;
using Android.OS;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
	public class WorkReportWeeklyPickerFragment : WorkReportPickerBaseFragment
	{
		private NumberPicker WeekPicker { get; set; }
		private NumberPicker YearPicker { get; set; }

		/// <summary>
		/// Sunday timestamps in milliseconds, one per listed week; index i holds week i + 1 and
		/// matches the week picker value.
		/// </summary>
		private List<long> weeks = new List<long>();

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.layout_work_report_weekly_picker, null);
			WeekPicker = view.FindViewById<NumberPicker>(Resource.Id.week_number_picker);
			YearPicker = view.FindViewById<NumberPicker>(Resource.Id.week_year_picker);
			DateTime date = new DateTime(Arguments.GetLong(WorkReportDatePickerDialog.KEY_DATE));

			YearPicker.MinValue = 2010;
			YearPicker.MaxValue = DateTime.Now.Year;
			YearPicker.Value = date.Year;

			UpdateWeekValues();
			YearPicker.ValueChanged += (sender, e) => UpdateWeekValues();

			Calendar now2 = Calendar.Instance;
			now2.Set(CalendarField.Date, date.Day);
			now2.Set(CalendarField.Month, date.Month - 1);
			now2.Set(CalendarField.Year, date.Year);

			var w = now2.Get(CalendarField.WeekOfYear);
			// Week numbers start at 1, while picker indices start at 0.
			WeekPicker.Value = w - 1;

			return view;
		}

		private void UpdateWeekValues()
		{
			weeks.Clear();
			List<string> list = new List<string>();
			Calendar now = Calendar.Instance;
			var nowTicks = now.TimeInMillis;
			now.Set(CalendarField.Year, YearPicker.Value);

			// Future weeks are left out: the loop stops at the first Sunday later than the time
			// captured before the year was changed.
			for (int w = 1; w < 54; ++w)
			{
				now.Set(CalendarField.WeekOfYear, w);
				// 日曜日
				now.Set(CalendarField.DayOfWeek, 1);
				var startYear = now.Get(CalendarField.Year);
				var startMonth = now.Get(CalendarField.Month);
				var startDate = now.Get(CalendarField.Date);
				if (now.TimeInMillis > nowTicks)
					break;
				weeks.Add(now.TimeInMillis);
				// When week 1 starts in December (zero-based month 11) of the previous year, its
				// start label is wrapped in parentheses. The end label of week 53 is wrapped when
				// that week starts after the 25th.
				var from = formatDateString(now.TimeInMillis);
				// 12月
				if (w == 1 && startMonth == 11)
					from = "(" + from + ")";

				// 土曜日
				now.Set(CalendarField.DayOfWeek, 7);
				var to = formatDateString(now.TimeInMillis);
				if (w == 53 && startDate > 25)
					to = "(" + to + ")";

				list.Add(from + " - " + to);
			}
			// The old labels are cleared before the range changes, so the picker never pairs the
			// new range with a label array of another length.
			WeekPicker.SetDisplayedValues(null);
			WeekPicker.MinValue = 0;
			WeekPicker.MaxValue = list.Count - 1;
			WeekPicker.SetDisplayedValues(list.ToArray());
		}

		private string formatDateString(long millis)
		{
			string dateString = DateUtils.FormatDateTime(Context, millis, FormatStyleFlags.ShowDate | FormatStyleFlags.NoYear | FormatStyleFlags.NumericDate);

			return dateString;
		}

		public override DateTime FromDate()
		{
			Calendar now = Calendar.Instance;
			now.TimeInMillis = weeks[WeekPicker.Value];
			return new DateTime(now.Get(CalendarField.Year), now.Get(CalendarField.Month) + 1,
								now.Get(CalendarField.Date));
		}

		public override DateTime ToDate()
		{
			var cal = Calendar.Instance;
			cal.TimeInMillis = weeks[WeekPicker.Value];
			cal.Add(CalendarField.Date, 6);
			return new DateTime(cal.Get(CalendarField.Year), cal.Get(CalendarField.Month) + 1,
								cal.Get(CalendarField.Date), 23, 59, 59);
		}
	}
}
