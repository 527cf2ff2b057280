/*
 * Shows a detailed GNSS status panel as an Android fragment, filling its labels from the
 * navigation service's receiver, connection and correction-data state. OnCreateView looks up every
 * view, hides all source-specific rows, loads a color palette and wires the settings and update
 * buttons, then calls UpdateStatus once. UpdateStatus is the public refresh method: it first
 * derives the headline status, then runs each Set* helper, which reveals the rows for the
 * configured GNSS source and colors values against fixed thresholds, mostly green, blue and red.
 * Internet reachability for the phone-side correction client comes from a background HEAD probe
 * whose result is kept in shared fields and shown on later refreshes.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.Bluetooth;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Aid.Navigation;
using Aid.AgriBusCore;
using Aid.AgriBusConnect;
using Android.Content.PM;
using GnssCorrection.Client;
using static Aid.Navigation.GnssProperties;

namespace Aid.AgriBusNavi
{
    public class GnssStatsDetailFragment : AndroidX.Fragment.App.Fragment
    {
        public const string GnssStatsDetailFragmentKey = "GnssStatsDetailFragmentKey";

        // Fields

        private AgriBusNaviApplication NaviApplication { get; set; } = null;
        /// <summary>
        /// Source of all displayed state, read again on every refresh; UpdateStatus does nothing
        /// while it is null.
        /// </summary>
        private AgriBusNaviService NaviService { get; set; } = null;

        /// <summary>
        /// Used only to turn the saved device address into a device name in SetViewVisibility; the
        /// enabled state and the update button use the service's own adapter instead.
        /// </summary>
        private BluetoothAdapter BluetoothAdapter { get; set; } = null;

        // Views

        private TextView Version { get; set; } = null;
        private TextView GnssSourceText { get; set; } = null;
        private Button GnssSourceChgBtn { get; set; } = null;
        private TextView GnssStatusText { get; set; } = null;
        private TextView GnssStatusDescText { get; set; } = null;

        private TextView InternalGpsEnabledText1 { get; set; } = null;
        private TextView InternalGpsEnabledText2 { get; set; } = null;
        private TextView InternalGpsActiveText1 { get; set; } = null;
        private TextView InternalGpsActiveText2 { get; set; } = null;

        private TextView BluetoothEnabledText1 { get; set; } = null;
        private TextView BluetoothEnabledText2 { get; set; } = null;
        private TextView BluetoothDeviceText1 { get; set; } = null;
        private TextView BluetoothDeviceText2 { get; set; } = null;
        /// <summary>
        /// Line under the device name, recolored on each refresh to match the SPP connection state.
        /// </summary>
        private View BluetoothDeviceText2UnderLine { get; set; } = null;
        private Button BluetoothDeviceChgBtn { get; set; } = null;
        /// <summary>
        /// Shown only in landscape and only while a firmware update is flagged for the current
        /// source.
        /// </summary>
        private Button BluetoothDeviceUpdateBtn { get; set; } = null;

        private TextView UsbOpenedText1 { get; set; } = null;
        private TextView UsbOpenedText2 { get; set; } = null;
        private TextView UsbDeviceText1 { get; set; } = null;
        private TextView UsbDeviceText2 { get; set; } = null;

        private TextView TcpRunningText1 { get; set; } = null;
        private TextView TcpRunningText2 { get; set; } = null;
        private TextView TcpDataReceivingText1 { get; set; } = null;
        private TextView TcpDataReceivingText2 { get; set; } = null;

        private TextView NumOfSatsText { get; set; } = null;
        private TextView HdopAccText { get; set; } = null;
        private TextView SignalStrength { get; set; } = null;

        private TextView InternetText1 { get; set; } = null;
        private TextView InternetText2 { get; set; } = null;
        private TextView Host1 { get; set; } = null;
        private TextView Host2 { get; set; } = null;
        private TextView MountPointText1 { get; set; } = null;
        private TextView MountPointText2 { get; set; } = null;
        private TextView MountPointText3 { get; set; } = null;
        private TextView CorrectionDataText1 { get; set; } = null;
        private TextView CorrectionDataText2 { get; set; } = null;
        private TextView CorrectionDataText3 { get; set; } = null;
        private TextView Firmware1 { get; set; } = null;
        private TextView Firmware2 { get; set; } = null;

        // Colors

        private ColorStateList StatusColor { get; set; } = null;
        /// <summary>
        /// Palette shared by all helpers: PosiColor for good or connected values, NegaColor for bad
        /// or missing ones, BlueColor for middle readings, the others only for headline states.
        /// </summary>
        private ColorStateList PosiColor { get; set; } = null;
        private ColorStateList NegaColor { get; set; } = null;
        private ColorStateList BlueColor { get; set; } = null;
        private ColorStateList OrangeColor { get; set; } = null;
        private ColorStateList YellowColor { get; set; } = null;
        private ColorStateList BlackColor { get; set; } = null;

        // Status

        private string StatusText { get; set; } = null;
        /// <summary>
        /// String resource id for the status description; 0 means unset, and SetGnssStatusText then
        /// falls back to the communication-lost text.
        /// </summary>
        private int StatusDesc { get; set; } = 0;

        /// <summary>
        /// Result of the last reachability probe: 0 when the session was not online, 999 when the
        /// request failed, otherwise the HTTP status code. Read by the Internet row in
        /// SetCorrectionDataStatus.
        /// </summary>
        private int WebResponseCode { get; set; } = 0;
        /// <summary>
        /// True while a probe is running, so refreshes during that time start no second probe.
        /// </summary>
        private bool WebResponseLock { get; set; } = false;
        /// <summary>
        /// Set at the end of OnCreateView; until then UpdateStatus returns without touching any
        /// view, because the view fields are still null.
        /// </summary>
        private bool CompleteOnCreateView { get; set; } = false;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so this one has
        /// to stay.
        /// </summary>
        public GnssStatsDetailFragment()
        {
        }

        /// <summary>
        /// Must complete before any refresh can draw: it resolves the application and service from
        /// the hosting activity, binds every view field, and only at the end sets
        /// CompleteOnCreateView and calls UpdateStatus so the panel is filled on first display.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The service reference is taken from the application once here and reused by every
            // later refresh.
            this.NaviApplication = this.Activity.Application as AgriBusNaviApplication;
            this.NaviService = this.NaviApplication.NaviService;

            // BluetoothAdapter.DefaultAdapter is deprecated from API level 31, so newer systems
            // get the adapter from the BluetoothManager system service.
            if (OperatingSystem.IsAndroidVersionAtLeast(31))
            {
                BluetoothManager btManager = (BluetoothManager)NaviApplication.GetSystemService(Context.BluetoothService);
                this.BluetoothAdapter = btManager.Adapter;
            }
			else
			{
                this.BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }

            // View

            var view = inflater.Inflate(Resource.Layout.gnss_stats_detail_layout, null);

            // Later visibility and text calls dereference each of these results directly, so the
            // layout has to contain every id looked up here.
            this.Version = view.FindViewById<TextView>(Resource.Id.version);
            this.GnssSourceText = view.FindViewById<TextView>(Resource.Id.gnssSourceText);
            this.GnssSourceChgBtn = view.FindViewById<Button>(Resource.Id.gnssSourceChangeBtn);
            this.GnssStatusText = view.FindViewById<TextView>(Resource.Id.gnssStatusText);
            this.GnssStatusDescText = view.FindViewById<TextView>(Resource.Id.gnssStatusDescText);


            this.InternalGpsEnabledText1 = view.FindViewById<TextView>(Resource.Id.internalGpsEnabledText1);
            this.InternalGpsEnabledText2 = view.FindViewById<TextView>(Resource.Id.internalGpsEnabledText2);
            this.InternalGpsActiveText1 = view.FindViewById<TextView>(Resource.Id.internalGpsActiveText1);
            this.InternalGpsActiveText2 = view.FindViewById<TextView>(Resource.Id.internalGpsActiveText2);

            this.BluetoothEnabledText1 = view.FindViewById<TextView>(Resource.Id.bluetoothEnabledText1);
            this.BluetoothEnabledText2 = view.FindViewById<TextView>(Resource.Id.bluetoothEnabledText2);
            this.BluetoothDeviceText1 = view.FindViewById<TextView>(Resource.Id.bluetoothDeviceText1);
            this.BluetoothDeviceText2 = view.FindViewById<TextView>(Resource.Id.bluetoothDeviceText2);
            this.BluetoothDeviceText2UnderLine = view.FindViewById<View>(Resource.Id.bluetoothDeviceText2UnderLine);
            this.BluetoothDeviceChgBtn = view.FindViewById<Button>(Resource.Id.bluetoothDeviceChangeBtn);
            this.BluetoothDeviceUpdateBtn = view.FindViewById<Button>(Resource.Id.bluetoothDeviceUpdateBtn);

            this.UsbOpenedText1 = view.FindViewById<TextView>(Resource.Id.usbOpenedText1);
            this.UsbOpenedText2 = view.FindViewById<TextView>(Resource.Id.usbOpenedText2);
            this.UsbDeviceText1 = view.FindViewById<TextView>(Resource.Id.usbDeviceText1);
            this.UsbDeviceText2 = view.FindViewById<TextView>(Resource.Id.usbDeviceText2);

            this.TcpRunningText1 = view.FindViewById<TextView>(Resource.Id.tcpRunningText1);
            this.TcpRunningText2 = view.FindViewById<TextView>(Resource.Id.tcpRunningText2);
			this.TcpDataReceivingText1 = view.FindViewById<TextView>(Resource.Id.tcpDataReceivingText1);
            this.TcpDataReceivingText2 = view.FindViewById<TextView>(Resource.Id.tcpDataReceivingText2);

            this.NumOfSatsText = view.FindViewById<TextView>(Resource.Id.numOfSatsText);
            this.HdopAccText = view.FindViewById<TextView>(Resource.Id.hdopAccText);
            this.SignalStrength = view.FindViewById<TextView>(Resource.Id.signalStrength);

            this.InternetText1 = view.FindViewById<TextView>(Resource.Id.internetText1);
            this.InternetText2 = view.FindViewById<TextView>(Resource.Id.internetText2);
            this.Host1 = view.FindViewById<TextView>(Resource.Id.hostText1);
            this.Host2 = view.FindViewById<TextView>(Resource.Id.hostText2);
            this.MountPointText1 = view.FindViewById<TextView>(Resource.Id.mountpointText1);
            this.MountPointText2 = view.FindViewById<TextView>(Resource.Id.mountpointText2);
            this.MountPointText3 = view.FindViewById<TextView>(Resource.Id.mountpointText3);
            this.CorrectionDataText1 = view.FindViewById<TextView>(Resource.Id.correctionDataText1);
            this.CorrectionDataText2 = view.FindViewById<TextView>(Resource.Id.correctionDataText2);
            this.CorrectionDataText3 = view.FindViewById<TextView>(Resource.Id.correctionDataText3);
            this.Firmware1 = view.FindViewById<TextView>(Resource.Id.firmwareText1);
            this.Firmware2 = view.FindViewById<TextView>(Resource.Id.firmwareText2);

            // Every source-specific row starts hidden, and the helpers reveal only the rows for
            // the configured source. Most of these rows are only ever set visible afterwards, so a
            // row shown once stays shown until the view is recreated; the mountpoint cells,
            // CorrectionDataText3, the firmware rows and the Bluetooth buttons are set both ways
            // on each refresh.
            this.InternalGpsEnabledText1.Visibility = ViewStates.Gone;
			this.InternalGpsEnabledText2.Visibility = ViewStates.Gone;
			this.InternalGpsActiveText1.Visibility = ViewStates.Gone;
			this.InternalGpsActiveText2.Visibility = ViewStates.Gone;

            this.BluetoothEnabledText1.Visibility = ViewStates.Gone;
			this.BluetoothEnabledText2.Visibility = ViewStates.Gone;
			this.BluetoothDeviceText1.Visibility = ViewStates.Gone;
			this.BluetoothDeviceText2.Visibility = ViewStates.Gone;
            this.BluetoothDeviceText2UnderLine.Visibility = ViewStates.Gone;
            this.BluetoothDeviceChgBtn.Visibility = ViewStates.Gone;
            this.BluetoothDeviceUpdateBtn.Visibility = ViewStates.Gone;

            this.UsbOpenedText1.Visibility = ViewStates.Gone;
			this.UsbOpenedText2.Visibility = ViewStates.Gone;
			this.UsbDeviceText1.Visibility = ViewStates.Gone;
			this.UsbDeviceText2.Visibility = ViewStates.Gone;

			this.TcpRunningText1.Visibility = ViewStates.Gone;
			this.TcpRunningText2.Visibility = ViewStates.Gone;
			this.TcpDataReceivingText1.Visibility = ViewStates.Gone;
			this.TcpDataReceivingText2.Visibility = ViewStates.Gone;

            this.InternetText1.Visibility = ViewStates.Gone;
			this.InternetText2.Visibility = ViewStates.Gone;
			this.Host1.Visibility = ViewStates.Gone;
			this.Host2.Visibility = ViewStates.Gone;
			this.MountPointText1.Visibility = ViewStates.Gone;
			this.MountPointText2.Visibility = ViewStates.Gone;
            this.MountPointText3.Visibility = ViewStates.Gone;
            this.CorrectionDataText1.Visibility = ViewStates.Gone;
			this.CorrectionDataText2.Visibility = ViewStates.Gone;
			this.CorrectionDataText3.Visibility = ViewStates.Gone;
            this.Firmware1.Visibility = ViewStates.Gone;
            this.Firmware2.Visibility = ViewStates.Gone;

            // Colors

            this.StatusColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorGrayLight);
            // Colors are resolved once against the application context and reused on every
            // refresh.
            this.PosiColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorGreen);
            this.NegaColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorRed);
            this.BlueColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorBlue);
            this.OrangeColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorAmber);
            this.YellowColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorYellow);
            this.BlackColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(this.Activity.ApplicationContext, Resource.Color.colorBlack);

            // Events

            this.GnssSourceText.Click += (sender, e) =>
            {
                // Tapping the source label switches to the settings form, selects the GnssSource
                // menu and dismisses the status dialog; each call is null-conditional, so nothing
                // happens without a NaviFormActivity.
                this.NaviApplication.NaviFormActivity?.ChangeViewTo(this.NaviApplication.NaviFormActivity?.SettingsForm);
                this.NaviApplication.NaviFormActivity?.Setting?.SelectMenu("GnssSource");
                this.NaviApplication.NaviFormActivity?.DismissStatusDialog();
            };

            this.GnssSourceChgBtn.Click += (sender, e) =>
            {
                // The change button reuses the label's handler, so both paths stay identical.
                this.GnssSourceText.CallOnClick();
            };

            this.BluetoothDeviceText2.Click += (sender, e) =>
            {
                // Same navigation as the source label, but to the ConnectBluetoothGnss menu.
                this.NaviApplication.NaviFormActivity?.ChangeViewTo(this.NaviApplication.NaviFormActivity?.SettingsForm);
                this.NaviApplication.NaviFormActivity?.Setting?.SelectMenu("ConnectBluetoothGnss");
                this.NaviApplication.NaviFormActivity?.DismissStatusDialog();
            };

            this.BluetoothDeviceChgBtn.Click += (sender, e) =>
            {
                this.BluetoothDeviceText2.CallOnClick();
            };

            this.BluetoothDeviceUpdateBtn.Click += (sender, e) =>
            {
                try
                {
                    // Dismisses the dialog first, then builds a view intent for a custom URI
                    // scheme that carries the saved device's name and address as extras.
                    this.NaviApplication.NaviFormActivity?.DismissStatusDialog();

					Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("gtools://"));

					// Any exception in this block, such as a null device or no activity able to
					// handle the intent, is swallowed by the empty catch, so the tap then only
					// closes the dialog.
					var device = this.NaviService.BluetoothAdapter?.GetRemoteDevice(this.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress);
                    intent.PutExtra("DeviceName", device.Name);
                    intent.PutExtra("DeviceAddress", device.Address);                    

                    // Started through the activity with request code 0, so any result arrives at
                    // that activity rather than at this fragment.
                    this.NaviApplication.NaviFormActivity?.StartActivityForResult(intent, 0);
                }
                catch { }
            };

            // Must be set before UpdateStatus, whose guard would otherwise skip the initial fill.
            this.CompleteOnCreateView = true;

            UpdateStatus();

			return view;
        }

		/// <summary>
		/// Safe to call at any time: it returns silently until the view exists, and while there is
		/// no current status or position status.
		/// </summary>
		public void UpdateStatus()
        {
            if (this.NaviService != null && this.CompleteOnCreateView == true)
            {
                var gnssStatus = this.NaviService?.CurrentGnssStatus;
                if (gnssStatus != null)
                {
                    if (gnssStatus.PositionStatus != null)
                    {
                        // An inactive position overrides whatever status the receiver reports; for
                        // example a stored RtkFix with IsActive false is shown as NoConnection.
                        GnssProperties.GnssStatusEnum backupStatus = gnssStatus.PositionStatus.IsActive == true ? gnssStatus.GnssStatus : GnssStatusEnum.NoConnection;
                        // Must run before SetGnssStatusText, which reads the StatusText,
                        // StatusDesc and StatusColor filled here.
                        this.SetGnssStatus(backupStatus);

                        this.SetVersionText();
                        this.SetGnssSourceText();
                        // SetViewVisibility decides the firmware row's visibility and color, and
                        // SetFirmwareText later writes only its text.
                        this.SetViewVisibility(gnssStatus);
                        this.SetGnssStatusText();
                        this.SetNumOfSatsText(gnssStatus);
                        this.SetAccuracyText(gnssStatus);
                        this.SetSignalStrength(gnssStatus); 
                        // The two correction helpers act on disjoint data-source lists but write
                        // the same Internet, host, mountpoint and correction rows, so at most one
                        // of them fills those rows on a refresh.
                        this.SetCorrectionDataStatus();
                        this.SetCorrectionDataStatusG2();
                        this.SetFirmwareText();
					}
                }
            }
        }

		/// <summary>
		/// Colors the satellite count: 10 or more green, 5 to 9 blue, below 5 or unknown red.
		/// </summary>
		private void SetNumOfSatsText(GnssProperties gnssStatus)
		{
			// The G2 source lists both receivers and judges them together; for counts 12 and 7
			// only the 5 threshold holds for both, so the text is blue.
			if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
            {
                // Both counts come from the device object; without one both are null.
                int? available_sats_g1 = this.NaviService.AgriBusDevice?.Gnss1AvailableSats;
                int? available_sats_g2 = this.NaviService.AgriBusDevice?.Gnss2AvailableSats;

                string textG1 = (available_sats_g1?.ToString() ?? this.GetText(Resource.String.INVALID));
                string textG2 = (available_sats_g2?.ToString() ?? this.GetText(Resource.String.INVALID));

                string text = string.Format("[GNSS1] {0}  [GNSS2] {1}", textG1, textG2);
                ColorStateList color = this.NegaColor;
                // If either count is null, that receiver shows the INVALID string and the color
                // stays red.
                if (available_sats_g1 != null && available_sats_g2 != null)
                {
                    if (available_sats_g1 >= 10 && available_sats_g2 >= 10)
                    {
                        color = this.PosiColor;
                    }
                    else if (available_sats_g1 >= 5 && available_sats_g2 >= 5)
                    {
                        color = this.BlueColor;
                    }
                    else
                    {
                        color = this.NegaColor;
                    }
                }

                this.NumOfSatsText.Text = text;
                this.NumOfSatsText.SetTextColor(color);
			}
			else
			{
                // The internal source counts satellites from the location listener; the other
                // sources use the parsed NumOfSats.
                int? num_of_sats = (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Internal ? gnssStatus.NumOfSatsLocationListener : gnssStatus.NumOfSats);

                // An inactive position forces 0, which shows as "0" in red rather than as INVALID.
                if (gnssStatus.PositionStatus.IsActive == false)
                {
                    num_of_sats = 0;
                }

                // GMiniRSeries overrides both values above with receiver 1's count from the
                // device, even when the position is inactive; a null device gives null and
                // INVALID.
                if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
                {
                    num_of_sats = this.NaviService.AgriBusDevice?.Gnss1AvailableSats;
                }

                string text = num_of_sats?.ToString() ?? this.GetText(Resource.String.INVALID);
                ColorStateList color = this.NegaColor;
                if (num_of_sats != null)
                {
                    if (num_of_sats >= 10)
                    {
                        color = this.PosiColor;
                    }
                    else if (num_of_sats >= 5)
                    {
                        color = this.BlueColor;
                    }
                    else
                    {
                        color = this.NegaColor;
                    }
                }

                this.NumOfSatsText.Text = text;
                this.NumOfSatsText.SetTextColor(color);
            }
        }
   
		/// <summary>
		/// Shows the internet, host, mountpoint and correction-data rows for the phone-side
		/// correction client. This happens only for the Free01, Free02, PlanS and PlanM plans, and
		/// only for the Veldatra data sources listed. Otherwise the rows keep whatever state they
		/// had before.
		/// </summary>
		private void SetCorrectionDataStatus()
		{
			PlanEnum planEnum = this.NaviService.AccountManager.MyPlan;

			if (planEnum == PlanEnum.Free01
				|| planEnum == PlanEnum.Free02
				|| planEnum == PlanEnum.PlanS
				|| planEnum == PlanEnum.PlanM)
			{
                bool isVeldatraServer;
				GnssCorrectionDataSourceEnum dataSource = this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource;
				if (dataSource == GnssCorrectionDataSourceEnum.VeldatraMountpoint
					|| dataSource == GnssCorrectionDataSourceEnum.VeldatraGcmRealtime
					|| dataSource == GnssCorrectionDataSourceEnum.VeldatraMmcRealtime
					|| dataSource == GnssCorrectionDataSourceEnum.VeldatraGcmStream
					|| dataSource == GnssCorrectionDataSourceEnum.VeldatraMmcStream)
                {
                    // Only VeldatraMmcStream counts as the Veldatra server, and the free plans never
                    // count. Server mode hides the mountpoint rows and shows a fixed server label
                    // instead of host:port.
                    isVeldatraServer = (this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.VeldatraMmcStream);
                    PlanEnum planEnum2 = this.NaviService.AccountManager.MyPlan;
                    if(planEnum2 == PlanEnum.Free01 || planEnum2 == PlanEnum.Free02)
					{
                        isVeldatraServer = false;
					}

					// In this branch the Internet and host rows are always shown.
					this.InternetText1.Visibility = ViewStates.Visible;
                    this.InternetText2.Visibility = ViewStates.Visible;
                    this.Host1.Visibility = ViewStates.Visible;
                    this.Host2.Visibility = ViewStates.Visible;
                    // In server mode the three mountpoint cells are hidden; CorrectionDataText3 is
                    // hidden in both modes, although its text and color are still updated below.
                    this.MountPointText1.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
					this.MountPointText2.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
                    this.MountPointText3.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
					this.CorrectionDataText1.Visibility = ViewStates.Visible;
                    this.CorrectionDataText2.Visibility = ViewStates.Visible;
                    this.CorrectionDataText3.Visibility = ViewStates.Gone;

					// Uses the INTERNET label, while SetCorrectionDataStatusG2 writes INTERNET2
					// into the same cell.
					this.InternetText1.Text = this.GetText(Resource.String.INTERNET);

                    // Starts the reachability probe on a thread-pool thread. The Online text below
                    // reads WebResponseCode straight away, so it usually shows the result of an
                    // earlier probe, not of the one just started.
                    if(!WebResponseLock)
					{
						Task.Run(() =>
						{
							WebResponse();
						});
					}

					// InSaving and Invalid both render as "Error" with the enum name in brackets,
					// for example "Error (InSaving)"; any other value leaves the previous text and
					// color.
					switch (this.NaviService.ConnectSession.NetworkStatus)
					{
						case NetworkStatusEnum.Offline:
							this.InternetText2.Text = "Offline";
							this.InternetText2.SetTextColor(this.NegaColor);
							break;
						case NetworkStatusEnum.Online:
                            // Suffix by probe result: 0 gives plain "Online", 200 gives "Online
                            // (OK)", and a failed probe's 999 gives "Online (999)".
                            var code = this.WebResponseCode == 0 ? string.Empty: this.WebResponseCode == 200 ? " (OK)" : " (" + this.WebResponseCode.ToString() + ")";
							this.InternetText2.Text = "Online" + code;
							this.InternetText2.SetTextColor(this.PosiColor);
							break;
						case NetworkStatusEnum.InSaving:
						case NetworkStatusEnum.Invalid:
							this.InternetText2.Text = "Error (" + this.NaviService.ConnectSession.NetworkStatus.ToString() + ")";
							this.InternetText2.SetTextColor(this.NegaColor);
							break;
					}

					GnssCorrectionClient gcClient = this.NaviService.GnssCorrectionClient;

                    if (!isVeldatraServer)
					{
                        // A null or empty mountpoint shows as empty text. The status cell shows
                        // "---" in black unless the client is working and the network is online;
                        // only then does IsMpOnline choose "(Online)" in green or "(Offline)" in
                        // red for both cells.
                        this.MountPointText2.Text = (!string.IsNullOrEmpty(gcClient.Mountpoint) && gcClient.Mountpoint != string.Empty ? gcClient.Mountpoint : "");
                        if (gcClient.IsWorking == false || this.NaviService.ConnectSession.NetworkStatus != NetworkStatusEnum.Online)
                        {
                            this.MountPointText3.Text = "---";
                            this.MountPointText2.SetTextColor(this.BlackColor);
                            this.MountPointText3.SetTextColor(this.BlackColor);
                        }
                        else
						{
							this.MountPointText3.Text = gcClient.IsMpOnline ? "(Online)" : "(Offline)";
							this.MountPointText2.SetTextColor(gcClient.IsMpOnline ? this.PosiColor : this.NegaColor);
							this.MountPointText3.SetTextColor(gcClient.IsMpOnline ? this.PosiColor : this.NegaColor);
						}
					}

					// Maps the client status to the correction text and recolors
					// CorrectionDataText3 to match. ConnectionError reuses the CLOSED text,
					// PlanError and BusyError both show WRONG_PLAN, and a status not listed leaves
					// the previous text and colors.
					switch (gcClient.Status)
					{
						case GnssCorrectionClient.ConnectionStatus.Active:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.CONNECTING);
							this.CorrectionDataText2.SetTextColor(this.BlueColor);
							this.CorrectionDataText3.SetTextColor(this.BlueColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.Inactive:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.DISCONNECTED);
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.Closed:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.CLOSED);
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.Connected:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.CONNECTED);
							this.CorrectionDataText2.SetTextColor(this.PosiColor);
							this.CorrectionDataText3.SetTextColor(this.PosiColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.AuthError:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.AUTH_ERROR);
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.PlanError:
						case GnssCorrectionClient.ConnectionStatus.BusyError:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.WRONG_PLAN);
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.Timeout:
							this.CorrectionDataText2.Text = "Connection timeout";
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
						case GnssCorrectionClient.ConnectionStatus.ConnectionError:
							this.CorrectionDataText2.Text = this.GetText(Resource.String.CLOSED);
							this.CorrectionDataText2.SetTextColor(this.NegaColor);
							this.CorrectionDataText3.SetTextColor(this.NegaColor);
							break;
					}

					// Host cell: server mode shows a fixed server label with only the port;
					// otherwise it shows the client's host, a colon and the port, or "---" when
					// the host is null or empty. CorrectionDataText3 receives the same text.
					if (isVeldatraServer)
					{
                        this.Host2.Text = "Veldatra Server, Port: " + this.NaviService.GnssCorrectionClient.Port.ToString();

                        this.CorrectionDataText3.Text = "Veldatra Server, Port: " + this.NaviService.GnssCorrectionClient.Port.ToString();
                    }
					else
					{
                        this.Host2.Text = !string.IsNullOrEmpty(this.NaviService.GnssCorrectionClient.Host) ? this.NaviService.GnssCorrectionClient.Host + ":" + this.NaviService.GnssCorrectionClient.Port.ToString() : "---";

                        this.CorrectionDataText3.Text = !string.IsNullOrEmpty(this.NaviService.GnssCorrectionClient.Host) ? this.NaviService.GnssCorrectionClient.Host + ":" + this.NaviService.GnssCorrectionClient.Port.ToString() : "---";
                    }
                }
			}
		}

        /// <summary>
        /// Shows the average carrier-to-noise ratio in dB. For Gplus and G2 both receivers are
        /// listed and judged together: both at 35 or above is green with "(Good)", both at 30 or
        /// above is blue, anything else is red; for example 36 and 31 give blue with no suffix.
        /// </summary>
        private void SetSignalStrength(GnssProperties gnssStatus)
        {
			if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Gplus || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
			{
				byte? carrier_to_noise_ratio_g1 = this.NaviService.AgriBusDevice?.Gnss1AverageCarrerToNoiseRatio;
                byte? carrier_to_noise_ratio_g2 = this.NaviService.AgriBusDevice?.Gnss2AverageCarrerToNoiseRatio;

                // A missing value shows the INVALID string for that receiver only; the color check
                // below then needs both values, so any missing value leaves the text red.
                string textG1 = (carrier_to_noise_ratio_g1.HasValue == true ? carrier_to_noise_ratio_g1.ToString() + " dB" : this.GetText(Resource.String.INVALID));
                string textG2 = (carrier_to_noise_ratio_g2.HasValue == true ? carrier_to_noise_ratio_g2.ToString() + " dB" : this.GetText(Resource.String.INVALID));
                string text = string.Format("[GNSS1] {0}  [GNSS2] {1}", textG1, textG2);
                ColorStateList color = this.NegaColor;
                if (carrier_to_noise_ratio_g1 != null && carrier_to_noise_ratio_g2 != null)
                {
                    if ((int?)carrier_to_noise_ratio_g1 >= 35 && (int?)carrier_to_noise_ratio_g2 >= 35)
                    {
                        text += "  (Good)";
                        color = this.PosiColor;
                    }
                    else if ((int?)carrier_to_noise_ratio_g1 >= 30 && (int?)carrier_to_noise_ratio_g2 >= 30)
                    {
                        color = this.BlueColor;
                    }
                    else
                    {
                        color = this.NegaColor;
                    }
                }

                this.SignalStrength.Text = text;
                this.SignalStrength.SetTextColor(color);
            }
			else 
            {
				// For the other sources, GMiniRSeries reads receiver 1 from the device, and every
				// remaining source uses SignalStrengthAverage only while the position is active,
				// so an inactive position shows INVALID in red.
				byte? carrier_to_noise_ratio = null;
				if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
				{
					carrier_to_noise_ratio = this.NaviService.AgriBusDevice?.Gnss1AverageCarrerToNoiseRatio;
				}
				else if (gnssStatus.PositionStatus.IsActive)
				{
					// Rounds half away from zero before the byte cast: 27.5 becomes 28, which
					// falls in the blue band.
					carrier_to_noise_ratio = (byte)Math.Round(gnssStatus.SignalStrengthAverage, MidpointRounding.AwayFromZero);
				}
				string text = (carrier_to_noise_ratio.HasValue == true ? carrier_to_noise_ratio.ToString() + " dB" : this.GetText(Resource.String.INVALID));
				ColorStateList color = this.NegaColor;
				// The single-receiver bands are wider than the dual ones: 35 and above is green
				// with "(Good)", 25 to 34 is blue, and below 25 is red with the INACCURATE string
				// appended in brackets.
				if (carrier_to_noise_ratio.HasValue == true)
				{
					if ((int?)carrier_to_noise_ratio >= 35)
					{
						text += " (Good)";
						color = this.PosiColor;
					}
					else if ((int?)carrier_to_noise_ratio >= 25)
					{
						color = this.BlueColor;
					}
					else
					{
						text += " (" + this.GetString(Resource.String.INACCURATE) + ")";
						color = this.NegaColor;
					}
				}

                this.SignalStrength.Text = text;
                this.SignalStrength.SetTextColor(color);
            }
        }

        /// <summary>
        /// Reads the installed package's version name on every refresh and shows it after "ver. ".
        /// </summary>
        private void SetVersionText()
        {
            PackageInfo pInfo = this.Context.PackageManager.GetPackageInfo(this.Context.PackageName, PackageInfoFlags.Activities);
            this.Version.Text = string.Format("ver. {0}", pInfo.VersionName);
        }

		private void SetGnssSourceText()
		{
            // The source enum is passed as an int and cast back inside GetGnssSourceResId.
            int gnssSourceResId = GnssStatsDetailFragment.GetGnssSourceResId((int)this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource);
            this.GnssSourceText.SetText(gnssSourceResId);
        }

        /// <summary>
        /// Falls back to "No Gnss" and the communication-lost description while no status has been
        /// mapped yet.
        /// </summary>
        private void SetGnssStatusText()
        {
            this.GnssStatusText.Text = this.StatusText ?? "No Gnss";
            this.GnssStatusText.SetTextColor(this.StatusColor);

			// A StatusDesc of 0 counts as unset and gets the same description as NoConnection.
			var desc = this.StatusDesc != 0 ? this.StatusDesc : Resource.String.COMMUNICATION_LOST_WITH_GNSS_RECEIVER;

            this.GnssStatusDescText.SetText(desc);
            this.GnssStatusDescText.SetTextColor(this.StatusColor);
        }

		private void SetViewVisibility(GnssProperties gnssStatus)
		{
            // The source change button, and below both Bluetooth buttons, appear only in landscape
            // orientation.
            if (this.Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                this.GnssSourceChgBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                this.GnssSourceChgBtn.Visibility = ViewStates.Gone;
            }

            // Fills at most one source group per call: internal GPS, the Bluetooth-based sources,
            // USB serial or TCP server. Sources in none of these lists, such as BluetoothNmea or
            // UsbNmea, get no extra rows.
            if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Internal)
			{
				this.InternalGpsEnabledText1.Visibility = ViewStates.Visible;
				this.InternalGpsEnabledText2.Visibility = ViewStates.Visible;
				this.InternalGpsActiveText1.Visibility = ViewStates.Visible;
				this.InternalGpsActiveText2.Visibility = ViewStates.Visible;

				// ON/OFF follows the service's GPS provider check, while the active row follows
				// PositionStatus.IsActive; the two can differ.
				this.InternalGpsEnabledText2.Text = this.NaviService.IsGpsProviderEnabled() == true ? "ON" : "OFF";
				this.InternalGpsEnabledText2.SetTextColor(this.NaviService.IsGpsProviderEnabled() == true ? this.PosiColor : this.NegaColor);

				this.InternalGpsActiveText2.SetText(gnssStatus.PositionStatus.IsActive == true ? Resource.String.TRUE : Resource.String.FALSE);
				this.InternalGpsActiveText2.SetTextColor(gnssStatus.PositionStatus.IsActive == true ? this.PosiColor : this.NegaColor);
			}
			else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BluetoothSpp
				|| this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BluetoothNmeaAndGcm
				|| this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Gplus
				|| this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2
                || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.AgBusG2Internal
				|| this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
            {
				this.BluetoothEnabledText1.Visibility = ViewStates.Visible;
				this.BluetoothEnabledText2.Visibility = ViewStates.Visible;
				this.BluetoothDeviceText1.Visibility = ViewStates.Visible;
				this.BluetoothDeviceText2.Visibility = ViewStates.Visible;
                this.BluetoothDeviceText2UnderLine.Visibility = ViewStates.Visible;

                // An update is flagged only once remote configuration is ready: for G2 when either
                // NeedUpdateG2Esp or NeedUpdateG2Nxp is set, for GMiniRSeries from
                // NeedUpdateGMiniR. The other Bluetooth sources never flag one.
                bool needUpdate = false;
                if(AgriBusNaviApplication.Instance.RemoteConfig.IsReady == true)
				{
                    if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                    {
                        needUpdate = (this.NaviService.NeedUpdateG2Esp | this.NaviService.NeedUpdateG2Nxp);
                    }
                    else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
                    {
                        needUpdate = (this.NaviService.NeedUpdateGMiniR);
                    }
                }

				// Visible only when both conditions hold: landscape and a flagged update.
				this.BluetoothDeviceUpdateBtn.Visibility = (this.Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? (needUpdate == true ? ViewStates.Visible : ViewStates.Gone) : ViewStates.Gone);
                this.BluetoothDeviceChgBtn.Visibility = (this.Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? ViewStates.Visible : ViewStates.Gone);

				// The enabled state comes from the service's adapter, not from the adapter held by
				// this fragment.
				this.BluetoothEnabledText2.Text = (this.NaviService.BluetoothAdapter.IsEnabled == true ? "ON" : "OFF");
				this.BluetoothEnabledText2.SetTextColor(this.NaviService.BluetoothAdapter.IsEnabled == true ? this.PosiColor : this.NegaColor);

				// The saved address is resolved through this fragment's adapter; an empty address
				// or a missing adapter gives "---" as the name, followed by the SPP connection
				// state in brackets.
				var device = (string.IsNullOrEmpty(this.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress) == false ? this.BluetoothAdapter?.GetRemoteDevice(this.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress) : null);
                var deviceName = (device != null ? device.Name : "---");
				var deviceConnecting = (this.NaviService.BluetoothSppService.IsConnected == true ? GetString(Resource.String.BLUETOOTH_CONNECTED) : GetString(Resource.String.BLUETOOTH_NOT_CONNECTED));
                this.BluetoothDeviceText2.Text = deviceName + " (" + deviceConnecting + ")";
				this.BluetoothDeviceText2.SetTextColor(this.NaviService.BluetoothSppService.IsConnected == true ? this.PosiColor : this.NegaColor);
                // The underline gets one of two fixed colors set directly, not a palette entry,
                // chosen by the same connection state as the text.
                this.BluetoothDeviceText2UnderLine.SetBackgroundColor(this.NaviService.BluetoothSppService.IsConnected == true ? Android.Graphics.Color.ParseColor("#00a26a") : Android.Graphics.Color.ParseColor("#ffee1700"));

                if(this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries
				    || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
				{
                    this.Firmware1.Visibility = ViewStates.Visible;
                    this.Firmware2.Visibility = ViewStates.Visible;

                    // Firmware color: green only when connected with no update pending; a pending
                    // update or a broken connection gives red.
                    this.Firmware2.SetTextColor(this.NaviService.BluetoothSppService.IsConnected == true ? (needUpdate == true ? this.NegaColor : this.PosiColor) : this.NegaColor);
                }
				else
				{
					this.Firmware1.Visibility = ViewStates.Gone;
                    this.Firmware2.Visibility = ViewStates.Gone;

                    this.Firmware2.SetTextColor(this.BlackColor);
                }
            }
			else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.UsbSerial)
			{
				this.UsbOpenedText1.Visibility = ViewStates.Visible;
				this.UsbOpenedText2.Visibility = ViewStates.Visible;
				this.UsbDeviceText1.Visibility = ViewStates.Visible;
				this.UsbDeviceText2.Visibility = ViewStates.Visible;

                // The USB rows show the opened state as RUNNING or STOPPED, and the device name,
                // or NOT_CONNECTED in red when the service has none.
                this.UsbOpenedText2.SetText(this.NaviService.IsUsbSerialOpened == true ? Resource.String.RUNNING : Resource.String.STOPPED);
                this.UsbOpenedText2.SetTextColor(this.NaviService.IsUsbSerialOpened == true ? this.PosiColor : this.NegaColor);

                this.UsbDeviceText2.Text = this.NaviService.UsbDeviceName ?? this.GetText(Resource.String.NOT_CONNECTED);
                this.UsbDeviceText2.SetTextColor(this.NaviService.UsbDeviceName != null ? this.PosiColor : this.NegaColor);
			}
			else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.TcpServer)
			{
                this.TcpRunningText1.Visibility = ViewStates.Visible;
                this.TcpRunningText2.Visibility = ViewStates.Visible;
                this.TcpDataReceivingText1.Visibility = ViewStates.Visible;
                this.TcpDataReceivingText2.Visibility = ViewStates.Visible;

                // A null server address shows as " (NO IP)"; the suffix is used only in the
                // running text.
                var ipAddresss = (this.NaviService.TcpServerIpAddress != null ? " (" + this.NaviService.TcpServerIpAddress + ")" : " (NO IP)");

                // Running shows RECEIVING plus the address suffix, stopped shows RECEIVE_STOPPED;
                // the packet row below follows IsTcpServerReceivingData on its own.
                this.TcpRunningText2.Text = this.NaviService.TcpServerRunning == true ? GetText(Resource.String.RECEIVING) + ipAddresss : GetText(Resource.String.RECEIVE_STOPPED);
                this.TcpRunningText2.SetTextColor(this.NaviService.TcpServerRunning == true ? this.PosiColor : this.NegaColor);

                this.TcpDataReceivingText2.SetText(this.NaviService.IsTcpServerReceivingData == true ? Resource.String.PACKET : Resource.String.NO_PACKET);
                this.TcpDataReceivingText2.SetTextColor(this.NaviService.IsTcpServerReceivingData == true ? this.PosiColor : this.NegaColor);
            }
        }

        /// <summary>
        /// Returns the device's accuracy in centimetres only for Gplus, G2 and GMiniRSeries; other
        /// sources, or a missing device object, give null.
        /// </summary>
        private double? GetAccuracyCentimetre()
		{
            double? accuracyCentimetre = null;
            if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Gplus
                || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2
                || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
            {
                accuracyCentimetre = this.NaviService.AgriBusDevice?.GnssAccuracyCentimetre;
            }

            return accuracyCentimetre;
        }

        private void SetAccuracyTextColor(double? accuracyCentimetre)
        {
			// Green at 5 cm or below, blue above 5 up to 10, red above 10 or when null; for
			// example 7 is blue.
			if (accuracyCentimetre != null && accuracyCentimetre <= 5)
			{
                this.HdopAccText.SetTextColor(this.PosiColor);
            }
            else if (accuracyCentimetre != null && accuracyCentimetre <= 10)
            {
                this.HdopAccText.SetTextColor(this.BlueColor);
            }
            else
            {
                this.HdopAccText.SetTextColor(this.NegaColor);
            }
        }

        private void SetAccuracyText(GnssProperties gnssStatus)
        {
            int resId;
            string text;

            double? accuracyCentimetre = GetAccuracyCentimetre();  // （単位はcm）

            // Gplus and G2 show accuracy, but it is discarded when the raw receiver status is
            // NoConnection or Invalid, giving "--- cm" in red. With a fixed heading the text gains
            // " / Heading", so 3.24 shows "3.2 cm / Heading" in green.
            if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Gplus || this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
			{
                if (gnssStatus.GnssStatus == GnssStatusEnum.NoConnection || gnssStatus.GnssStatus == GnssStatusEnum.Invalid)
                {
                    accuracyCentimetre = null;
                }

                resId = Resource.String.ACCURACY;
                text = (accuracyCentimetre != null ? (this.NaviService.AgriBusDevice.HeadingStatus == GnssMblStatusEnum.Fixed ? string.Format("{0:#.#} cm / Heading", accuracyCentimetre) : string.Format("{0:#.#} cm", accuracyCentimetre)) : "--- cm");

                this.SetAccuracyTextColor(accuracyCentimetre);
            }
			else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries && accuracyCentimetre != null)
			{
                // GMiniRSeries reaches this branch only with a non-null accuracy; without one it
                // falls through to the HDOP display below. The raw status is checked here, not the
                // overridden one used for the headline.
                if (gnssStatus.GnssStatus == GnssStatusEnum.NoConnection || gnssStatus.GnssStatus == GnssStatusEnum.Invalid)
                {
                    accuracyCentimetre = null;
                }

                resId = Resource.String.ACCURACY;
                text = (accuracyCentimetre != null ? string.Format("{0:#.#} cm", accuracyCentimetre) : "--- cm");

                this.SetAccuracyTextColor(accuracyCentimetre);
            }
            else
            {
                resId = Resource.String.HDOP;
                // HDOP is used only for an active position; an inactive one counts as 0. Up to 1
                // is green with "(Good)", above 1 up to 99 is the bare number in red, and 0 or
                // above 99 is "---" in red; for example 0.8 gives "0.8  (Good)".
                float hdop = (gnssStatus.PositionStatus.IsActive == true ? (float)gnssStatus.Hdop : 0);
                text = (hdop > 0 && hdop <= 1) ? hdop.ToString() + "  (Good)" : (hdop > 1 && hdop <= 99) ? hdop.ToString() : "---";

                this.HdopAccText.SetTextColor((hdop > 0 && hdop <= 1) ? this.PosiColor : this.NegaColor);
            }

            // The label prefix is ACCURACY or HDOP, depending on the branch taken.
            this.HdopAccText.Text = this.GetText(resId) + " " + text;
        }

		/// <summary>
		/// Turns a status into headline text, a description resource and a color; a value not
		/// listed keeps the previous three fields.
		/// </summary>
		private void SetGnssStatus(GnssProperties.GnssStatusEnum status)
		{
			switch (status)
			{
				case GnssProperties.GnssStatusEnum.NoConnection:
					this.StatusText = "NO GNSS";
					this.StatusDesc = Resource.String.COMMUNICATION_LOST_WITH_GNSS_RECEIVER;
					this.StatusColor = this.NegaColor;
					break;
				case GnssProperties.GnssStatusEnum.Invalid:
					this.StatusText = "NO POS";
					this.StatusDesc = Resource.String.COMMUNICATION_NORMAL_BUT_NO_POSITION;
					this.StatusColor = this.OrangeColor;
					break;
				case GnssProperties.GnssStatusEnum.Single:
					this.StatusText = "SINGLE";
					this.StatusDesc = Resource.String.COMMUNICATION_NORMAL_GNSS_POSITIONING_ONLY_BY_ITSELF;
					this.StatusColor = this.YellowColor;
					break;
				case GnssProperties.GnssStatusEnum.Dgps:
					this.StatusText = "D-GNSS";
					this.StatusDesc = Resource.String.COMMUNICATION_NORMAL_GNSS_POSITIONING_WITH_CORRECTION;
					this.StatusColor = this.PosiColor;
					break;
				case GnssProperties.GnssStatusEnum.RtkFix:
					this.StatusText = "FIX";
					this.StatusDesc = Resource.String.COMMUNICATION_NORMAL_GNSS_POSITIONING_WITH_VERY_HIGH_PRECISION_STATUS;
					this.StatusColor = this.PosiColor;
					break;
				case GnssProperties.GnssStatusEnum.RtkFloat:
					this.StatusText = "FLOAT";
					this.StatusDesc = Resource.String.COMMUNICATION_NORMAL_GNSS_POSITIONING_WITH_HIGH_PRECISION_ASSIGNMENT_STATUS;
					this.StatusColor = this.BlueColor;
					break;
			}
		}

		/// <summary>
		/// Fills the correction rows from the device's own modem and NTRIP client, only for the G2
		/// source with one of the listed AgBus data sources.
		/// </summary>
		private void SetCorrectionDataStatusG2()
		{
			if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
			{
				if (this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusVeldatraMp
					|| this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusVrsMp
					|| this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusSingleMp
					|| this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusGcmRealtime
					|| this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusNtrip)
				{
					// AgBusNtrip is treated as server mode: the mountpoint cells are hidden and
					// the host cell shows a fixed server label.
					bool isVeldatraServer = this.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgBusNtrip;

					this.InternetText1.Visibility = ViewStates.Visible;
                    this.InternetText2.Visibility = ViewStates.Visible;
                    this.Host1.Visibility = ViewStates.Visible;
                    this.Host2.Visibility = ViewStates.Visible;
                    this.MountPointText1.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
					this.MountPointText2.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
                    this.MountPointText3.Visibility = (!isVeldatraServer ? ViewStates.Visible : ViewStates.Gone);
					this.CorrectionDataText1.Visibility = ViewStates.Visible;
                    this.CorrectionDataText2.Visibility = ViewStates.Visible;
                    this.CorrectionDataText3.Visibility = ViewStates.Gone;

					this.InternetText1.Text = this.GetText(Resource.String.INTERNET2);

					// Device-reported values are used only while the SPP link is connected;
					// otherwise the branch below resets the NTRIP status and shows placeholders.
					if (this.NaviService.BluetoothSppService.IsConnected == true)
					{
						string signalStrenght = "Signal: ";
						ModemStatusMessage.SignalStrength? signalStrength = this.NaviService.AgriBusDevice.CellularSignalStrength;
						// Builds a suffix such as "Signal: Good"; a null or unlisted strength
						// reads "Invalid". With an Online network this gives "Online (Signal:
						// Good)" in green.
						if (signalStrength == ModemStatusMessage.SignalStrength.Excellent) signalStrenght += "Excellent";
						else if (signalStrength == ModemStatusMessage.SignalStrength.Good) signalStrenght += "Good";
						else if (signalStrength == ModemStatusMessage.SignalStrength.Ok) signalStrenght += "Ok";
						else if (signalStrength == ModemStatusMessage.SignalStrength.Marginal) signalStrenght += "Marginal";
						else signalStrenght += "Invalid";

						// A null or unlisted network status leaves the previous Internet text;
						// Offline is shown in orange, not red.
						ModemStatusMessage.NetworkStatus? networkStatus = this.NaviService.AgriBusDevice.CellularNetworkStatus;
						if (networkStatus == ModemStatusMessage.NetworkStatus.Invalid)
						{
							this.InternetText2.Text = "Invalid";
							this.InternetText2.SetTextColor(this.NegaColor);
						}
						else if (networkStatus == ModemStatusMessage.NetworkStatus.NoNetwork)
						{
							this.InternetText2.Text = "NoNetwork (" + signalStrenght + ")";
							this.InternetText2.SetTextColor(this.NegaColor);
						}
						else if (networkStatus == ModemStatusMessage.NetworkStatus.Offline)
						{
							this.InternetText2.Text = "Offline (" + signalStrenght + ")";
							this.InternetText2.SetTextColor(this.OrangeColor);
						}
						else if (networkStatus == ModemStatusMessage.NetworkStatus.Online)
						{
							this.InternetText2.Text = "Online (" + signalStrenght + ")";
							this.InternetText2.SetTextColor(this.PosiColor);
						}

						if (!isVeldatraServer)
						{
							// The mountpoint cells follow the device's mountpoint status: Online
							// gives green and "(Online)", anything else gives red and "(Offline)".
							bool mp = (this.NaviService.AgriBusDevice.NtripClientStatus.MountpointStatus == NtripClientStatusMessage.MountpointStatusEnum.Online);
							this.MountPointText2.Text = string.IsNullOrEmpty(this.NaviService.AgriBusDevice.NtripClientStatus.Mountpoint) == false ? this.NaviService.AgriBusDevice.NtripClientStatus.Mountpoint : "";
							this.MountPointText2.SetTextColor(mp ? this.PosiColor : this.NegaColor);
							this.MountPointText3.Text = mp ? "(Online)" : "(Offline)";
							this.MountPointText3.SetTextColor(mp ? this.PosiColor : this.NegaColor);
						}

						// Device connection states map much like the phone-side client's, with
						// ConnectionError shown as WRONG_PLAN and any unlisted value as "---" in
						// red.
						switch (this.NaviService.AgriBusDevice.NtripClientStatus.ConnectionStatus)
						{
							case NtripClientStatusMessage.ConnectionStatusEnum.Connecting:
								this.CorrectionDataText2.Text = this.GetText(Resource.String.CONNECTING);
								this.CorrectionDataText2.SetTextColor(this.BlueColor);
								this.CorrectionDataText3.SetTextColor(this.BlueColor);
								break;
							case NtripClientStatusMessage.ConnectionStatusEnum.Disconnected:
								this.CorrectionDataText2.Text = this.GetText(Resource.String.DISCONNECTED);
								this.CorrectionDataText2.SetTextColor(this.NegaColor);
								this.CorrectionDataText3.SetTextColor(this.NegaColor);
								break;
							case NtripClientStatusMessage.ConnectionStatusEnum.Connected:
								this.CorrectionDataText2.Text = this.GetText(Resource.String.CONNECTED);
								this.CorrectionDataText2.SetTextColor(this.PosiColor);
								this.CorrectionDataText3.SetTextColor(this.PosiColor);
								break;
							case NtripClientStatusMessage.ConnectionStatusEnum.Unauthorized:
								this.CorrectionDataText2.Text = this.GetText(Resource.String.AUTH_ERROR);
								this.CorrectionDataText2.SetTextColor(this.NegaColor);
								this.CorrectionDataText3.SetTextColor(this.NegaColor);
								break;
							case NtripClientStatusMessage.ConnectionStatusEnum.ConnectionError:
								this.CorrectionDataText2.Text = this.GetText(Resource.String.WRONG_PLAN);
								this.CorrectionDataText2.SetTextColor(this.NegaColor);
								this.CorrectionDataText3.SetTextColor(this.NegaColor);
								break;
							case NtripClientStatusMessage.ConnectionStatusEnum.ConnectionTimeout:
								this.CorrectionDataText2.Text = "Connection timeout";
								this.CorrectionDataText2.SetTextColor(this.NegaColor);
								this.CorrectionDataText3.SetTextColor(this.NegaColor);
								break;
							default:
								this.CorrectionDataText2.Text = "---";
								this.CorrectionDataText2.SetTextColor(this.NegaColor);
								this.CorrectionDataText3.SetTextColor(this.NegaColor);
								break;
						}

						if (!isVeldatraServer)
						{
							// Outside server mode the host cell shows the device's host, a colon
							// and the port, or "---" for a null or empty host; CorrectionDataText3
							// mirrors it.
							this.Host2.Text = !string.IsNullOrEmpty(this.NaviService.AgriBusDevice.NtripClientStatus.Host) ? this.NaviService.AgriBusDevice.NtripClientStatus.Host + ":" + this.NaviService.AgriBusDevice.NtripClientStatus.Port.ToString() : "---";

							this.CorrectionDataText3.Text = !string.IsNullOrEmpty(this.NaviService.AgriBusDevice.NtripClientStatus.Host) ? this.NaviService.AgriBusDevice.NtripClientStatus.Host + ":" + this.NaviService.AgriBusDevice.NtripClientStatus.Port.ToString() : "---";
						}
						else
                        {
							this.Host2.Text = "Veldatra Server, Port: " + this.NaviService.AgriBusDevice.NtripClientStatus.Port.ToString();

                            this.CorrectionDataText3.Text = "Veldatra Server, Port: " + this.NaviService.AgriBusDevice.NtripClientStatus.Port.ToString();
                        }
					}
					else
					{
						// Resetting changes the device's NTRIP status object itself, not just the
						// display; the rows then show placeholders in red.
						this.NaviService.AgriBusDevice.NtripClientStatus.Reset();

                        this.InternetText2.Text = "---";
						this.InternetText2.SetTextColor(this.NegaColor);
						this.MountPointText2.Text = "";
						this.MountPointText2.SetTextColor(this.NegaColor);
						this.MountPointText3.Text = "---";
						this.MountPointText3.SetTextColor(this.NegaColor);
						this.CorrectionDataText2.Text = "---";
						this.CorrectionDataText2.SetTextColor(this.NegaColor);
						this.CorrectionDataText3.Text = "";
						this.CorrectionDataText3.SetTextColor(this.NegaColor);
					}
				}
			}
		}

		/// <summary>
		/// GMiniRSeries shows EspFirmwareVersionString; G2 shows it and NxpFirmwareVersionString
		/// separated by " / ", with "---" for a missing one. Other sources leave the text
		/// unchanged.
		/// </summary>
		private void SetFirmwareText()
		{
			if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
			{
                string version = (this.NaviService.AgriBusDevice.EspFirmwareVersionString ?? "---");
                this.Firmware2.Text = version;
			}
			else if (this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
            {
                string versionESP = (this.NaviService.AgriBusDevice.EspFirmwareVersionString ?? "---");
                string versionNXP = (this.NaviService.AgriBusDevice.NxpFirmwareVersionString ?? "---");
                this.Firmware2.Text = versionESP + " / " + versionNXP;
            }
		}

        /// <summary>
        /// Maps a source value to its display string resource; paired values such as BluetoothNmea
        /// and BluetoothSpp share one string, and a value not listed returns 0.
        /// </summary>
        public static int GetGnssSourceResId(int source)
        {
            int resId = 0;
            switch ((GnssSourceEnum)source)
            {
                case GnssSourceEnum.Gplus:
                    resId = Resource.String.AGBUS_G1G3_RTK;
                    break;

                case GnssSourceEnum.G2:
                    resId = Resource.String.AGBUS_G2_PARALLEL;
                    break;

                case GnssSourceEnum.AgBusG2Internal:
                    resId = Resource.String.AGBUS_G2_INTERNAL;
                    break;

                case GnssSourceEnum.GMiniRSeries:
                    resId = Resource.String.AGBUS_R1_INTERNAL;
                    break;

                case GnssSourceEnum.Internal:
                    resId = Resource.String.INTERNAL;
                    break;

                case GnssSourceEnum.BluetoothNmea:
                case GnssSourceEnum.BluetoothSpp:
                    resId = Resource.String.BLUETOOTH_NMEA;
                    break;

                case GnssSourceEnum.UsbNmea:
                case GnssSourceEnum.UsbSerial:
                    resId = Resource.String.USB_NMEA;
                    break;

                case GnssSourceEnum.TcpServer:
                    resId = Resource.String.AGBUS_TABLET;
                    break;

                case GnssSourceEnum.BluetoothNmeaAndGcm:
                    resId = Resource.String.NMEA_AND_GCM;
                    break;
            }

            return resId;
        }

		/// <summary>
		/// Runs on a background thread started from SetCorrectionDataStatus. When the session is
		/// not online it resets the code to 0 without a request; when online it sends a HEAD
		/// request to a fixed address and stores the status code.
		/// </summary>
		private void WebResponse()
		{
			if(this.NaviService.ConnectSession.NetworkStatus == NetworkStatusEnum.Online)
			{
				// Set before the request and cleared after it, so the lock covers the whole probe.
				this.WebResponseLock = true;

				string url = "https://www.google.com/";

				System.Net.HttpWebResponse webResponse = null;
				try
				{
					System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
					webRequest.Method = "HEAD";
					// GetResponse blocks this background thread until the server answers or the
					// request fails.
					webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();

					this.WebResponseCode = (int)webResponse.StatusCode;
				}
				catch
				{
					// Any failure stores 999. HttpWebRequest throws WebException for error
					// statuses, so those land here too and never show their own code.
					this.WebResponseCode = 999;
					Console.WriteLine("connection error");
				}
				finally
				{
					if(webResponse != null)
                    {
						// Closing the response releases its connection whether or not reading the
						// status succeeded.
						webResponse.Close();
                    }
				}

				// Cleared only on the online path, the only path that set it.
				this.WebResponseLock = false;
			}
			else
			{
				// A non-online session clears the code, so the Online text later starts without a
				// suffix until a new probe finishes.
				this.WebResponseCode = 0;
			}
		}
	}
}
