/*
 * Dialog holding day, week and month pages in a tabbed pager. The caller passes a start date as
 * DateTime ticks under KEY_DATE and a tab index under KEY_TAB. OnStart copies the date into every
 * page, wires up the tabs and selects the requested tab. On OK or Cancel the listener can read
 * Tab, FromDate and ToDate, which delegate to the page of the selected tab.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// 作業報告書の「日・週・月」ピッカーを収めたダイアログ
	/// </summary>
	public class WorkReportDatePickerDialog : DialogFragment, TabLayoutMediator.ITabConfigurationStrategy
	{
		public static string KEY_DATE = "date";
		public static string KEY_TAB = "tab";

		public interface IWorkReportDatePickerDialogListener
		{
			void OnPositiveButtonClicked(WorkReportDatePickerDialog dialog);
			void OnNegativeButtonClicked(WorkReportDatePickerDialog dialog);
		}

		public IWorkReportDatePickerDialogListener Listener { get; set; }

		private DatePickerAdapter Adapter;
		private ViewPager2 ViewPager;
		private TabLayout TabLayout;

		private DateTime CurDate;

		public void OnConfigureTab(TabLayout.Tab tab, int position)
		{
			// Positions 0, 1 and 2 must line up with the daily, weekly and monthly order in
			// DatePickerAdapter.Initialize.
			int[] textIds = { Resource.String.MENU_CAPTION_WORK_REPORT_DATE_DAILY, Resource.String.MENU_CAPTION_WORK_REPORT_DATE_WEEKLY, Resource.String.MENU_CAPTION_WORK_REPORT_DATE_MONTHLY };
			tab.SetText(textIds[position]);
		}

		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

			LayoutInflater inflater = LayoutInflater.From(Activity);
			builder.SetView(inflater.Inflate(Resource.Layout.layout_work_report_daialog, null));
			builder.SetPositiveButton(Android.Resource.String.Ok, delegate (object sender, DialogClickEventArgs e)
			{
				Listener?.OnPositiveButtonClicked(this);
			});
			builder.SetNegativeButton(Android.Resource.String.Cancel, delegate (object sender, DialogClickEventArgs e)
			{
				Listener?.OnNegativeButtonClicked(this);
			});
			return builder.Create();
		}

		public override void OnStart()
		{
			base.OnStart();
			// The pager and tabs are looked up through Dialog, whose content view is in place by
			// OnStart.
			CurDate = new DateTime(Arguments.GetLong(KEY_DATE));

			TabLayout = Dialog.FindViewById<TabLayout>(Resource.Id.work_report_pager_tab);
			ViewPager = Dialog.FindViewById<ViewPager2>(Resource.Id.work_report_pager);
			Adapter = new DatePickerAdapter(this);
			// Each page gets its own bundle with the same ticks before the adapter is attached,
			// because the pages read Arguments when their views are created.
			Adapter.Fragments.ForEach(fragment =>
			{
				var bundle = new Bundle();
				bundle.PutLong(KEY_DATE, CurDate.Ticks);
				fragment.Arguments = bundle;
			});
			ViewPager.Adapter = Adapter;

			var tabLayoutMediator = new TabLayoutMediator(TabLayout, ViewPager, autoRefresh: true, smoothScroll: false, tabConfigurationStrategy: this);
			tabLayoutMediator.Attach();
			// Must follow Attach, which creates the tabs that GetTabAt looks up.
			TabLayout.GetTabAt(Arguments.GetInt(KEY_TAB)).Select();
		}

		public int Tab()
		{
			return TabLayout.SelectedTabPosition;
		}

		public DateTime FromDate()
		{
			// The selected tab position doubles as an index into Fragments, which holds the same
			// instances the pager shows.
			return Adapter.Fragments[TabLayout.SelectedTabPosition].FromDate();
		}

		public DateTime ToDate()
		{
			return Adapter.Fragments[TabLayout.SelectedTabPosition].ToDate();
		}

		private class DatePickerAdapter : FragmentStateAdapter
		{
			public List<WorkReportPickerBaseFragment> Fragments { get; } = new List<WorkReportPickerBaseFragment>();

			public DatePickerAdapter(Fragment fragment) : base(fragment)
			{
				Initialize();
			}

			public DatePickerAdapter(FragmentActivity fragmentActivity) : base(fragmentActivity)
			{
				Initialize();
			}

			private void Initialize()
			{
				Fragments.Add(new WorkReportDailyPickerFragment());
				Fragments.Add(new WorkReportWeeklyPickerFragment());
				Fragments.Add(new WorkReportMonthlyPickerFragment());
			}

			public override int ItemCount
			{
				get { return 3; }
			}

			/// <summary>
			/// Returns the instances built in Initialize instead of new ones, so the dialog reads
			/// the very pickers the user changed. ItemCount must match the three entries.
			/// </summary>
			public override Fragment CreateFragment(int p)
			{
				return Fragments[p];
			}
		}
	}
}
