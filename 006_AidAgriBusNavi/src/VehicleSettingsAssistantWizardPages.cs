/*
 * Each wizard page inflates one shared layout, shows its message, and shows or hides its buttons
 * from three overridable properties. Button presses go to the host activity as command strings. A
 * "continue" page takes the assistant's current flag when its view is made, then follows
 * NaviFormActivity's update event until OnDestroyView unsubscribes. The antenna page writes its
 * two entered values to the activity before its command is sent. The other subclasses only choose
 * a message, a command and whether a back button shows.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// A page of the vehicle settings wizard: its message, and buttons that hand their command
	/// ("prev", "cancel", "next", "start", "continue", "ok") to the activity's
	/// VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener. A "continue" button is
	/// enabled only while the assistant can continue; a page without a command waits for the
	/// assistant's status to move the wizard on.
	/// </summary>
	public abstract class VSAWPageFragment : AndroidX.Fragment.App.Fragment
	{
		protected abstract int MessageResourceId { get; }
		/// <summary>
		/// A null command hides the command button; every page sends "next" unless its subclass
		/// overrides this.
		/// </summary>
		protected virtual string Command => "next";
		protected virtual bool HasPrev => true;

		/// <summary>
		/// Kept so that ContinueStatusUpdated can change the button's enabled state after
		/// OnCreateView has returned.
		/// </summary>
		private Button CommandButton { get; set; }

		/// <summary>
		/// Null when the host activity is of another type; continue tracking is then skipped.
		/// </summary>
		private NaviFormActivity NaviFormActivity => Activity as NaviFormActivity;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_vsaw_page, container, false);
			view.FindViewById<TextView>(Resource.Id.VSAWPageMessage).SetText(MessageResourceId);

			var prevButton = view.FindViewById<Button>(Resource.Id.VSAWPagePrevButton);
			// Gone rather than Invisible, so a page without a back button leaves no empty space
			// for it.
			prevButton.Visibility = HasPrev ? ViewStates.Visible : ViewStates.Gone;
			prevButton.Click += (sender, e) => Send("prev");
			view.FindViewById<Button>(Resource.Id.VSAWPageCancelButton).Click += (sender, e) => Send("cancel");

			CommandButton = view.FindViewById<Button>(Resource.Id.VSAWPageCommandButton);
			CommandButton.Visibility = Command == null ? ViewStates.Gone : ViewStates.Visible;
			CommandButton.Click += (sender, e) =>
			{
				// BeforeCommand runs first, so any values it stores on the activity are already
				// set when the listener handles the command.
				BeforeCommand(view);
				Send(Command);
			};
			// The enabled state is read from the assistant here so the button is right before any
			// update event arrives; buttons for other commands stay enabled.
			if (Command == "continue" && NaviFormActivity != null)
			{
				CommandButton.Enabled = AgriBusNaviApplication.Instance.NaviService.GuidanceController.VehicleSettingsAssistant.ContinueAvailable;
				// Paired with the removal in OnDestroyView, so the activity stops calling into a
				// page whose view is gone.
				NaviFormActivity.VehicleSettingsAssistantContinueStatusUpdated += ContinueStatusUpdated;
			}
			return view;
		}

		public override void OnDestroyView()
		{
			if (NaviFormActivity != null)
			{
				// On pages without "continue" no handler was added, and removing it leaves the
				// event unchanged.
				NaviFormActivity.VehicleSettingsAssistantContinueStatusUpdated -= ContinueStatusUpdated;
			}
			base.OnDestroyView();
		}

		private void ContinueStatusUpdated(object sender, NaviFormActivity.VehicleSettingsAssistantContinueStatusUpdatedArgs e)
		{
			// Views are changed only on the UI thread, so the update is posted there; once the
			// fragment is detached, Activity is null and the update is dropped.
			Activity?.RunOnUiThread(() => CommandButton.Enabled = e.ContinueAvailable);
		}

		/// <summary>
		/// Runs before the page's command is sent; pages with input fields hand them on here.
		/// </summary>
		protected virtual void BeforeCommand(View view)
		{
		}

		/// <summary>
		/// When the activity does not implement the listener, the cast gives null and the command
		/// goes nowhere.
		/// </summary>
		private void Send(string command)
		{
			(Activity as VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener)?.OnFragmentInteraction(command);
		}
	}

	public class VSAWFirstPageFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_first_page;
		protected override bool HasPrev => false;
	}

	/// <summary>
	/// The antenna's height and its offset are entered here; "start" starts the assistant with them.
	/// </summary>
	public class VSAWAntennaPositionFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_antenna_position;
		protected override string Command => "start";

		protected override void BeforeCommand(View view)
		{
			// With another host activity the values are not stored, but "start" is still sent.
			if (Activity is NaviFormActivity naviFormActivity)
			{
				naviFormActivity.AntennaPositionY = view.FindViewById<NumericalEditText>(Resource.Id.VSAWPageAntennaPositionY).Value;
				naviFormActivity.AntennaPositionZ = view.FindViewById<NumericalEditText>(Resource.Id.VSAWPageAntennaPositionZ).Value;
			}
		}
	}

	public class VSAWWaitSetStartPointFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_wait_set_start_point;
		protected override string Command => "continue";
	}

	public class VSAWOutwardTripFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_outward_trip;
		protected override string Command => null;
	}

	public class VSAWStopOutwardTripFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_stop_outward_trip;
		protected override string Command => "continue";
	}

	public class VSAWFirstMeasurementFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_first_measurement;
		protected override string Command => null;
	}

	public class VSAWMakeUturnFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_make_uturn;
		protected override string Command => "continue";
	}

	public class VSAWSecodMeasurementFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_second_measurement;
		protected override string Command => null;
	}

	public class VSAWBackwardTripFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_backward_trip;
		protected override string Command => null;
	}

	public class VSAWStopBackwardTripFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_stop_backward_trip;
		protected override string Command => "continue";
	}

	public class VSAWFinishFragment : VSAWPageFragment
	{
		protected override int MessageResourceId => Resource.String.vsaw_finish;
		protected override string Command => "ok";
		protected override bool HasPrev => false;
	}
}
