/*
 * Builds the settings screen's navigation: a strip of seven category icons plus a menu list whose
 * clicks all lead to SelectMenu, and a set of scrollable pages, one per setting. It also lets the
 * user rename or delete a saved configuration of the currently chosen type. InitLayout looks up
 * every view, wires the click handlers, builds the menu adapter, finds each page, runs every
 * Init*View method, and then clicks the GNSS icon in code to set the starting selection. Icon
 * dimming and highlighting are posted to the UI thread and read the current GNSS source and
 * CurrentConfigurationType. Renaming writes to Firestore and then calls SetConfigurationValue,
 * while removal edits the lists held in NaviService.NaviSettings.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using System;
using AndroidX.AppCompat.Widget;
using System.Linq;
using Firebase.Firestore;
using Java.Util;

namespace Aid.AgriBusNavi
{
	public partial class Setting : Fragment
	{
		private AgriBusNaviApplication NaviApplication { get; set; }

		/// <summary>
		/// Resolved once in the three-argument constructor from the activity's application context,
		/// so later code reuses these values instead of querying resources again.
		/// </summary>
		private Android.Graphics.Color ColorAidField { get; set; }
		private Android.Graphics.Color ColorAgriBusNavi_White { get; set; }
		private Android.Graphics.Color ColorAgriBusNavi_Red { get; set; }
		private Android.Graphics.Color ColorColumn1Background { get; set; }
		private Android.Graphics.Color ColorColumn2Background { get; set; }
		private Android.Graphics.Color ColorColumn3Background { get; set; }

		RelativeLayout RootRelativeLayout { get; set; }
		AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }
		TextView ToolbarTitle { get; set; }

		ImageView GpsIcon { get; set; }
		ImageView GnssCorrectionIcon { get; set; }
		ImageView ImuIcon { get; set; }
		ImageView VehicleIcon { get; set; }
		ImageView AutoSteerIcon { get; set; }
		ImageView ImplementIcon { get; set; }
		ImageView OtherIcon { get; set; }

		View GpsIconBG { get; set; }
		View GnssCorrectionIconBG { get; set; }
		View ImuIconBG { get; set; }
		View VehicleIconBG { get; set; }
		View AutoSteerIconBG { get; set; }
		View ImplementIconBG { get; set; }
		View OtherIconBG { get; set; }
		/// <summary>
		/// Starts as Gnss. The highlight in SetIconBackgroundColor and the list searched by
		/// RenameConfiguration and RemoveConfiguration are both chosen by this value.
		/// </summary>
		private ConfigurationTypeEnum CurrentConfigurationType { get; set; } = ConfigurationTypeEnum.Gnss;

		/// <summary>
		/// Parameterless constructor that sets no collaborators or colors. Every reference stays
		/// null, so the three-argument constructor is the one that prepares an instance for
		/// InitLayout.
		/// </summary>
		public Setting()
		{
		}

		/// <summary>
		/// Keeps the application, activity and service, then turns six color resources into
		/// Android.Graphics.Color values. NaviFormActivity must already have an application
		/// context, because every GetColor call reads it.
		/// </summary>
		public Setting(AgriBusNaviApplication NaviApplication, NaviFormActivity NaviFormActivity, AgriBusNaviService NaviService)
		{
			this.NaviApplication = NaviApplication;
			this.NaviService = NaviService;
			this.NaviFormActivity = NaviFormActivity;

			// ContextCompat.GetColor returns a packed ARGB int, and the Color constructor wraps
			// that int for use as a view color.
			ColorAidField = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.aid_color_field));
			ColorAgriBusNavi_White = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.AgriBusNavi_White));
			ColorAgriBusNavi_Red = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.AgriBusNavi_Red));
			ColorColumn1Background = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.column1_background));
			ColorColumn2Background = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.column2_background));
			ColorColumn3Background = new Android.Graphics.Color(ContextCompat.GetColor(NaviFormActivity.ApplicationContext, Resource.Color.column3_background));
		}

		/// <summary>
		/// The order of steps here matters. Icons and their background views must exist before
		/// SetIconVisibility touches them. SetupMenuData must fill MenuDataList before the adapter
		/// is built from it. Every page reference is set before InitViews runs. The simulated GNSS
		/// click comes last, once everything it might touch is in place.
		/// </summary>
		public void InitLayout(View v)
		{
			View view = v;
			RootRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.RootRelativeLayout);
			Toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			ToolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title);

			GpsIcon = view.FindViewById<ImageView>(Resource.Id.gps_icon);
			GpsIconBG = view.FindViewById(Resource.Id.gps_icon_bg);
			// Each icon opens one fixed menu key. The IMU icon opens KeyMenuInterpolate, the
			// vehicle icon opens KeyMenuAntennaPosition, the implement icon opens
			// KeyMenuWorkWidthGuidaneInterval, and the other icon opens KeyMenuLightBar.
			GpsIcon.Click += (sender, e) => SelectMenu(KeyMenuGnssSource);

			GnssCorrectionIcon = view.FindViewById<ImageView>(Resource.Id.gnss_correction_icon);
			GnssCorrectionIconBG = view.FindViewById(Resource.Id.gnss_correction_icon_bg);
			GnssCorrectionIcon.Click += (sender, e) => SelectMenu(KeyMenuGnssCorrection);

			ImuIcon = view.FindViewById<ImageView>(Resource.Id.imu_icon);
			ImuIconBG = view.FindViewById(Resource.Id.imu_icon_bg);
			ImuIcon.Click += (sender, e) => SelectMenu(KeyMenuInterpolate);

			VehicleIcon = view.FindViewById<ImageView>(Resource.Id.vehicle_icon);
			VehicleIconBG = view.FindViewById(Resource.Id.vehicle_icon_bg);
			VehicleIcon.Click += (sender, e) => SelectMenu(KeyMenuAntennaPosition);

			AutoSteerIcon = view.FindViewById<ImageView>(Resource.Id.auto_steer_icon);
			AutoSteerIconBG = view.FindViewById(Resource.Id.auto_steer_icon_bg);
			AutoSteerIcon.Click += (sender, e) => SelectMenu(KeyMenuAutoSteer);

			ImplementIcon = view.FindViewById<ImageView>(Resource.Id.implement_icon);
			ImplementIconBG = view.FindViewById(Resource.Id.implement_icon_bg);
			ImplementIcon.Click += (sender, e) => SelectMenu(KeyMenuWorkWidthGuidaneInterval);

			OtherIcon = view.FindViewById<ImageView>(Resource.Id.other_icon);
			OtherIconBG = view.FindViewById(Resource.Id.other_icon_bg);
			OtherIcon.Click += (sender, e) => SelectMenu(KeyMenuLightBar);

			// Fades icons according to the current GNSS source before the menu and pages are
			// built.
			SetIconVisibility();
			SetupMenuData();
			MenuAdapter = new MenuRecyclerViewAdapter(NaviFormActivity, NaviService, RootRelativeLayout, MenuDataList);
			// Menu rows pass their own key through the event args, so a row click and an icon
			// click end up in the same SelectMenu routine.
			MenuAdapter.Click += (sender, e) => SelectMenu(e.Key);

			MenuRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.menu_recycler_view);
			MenuRecyclerView.NestedScrollingEnabled = false;
			// Uses a vertical LinearLayoutManager, so menu rows stack in the order they appear in
			// MenuDataList.
			MenuRecyclerView.SetLayoutManager(new LinearLayoutManager(this.NaviFormActivity));
			MenuRecyclerView.SetAdapter(MenuAdapter);

			ViewFlipperGnssSource = view.FindViewById<ScrollView>(Resource.Id.gnss_source);
			// Unlike its neighbours, this page is a NestedScrollView. The generic FindViewById
			// casts to the requested type, so the type named here has to match the element in the
			// layout.
			ViewFlipperBluetoothDevice = view.FindViewById<NestedScrollView>(Resource.Id.bluetooth_device);
			ViewFlipperUsbSerial = view.FindViewById<ScrollView>(Resource.Id.usb_serial);
			ViewFlipperTcpPort = view.FindViewById<ScrollView>(Resource.Id.tcp_port);
			ViewFlipperGnssCorrection = view.FindViewById<ScrollView>(Resource.Id.gnss_correction);
			ViewFlipperInterpolate = view.FindViewById<ScrollView>(Resource.Id.interpolate);
			ViewFlipperSmoothing = view.FindViewById<ScrollView>(Resource.Id.smoothing);
			ViewFlipperAgriBusGyroCalibration = view.FindViewById<ScrollView>(Resource.Id.agribus_setting_calibration);
			ViewFlipperAntennaPosition = view.FindViewById<ScrollView>(Resource.Id.antenna_position);
			ViewFlipperRearHitchRefPosition = view.FindViewById<ScrollView>(Resource.Id.rear_hitch_ref_position);
			ViewFlipperAgriBusMounting = view.FindViewById<ScrollView>(Resource.Id.agribus_setting_mounting);
			ViewFlipperAutoSteer = view.FindViewById<ScrollView>(Resource.Id.auto_steer);
			ViewFlipperAutoDrive = view.FindViewById<ScrollView>(Resource.Id.auto_drive);
			ViewFlipperWorkWidthGuidanceInterval = view.FindViewById<ScrollView>(Resource.Id.work_width_guidance_interval);
			ViewFlipperImplementCenterPosition = view.FindViewById<ScrollView>(Resource.Id.implement_center_position);
			ViewFlipperImplementNmeaOutput = view.FindViewById<ScrollView>(Resource.Id.implement_nmea_output);
			ViewFlipperAgriBusNow = view.FindViewById<ScrollView>(Resource.Id.agribus_now);
			ViewFlipperHeadsetHookButtonUsage = view.FindViewById<ScrollView>(Resource.Id.headset_hook_button_usage);
			ViewFlipperWorkTrack = view.FindViewById<ScrollView>(Resource.Id.work_track);
			ViewFlipperVehicleSymbol = view.FindViewById<ScrollView>(Resource.Id.vehicle_symbol);
			ViewFlipperShowMap = view.FindViewById<ScrollView>(Resource.Id.show_map);
			ViewFlipperConfiguration = view.FindViewById<ScrollView>(Resource.Id.configuration);
			ViewFlipperRefLine = view.FindViewById<ScrollView>(Resource.Id.ref_line);
			ViewFlipperLightBar = view.FindViewById<ScrollView>(Resource.Id.light_bar);
			ViewFlipperVolume = view.FindViewById<ScrollView>(Resource.Id.volume);
			ViewFlipperCameraDirection = view.FindViewById<ScrollView>(Resource.Id.camera_direction);

			// StandardPlanIsNeeded and PaidPlanIsNeededForGnssCorrection are assigned only after
			// this call returns. During InitViews, this call of InitLayout has not set them yet.
			InitViews();

			StandardPlanIsNeeded = view.FindViewById<ScrollView>(Resource.Id.standard_plan_is_needed);
			PaidPlanIsNeededForGnssCorrection = view.FindViewById<ScrollView>(Resource.Id.paid_plan_is_needed_for_gnss_correction);

			// CallOnClick runs the GNSS icon's click handler at once, so
			// SelectMenu(KeyMenuGnssSource) sets the starting selection without any user input.
			GpsIcon.CallOnClick();
		}

		/// <summary>
		/// Runs 25 page initializers in a fixed sequence. Each one expects its page reference to
		/// have been set by InitLayout already.
		/// </summary>
		public void InitViews()
		{
			InitGnssSourceView();
			InitBluetoothDeviceView();
			InitUsbSerialView();
			InitTcpPortView();
			InitGnssCorrectionView();
			InitInterpolateView();
			InitAgriBusMountingView();
			InitSmoothingView();
			InitAgriBusGyroCalibrationView();
			InitAntennaPositionView();
			InitRearHitchRefPositionView();
			InitAutoSteerView();
			InitAutoDriveView();
			InitWorkWidthGuidaneIntervalView();
			InitImplementCenterPositionView();
			InitImplementNmeaOutputView();
			InitAgriBusNowView();
			InitHeadsetHookButtonUsageView();
			InitWorkTrackView();
			InitVehicleSymbolView();
			InitShowMapView();
			InitLightBarView();
			InitVolumeView();
			InitCameraDirectionView();
			InitConfigurationView();
		}

		/// <summary>
		/// All seven icons are made visible, and some are then faded to alpha 0.4, which is 40
		/// percent opacity. For example, with the Simulator source the vehicle and implement icons
		/// are faded, and so is the auto-steer icon, since Simulator is not one of its three
		/// sources.
		/// </summary>
		void SetIconVisibility()
		{
			// Activity.RunOnUiThread runs the block immediately when called on the UI thread, and
			// otherwise posts it there.
			NaviFormActivity.RunOnUiThread(() =>
			{
				GpsIcon.Visibility = ViewStates.Visible;
				GnssCorrectionIcon.Visibility = ViewStates.Visible;
				ImuIcon.Visibility = ViewStates.Visible;
				VehicleIcon.Visibility = ViewStates.Visible;
				AutoSteerIcon.Visibility = ViewStates.Visible;
				ImplementIcon.Visibility = ViewStates.Visible;
				OtherIcon.Visibility = ViewStates.Visible;

				// The null-conditional chain yields null when NaviSettings or CurrentGnssSetting
				// is missing. A null falls to the default branch, so the auto-steer icon is dimmed
				// when no source is known.
				switch (NaviService.NaviSettings?.CurrentGnssSetting?.GnssSource)
				{
					case GnssSourceEnum.BluetoothDevice:
					case GnssSourceEnum.UsbSerial:
					case GnssSourceEnum.TcpPort:
						AutoSteerIcon.Alpha = 1;
						break;
					default:
						AutoSteerIcon.Alpha = (float)0.4;
						break;
				}
				// With a null source this comparison is false, so the vehicle and implement icons
				// stay at full opacity, unlike the auto-steer icon.
				if (NaviService.NaviSettings?.CurrentGnssSetting?.GnssSource == GnssSourceEnum.Simulator)
				{
					VehicleIcon.Alpha = (float)0.4;
					ImplementIcon.Alpha = (float)0.4;
				}
				else
				{
					VehicleIcon.Alpha = 1;
					ImplementIcon.Alpha = 1;
				}
			});
		}

		/// <summary>
		/// Hides all seven highlight backgrounds first and then shows the one for
		/// CurrentConfigurationType. For any of the seven listed types, exactly one highlight is
		/// left showing. For any other value, none is.
		/// </summary>
		void SetIconBackgroundColor()
		{
			NaviFormActivity.RunOnUiThread(() =>
			{
				GpsIconBG.Visibility = ViewStates.Invisible;
				GnssCorrectionIconBG.Visibility = ViewStates.Invisible;
				ImuIconBG.Visibility = ViewStates.Invisible;
				VehicleIconBG.Visibility = ViewStates.Invisible;
				AutoSteerIconBG.Visibility = ViewStates.Invisible;
				ImplementIconBG.Visibility = ViewStates.Invisible;
				OtherIconBG.Visibility = ViewStates.Invisible;
				switch (CurrentConfigurationType)
				{
					case ConfigurationTypeEnum.Gnss:
						GpsIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.GnssCorrection:
						GnssCorrectionIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.Imu:
						ImuIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.Vehicle:
						VehicleIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.AutoSteer:
						AutoSteerIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.Implement:
						ImplementIconBG.Visibility = ViewStates.Visible;
						break;
					case ConfigurationTypeEnum.Other:
						OtherIconBG.Visibility = ViewStates.Visible;
						break;
				}
			});
		}

		// GNSS Correction
		LinearLayout GnssCorrectionInputFields { get; set; }
		LinearLayout GnssCorrectionHokurenFields { get; set; }
		RelativeLayout GnssCorrectionHostLayout { get; set; }
		RelativeLayout GnssCorrectionPortLayout { get; set; }
		RelativeLayout GnssCorrectionNtripPathLayout { get; set; }
		RelativeLayout GnssCorrectionNtripUserLayout { get; set; }
		RelativeLayout GnssCorrectionNtripPasswordLayout { get; set; }
		RelativeLayout GnssCorrectionMyBaseStationMountPointLayout { get; set; }
		SwitchCompat GnssCorrectionMasterSwitch { get; set; }
		SwitchCompat GnssCorrectionCasterSwitch { get; set; }
		SwitchCompat GnssCorrectionHokurenSwitch { get; set; }
		RadioGroup GnssCorrectionNtripClientRadio { get; set; }
		RadioGroup GnssCorrectionOtherTypeRadio { get; set; }
		RadioButton GnssCorrectionNtripClientNavi { get; set; }
		RadioButton GnssCorrectionNtripClientDevice { get; set; }
		RadioButton GnssCorrectionOtherTypeNtripV1 { get; set; }
		RadioButton GnssCorrectionOtherTypeTcpRaw { get; set; }
		RadioButton GnssCorrectionOtherTypeLoRa { get; set; }
		EditText GnssCorrectionHostEditText { get; set; }
		EditText GnssCorrectionPortEditText { get; set; }
		EditText GnssCorrectionNtripPathEditText { get; set; }
		EditText GnssCorrectionNtripUserEditText { get; set; }
		EditText GnssCorrectionNtripPasswordEditText { get; set; }
		CheckBox GnssCorrectionSendGxggaCheckbox { get; set; }
		CheckBox GnssCorrectionEGCastCheckbox { get; set; }
		CheckBox GnssCorrectionShowNtripPasswordCheckBox { get; set; }
		EditText GnssCorrectionHokurenPortEditText { get; set; }
		EditText GnssCorrectionHokurenUserEditText { get; set; }
		EditText GnssCorrectionHokurenPasswordEditText { get; set; }
		CheckBox GnssCorrectionShowHokurenPasswordCheckBox { get; set; }
		EditText GnssCorrectionMyBaseStationMountPointEditText { get; set; }
		ImageView MyBaseStationMountPointRestore { get; set; }
		TextView GnssCorrectioNtripClientTextView { get; set; }
		TextView GnssCorrectionOtherTypeTextView { get; set; }
		TextView GnssCorrectionUpSellForProfessional { get; set; }
		TextView GnssCorrectionMyBaseStationErrorText { get; set; }
		Button GnssCorrectionCompleted { get; set; }
		/// <summary>
		/// Starts as MasterCaster until other code changes it.
		/// </summary>
		private GnssCorrectionPatternEnum GnssCorrectionPattern { get; set; } = GnssCorrectionPatternEnum.MasterCaster;

		/// <summary>
		/// Opens a one-field dialog that is prefilled with the stored name of the configuration
		/// whose Id equals key, searched in the list that matches CurrentConfigurationType. The
		/// first match supplies both the name and the Firestore document path. With no match, a
		/// null list, or a type not listed below, the field starts blank.
		/// </summary>
		private void RenameConfiguration(string key)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(NaviFormActivity);
			// Inflated with a null root because the dialog, not this code, supplies the parent
			// when SetView attaches it.
			View dialogView = (NaviFormActivity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.text_input_layout, null);
			TextView edittext1 = dialogView.FindViewById<TextView>(Resource.Id.edittext1);
			TextView edittext2 = dialogView.FindViewById<TextView>(Resource.Id.edittext2);
			edittext1.Hint = NaviFormActivity.GetString(Resource.String.remove_configuration_input_hint);
			// The shared two-field layout is reused, and only the first field is needed for a
			// name.
			edittext2.Visibility = ViewStates.Gone;

			var documentPath = string.Empty;
			switch (CurrentConfigurationType)
			{
				case ConfigurationTypeEnum.Gnss:
					var gnssDocuments = NaviService.NaviSettings.GnssSettings?.Where(item => item.Id == key);
					// Count() > 0 confirms at least one match, so the FirstOrDefault calls that
					// follow read a real element. The extra null-conditionals only cover a null
					// list.
					if (gnssDocuments?.Count() > 0)
					{
						edittext1.Text = gnssDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = gnssDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
				case ConfigurationTypeEnum.GnssCorrection:
					var gnssCorrectionDocuments = NaviService.NaviSettings.GnssCorrectionSettings?.Where(item => item.Id == key);
					if (gnssCorrectionDocuments?.Count() > 0)
					{
						edittext1.Text = gnssCorrectionDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = gnssCorrectionDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
				case ConfigurationTypeEnum.Imu:
					var imuDocuments = NaviService.NaviSettings.ImuSettings?.Where(item => item.Id == key);
					if (imuDocuments?.Count() > 0)
					{
						edittext1.Text = imuDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = imuDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
				case ConfigurationTypeEnum.Vehicle:
					var vehicleDocuments = NaviService.NaviSettings.VehicleSettings?.Where(item => item.Id == key);
					if (vehicleDocuments?.Count() > 0)
					{
						edittext1.Text = vehicleDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = vehicleDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
				case ConfigurationTypeEnum.AutoSteer:
					var autoSteerDocuments = NaviService.NaviSettings.AutoSteerSettings?.Where(item => item.Id == key);
					if (autoSteerDocuments?.Count() > 0)
					{
						edittext1.Text = autoSteerDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = autoSteerDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
				case ConfigurationTypeEnum.Implement:
					var implementDocuments = NaviService.NaviSettings.ImplementSettings?.Where(item => item.Id == key);
					if (implementDocuments?.Count() > 0)
					{
						edittext1.Text = implementDocuments?.FirstOrDefault()?.Name ?? "";
						documentPath = implementDocuments?.FirstOrDefault()?.DocumentPath ?? "";
					}
					break;
			}

			alert.SetTitle(NaviFormActivity.GetString(Resource.String.remove_configuration_input_title));
			alert.SetView(dialogView);

			// The checks run in order on OK: internet connectivity first, then a non-empty name.
			// Either failure shows a message and returns before anything is written, and the
			// dialog still closes.
			alert.SetPositiveButton(global::Android.Resource.String.Ok, async (dsender, de) =>
			{
				if (!NetworkUtility.CheckInternetIsAvailable())
				{ 
					NaviFormActivity.ShowAlartDialog(string.Empty, NaviFormActivity.GetString(Resource.String.no_internet_connection));
					return;
				}

				if (string.IsNullOrEmpty(edittext1.Text))
				{ 
					NaviFormActivity.ShowAlartDialog(string.Empty, NaviFormActivity.GetString(Resource.String.name_is_empty));
					return;
				}
				// Builds a Firestore reference from the path captured when the dialog was built,
				// not from any later list state.
				var DocumentRef = FirebaseFirestore.Instance.Document(documentPath);
				// Firestore expects a java.util.Date, so the current time is converted through
				// Unix milliseconds, which is the unit that Date's constructor takes.
				var updated_at = new Date(DateTimeOffset.Now.ToUnixTimeMilliseconds());
				// The update carries only two fields: the edited name and the modification time.
				var data = new Dictionary<string, Java.Lang.Object>
				{
                    {"name", edittext1.Text},
                    {"updated_at",  updated_at}
                };
				// Awaited, so SetConfigurationValue refreshes the screen only after the update
				// finishes. If the update throws, the refresh is skipped.
				await NaviService.FirestoreService.UpdateDocument(DocumentRef, data);
				SetConfigurationValue();
			});
			// Cancel does nothing beyond closing the dialog, and no Firestore call is made.
			alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) =>
			{
				return;

			});
			alert.Show();
		}

		/// <summary>
		/// Asks for confirmation, then on OK changes only the in-memory settings lists for the
		/// CurrentConfigurationType. No Firestore call appears in this method. The type Other, and
		/// any value not listed, falls through the switch with no change.
		/// </summary>
		private void RemoveConfiguration(string key)
		{
			// Uses the app's MyAlertDialogTheme style, unlike the rename dialog, which uses the
			// default theme.
			AlertDialog.Builder builder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.MyAlertDialogTheme);
			builder.SetMessage(NaviFormActivity.GetString(Resource.String.remove_configuration_message));
			builder.SetPositiveButton(Resource.String.ok, (sender, args) =>
			{
				var documentPath = string.Empty;
				switch (CurrentConfigurationType)
				{
					case ConfigurationTypeEnum.Gnss:
						// Target is reassigned to the first list entry other than the chosen one
						// before the chosen entry is removed.
						// These comparisons dereference Current and Target directly, with no null
						// check.
						if (NaviService.NaviSettings.CurrentGnssSetting.Id == NaviService.NaviSettings.TargetGnssSetting.Id)
						{
							// The retarget depends on Current and Target sharing an Id, not on key
							// being that Id. For example, with the list [A, B, C], Current and
							// Target both B, and key A, Target becomes B again, because B is the
							// first entry whose Id is not A. With the list [A] and key A, Target
							// becomes null.
							NaviService.NaviSettings.TargetGnssSetting = NaviService.NaviSettings.GnssSettings.FirstOrDefault(item => item.Id != key);
						}

						// Only the first entry with a matching Id is removed. If the key matches
						// nothing, the list is left unchanged.
						var gnssDocuments = NaviService.NaviSettings.GnssSettings.Where(item => item.Id == key);
						if (gnssDocuments.Count() > 0)
						{
							documentPath = gnssDocuments.FirstOrDefault().DocumentPath;
							// Remove is passed the result of WithoutCollectionId() on the match,
							// not the match itself. Whether an entry leaves the list therefore
							// depends on how the element type compares for equality.
							NaviService.NaviSettings.GnssSettings.Remove(gnssDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
					case ConfigurationTypeEnum.GnssCorrection:
						// Same steps as the GNSS branch, applied to the correction settings and
						// their Current and Target pair.
						if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.Id == NaviService.NaviSettings.TargetGnssCorrectionSetting.Id)
						{
							NaviService.NaviSettings.TargetGnssCorrectionSetting = NaviService.NaviSettings.GnssCorrectionSettings.FirstOrDefault(item => item.Id != key);
						}

						var gnssCorrectionDocuments = NaviService.NaviSettings.GnssCorrectionSettings.Where(item => item.Id == key);
						if (gnssCorrectionDocuments.Count() > 0)
						{
							documentPath = gnssCorrectionDocuments.FirstOrDefault().DocumentPath;
							NaviService.NaviSettings.GnssCorrectionSettings.Remove(gnssCorrectionDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
					case ConfigurationTypeEnum.Imu:
						// Same steps for the IMU list. Current and Target are read directly, so
						// both must be non-null before this comparison.
						if (NaviService.NaviSettings.CurrentImuSetting.Id == NaviService.NaviSettings.TargetImuSetting.Id)
						{
							NaviService.NaviSettings.TargetImuSetting = NaviService.NaviSettings.ImuSettings.FirstOrDefault(item => item.Id != key);
						}

						var imuDocuments = NaviService.NaviSettings.ImuSettings.Where(item => item.Id == key);
						if (imuDocuments.Count() > 0)
						{
							documentPath = imuDocuments.FirstOrDefault().DocumentPath;
							NaviService.NaviSettings.ImuSettings.Remove(imuDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
					case ConfigurationTypeEnum.Vehicle:
						// Same steps for the vehicle list, with Target moved to the first other
						// vehicle entry when Current and Target match.
						if (NaviService.NaviSettings.CurrentVehicleSetting.Id == NaviService.NaviSettings.TargetVehicleSetting.Id)
						{
							NaviService.NaviSettings.TargetVehicleSetting = NaviService.NaviSettings.VehicleSettings.FirstOrDefault(item => item.Id != key);
						}

						var vehicleDocuments = NaviService.NaviSettings.VehicleSettings.Where(item => item.Id == key);
						if (vehicleDocuments.Count() > 0)
						{
							documentPath = vehicleDocuments.FirstOrDefault().DocumentPath;
							NaviService.NaviSettings.VehicleSettings.Remove(vehicleDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
					case ConfigurationTypeEnum.AutoSteer:
						// Same steps for the auto-steer list and its Current and Target pair.
						if (NaviService.NaviSettings.CurrentAutoSteerSetting.Id == NaviService.NaviSettings.TargetAutoSteerSetting.Id)
						{
							NaviService.NaviSettings.TargetAutoSteerSetting = NaviService.NaviSettings.AutoSteerSettings.FirstOrDefault(item => item.Id != key);
						}

						var autoSteerDocuments = NaviService.NaviSettings.AutoSteerSettings.Where(item => item.Id == key);
						if (autoSteerDocuments.Count() > 0)
						{
							documentPath = autoSteerDocuments.FirstOrDefault().DocumentPath;
							NaviService.NaviSettings.AutoSteerSettings.Remove(autoSteerDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
					case ConfigurationTypeEnum.Implement:
						// Same steps for the implement list, the last type this switch handles.
						if (NaviService.NaviSettings.CurrentImplementSetting.Id == NaviService.NaviSettings.TargetImplementSetting.Id)
						{
							NaviService.NaviSettings.TargetImplementSetting = NaviService.NaviSettings.ImplementSettings.FirstOrDefault(item => item.Id != key);
						}

						var implementDocuments = NaviService.NaviSettings.ImplementSettings.Where(item => item.Id == key);
						if (implementDocuments.Count() > 0)
						{
							documentPath = implementDocuments.FirstOrDefault().DocumentPath;
							NaviService.NaviSettings.ImplementSettings.Remove(implementDocuments.FirstOrDefault().WithoutCollectionId());
						}
						break;
				}
			});
			// Cancel closes the dialog and leaves every list and Target setting unchanged.
			builder.SetNegativeButton(global::Android.Resource.String.Cancel, (sender, args) =>
			{
				return;

			});
			// Builds the dialog and shows it. Nothing is removed until the OK handler runs.
			builder.Create().Show();
		}
    }
}
