/*
 * A full-screen dialog that walks the user through a fixed eleven-step vehicle settings wizard.
 * Each step is hosted in a ViewPager2 with swiping disabled, so only Next and Prev move between
 * pages. The starting page is stored through the CurrentPage setter before the view exists and
 * applied in OnViewCreated. The current page is written to the saved state bundle. MessageRaised
 * turns assistant error codes into snackbar messages shown over the dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Aid.IsoNetwork;
using Google.Android.Material.Snackbar;

using static Aid.AgriBusNavi.VehicleSettingsAssistant;


namespace Aid.AgriBusNavi
{
	public class VehicleSettingsAssistantDialogFragment : AndroidX.Fragment.App.DialogFragment
	{
		public interface IOnFragmentInteractionListener
		{
			/// <summary>
			/// Callback contract for hosts receiving data from the wizard.
			/// </summary>
			void OnFragmentInteraction(object data);
		}
		public static string KEY_CURRENT_PAGE = "current_page";

		private int currentPage;

		/// <summary>
		/// The setter only stores the page to open at view creation. The getter reads the pager, so
		/// it needs OnViewCreated to have run.
		/// </summary>
		public int CurrentPage { get => ViewPager.CurrentItem; set => currentPage = value; }

		public float AntennaPositionX { get; set; }
		public float AntennaPositionY { get; set; }


		private AndroidX.ViewPager2.Widget.ViewPager2 ViewPager { get; set; }

		private Android.Views.View RootView { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			RootView = inflater.Inflate(Resource.Layout.fragment_vehicle_settings_assistant_wizard, container, false);
			return RootView;
		}
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			ViewPager = view.FindViewById<AndroidX.ViewPager2.Widget.ViewPager2>(Resource.Id.pager);
			// Disabling user input stops swiping, so pages change only through Next and Prev.
			ViewPager.UserInputEnabled = false;
			ViewPager.Adapter = new WizardPagerAdapter(this);
			ViewPager.SetCurrentItem(currentPage, false);
		}

		public override void OnStart()
		{
			base.OnStart();
			//ダイアログサイズを最大化
			Dialog?.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutInt(KEY_CURRENT_PAGE, ViewPager.CurrentItem);
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();
		}


		/// <summary>
		/// Advances one page and does nothing on the last page (index 10).
		/// </summary>
		public void Next()
		{
			int page = ViewPager.CurrentItem;
			page++;
			if (page < ViewPager.Adapter.ItemCount)
			{
				ViewPager.CurrentItem = page;
			}
		}

		/// <summary>
		/// Goes back one page and does nothing on the first page (index 0).
		/// </summary>
		public void Prev()
		{
			int page = ViewPager.CurrentItem;
			page--;
			if (page > -1)
			{
				ViewPager.CurrentItem = page;
			}
		}

		internal void MessageRaised(VehicleSettingsMessageEnum currentMessage)
		{
			// NoMessage maps to 0, so no snackbar is shown. A value not listed throws
			// InvalidOperationException.
			int msg =
				currentMessage switch
				{
					VehicleSettingsMessageEnum.ErrorNotStopped => Resource.String.settings_message_not_stopped,
					VehicleSettingsMessageEnum.ErrorNotGoingStraight => Resource.String.settings_message_not_going_straight,
					VehicleSettingsMessageEnum.ErrorNotTurnedHeadingCorrectly => Resource.String.settings_message_not_turned_heading_correctly,
					VehicleSettingsMessageEnum.ErrorNotTurnedPositionCorrectly => Resource.String.settings_message_not_turned_position_correctly,
					VehicleSettingsMessageEnum.ErrorNotGoingSlalom => Resource.String.settings_message_not_going_slalom,
					VehicleSettingsMessageEnum.NoMessage => 0,
					_ => throw new InvalidOperationException()
				};
			if (msg != 0)
			{
				Snackbar.Make(RootView, msg, Snackbar.LengthLong).Show();
			}

		}

		//ViewPagerアダプタ
		private class WizardPagerAdapter : FragmentStateAdapter
		{
			public WizardPagerAdapter(AndroidX.Fragment.App.Fragment fragment) : base(fragment)
			{
			}

			/// <summary>
			/// The count must match the cases in CreateFragment, pages 0 to 10.
			/// </summary>
			public override int ItemCount => 11;

			/// <summary>
			/// A new fragment is created for each position the adapter asks for. A position outside
			/// 0 to 10 throws.
			/// </summary>
			public override AndroidX.Fragment.App.Fragment CreateFragment(int page) =>
				page switch
				{
					0 => new VSAWFirstPageFragment(),
					1 => new VSAWAntennaPositionFragment(),
					2 => new VSAWWaitSetStartPointFragment(),
					3 => new VSAWOutwardTripFragment(),
					4 => new VSAWStopOutwardTripFragment(),
					5 => new VSAWFirstMeasurementFragment(),
					6 => new VSAWMakeUturnFragment(),
					7 => new VSAWSecodMeasurementFragment(),
					8 => new VSAWBackwardTripFragment(),
					9 => new VSAWStopBackwardTripFragment(),
					10 => new VSAWFinishFragment(),
					_ => throw new Exception($"Invalid page position {page}")
				};
		}
	}
}
