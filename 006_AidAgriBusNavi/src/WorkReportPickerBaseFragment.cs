/*
 * Common base of the day, week and month pages; each page reports the start and end of the range
 * its pickers currently select through FromDate and ToDate.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
	public abstract class WorkReportPickerBaseFragment : Fragment
	{
		public abstract DateTime FromDate();
		public abstract DateTime ToDate();

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}
	}
}
