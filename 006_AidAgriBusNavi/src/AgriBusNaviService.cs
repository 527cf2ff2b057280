/*
 * Runs the navigation app's central service. The constructor builds storage, the network session,
 * the account manager, sounds, USB and Bluetooth objects. Init then prepares sensors, correction
 * and MQTT, and StartBackgroundTasks launches cancellable loops for guidance, status checks,
 * notifications, auto-steer commands, track-point publishing and replay. Position data reaches
 * per-source handlers in GnssStatusList from the NMEA listener or the replay log, and reaches
 * AgriBusDevice from USB, Bluetooth and TCP; SinglePositioningTask hands the selected source to
 * GuidanceController. Task records, reference lines and fields are saved through StorageManager
 * and FirestoreService as the vehicle moves.
 */
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.AgriBusCore;
using Aid.Utility;
using Android.Content;
using Android.OS;
using Android.Locations;
using AndroidX.Core.App;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DateTimeProxy = Aid.Utility.Common.DateTimeProxy;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// Plays the guidance-service, track-point-handler and Android location-listener roles in one
	/// object. The constructor stores itself in the static Instance, so the most recently
	/// constructed service is the one other code reaches.
	/// </summary>
	public class AgriBusNaviService : Java.Lang.Object,
		Guidance.IAgriBusNaviService, Guidance.ITrackPointHandler, Android.Locations.ILocationListener
	{
		// 操舵角方向しきい値
		public const double SteerAngleDiffThreshold = 5.0;
		// フィルタ定数
		public const double EstimatedSteerAngleLowPassRatio = 0.05;
		/// <summary>
		/// Besides being a filter ratio, this 0.1 is reused in AutoDriveSteerTask in two ways: as
		/// the smallest move between counted positions, and as the off-distance needed before
		/// centre auto-adjustment may run.
		/// </summary>
		public const double EstimatedSteerAngleFromGyroLowPassRatio = 0.1;

		public const string ActionUsbPermission = "com.example.AgriBusNavi.USB_PERMISSION";
		public const int RefMapAndTextureSize = 256;
		/// <summary>
		/// Period in milliseconds of the guidance, status-check and notification loops. The modulo
		/// counters in those loops therefore count passes of roughly this length.
		/// </summary>
		private const int DefaultWaitReplayRunningInterval = 1000;
		/// <summary>
		/// CheckHxgnAlarmStatus reacts to alarm bit 0x0004 only while the configured override
		/// threshold is below this value.
		/// </summary>
		private const double MinDistanceThresholdOfOnetask = 100.0;
		private const double MaxSteeringWheelAngleValue = 40.0;
		private const double MinSteeringWheelAngleValue = -40.0;
		/// <summary>
		/// Slot count of the track-point ring buffer. StartBackgroundTasks fills it with empty
		/// slots. One slot always stays unused so that full can be told from empty, so at most 99
		/// points wait to be published.
		/// </summary>
		private const int ConnectNowPointStackCount = 100;
		/// <summary>
		/// Default minimum gap, in TimerCountUtility.TimerCount units, between two runs of
		/// PositioningTask.
		/// </summary>
		public const ulong DefaultPositioningTaskInterval = 40;

		/// <summary>
		/// Pass counter and reference angle for centre auto-adjustment in AutoDriveSteerTask. A
		/// null angle means no reference has been taken yet.
		/// </summary>
		private int CenterAutoAdjustmentCounter = 0;
		private double? CenterAutoAdjustmentAngle = null;

		private Android.Locations.LocationManager _LocationManager;
		private TcpListener _TcpServerListener;
		/// <summary>
		/// The GGA choice made by the previous StartGnssCorrectionDataStreamClient call. A change
		/// in this choice makes the running correction client stop so that it is restarted.
		/// </summary>
		private bool _useInternalGgaMessagePrev = false;
		/// <summary>
		/// Counts passes that saw the external-power alarm bit. It is never reset, so the toast
		/// repeats on every fifth such pass.
		/// </summary>
		private uint HxgnWithoutExternalPowerSupplyCounter = 0;
		/// <summary>
		/// Counters for CheckAutoSteerGnssStatus; both are reset whenever auto steering is off.
		/// </summary>
		private uint CheckAutoSteerGnssStatusErrorCounter1 = 0;
		private uint CheckAutoSteerGnssStatusErrorCounter2 = 0;
		/// <summary>
		/// Counts consecutive passes in CheckModemStatus whose cellular signal value was out of
		/// range.
		/// </summary>
		private uint CheckModemStatusErrorCounter = 0;

		/// <summary>
		/// Order matters here. The database is opened before anything can add items. The
		/// network-status handler is attached before AccountManager is built. AgriBusDevice is
		/// created only after the Bluetooth adapter and SPP service exist. Sound loading runs on a
		/// thread-pool task, so SoundPool and the sound ids may still be unset right after
		/// construction.
		/// </summary>
		public AgriBusNaviService(AgriBusNaviApplication naviApplication)
		{
			Instance = this;
			this.NaviApplication = naviApplication;
			this.TextLocalizationTable = LocalizationTable.CreateFrom(NaviApplication.Resources, NaviApplication.PackageName);
			this.StorageManager = new StorageManager(NaviApplication, NaviApplication.FilesDir.AbsolutePath);
			// アイテムの追加・保存はデータベースに書くので、最初に開いておく（読み込みはプラン確定後）
			this.StorageManager.OpenDB();
			this.FilteredFieldList = this.StorageManager.FieldItemHandler.List.CreateFilteredList();
			this.StorageManager.StartLogging();

			// ConnectSessionの作成。
			this.ConnectSession = new AgriBusConnect.ConnectSession((Android.Content.Context)this.NaviApplication);
			// Each switch to Online clears the account cache, re-fetches remote config and applies
			// its maintenance flag. It then starts caching the access token without awaiting it
			// and reads MyPlan, whose value is discarded. Transitions to any other status do
			// nothing here.
			this.ConnectSession.NetworkStatusChanged += (_, _) =>
			{
				if (this.ConnectSession.NetworkStatus == AgriBusConnect.NetworkStatusEnum.Online)
				{
					NaviApplication.NaviService.AccountManager.ClearCache();

					// リモート設定をフェッチして適用
					NaviApplication.RemoteConfig.ReFetchAndActivate();
					var serverMaintenanceMode =
						NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.connect_server_maintenance);
					ConnectSession.SetConnectServerMaintenance(serverMaintenanceMode);

					// AccessTokenをキャッシュする。（ネットワーク接続が確立されたら行う。）
					_ = ConnectSession.SetAccessTokenCacheAsync();

					_ = NaviApplication.NaviService.AccountManager.MyPlan;
				}
			};
			this.AccountManager = new AccountManager(NaviApplication, this, this.ConnectSession);
			this.SetFirstLocation();

			this.EctManager.Init(NaviApplication);

			// SoundPoolを生成します。
			Task.Run(() =>
			{
				this.InitSoundPool();
			});

			// UsbDeviceを初期化する。
			this.InitUsbDevices();

			// Bluetoothアダプタを初期化する。
			this.InitBluetoothAdapter();

			// AgriBusDeviceを作成します。これはBluetooth受信データが先にくることがあるため、
			// Bluetoothアダプタの初期化後に作成する。
			this.AgriBusDevice = new AgriBusDevice(this);
			// The receive handler is hooked right away. ManageExternalDeviceConnection hooks it
			// again for the Bluetooth-based sources on every two-second pass.
			this.AgriBusDevice.HookBluetoothRxDataHandler();
		}

		/// <summary>
		/// Builds a pool of up to three simultaneous notification sounds and loads the alert,
		/// confirm-up and confirm-down clips. The returned ids are what SoundPoolPlay plays later.
		/// </summary>
		private void InitSoundPool()
		{
			var appContext = this.NaviApplication.ApplicationContext;
			var audioAttributes = new Android.Media.AudioAttributes.Builder()
				.SetUsage(Android.Media.AudioUsageKind.Notification)
				.SetContentType(Android.Media.AudioContentType.Sonification)
				.Build();

			this.SoundPool = new Android.Media.SoundPool.Builder()
				.SetAudioAttributes(audioAttributes)
				.SetMaxStreams(3)
				.Build();

			this.SoundAlert = this.SoundPool.Load(appContext, Resource.Raw.koolator143_short, 1);
			this.SoundConfirmUp = this.SoundPool.Load(appContext, Resource.Raw.koolator166_1_short, 1);
			this.SoundConfirmDown = this.SoundPool.Load(appContext, Resource.Raw.koolator145_short, 1);
		}

		/// <summary>
		/// The new FirestoreService is wired to the application's listeners and to the two handlers
		/// here before the lock on the session is released.
		/// </summary>
		public void FirestoreInitialSettings(AgriBusConnect.ConnectSession connectSession)
		{
			// The new FirestoreService's start waits on the session until its events have their
			// handlers, so that a quick start does not announce its readiness to no one.
			lock (connectSession)
			{
				this.FirestoreService = new FirestoreService(connectSession, NaviApplication.AndroidID);
				NaviApplication.SetFirestoreServiceEventListeners();
				this.FirestoreService.ReadyToAccessFirestoreEventHandler += this.ReadyToAccessFirestoreEventHandler;

				//ユーザー番号が変更になった際は、設定値を再読込する
				this.FirestoreService.NeedReloadAfterFirebaseSignInEventHandler += this.NeedReloadAfterFirebaseSignInEventHandler;
			}
		}

		/// <summary>
		/// Runs after a sign-in that changed the user. In the background it refreshes the followed
		/// users' session ids and only then reloads the periodical task record groups of the last
		/// 48 hours, so the reload sees the new sessions.
		/// </summary>
		private void NeedReloadAfterFirebaseSignInEventHandler(object sender, EventArgs e)
		{
			Task.Run(async () =>
			{
				// ユーザー番号が変更になった際は、現在のフォロー設定からセッションを再取得する
				await this.FirestoreService.GetFollowUsersSessionIds(ConnectSession.CurrentUsername);

				var dateFrom = DateTime.Now.AddHours(-48);
				this.FirestoreService.LoadAndCachePeriodicalTaskRecordGroup(dateFrom, DateTime.Now, "v1", false);
			});
		}

		/// <summary>
		/// Detaches itself first, so settings initialisation runs only for the first ready event.
		/// Migration runs in two cases: the device has not yet migrated and was installed before
		/// version code 342, or the remote-config retry list holds the current session id. Because
		/// &amp;&amp; binds tighter than ||, a listed session migrates again even when already
		/// migrated. FinishedInitSettings is raised after CreateInitialSettingIfNeed, once
		/// migration, if any, has finished.
		/// </summary>
		private async void ReadyToAccessFirestoreEventHandler(object sender, EventArgs e)
		{
			this.FirestoreService.ReadyToAccessFirestoreEventHandler -= this.ReadyToAccessFirestoreEventHandler;

			// AgriBusNaviFirestoreSettingsのインスタンス化
			this.NaviSettings = new AgriBusNaviFirestoreSettings(this.FirestoreService, NaviApplication.VersionCode);

			// 移行の要否を判定しつつサーバーからの初期設定を実施
			var migratedPrefs = NaviApplication.CampaignController.IsMigratedToPrefsV3;
			var installedBeforeArrangementUpdate = NaviApplication.CampaignController.InstalledVersionCode < 342;
			// A null deserialisation result counts as the session not being listed.
			var retrySids = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(NaviApplication.RemoteConfig.GetString(RemoteConfigSettings.ConfigKeys.prefs_migration_retry_sids))
				?.Contains(this.FirestoreService.CurrentSessionId) ?? false;
			var retry = !migratedPrefs && installedBeforeArrangementUpdate || retrySids;
			if (retry)
			{
				await this.MigrateNaviSettingsToPrefsV3();
				NaviApplication.CampaignController.SetMigratedToPrefsV3(true);
			}
			NaviSettings.CreateInitialSettingIfNeed(this.FirestoreService.SessionIds, false);

			// サーバーからの初期設定ができたらイベントハンドラーで通知する
			this.FinishedInitSettings.Invoke(this, new FinishedLoadFirestoreSettingsEventArgs());
		}
		public event EventHandler<FinishedLoadFirestoreSettingsEventArgs> FinishedInitSettings;
		private void UnSubscribeFirebaseEvent()
		{
			this.FirestoreService.NeedReloadAfterFirebaseSignInEventHandler -= this.NeedReloadAfterFirebaseSignInEventHandler;
		}

		public string GetConnectUsername()
		{
			return ConnectSession.CurrentUsername;
		}

		/// <summary>
		/// Races the loading of all settings against a 120-second delay. On timeout the error is
		/// reported and SetCurrentSettings is skipped, while the load that is still running is left
		/// to finish on its own. The caller marks migration as done in both cases.
		/// </summary>
		public async Task MigrateNaviSettingsToPrefsV3()
		{
			// 指定時間で打ち切る。
			var timeoutTask = Task.Delay(120000);
			if (await Task.WhenAny(
				this.NaviSettings.LoadAllFireSettings(this.FirestoreService.SessionIds, false),
				timeoutTask) == timeoutTask)
			{
				Crashes.TrackError(new TimeoutException("[MIGRATION V3] LoadAllSettingsTimedOut"));
				Android.Util.Log.Debug("____", "[Timed Out] LoadAllSettingsTimedOut");
			}
			else
			{
				await NaviSettings.SetCurrentSettings();
			}
		}

		// プランに応じて有料機能を利用できないようにします
		public void OptOutPaidFunctions()
		{
			// The plan checks rely on PlanEnum order. Every plan at or below Normal loses the
			// basic-setting extras and section control. Every plan at or below Free_AutoSync also
			// has a GNSS source in the UsbSerial..Tcp value range, or Efix, switched to Internal.
			// Nothing happens until NaviSettings exists.
			if (this.NaviSettings == null)
				return;

			if (this.AccountManager.MyPlan <= AgriBusConnect.PlanEnum.Normal)
			{
				NaviSettings.BasicSettings.DefaultRefLineType = RefLineItem.RefLineTypeEnum.Straight;
				NaviSettings.BasicSettings.StraightAheadMarkerType = NaviFormActivity.StraightAheadMarkerTypeEnum.None;
				NaviSettings.BasicSettings.HeadsetHookButtonUsage = AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None;
				NaviSettings.BasicSettings.AgriBusNowEnabled = false;
				NaviSettings.BasicSettings.VehicleSymbolZoomRatio = 1.0;
				NaviSettings.BasicSettings.VehicleSymbolAlphaRatio = 255.0;
				NaviSettings.BasicSettings.SpecificPointZoomRatio = 1.0;
				NaviSettings.BasicSettings.SpecificPointAlphaRatio = 255.0;
			}

			if (this.AccountManager.MyPlan <= AgriBusConnect.PlanEnum.Normal)
			{
				if (this.NaviSettings.CurrentImplementSetting != null)
					NaviSettings.CurrentImplementSetting.UseSectionControl = false;
			}

			if (this.AccountManager.MyPlan <= AgriBusConnect.PlanEnum.Free_AutoSync)
			{
				if (this.NaviSettings.CurrentGnssSetting != null)
				{
					var gnssSource = this.NaviSettings.CurrentGnssSetting.GnssSource;
					if ((GnssSourceEnum.UsbSerial <= gnssSource && gnssSource <= GnssSourceEnum.Tcp)
						|| gnssSource == GnssSourceEnum.Efix)
					{
						NaviSettings.CurrentGnssSetting.GnssSource = GnssSourceEnum.Internal;
					}
				}
			}
		}

		/// <summary>
		/// Runs the per-session setup in this order: cached task documents for drawing, clearing
		/// the reference line, sensor handlers, the correction client, the image manager, then
		/// MQTT. GuidanceController and NaviSettings must already be set, because InitMqttClient
		/// reads both.
		/// </summary>
		public void Init()
		{
			this.PreparationForDrawingTaskRecords();
			this.GuidanceController?.AutoDriveModule?.ClearRefLine();
			this.InitNavigationSensor();
			this.InitGnssCorrectionDataStreamClient();
			this.InitSpaceAgriFieldImageManager();
			this.InitMqttClient();
		}

		/// <summary>
		/// The USB manager is created only once, so repeated calls do not attach the attach and
		/// detach handlers twice.
		/// </summary>
		public void InitUsbDevices()
		{
			if (this.UsbSerialDeviceManager == null)
			{
				this.UsbSerialDeviceManager = new Aid.UsbSerial.UsbSerialDeviceManager(this.NaviApplication, ActionUsbPermission, true);
				this.UsbSerialDeviceManager.DeviceAttached += this.UsbSerialDeviceManager_DeviceAttached;
				this.UsbSerialDeviceManager.DeviceDetached += this.UsbSerialDeviceManager_DeviceDetached;
			}
		}

		/// <summary>
		/// API level 31 and later gets the adapter from BluetoothManager; older levels use the
		/// static DefaultAdapter. The SPP handler and service are each created only once.
		/// </summary>
		public void InitBluetoothAdapter()
		{
			if ((int)Android.OS.Build.VERSION.SdkInt < 31)
			{
				this.BluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
			}
			else
			{
				var bluetoothManager = (Android.Bluetooth.BluetoothManager)this.NaviApplication.GetSystemService(Context.BluetoothService);
				this.BluetoothAdapter = bluetoothManager.Adapter;
			}

			if (this.BluetoothSppHandler == null)
				this.BluetoothSppHandler = new BluetoothSppHandler(this, this.NaviApplication);

			if (this.BluetoothSppService == null)
				this.BluetoothSppService = new Bluetooth.Classic.SPP.BluetoothSppService(this.BluetoothSppHandler);
		}

		/// <summary>
		/// Picks two things from the cached task documents: those that ended within 48 hours of
		/// DateTimeProxy.Now (which during replay may be playback time), and the document of the
		/// group being restarted. The restarting group is then taken out of the 48-hour list, so it
		/// is drawn only once. Without a FirestoreService both results are null.
		/// </summary>
		private void PreparationForDrawingTaskRecords()
		{
			this.AddedTaskRecords = new List<TaskRecordItem>();

			// 過去48時間のタスク
			var timeSpan48Hours = new TimeSpan(48, 0, 0);
			this.Past48RootTaskDocuments = this.FirestoreService?.CachedTaskRecordItemDocuments?
				.Where(documents => DateTimeProxy.Now - documents.EndDatetime < timeSpan48Hours)
				.Distinct()
				.ToList();

			this.RestartingRootTaskDocument = this.FirestoreService?.CachedTaskRecordItemDocuments?
				.Where(documents => documents.PropsDocumentId == this.RestartingTaskGroupDocumentId)
				.FirstOrDefault();

			if (this.Past48RootTaskDocuments?.Count > 0 && this.RestartingRootTaskDocument != null)
			{
				var contains = this.Past48RootTaskDocuments?
					.Select(item => item.PropsDocumentId)
					.Contains(this.RestartingRootTaskDocument?.PropsDocumentId);
				if (contains == true)
				{
					this.Past48RootTaskDocuments?.Remove(this.RestartingRootTaskDocument);
				}
			}
		}

		public AgriBusNaviFirestoreSettings NaviSettings { get; private set; }

		public AccountManager AccountManager { get; private set; }
		public StorageManager StorageManager { get; set; }
		public Guidance.GuidanceController GuidanceController { get; set; }
		public Guidance.TurnGuidanceController TurnGuidanceController { get; set; }

		public AgriBusDevice AgriBusDevice { get; set; }
		public FirestoreService FirestoreService { get; private set; }

		/// <summary>
		/// シングルトンのインスタンスを保持するプロパティ
		/// </summary>
		public static AgriBusNaviService Instance { get; private set; }
		private AgriBusNaviApplication NaviApplication { get; set; }
		private bool ReferenceFlag { get; set; }

		/// <summary>
		/// True between Start and Stop. AddTaskRecord and UpdateTaskRecording do nothing while it
		/// is false.
		/// </summary>
		public bool IsRunning
		{
			get { return this.ReferenceFlag; }
		}
		public bool IsAllowedToApplyRefLineAutomatic
		{
			get
			{
				// 自動ガイダンス中は自動でAB２点の参照線をセットすることはできない
				if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
					return false;

				// プランによっては自動でAB２点の参照線をセットできない
				var myPlan = this.AccountManager.MyPlan;
				if (myPlan <= AgriBusConnect.PlanEnum.Normal)
					return false;

				// 参照線がセットされていたら自動で変更（ABロングタップで参照線をセットする）できない
				if (this.CurrentRefLine != null)
					return false;

				return true;
			}
		}

		public GeoInfoItemList<FieldItem>.FilteredList FilteredFieldList { get; private set; }

		public TaskRecordItem CurrentTaskRecord { get; set; }
		public TaskRecordItem LastTaskRecord { get; set; }
		public GeoInfoModule CurrentField { get; set; }
		public GeoInfoModule LastField { get; set; }

		/// <summary>
		/// Reads through GuidanceController, so it throws while GuidanceController is null.
		/// </summary>
		public RefLineItem CurrentRefLine { get => GuidanceController.AutoDriveModule.RefLine; }
		public List<TaskRecordItem> AddedTaskRecords { get; set; }
		public List<FirestoreService.TaskRecordItemDocuments> Past48RootTaskDocuments { get; set; }
		public GridPointsItem CurrentGridPoints { get; set; }
		public DateTime GuidanceStartedTime { get; set; }

		public FirestoreService.TaskRecordItemDocuments RestartingRootTaskDocument { get; set; }

		public LocalizationTable TextLocalizationTable { get; private set; }

		public Aid.GeoInfo.View.ModuleMapViewBufferController MapViewController { get; set; }

		public bool ReplayRunning { get; private set; }

		private long LastReplayUpdatedTime { get; set; }

		private Maps.FieldImageManager FieldImageManager { get; } = new Maps.FieldImageManager();

		private Maps.SpaceAgriFieldImageManager SpaceAgriFieldImageManager { get; } = new Maps.SpaceAgriFieldImageManager();

		/// <summary>
		/// Chooses the image manager by IsSpaceAgriUser, which InitSpaceAgriFieldImageManager sets.
		/// Until then it is false and the plain manager is used.
		/// </summary>
		public AidGeoInfoView.FieldImage.IFieldImageHandler FieldImageHandler =>
			this.IsSpaceAgriUser ? this.SpaceAgriFieldImageManager : this.FieldImageManager;

		/// <summary>
		/// Fetches the last known location in the background, converts it to UTM with altitude 0
		/// and hands it to the current image handler. If no location is known, FirstLocation stays
		/// UtmPoint.Zero.
		/// </summary>
		public void SetFirstLocation()
		{
			Task.Run(async () =>
			{
				await GoogleMapController.GetLastKnownLocationAsync();
				if (GoogleMapController.LastKnownLocation != null)
				{
					var p = new LatLonPoint(
						GoogleMapController.LastKnownLocation.Latitude,
						GoogleMapController.LastKnownLocation.Longitude, 0.0);

					this.FirstLocation = p.ToUtmPoint();
					this.FieldImageHandler.NewPoint(this.FirstLocation);
				}
			});
		}

		public Android.Media.SoundPool SoundPool { get; set; }
		public int SoundAlert { get; set; }
		public int SoundConfirmUp { get; set; }
		public int SoundConfirmDown { get; set; }

		/// <summary>
		/// When true, UpdateTaskRecording starts a new task record after an implement or section
		/// setting changes.
		/// </summary>
		public bool CheckSettingsUpdate { get; set; } = true;

		public UtmPoint FirstLocation { get; private set; } = UtmPoint.Zero;

		public bool FieldRegistrationMode { get; set; }

		public FieldItem FieldRegistrationModeFieldItem { get; set; }

		public bool IsNoticedAutoDriveSafeUse { get; set; }

		public bool IsDismissedAutoDriveSafeUse { get; set; }

		public bool EnableSatelliteInfoUpdate { get; set; }

		/// <summary>
		/// One filter smooths the commanded steer angle, the other the angle estimated from the
		/// gyro. Their ratios are set at the start of DoAutoDriveTasks.
		/// </summary>
		public LowPassFilter EstimatedSteerAngleLowPass { get; } = new LowPassFilter();
		public LowPassFilter EstimatedSteerAngleFromGyroLowPass { get; } = new LowPassFilter();

		public EctManager EctManager { get; } = new EctManager();

		/// <summary>
		/// Lock guarding the task-record state inside UpdateTaskRecording.
		/// </summary>
		private object CurrentTaskRecordHandlerSyncRoot { get; set; } = new object();

		/// <summary>
		/// An empty value means no task group is being resumed. UpdateTaskRecording puts its first
		/// record in the same group only when this is set.
		/// </summary>
		public string RestartingTaskGroupDocumentId { get; set; } = string.Empty;

		public string RestartingRefLineDocumentId { get; set; } = string.Empty;

		/// <summary> 測位タスクの実行間隔 </summary>
		public ulong PositioningTaskInterval { get; set; } = DefaultPositioningTaskInterval;

		/// <summary>
		/// Copy of the selected handler's corrected GNSS properties. PositioningTask refreshes it,
		/// and the status checks, the notification and the auto-steer code read it.
		/// </summary>
		public Aid.Navigation.GnssProperties CurrentGnssStatus { get; } = new Aid.Navigation.GnssProperties();

		/// <summary>
		/// The last importance ForegroundProcessHangUp saw for this app's own process.
		/// </summary>
		public Android.App.Importance ProcessImportance { get; private set; } = Android.App.Importance.Foreground;

		/// <summary>
		/// Tab separator that splits replay log lines into fields.
		/// </summary>
		private char[] SplitChar { get; } = new char[] { '\t' };

		/// <summary>
		/// Module keys that LoadDemoModule imports as demo fields; only membership in the list is
		/// tested.
		/// </summary>
		private List<string> DemoModuleKeyList { get; set; } = new List<string>
		{
			"付属農場#西１区(1)#1 (1) (2)",
			"付属農場#西１区(2)#1 (1) (2)",
			"地図情報モジュール (69) (3)",
			"地図情報モジュール (69) (3)",
			"地図情報モジュール (70) (3)",
			"地図情報モジュール (68) (1) (3)",
			"地図情報モジュール (76) (1) (3)",
			"地図情報モジュール (71) (1) (4)",
			"付属農場#東１区(1)#1 (1) (1) (1)",
			"付属農場#東１区(2)#1 (1) (1) (1)",
			"地図情報モジュール (91)",
			"地図情報モジュール (92)",
			"地図情報モジュール (93)",
			"地図情報モジュール (94)",
			"地図情報モジュール (95)",
			"地図情報モジュール (96)",
			"ほ場#15#1 (1) (1) (1)",
			"ほ場#16#1 (1) (1) (1)",
			"穀物情報モジュール (4) (1) (1) (1)"
		};

		private List<string> DemoOverlayModuleKeyList { get; set; } = new List<string>
		{
			"穀物情報モジュール (4) (1) (1) (1)"
		};

		/// <summary>
		/// Holds one handler per GnssSourceEnum value, indexed by the value cast to int, so the
		/// enum values must lie within 0..count-1. InitNavigationSensor fills it; it is empty
		/// before Init.
		/// </summary>
		public List<IPositionAndAttitudeHandler> GnssStatusList { get; private set; } = new List<IPositionAndAttitudeHandler>();

		private Aid.AgriBusConnect.MQTTPublisher MqttPublisher { get; } = new Aid.AgriBusConnect.MQTTPublisher();

		/// <summary>
		/// Ring buffer of reusable slots: NowTasks reads it and OnAppendTrackPoint writes it. It
		/// holds no slots until StartBackgroundTasks adds them, and OnAppendTrackPoint needs them
		/// to exist.
		/// </summary>
		private List<ConnectNowStackedPoint> ConnectNowPointStack { get; } = new List<ConnectNowStackedPoint>(ConnectNowPointStackCount);

		/// <summary>
		/// Decided by InitMqttClient. NowTasks checks it only once, when it starts.
		/// </summary>
		private bool MqttPublish { get; set; }

		/// <summary>
		/// A user qualifies when signed in and listed in the remote-config now_users array, or when
		/// on the Demo plan. Demo replay always turns publishing off. The service registers itself
		/// as track-point handler only when the MQTT config initialises, so only then is
		/// OnAppendTrackPoint called; a failure leaves publishing off. Each call creates a new
		/// random publisher id.
		/// </summary>
		private void InitMqttClient()
		{
			// 呼ばれるたびにその時のユーザーで決め直す。発信しない時は軌跡点を溜めない。
			MqttPublish = false;
			this.GuidanceController.TaskRecorderModule.TrackPointHandler = null;
			var nowUsers =
				Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(
					NaviApplication.RemoteConfig.GetString(
						RemoteConfigSettings.ConfigKeys.now_users));

			var username = ConnectSession.CurrentUsername;

			if (ConnectSession.IsSignedIn && nowUsers != null && nowUsers.Contains(username))
			{
				MqttPublish = true;
			}

			if (this.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Demo)
			{
				MqttPublish = true;
			}

			// デモ中の発信継続はさせない。
			if (IsInDemoMode)
			{
				MqttPublish = false;
			}

			if (MqttPublish)
			{
				try
				{
					String publisherId = Guid.NewGuid().ToString();
					Aid.AgriBusConnect.MQTTConfig.Init(Aid.AgriBusConnect.MQTTConfig.Environment.Production, ConnectSession, publisherId);
					this.GuidanceController.TaskRecorderModule.TrackPointHandler = this;
					Android.Util.Log.Info("____Mqtt", "Publish enabled.");
				}
				catch (Exception ex)
				{
					Android.Util.Log.Info("____Mqtt Init Failed", ex.Message);
					MqttPublish = false;
				}
			}
		}

		/// <summary>
		/// Only plans above Normal are evaluated. A user who is signed in and listed in
		/// remote-config space_agri_users gets the other image manager initialised. For lower plans
		/// IsSpaceAgriUser keeps its previous value.
		/// </summary>
		private void InitSpaceAgriFieldImageManager()
		{
			if (this.AccountManager.MyPlan > AgriBusConnect.PlanEnum.Normal)
			{
				var spaceAgriUsers =
					Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(
						NaviApplication.RemoteConfig.GetString(
							RemoteConfigSettings.ConfigKeys.space_agri_users));

				var username = ConnectSession.CurrentUsername;

				if (ConnectSession.IsSignedIn && spaceAgriUsers != null && spaceAgriUsers.Contains(username))
				{
					this.IsSpaceAgriUser = true;
					this.SpaceAgriFieldImageManager.Init();
					return;
				}

				this.IsSpaceAgriUser = false;
			}
		}

		/// <summary>
		/// Writes into the slot at the write cursor and advances the cursor modulo the slot count.
		/// When the write cursor catches up with the read cursor, the oldest unread point is
		/// dropped by advancing the read cursor, so equal cursors always mean empty. Example with
		/// 100 slots and read at 0: the 99th write moves write to 99; the 100th moves write to 0
		/// and read to 1, leaving 99 unread points.
		/// </summary>
		public void OnAppendTrackPoint(object sender, Guidance.TrackPointAddedEventArgs e)
		{
			this.ConnectNowPointStack[this.ConnectNowPointStackWriteCursor].OverWriteWith(sender, e);
			this.ConnectNowPointStackWriteCursor =
				(this.ConnectNowPointStackWriteCursor + 1) % this.ConnectNowPointStack.Count;

			if (this.ConnectNowPointStackWriteCursor == this.ConnectNowPointStackReadCursor)
			{
				this.ConnectNowPointStackReadCursor =
					(this.ConnectNowPointStackReadCursor + 1) % this.ConnectNowPointStack.Count;
			}
		}

		private int ConnectNowPointStackReadCursor { get; set; }
		private int ConnectNowPointStackWriteCursor { get; set; }

		/// <summary>
		/// A reusable slot: OverWriteWith replaces all five values in place instead of allocating a
		/// new object per point.
		/// </summary>
		public class ConnectNowStackedPoint
		{
			public Guidance.TaskControllerModule TaskControllerModule { get; set; }
			public GeoInfoModule TrackModule { get; set; }
			public GeoInfoModule FieldModule { get; set; }
			public GeoPoint Point { get; set; }
			public NumericAttributeElement AttributeElements { get; set; }
			/// <summary>
			/// The sender must be a TaskControllerModule, otherwise the cast throws. The track and
			/// field modules are read from it at the moment the point is added.
			/// </summary>
			public void OverWriteWith(object sender, Guidance.TrackPointAddedEventArgs e)
			{
				this.TaskControllerModule = (Guidance.TaskControllerModule)sender;
				this.TrackModule = this.TaskControllerModule.TrackModule;
				this.FieldModule = this.TaskControllerModule.FieldModule;
				this.Point = e.Point;
				this.AttributeElements = e.AttributeElements;
			}
		}

		/// <summary>
		/// Raised by UpdateTaskRecording when the field under the vehicle changes. OldField is null
		/// when entering from outside any field, and NewField is null when leaving.
		/// </summary>
		public class FieldChangingEventArgs : EventArgs
		{
			public GeoInfoModule OldField { get; private set; }
			public GeoInfoModule NewField { get; private set; }
			public EnterLeaveEnum EnterLeave { get; private set; }

			public FieldChangingEventArgs(GeoInfoModule oldField, GeoInfoModule newField, EnterLeaveEnum enterLeave)
			{
				this.OldField = oldField;
				this.NewField = newField;
				this.EnterLeave = enterLeave;
			}

			public enum EnterLeaveEnum
			{
				Enter = 0,
				Leave = 1,
			}
		}

		/// <summary>
		/// Builds and publishes one JSON message; nothing is sent while the MQTT config does not
		/// report OK. Progress is worked area over the absolute field area, in percent: 2500 worked
		/// in a field of area 10000 gives 25. A zero field area or no current record gives 0. Needs
		/// NaviSettings and AgriBusDevice, and copies the attribute info into a new list.
		/// </summary>
		private void PublishPoint(ConnectNowStackedPoint p)
		{
			if (!AgriBusConnect.MQTTConfig.Instance.IsOk())
				return;

			var isSignedIn = ConnectSession.IsSignedIn;
			var username = isSignedIn ? ConnectSession.CurrentUsername : "anonymous";
			var deviceId = ConnectSession.DeviceId;
			var gnssSource = (int)this.NaviSettings.CurrentGnssSetting.GnssSource;
			var autoDriveSteerType = (int)this.AgriBusDevice.AutoDriveSteerType;

			var trackModuleKey = string.Empty;
			if (p.TrackModule != null) { trackModuleKey = p.TrackModule.Key; }

			var fieldModuleKey = string.Empty;
			if (p.FieldModule != null) { fieldModuleKey = p.FieldModule.Key; }

			var taskProgressRatio = 0.0;
			if (this.CurrentTaskRecord != null)
			{
				var workedArea = this.CurrentTaskRecord.WorkedArea;
				var fieldArea = Math.Abs(this.CurrentTaskRecord.FieldArea);
				if (0 < fieldArea)
				{
					taskProgressRatio = workedArea / fieldArea * 100;
				}
			}

			var patternNumInfoDic = new List<KeyValuePair<string, NumericAttributeInfo>>(p.TaskControllerModule.TrackPointAttributeInfo);
			var patternNumElement = p.AttributeElements;
			var message = new AgriBusConnect.MQTTJson.GeoPointJson(
				isSignedIn, username, deviceId, this.NaviApplication.Locale,
				gnssSource, autoDriveSteerType, trackModuleKey, fieldModuleKey, patternNumInfoDic, patternNumElement,
				p.Point, taskProgressRatio);

			this.MqttPublisher.Publish(message);
		}

		/// <summary>
		/// Only marks the service as running; the loops start in StartBackgroundTasks.
		/// </summary>
		public void Start()
		{
			this.ReferenceFlag = true;
		}

		// Task一覧
		private List<Task> _backgroundTasksList = new List<Task>();
		/// <summary>
		/// One source shared by all loops. Stop cancels it, and the next start resets or replaces
		/// it.
		/// </summary>
		private CancellationTokenSource _backgroundTasksCts = new CancellationTokenSource();
		private readonly object _backgroundTasksLock = new object(); // スレッドセーフ用ロックオブジェクト

		/// <summary>
		/// タスクを開始する
		/// </summary>
		public void StartBackgroundTasks()
		{
			// Starts the loops only when none are held, so repeated calls do nothing. A cancelled
			// CancellationTokenSource cannot be reset, so TryReset fails after a stop and a new
			// source is made. Each async method runs synchronously up to its first await, while
			// still inside the lock. The replay loop is added only when StartCoachMode is set.
			// Exceptions, for example from a null NaviSettings, are swallowed and leave any loops
			// already added running.
			try
			{
				// スレッドセーフで実行
				lock (_backgroundTasksLock)
				{
					if (_backgroundTasksList.Count == 0)
					{
						// Ctsを再利用する
						var isReset = _backgroundTasksCts.TryReset();
						if (!isReset)
						{
							// 再利用できない場合は再作成する
							_backgroundTasksCts.Dispose();
							_backgroundTasksCts = new CancellationTokenSource();
						}

						var cancellationToken = _backgroundTasksCts.Token;

						// 追加して開始
						_backgroundTasksList.Add(GuidanceTasks(cancellationToken));

						// Adds the empty ring-buffer slots before NowTasks starts reading them.
						for (var i = 0; i < ConnectNowPointStackCount; i++)
						{
							this.ConnectNowPointStack.Add(new ConnectNowStackedPoint());
						}
						_backgroundTasksList.Add(NowTasks(cancellationToken));

						if (NaviSettings.StartCoachMode)
							_backgroundTasksList.Add(DoReplayTask(cancellationToken));

						_backgroundTasksList.Add(DoAutoDriveTasks(cancellationToken));
						_backgroundTasksList.Add(CheckStatusTasks(cancellationToken));
						_backgroundTasksList.Add(UpdateNotificationTasks(cancellationToken));
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// タスク（開始されている場合）を停止する。停止を完了するまで待機する。
		/// </summary>
		private void StopBackgroundTasks()
		{
			// Cancels all loops and blocks the caller until every loop has returned, then disposes
			// and forgets them. The loops catch their own cancellation, so they normally end
			// without faulting. It must not be called from inside one of the loops, because it
			// would then wait on itself.
			try
			{
				// スレッドセーフで実行
				lock (_backgroundTasksLock)
				{
					if (_backgroundTasksList.Count > 0)
					{
						// ループを停止
						_backgroundTasksCts.Cancel();

						// 完了するまで待機
						Task.WaitAll(_backgroundTasksList.ToArray());

						// 保持しているTaskを破棄
						foreach (var task in _backgroundTasksList)
						{
							task.Dispose();
						}

						// リセット
						_backgroundTasksList.Clear();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clears the running flag before stopping the loops, so record updates stop first. Blocks
		/// until the loops end.
		/// </summary>
		public void Stop()
		{
			this.ReferenceFlag = false;

			// タスク停止
			this.StopBackgroundTasks();
		}

		/// <summary>
		/// Process Importanceを取得する際に例外発生したらその例外を返す
		/// </summary>
		/// <returns></returns>
		private System.Exception ForegroundProcessHangUp()
		{
			// Records this process's importance. Any exception thrown while querying the activity
			// manager is returned instead of thrown, and GuidanceTasks treats a non-null result as
			// a reason to kill the process.
			try
			{
				// 前面で動いているアプリのProcess Importanceを取得
				var activityManager = (Android.App.ActivityManager)this.NaviApplication.GetSystemService(Context.ActivityService);
				var runningAppProcesses = activityManager.RunningAppProcesses;
				foreach (var info in runningAppProcesses)
				{
					if (info.ProcessName == this.NaviApplication.PackageName)
						this.ProcessImportance = info.Importance;
				}
			}
			catch (System.Exception e)
			{
				Android.Util.Log.Debug("____ForeGround Process Exception", e.Message);
				return e;
			}
			return null;
		}

		/// <summary>
		/// Stops the loops and unbinds from the form activity. It stops the foreground service
		/// unless the error is OutOfMemoryException, then finishes both activities and kills its
		/// own process. Nothing after KillProcess runs.
		/// </summary>
		private void Kill(System.Exception e)
		{
			// ActivityManagerの操作は時として時間がかかるため、Killを開始するときにStop()でタスクを停止させる
			Stop();

			// NaviFormActivityのサービスから切断
			this.NaviApplication.NaviFormActivity.UnbindService(this.NaviApplication.NaviFormActivity);
			if (e is System.OutOfMemoryException)
			{
				Android.Util.Log.Debug("____", "OOM");
			}
			else
			{
				this.NaviApplication.NaviFormActivity.StopService(new Intent(this.NaviApplication.NaviFormActivity, typeof(AgriBusNaviForegroundService)));
			}

			// NaviFormActivity, HomeActivityを終了させる
			this.NaviApplication.NaviFormActivity?.Finish();
			this.NaviApplication.HomeActivity?.Finish();

			// プロセスをKillさせる
			Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
		}

		/// <summary>
		/// Stops every data source the service may have opened: replay, location updates, USB, the
		/// correction client, Bluetooth, the TCP server and the internal IMU.
		/// </summary>
		public void StopNavigationServices()
		{
			StopReplayLogData();
			this.StopLocationUpdate();
			this.StopUsbSerial();
			this.StopGnssCorrectionDataStreamClient();
			this.StopBluetoothSpp();
			this.StopTcpServer();
			this.StopInternalImuManager();
		}

		/// <summary>
		/// Copies the implement module's running totals and its current values into the record
		/// items. Does nothing if NaviRecordItems is null.
		/// </summary>
		public void SaveAreaAndDistanceToFire()
		{
			if (NaviSettings.NaviRecordItems != null)
			{
				NaviSettings.NaviRecordItems.TotalWorkedArea = GuidanceController.ImplementModule.TotalWorkedArea;
				NaviSettings.NaviRecordItems.TotalDistance = GuidanceController.ImplementModule.TotalDistance;
				NaviSettings.NaviRecordItems.TotalOverlappedArea = GuidanceController.ImplementModule.TotalOverlappedArea;

				NaviSettings.NaviRecordItems.WorkedArea = GuidanceController.ImplementModule.WorkedArea;
				NaviSettings.NaviRecordItems.Distance = GuidanceController.ImplementModule.Distance;
				NaviSettings.NaviRecordItems.OverlappedArea = GuidanceController.ImplementModule.OverlappedArea;
			}
		}

		public string GetResourceString(int id)
		{
			return this.NaviApplication.Resources.GetString(id);
		}

		/// <summary>
		/// 画面の部品から使うスレッドプール
		/// </summary>
		public Amib.Threading.SmartThreadPool ThreadPool { get; } = new Amib.Threading.SmartThreadPool();

		public void SendSnackBarMessage(string msg, Android.Views.View view)
		{
			Google.Android.Material.Snackbar.Snackbar.Make(view, msg, Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
		}

		private Android.Widget.Toast ShownToast { get; set; }

		/// <summary>
		/// Needs a live activity: the form activity is preferred, then the home activity; with
		/// neither, the message is dropped. The previous toast is cancelled on the UI thread, so a
		/// new message replaces the old one instead of queuing behind it.
		/// </summary>
		public void ShowToastMsg(string msg)
		{
			Android.App.Activity acticity = null;
			if (NaviApplication.NaviFormActivity != null)
				acticity = NaviApplication.NaviFormActivity;
			else if (NaviApplication.HomeActivity != null)
				acticity = NaviApplication.HomeActivity;
			else
				return;

			// これがないとThread Crashになる
			acticity.RunOnUiThread(() =>
			{
				ShownToast?.Cancel();
				ShownToast = Android.Widget.Toast.MakeText(acticity, msg, Android.Widget.ToastLength.Long);
				ShownToast.Show();
			});
		}

		/// <summary>
		/// Replaces the current reference line. The field comes from the argument, otherwise from
		/// CurrentField; its document path is looked up in the cached field documents and left null
		/// if not found. During replay the line is marked as demo and added with false. Otherwise
		/// it is added with true only when its direction differs from the line saved last, so a
		/// just-saved line is not added twice. With abAuto the line is also pushed to the server.
		/// </summary>
		public void OnRefLineCreated(RefLineItem refLine, GeoInfoModule field = null, bool abAuto = false)
		{
			if (refLine == null)
				throw new ArgumentNullException();

			if (GuidanceController.AutoDriveModule.RefLine != null)
				GuidanceController.AutoDriveModule.ClearRefLine();

			if (field != null)
			{
				refLine.FieldItemKey = field.Key;
				refLine.FieldName = field.Name;
			}
			else if (this.CurrentField != null)
			{
				refLine.FieldItemKey = this.CurrentField.Key;
				refLine.FieldName = this.CurrentField.Name;
			}

			// 参照線の母体となるほ場のPropsのドキュメントパスを取得する
			if (!String.IsNullOrEmpty(refLine.FieldItemKey))
			{
				var documentPath = FirestoreService.CachedFieldItemDocuments
						.Where(documents => documents.PropsDocumentId == refLine.FieldItemKey)
						.Select(documents => documents.Props.DocumentPath)
						.FirstOrDefault();

				refLine.FieldItemPropsPath = String.IsNullOrEmpty(documentPath) ? null : documentPath;
			}

			if (this.ReplayRunning)
			{
				refLine.ForDemo = true;
				this.StorageManager.RefLineItemHandler.Add(refLine, false);
			}
			else
			{
				refLine.ForDemo = false;
				if (refLine.RefDirection != RefLineItemJustSaved?.RefDirection)
				{
					this.StorageManager.RefLineItemHandler.Add(refLine, true);
				}
			}

			GuidanceController.AutoDriveModule.RefLine = refLine;

			if (abAuto)
				this.RefLinePropGeoUpdated(refLine);
		}

		/// <summary>
		/// A line that does not yet exist is always removed; an existing line is removed only when
		/// shorter than 1 m. Either way auto steering is asked to turn off, and
		/// SetAutoDriveSteerControl carries that out for every steer type it lists.
		/// </summary>
		public void OnRefLineClearing(RefLineItem refLine)
		{
			if (refLine == null)
				throw new ArgumentNullException();

			if (refLine.RefLineExists)
			{
				if (refLine.Length < 1.0)
				{
					// 参照線の長さが1m未満だったら削除（AB2点をセットしている途中のキャンセルと推測できるため）
					this.StorageManager.RefLineItemHandler.Remove(refLine.ModuleKey);
				}
			}
			else
			{
				this.StorageManager.RefLineItemHandler.Remove(refLine.ModuleKey);
			}

			// 参照を解除するのでAutoDriveModeはDisableに
			SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
		}

		/// <summary>
		/// Marks the line for an update in storage. A pending sync of None becomes Update, while a
		/// pending Insert is kept. Then the props and geometry are pushed.
		/// </summary>
		public void OnRefLineUpdated(RefLineItem refLine)
		{
			if (refLine == null)
				throw new ArgumentNullException();

			refLine.BehaviorOnSaveToStorage = AgriBusNavi.Sync.BehaviorOnSyncEnum.Update;
			if (refLine.BehaviorOnSyncConnect == AgriBusNavi.Sync.BehaviorOnSyncEnum.None)
			{
				refLine.BehaviorOnSyncConnect = AgriBusNavi.Sync.BehaviorOnSyncEnum.Update;
			}

			RefLinePropGeoUpdated(refLine);
		}

		private RefLineItem RefLineItemJustSaved { get; set; }

		// ref lineを更新
		public void RefLinePropGeoUpdated(RefLineItem refLineItem)
		{
			// 重複チェック
			if (refLineItem.RefDirection == RefLineItemJustSaved?.RefDirection)
				return;

			// Lines whose direction equals the line saved last have already returned above. If the
			// line has a cached server document, its props and geometry documents are updated with
			// the same timestamp and the cached copy is patched to match. Null start or end
			// indexes are written to the server as null but to the cache as 0. Without a cached
			// document and outside demo mode, the line gets the current session, is saved locally
			// and is reloaded into the cache in the background.
			var refLineItemDocuments = FirestoreService
				.CachedRefLineItemDocuments
				.Where(item => item.Props.Id == refLineItem.ModuleKey)
				.FirstOrDefault();

			if (refLineItemDocuments != null)
			{
				var now = DateTime.Now;
				// Props変更
				var propDic = new Dictionary<string, Java.Lang.Object>
				{
					{ "length", refLineItem.Length },
					{ "ref_direction", refLineItem.RefDirection },
					{ "ref_direction_trim", refLineItem.RefDirectionTrim },
					{ "ref_point_trim_x", refLineItem.RefPointTrimX },
					{ "ref_point_trim_y", refLineItem.RefPointTrimY },
					{ "ref_point_trim_z", refLineItem.RefPointTrimZ },
					{ "ref_line_start_index", refLineItem.RefLineStartIndex.HasValue ? (Java.Lang.Object)refLineItem.RefLineStartIndex.Value : null },
					{ "ref_line_end_index", refLineItem.RefLineEndIndex.HasValue ? (Java.Lang.Object)refLineItem.RefLineEndIndex.Value : null },
					{"updated_at", AgriBusConnect.FirestoreUtility.GetJavaDate(now)}
				};
				FirestoreService.UpdateDocument(refLineItemDocuments.GetPropsDocumentReference("v1"), propDic, true);

				// Geometry変更
				var geometry = refLineItem.Module.Shape;
				List<GeoPoint> geoPoints = new List<GeoPoint>();
				for (int i = 0; i < geometry.Count; i++)
				{
					geoPoints.Add(geometry[i]);
				}
				var geometries = AgriBusConnect.FirestoreUtility.GetRefLineItemsGeometriesBlob(geoPoints, geometry);

				var geoDic = new Dictionary<string, Java.Lang.Object>
				{
					{ "geo_points", Firebase.Firestore.Blob.FromBytes(geometries) },
					{"updated_at", AgriBusConnect.FirestoreUtility.GetJavaDate(now)}
				};
				FirestoreService.UpdateDocument(refLineItemDocuments.GetGeoDocumentReference("v1"), geoDic, true);

				// キャッシュを書き換える
				FirestoreService.CachedRefLineItemDocuments.ForEach(documents =>
				{
					if (documents.Props.Id == refLineItemDocuments.PropsDocumentId)
					{
						documents.Props.Length = refLineItem.Length;
						documents.Props.RefDirection = refLineItem.RefDirection;
						documents.Props.RefDirectionTrim = refLineItem.RefDirectionTrim;
						documents.Props.RefPointTrimX = refLineItem.RefPointTrimX;
						documents.Props.RefPointTrimY = refLineItem.RefPointTrimY;
						documents.Props.RefPointTrimZ = refLineItem.RefPointTrimZ;
						documents.Props.RefLineStartIndex = refLineItem.RefLineStartIndex ?? 0;
						documents.Props.RefLineEndIndex = refLineItem.RefLineEndIndex ?? 0;
						documents.Geo.GeoPointsBytes = geometries;
						documents.Props.UpdatedAt = now;
					}
				});
			}
			else // リプレイ中はサーバーには保存しない
			{
				if (!IsInDemoMode)
				{
					// サーバーには現在のセッションの参照線として保存し、そこから読み直す
					refLineItem.SessionId = FirestoreService.CurrentSessionId;
					Task.Run(async () =>
					{
						// ローカルに保存
						await this.StorageManager.RefLineItemHandler.SaveRefLine(refLineItem);
						// サーバーに保存後にキャッシュを更新する
						FirestoreService.LoadAndCacheRefLineItemDocumentsByPropsDocumentId(refLineItem.ModuleKey, true);
					});
					// Set at once, before the background save finishes, so calls arriving
					// meanwhile with the same direction are skipped.
					RefLineItemJustSaved = refLineItem;
				}
			}
		}

		/// <summary>
		/// Null errors mean there are no current guidance values. PositioningTask sets them again
		/// after its next successful update.
		/// </summary>
		public void ResetSideError()
		{
			this.SideError = null;
			this.HeadingError = null;
		}

		/// <summary>
		/// Clears the old errors before the auto-mode reference line is created.
		/// </summary>
		public void FindRefLine()
		{
			this.ResetSideError();
			this.GuidanceController.AutoDriveModule.CreateRefLineInAutoMode();
		}

		/// <summary>
		/// Wraps the module as a new field owned by the current user and session, marked for
		/// insertion both in storage and in sync.
		/// </summary>
		public void AddField(GeoInfoModule mod)
		{
			var fieldItem = new FieldItem(mod, ConnectSession.CurrentUsername, this.FirestoreService.CurrentSessionId,
				AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, false);
			fieldItem.BehaviorOnSyncConnect = AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert;
			this.StorageManager.FieldItemHandler.Add(fieldItem, true);
		}

		/// <summary>
		/// Adds each module whose shape does not already exist in the stored field list and counts
		/// it as imported. Modules with a matching shape count as duplicates.
		/// </summary>
		public void AddFieldsFrom(List<GeoInfoModule> giModList, out int numOfImportedModules, out int numOfDuplicatedModules, out int numOfErrorModules)
		{
			numOfImportedModules = 0;
			numOfDuplicatedModules = 0;
			numOfErrorModules = 0;

			for (int i = 0; i < giModList.Count; i++)
			{
				var module = giModList[i];
				if (!this.StorageManager.FieldItemHandler.List.AlreadyExistsSameShape(module))
				{
					this.AddField(module);
					numOfImportedModules++;
				}
				else
				{
					numOfDuplicatedModules++;
				}
			}
		}

		public GeoInfoModule CurrentTrackModule
		{
			get { return this.GuidanceController.TaskRecorderModule.TrackModule; }
		}

		public void ClearTrackModule()
		{
			this.GuidanceController.TaskRecorderModule.ClearTrackModule();
		}

		public GeoInfoModule CreateNewTrackModule()
		{
			return this.GuidanceController.TaskRecorderModule.CreateAndSetNewTrack();
		}

		public void SetTrackModuleToTaskRecorderModule(GeoInfoModule trackModule)
		{
			this.GuidanceController.TaskRecorderModule.SetExistingTrack(trackModule);
		}

		public event EventHandler<FieldChangingEventArgs> FieldChanging;

		public string GetSessionId()
		{
			return this.FirestoreService.CurrentSessionId;
		}

		public string GenerateDocumentId()
		{
			return AgriBusConnect.FirestoreUtility.CreateAgriBusNaviFirestoreId();
		}

		public float? SideError { get; private set; } = null;
		public float? HeadingError { get; private set; } = null;
		private ulong LastGuidanceControllerUpdatedTime { get; set; }

		/// <summary>
		/// 定周期で発行されるタスクから呼ばれることを想定したメソッド
		/// （直前に呼ばれたタスクによるガイダンス制御からの経過時間が、定期的に行われる最小時間に達してない場合は何もしない。）
		/// </summary>
		public void SinglePositioningTask()
		{
			// Throttles PositioningTask. With interval 40 and the last run at 1000, a call at 1030
			// does nothing, while a call at 1045 runs with elapsed 45 and records 1045. It is
			// called from the NMEA listener and from replay, so whichever arrives first drives the
			// update. On the very first call the last time is 0, so elapsed equals the raw timer
			// count.
			var now = TimerCountUtility.TimerCount;
			var elapsedTime = now - LastGuidanceControllerUpdatedTime;

			if (this.PositioningTaskInterval <= elapsedTime)
			{
				// PositionAndAttitude値を取得（更新）し、ガイダンス制御を実施
				this.PositioningTask(elapsedTime);
				this.LastGuidanceControllerUpdatedTime = now;
			}
		}

		/// <summary>
		/// PositionAndAttitude値を取得（更新）し、ガイダンス制御を実施
		/// </summary>
		private void PositioningTask(ulong elapsedTime)
		{
			// In demo mode the replay handler is used as it is. Otherwise the handler follows the
			// configured GNSS source and receives the vehicle's antenna position and heading
			// offset. Device-based sources share AgriBusDevice, and Internal and Efix share the
			// Internal slot. An unlisted source leaves no sensor, yet GuidanceController.Update
			// still runs, with null. Errors are reported, not rethrown, and the displayed errors
			// are refreshed only after a successful update.
			IPositionAndAttitudeHandler currentSensor = null;
			if (this.IsInDemoMode)
			{
				// PositionAndAttitude値をリプレイログから取得（更新）する。
				currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Demo];
			}
			else
			{
				switch (this.NaviSettings.CurrentGnssSetting.GnssSource)
				{
					case GnssSourceEnum.UsbSerial:
					case GnssSourceEnum.Bluetooth:
					case GnssSourceEnum.Tcp:
					case GnssSourceEnum.BlueG3Mini:
					case GnssSourceEnum.Connect:
					case GnssSourceEnum.BlueNmeaList:
					case GnssSourceEnum.Mobet:
					case GnssSourceEnum.Yanmar:
						currentSensor = this.AgriBusDevice;
						break;
					case GnssSourceEnum.Internal:
					case GnssSourceEnum.Efix:
						currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Internal];
						break;
					case GnssSourceEnum.Geonics:
						currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Geonics];
						break;
					case GnssSourceEnum.Mfarm:
						currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Mfarm];
						break;
					default:
						break;
				}

				if (currentSensor != null)
				{
					currentSensor.GnssAntennaPosFromRefPoint = NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
					currentSensor.GnssAntennaAttitudeOffset = new Attitude(0.0, 0.0, NaviSettings.CurrentVehicleSetting.MultiAntennaGnssHeadingOffset);
				}
			}

			try
			{
				if (currentSensor != null)
				{
					// 単独測位方位の動的平滑化設定
					currentSensor.SingleAntennaHeadingLowPassFilterRatio = NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio;
					// IMUの種類
					currentSensor.ImuSource = NaviSettings.CurrentImuSetting.ImuSource;
					// IMUの加速度・姿勢値の平滑化設定
					currentSensor.ImuAccelLowPassFilterRatio = NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio;
					currentSensor.ImuAccelCompressionFilterRatio = NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio;
					currentSensor.ImuGyroLowPassFilterRatio = NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio;

					// PositionAndAttitude値の更新
					currentSensor.Update(elapsedTime);

					// 補正済みのGnssPropertiesを更新
					this.CurrentGnssStatus.UpdateWith(currentSensor.CalculatedGnssProperties);
				}

				// ガイダンス制御
				this.GuidanceController.ImplementModule.IsInDemoMode = this.IsInDemoMode;
				this.GuidanceController.Update((int)elapsedTime, currentSensor, this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mfarm);

				// ガイディングし終わったら値を保存
				this.SideError = (float)GuidanceController.AutoDriveModule.CrossTrackErrorActual;
				this.HeadingError = (float)GuidanceController.AutoDriveModule.HeadingOffset;
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		/// <summary>
		/// Each pass waits one second, then runs FindRefLine. Every second pass it manages the NMEA
		/// listener, location updates, the correction client, external devices, task recording and
		/// the device's two-second task, and separately refreshes the section cache. Every fifth
		/// pass it runs the device's five-second task. Each step has its own catch, so one failure
		/// does not skip the others. The hang-up check runs first, so a failing process query ends
		/// the loop before any other work.
		/// </summary>
		private async Task GuidanceTasks(CancellationToken cancellationToken)
		{
			uint count = 0;
			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					var hangUpException = this.ForegroundProcessHangUp();
					if (hangUpException != null)
					{
						// Killは全タスクの終了を待つため、このタスクの外で実行し、このタスクは終了する
						_ = Task.Run(() => this.Kill(hangUpException));
						break;
					}

					try
					{
						// 待機
						await Task.Delay(DefaultWaitReplayRunningInterval, cancellationToken);
					}
					catch (OperationCanceledException)
					{
						// このタスクをキャンセル
						break;
					}

					count++;

					try
					{
						this.GuidanceController.AutoDriveModule.FindRefLine(out _, out _, out _, out _);
					}
					catch (Exception e)
					{
						Crashes.TrackError(e);
					}

					if (count % 2 == 0)
					{
						try
						{
							this.InitNmeaListener();
							this.StartLocationUpdate();
							this.ManageNtripClientConnection();
							await this.ManageExternalDeviceConnection(cancellationToken);
							// UpdateTaskRecording is async void and is not awaited, so its work
							// after the field lookup can finish after this pass has moved on.
							this.UpdateTaskRecording();
							if (this.AgriBusDevice != null)
							{
								await this.AgriBusDevice.ExecuteBackgroundTaskEvery2Seconds(cancellationToken);
							}
						}
						catch (Exception e)
						{
							Crashes.TrackError(e);
						}
					}

					if (count % 2 == 0)
					{
						try
						{
							// The cache radius is 1.3 work widths plus twice the speed: width 3
							// and speed 2 give 3.9 + 4 = 7.9.
							this.GuidanceController.SectionGuidanceManager.UpdateTrackPointCache(
								this.GuidanceController.ImplementModule.WorkWidth * 1.3 +
								this.GuidanceController.ImplementModule.MobileStatus.Velocity.L * 2.0);
						}
						catch (Exception)
						{
						}
					}

					if (count % 5 == 0)
					{
						try
						{
							if (this.AgriBusDevice != null)
							{
								await this.AgriBusDevice.ExecuteBackgroundTaskEvery5Seconds(this.EnableSatelliteInfoUpdate, cancellationToken);
							}
						}
						catch (Exception e)
						{
							Crashes.TrackError(e);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Publishes at most one buffered point every 20 ms while online, advancing the read cursor
		/// after each. If publishing was off when the loop started, it returns at once and stays
		/// off until the loops are restarted.
		/// </summary>
		private async Task NowTasks(CancellationToken cancellationToken)
		{
			if (!this.MqttPublish)
				return;

			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					await Task.Delay(20, cancellationToken);

					if (this.ConnectSession.NetworkStatus == AgriBusConnect.NetworkStatusEnum.Online &&
						this.ConnectNowPointStackReadCursor != this.ConnectNowPointStackWriteCursor)
					{
						var point = this.ConnectNowPointStack[this.ConnectNowPointStackReadCursor];
						this.PublishPoint(point);
						this.ConnectNowPointStackReadCursor =
							(this.ConnectNowPointStackReadCursor + 1) % this.ConnectNowPointStack.Count;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// In demo mode it posts one fixed notification and returns before the final Cancel.
		/// Otherwise it rebuilds notification 1 every second and cancels it when the loop ends.
		/// Request codes 1000 and 1001 keep the open and exit intents distinct, because Android
		/// does not tell PendingIntents apart by their extras.
		/// </summary>
		private async Task UpdateNotificationTasks(CancellationToken cancellationToken)
		{
			var context = this.NaviApplication.ApplicationContext;
			var notificationManager = (Android.App.NotificationManager)this.NaviApplication.GetSystemService(Context.NotificationService);

			if (this.IsInDemoMode)
			{
				var intent = new Intent(context, typeof(NaviFormActivity));
				var contentIntent = Android.App.PendingIntent.GetActivity(context, 1000, intent, Android.App.PendingIntentFlags.Immutable);
				var title = GetResourceString(Resource.String.notification_demo_mode);

				intent.PutExtra("FinishNaviFormActivityIntent", true);
				var finishIntent = Android.App.PendingIntent.GetActivity(context, 1001, intent, Android.App.PendingIntentFlags.Immutable);
				var finishText = GetResourceString(Resource.String.i_exit);

				var notification = new NotificationCompat.Builder(context, "AgriBusNaviForegroundServiceChannelId")
					.SetPriority(NotificationCompat.PriorityLow)
					.SetSmallIcon(Resource.Drawable.ic_notification)
					.SetContentTitle(title)
					.SetContentIntent(contentIntent)
					.AddAction(0, finishText, finishIntent)
					.Build();
				notificationManager?.Notify(1, notification);
				return;
			}

			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					var timeSpan = TimeSpan.Zero;
					var distance = 0.0;
					var workedArea = 0.0;
					var overlappedArea = 0.0;

					if (this.CurrentTaskRecord != null)
					{
						timeSpan = this.CurrentTaskRecord.EndTime.Subtract(this.CurrentTaskRecord.StartTime);
						distance = this.CurrentTaskRecord.Distance;
						workedArea = this.CurrentTaskRecord.WorkedArea;
						overlappedArea = this.CurrentTaskRecord.OverlappedArea;

						// 同じグループの作業記録を合算する
						var mergedTasks = NaviApplication.NaviService.FirestoreService.CachedTaskRecordItemDocuments
							.Where(documents => documents.PropsDocumentId == this.CurrentTaskRecord.RootTaskItemPropsIdToBeMerged)
							.ToList();
						// Adds the cached documents whose props id equals the current record's
						// merge-root id, so the time, distance and areas include those documents.
						if (mergedTasks != null && mergedTasks.Count > 0)
						{
							mergedTasks.ForEach(task =>
							{
								timeSpan += task.EndDatetime.Subtract(task.StartDatetime);
							});
							distance += mergedTasks.Sum(task => task.Distance);
							workedArea += mergedTasks.Sum(task => task.WorkedArea);
							overlappedArea += mergedTasks.Sum(task => task.OverlappedArea);
						}
					}

					var trimChars = new char[] { '(', ')' };
					var noFixText = GetResourceString(Resource.String.i_gnss_no_fix).Trim(trimChars);

					var intent = new Intent(context, typeof(NaviFormActivity));
					// The content intent is created before the extra is added, so tapping the
					// notification opens the form without the finish flag.
					var contentIntent = Android.App.PendingIntent.GetActivity(context, 1000, intent, Android.App.PendingIntentFlags.Immutable);
					// The hh format shows only the hour-of-day part, so a span of 25 hours is
					// shown as 01:00:00.
					var title = timeSpan.ToString(@"hh\:mm\:ss") + ", " +
						NaviSettings.GetDistanceTextFrom(distance) + ", " +
						NaviSettings.GetAreaTextFrom(workedArea);
					// Three cases for the text. While positions arrive with a fix it is empty.
					// While positions arrive with an Invalid status it is the no-fix text with its
					// parentheses trimmed. While positions are not active it is the signal-lost
					// text.
					var text = this.CurrentGnssStatus.PositionStatus.IsActive ?
						(this.CurrentGnssStatus.GnssStatus == Aid.Navigation.GnssProperties.GnssStatusEnum.Invalid ? noFixText : "") :
						GetResourceString(Resource.String.i_gnss_signal_lost);

					intent.PutExtra("FinishNaviFormActivityIntent", true);
					var finishIntent = Android.App.PendingIntent.GetActivity(context, 1001, intent, Android.App.PendingIntentFlags.Immutable);
					var finishText = GetResourceString(Resource.String.i_exit);

					var notification = new NotificationCompat.Builder(context, "AgriBusNaviForegroundServiceChannelId")
						.SetPriority(NotificationCompat.PriorityLow)
						.SetSmallIcon(Resource.Drawable.ic_notification)
						.SetContentTitle(title)
						.SetContentText(text)
						.SetContentIntent(contentIntent)
						.AddAction(0, finishText, finishIntent)
						.Build();
					notificationManager?.Notify(1, notification);

					await Task.Delay(DefaultWaitReplayRunningInterval, cancellationToken);
				}
				catch (Exception)
				{
				}
			}

			notificationManager?.Cancel(1);
		}

		/// <summary>
		/// Runs all status checks about once a second, so each check's modulo counter counts
		/// roughly in seconds. An exception in one check skips the remaining checks of that pass.
		/// </summary>
		private async Task CheckStatusTasks(CancellationToken cancellationToken)
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					this.CheckAutoSteerConnectionStatus();

					this.CheckAutoSteerControlStatus();

					await this.CheckAutoSteerAlarmStatus(cancellationToken);

					this.CheckAutoSteerEncoderStatus();

					this.CheckAutoSteerGnssStatus();

					this.CheckGnssCorrectionStatus();

					this.CheckModemStatus();

					this.CheckDeviceRtkMode();

					this.CheckDeviceFwVersion();

					this.CheckDeviceAttitude();

					this.CheckDeviceAccel();

					this.CheckStickOutField();

					this.CheckVehicleSpeed();

					this.CheckTurnGuidance();

					try
					{
						// 待機
						await Task.Delay(DefaultWaitReplayRunningInterval, cancellationToken);
					}
					catch (OperationCanceledException)
					{
						// このタスクをキャンセル
						break;
					}
				}
				catch (Exception e)
				{
					Crashes.TrackError(e);
				}
			}
		}

		/// <summary>
		/// Plays only when sound is enabled in the settings, at full volume on both channels,
		/// priority 0, no loop and normal rate.
		/// </summary>
		private void SoundPoolPlay(int soundId)
		{
			if (this.NaviSettings.BasicSettings.VolumeEnabled)
				this.SoundPool.Play(soundId, 1.0f, 1.0f, 0, 0, 1.0f);
		}

		/// <summary>
		/// For one GNSS source the status is always reported as connected, whatever the device
		/// says.
		/// </summary>
		public AutoDriveConnectionStatusEnum AutoDriveSteerConnectionStatus
		{
			get
			{
				var status = this.AgriBusDevice.AutoDriveConnectionStatus;
				if (NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mfarm)
				{
					status = AutoDriveConnectionStatusEnum.Connected;
				}
				return status;
			}
		}

		private AutoDriveConnectionStatusEnum CheckedAutoDriveSteerConnectionStatus { get; set; }

		/// <summary>
		/// Edge detection: one toast on becoming connected and another on leaving the connected
		/// state. A change between two other states only updates the remembered value.
		/// </summary>
		private void CheckAutoSteerConnectionStatus()
		{
			if (this.AutoDriveSteerConnectionStatus != this.CheckedAutoDriveSteerConnectionStatus)
			{
				if (this.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
				{
					ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_switch_connected));
				}

				if (this.CheckedAutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
				{
					ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_switch_disconnected));
				}

				this.CheckedAutoDriveSteerConnectionStatus = this.AutoDriveSteerConnectionStatus;
			}
		}

		/// <summary>
		/// Filters each request by the device's steer type. With no steer type the state is forced
		/// off. The four types in the first group take the request as given. The three types in the
		/// second group turn on only with the steering centre set, an existing reference line and a
		/// valid offset, and, for one GNSS source, a speed above 0.25. A missing centre forces off;
		/// any other failed condition shows a toast and leaves the state unchanged. An unlisted
		/// type changes nothing.
		/// </summary>
		public void SetAutoDriveSteerControl(AutoDriveControlCommandEnum control)
		{
			switch (this.AgriBusDevice.AutoDriveSteerType)
			{
				case AutoDriveSteerTypeEnum.None:       // 自動操舵は機能しない（自動操舵の操作スイッチで状態を変更は可能だが、無効にしておく）
					this.AutoDriveSteerControl = AutoDriveControlCommandEnum.Off;
					return;

				case AutoDriveSteerTypeEnum.Mam:
				case AutoDriveSteerTypeEnum.IsoDanfoss:
				case AutoDriveSteerTypeEnum.KubotaRobot:
				case AutoDriveSteerTypeEnum.YamahaRobot:
					break;

				case AutoDriveSteerTypeEnum.Hexagon:
				case AutoDriveSteerTypeEnum.KeyaRevA:
				case AutoDriveSteerTypeEnum.KeyaRevB:
					if (!this.CheckAutoSteerCenterStatus())
					{
						// オートセンタリングの設定がまだ
						this.AutoDriveSteerControl = AutoDriveControlCommandEnum.Off;
						// Enableを要求された場合のみ、Toast表示する。
						if (control == AutoDriveControlCommandEnum.On)
						{
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_center_not_set));
						}
						return;
					}

					if (control == AutoDriveControlCommandEnum.On)
					{
						var refLine = this.GuidanceController.AutoDriveModule.RefLine;
						if (refLine == null || !refLine.RefLineExists)
						{
							// 参照線がない
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_reference_line_not_exist));
						}
						else
						{
							if (this.GuidanceController.AutoDriveModule.IsValidOffset)
							{
								if (NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet)
								{
									// 低速時は自動操舵を有効にしない
									if (0.25 < GuidanceController.AutoDriveModule.MobileStatus.Velocity.L)
									{
										this.AutoDriveSteerControl = AutoDriveControlCommandEnum.On;
										return;
									}
									ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_low_speed));
									return;
								}
								this.AutoDriveSteerControl = AutoDriveControlCommandEnum.On;
								return;
							}
							else
							{
								// オフセットが規定値以上
								ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_high_parallel_offset_error));
							}
						}
					}
					else
					{
						this.AutoDriveSteerControl = AutoDriveControlCommandEnum.Off;
					}
					return;

				default:
					return;
			}

			this.AutoDriveSteerControl = control;
		}

		/// <summary>
		/// Changed only through SetAutoDriveSteerControl.
		/// </summary>
		public AutoDriveControlCommandEnum AutoDriveSteerControl { get; private set; }

		private AutoDriveControlCommandEnum CheckedAutoDriveSteerControl { get; set; }

		/// <summary>
		/// On turning on it shows a toast and plays the up sound; on turning off, a toast and the
		/// down sound. The remembered value is updated on every pass.
		/// </summary>
		private void CheckAutoSteerControlStatus()
		{
			if (this.AutoDriveSteerControl != this.CheckedAutoDriveSteerControl)
			{
				if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
				{
					ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_control_changed_to_enable));
					this.SoundPoolPlay(this.SoundConfirmUp);
				}

				if (this.CheckedAutoDriveSteerControl == AutoDriveControlCommandEnum.On)
				{
					ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_control_changed_to_disable));
					this.SoundPoolPlay(this.SoundConfirmDown);
				}
			}
			this.CheckedAutoDriveSteerControl = this.AutoDriveSteerControl;
		}

		private async Task CheckAutoSteerAlarmStatus(CancellationToken cancellationToken)
		{
			switch (this.AgriBusDevice.AutoDriveSteerType)
			{
				case AutoDriveSteerTypeEnum.Hexagon:
					await this.CheckHxgnAlarmStatus(cancellationToken);
					break;

				case AutoDriveSteerTypeEnum.KeyaRevA:
				case AutoDriveSteerTypeEnum.KeyaRevB:
					await this.CheckKeyaAlarmStatus(cancellationToken);
					break;
			}
		}

		/// <summary>
		/// Acts only when a safety feedback message is available. Bit 0x0004 turns steering off,
		/// clears the alarms and shows the manual-steering toast, but only while the configured
		/// override threshold is below 100. Bit 0x4000 clears the alarms and shows the power-supply
		/// toast when the counter is 0, 5, 10 and so on, since the counter is tested before it is
		/// incremented.
		/// </summary>
		private async Task CheckHxgnAlarmStatus(CancellationToken cancellationToken)
		{
			if (this.AgriBusDevice.HxgnSafetyFeedbackMessage.Available)
			{
				if ((this.AgriBusDevice.HxgnSafetyFeedbackMessage.AlarmCode & 0x0004) > 0 &&
					NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold < MinDistanceThresholdOfOnetask)
				{
					this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
					await AgriBusDevice.SendHxgnClearAlarmsMessage(cancellationToken);
					ShowToastMsg(GetResourceString(Resource.String.toast_msg_lost_manual_steering_wheel_operation));
				}
				if ((this.AgriBusDevice.HxgnSafetyFeedbackMessage.AlarmCode & 0x4000) > 0)
				{
					await AgriBusDevice.SendHxgnClearAlarmsMessage(cancellationToken);
					if (HxgnWithoutExternalPowerSupplyCounter % 5 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_not_received_device_power_supply));
					}
					HxgnWithoutExternalPowerSupplyCounter++;
				}
			}
		}

		/// <summary>
		/// When the device reports an override, steering is turned off first. The commands are then
		/// sent at once with the second argument true, before the toast is shown.
		/// </summary>
		private async Task CheckKeyaAlarmStatus(CancellationToken cancellationToken)
		{
			if (this.AgriBusDevice.AutoDriveSteerOverrideDetected)
			{
				this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
				// ユーザーが手動ハンドル操作したことを伝える
				await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, true);
				ShowToastMsg(GetResourceString(Resource.String.toast_msg_lost_manual_steering_wheel_operation));
			}
		}

		/// <summary>
		/// Only one steer type has an encoder check.
		/// </summary>
		private void CheckAutoSteerEncoderStatus()
		{
			switch (this.AgriBusDevice.AutoDriveSteerType)
			{
				case AutoDriveSteerTypeEnum.KeyaRevA:
					this.CheckKeyaEncoderStatus();
					break;

				default:
					break;
			}
		}

		private uint CheckKeyaEncoderStatusCounter { get; set; }

		/// <summary>
		/// While steering is on, the raw min and max counts are scaled by 36/1000 and compared with
		/// ±1700; a max of 50000 gives 1800 and counts as over. Every tenth over-limit pass shows a
		/// toast and plays the alert. The counter is reset only when steering is off.
		/// </summary>
		private void CheckKeyaEncoderStatus()
		{
			if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
			{
				var limit = 1700;
				float rawCountMin = this.AgriBusDevice.KeyaSteerStatus.EncoderRawCountMin * 36f / 1000f;
				float rawCountMax = this.AgriBusDevice.KeyaSteerStatus.EncoderRawCountMax * 36f / 1000f;
				if (rawCountMin < -limit || limit < rawCountMax)
				{
					this.CheckKeyaEncoderStatusCounter++;
					if (this.CheckKeyaEncoderStatusCounter % 10 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_potentio_counter_overflow));
						this.SoundPoolPlay(this.SoundAlert);
					}
				}
			}
			else
			{
				this.CheckKeyaEncoderStatusCounter = 0;
			}
		}

		/// <summary>
		/// Returns false only for a device that accepts steer settings but has them disabled. A
		/// device that does not accept settings always counts as centred.
		/// </summary>
		public bool CheckAutoSteerCenterStatus()
		{
			if (this.AgriBusDevice.AutoDriveSteerSettingsAcceptable && !this.AgriBusDevice.AutoDriveSteerSettingsEnabled)
				return false;

			return true;
		}

		/// <summary>
		/// While steering is on, every fifth pass without an RTK fix gives an alert. The counter
		/// keeps its count when the fix returns and is reset only when steering turns off.
		/// </summary>
		private void CheckAutoSteerGnssStatus()
		{
			if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
			{
				if (this.CurrentGnssStatus.GnssStatus != Aid.Navigation.GnssProperties.GnssStatusEnum.RtkFix)
				{
					this.CheckAutoSteerGnssStatusErrorCounter2++;
					if (this.CheckAutoSteerGnssStatusErrorCounter2 % 5 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_lost_gnss));
						this.SoundPoolPlay(this.SoundAlert);
					}
				}
			}
			else
			{
				this.CheckAutoSteerGnssStatusErrorCounter1 = 0;
				this.CheckAutoSteerGnssStatusErrorCounter2 = 0;
			}
		}

		/// <summary>
		/// Does nothing and returns false unless the steer connection is up. It resets the gained
		/// offset integral. Then it either sends the centre to a device that accepts settings and
		/// zeroes the local offset, or stores the current steering angle, rounded to three
		/// decimals, as the local offset and returns false. When the single-antenna velocity is
		/// below 0.0277, the low-passed gyro of a device-based source is also saved as gyro drift.
		/// </summary>
		public async Task<bool> SetAutoSteeringCenter(double? angleOffset = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var result = false;
			if (this.AutoDriveSteerConnectionStatus != AutoDriveConnectionStatusEnum.Connected)
				return result;

			GuidanceController.AutoDriveModule.ResetGainedOffsetIntegral();

			if (this.AgriBusDevice.AutoDriveSteerSettingsAcceptable)
			{
				result = await this.AgriBusDevice.SetAutoDriveSteerCenter(angleOffset, cancellationToken);
				// オフセットは（ガイダンス側で）0に戻す
				NaviSettings.CurrentAutoSteerSetting.CenterOffset = 0.0;
			}
			else
			{
				NaviSettings.CurrentAutoSteerSetting.CenterOffset = Math.Round(this.AgriBusDevice.AutoDriveSteerCurrentSteeringAngle, 3);
			}

			// 車速が（停止時の揺れで）一定以下の時に測定する
			if (CurrentGnssStatus.SingleAntennaVelocity < 0.0277f)
			{
				Aid.AgriBusCore.AgriBusCore useAgribusDevice = null;
				switch (NaviSettings.CurrentGnssSetting.GnssSource)
				{
					// 外部装置を利用する測位設定ならVRU側をソースとして利用
					case GnssSourceEnum.BlueG3Mini:
					case GnssSourceEnum.BlueNmeaList:
					case GnssSourceEnum.Mobet:
					case GnssSourceEnum.Yanmar:
						useAgribusDevice = this.AgriBusDevice;
						break;

					default:
						useAgribusDevice = null;
						break;
				}

				// 利用可能ならジャイロドリフトを設定
				if (useAgribusDevice != null)
				{
					var gyroAmount = new Attitude(useAgribusDevice.ImuGyroLowPass.X, useAgribusDevice.ImuGyroLowPass.Y, useAgribusDevice.ImuGyroLowPass.Z);
					NaviSettings.CurrentImuSetting.SetGyroDrift(gyroAmount);
				}
			}

			return result;
		}

		private uint CheckGnssCorrectionStatusCounter { get; set; }
		private GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus CheckedGnssCorrectionConnectionStatusNavi { get; set; }
		private NtripClientStatusMessage.ConnectionStatusEnum CheckedGnssCorrectionConnectionStatusDevice { get; set; }

		/// <summary>
		/// Skips when no client exists, and otherwise acts only on every tenth pass, so a status
		/// that changes and changes back within that span produces no toast. Client and device
		/// statuses are each compared with their last seen value and toasted on change. A device
		/// without an available status is remembered as Disconnected.
		/// </summary>
		private void CheckGnssCorrectionStatus()
		{
			if (this.GnssCorrectionClient == null)
			{
				return;
			}

			this.CheckGnssCorrectionStatusCounter++;
			if (this.CheckGnssCorrectionStatusCounter % 10 != 0)
			{
				return;
			}

			if (this.GnssCorrectionClient.Status != this.CheckedGnssCorrectionConnectionStatusNavi)
			{
				switch (this.GnssCorrectionClient.Status)
				{
					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Connecting:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_do_connect));
						break;

					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Idle:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_disconnected));
						break;

					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.ConnectionLocked:
					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.PeriodOver:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_connect_locked));
						break;

					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Unavailable:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_error));
						break;

					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.NoUsersId:
					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.NoExpiryDate:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_not_authorized));
						break;

					case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Disconnected:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_idle));
						break;
				}
			}
			this.CheckedGnssCorrectionConnectionStatusNavi = this.GnssCorrectionClient.Status;

			if (this.AgriBusDevice?.NtripClientStatus?.Available == true)
			{
				if (this.AgriBusDevice.NtripClientStatus.ConnectionStatus != this.CheckedGnssCorrectionConnectionStatusDevice)
				{
					switch (this.AgriBusDevice.NtripClientStatus.ConnectionStatus)
					{
						case NtripClientStatusMessage.ConnectionStatusEnum.ReceivingData:
						case NtripClientStatusMessage.ConnectionStatusEnum.Connected:
							break;
						case NtripClientStatusMessage.ConnectionStatusEnum.Connecting:
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_do_connect));
							break;
						case NtripClientStatusMessage.ConnectionStatusEnum.Disconnected:
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_disconnected));
							break;
						case NtripClientStatusMessage.ConnectionStatusEnum.Unauthorized:
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_not_authorized));
							break;
						case NtripClientStatusMessage.ConnectionStatusEnum.ConnectionError:
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_error));
							break;
						case NtripClientStatusMessage.ConnectionStatusEnum.ConnectionTimeout:
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_idle));
							break;
					}
				}
				this.CheckedGnssCorrectionConnectionStatusDevice = this.AgriBusDevice.NtripClientStatus.ConnectionStatus;
			}
			else
			{
				this.CheckedGnssCorrectionConnectionStatusDevice = NtripClientStatusMessage.ConnectionStatusEnum.Disconnected;
			}
		}

		/// <summary>
		/// Runs only for two device-based GNSS sources and the listed correction sources. A signal
		/// value outside the Ok..Excellent enum range counts, and every thirtieth such pass shows a
		/// toast. An in-range or missing value resets the counter.
		/// </summary>
		private void CheckModemStatus()
		{
			if (this.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Yanmar &&
				this.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.BlueG3Mini)
				return;

			if (this.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.Docomo ||
				this.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.ImezAmuclip ||
				this.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AuGpsLab ||
				this.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.ImezAgriBus ||
				this.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.HokurenServer)
			{
				var sigStr = this.AgriBusDevice.CellularSignalStrength;
				if (sigStr.HasValue &&
					(sigStr.Value < ModemStatusMessage.SignalStrength.Ok ||
						ModemStatusMessage.SignalStrength.Excellent < sigStr.Value))
				{
					this.CheckModemStatusErrorCounter++;
					if (this.CheckModemStatusErrorCounter % 30 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_gnss_connection_modem_weak_signal));
					}
				}
				else
				{
					this.CheckModemStatusErrorCounter = 0;
				}
			}
		}

		private uint CheckDeviceRtkModeCounter { get; set; }

		/// <summary>
		/// For two device-based sources, every tenth pass with the device in Static mode shows a
		/// toast. Any other mode resets the counter.
		/// </summary>
		private void CheckDeviceRtkMode()
		{
			if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Yanmar ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet)
			{
				if (this.AgriBusDevice.DeviceMode.GetValueOrDefault() == DeviceModeEnum.Static)
				{
					this.CheckDeviceRtkModeCounter++;
					if (this.CheckDeviceRtkModeCounter % 10 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_not_basestation_mode));
					}
				}
				else
				{
					this.CheckDeviceRtkModeCounter = 0;
				}
			}
		}

		public bool NeedUpdateG2Esp { get; set; }

		public bool NeedUpdateG2Nxp { get; set; }

		public bool NeedUpdateGMiniR { get; set; }

		public uint CurrentDeviceFwVersionG2Esp { get; private set; }

		public uint CurrentDeviceFwVersionG2Nxp { get; private set; }

		public uint CurrentDeviceFwVersionGMiniR { get; private set; }

		/// <summary>
		/// G2 String versionを確認する
		/// G-Mini R String versionを確認する
		/// </summary>
		private void CheckDeviceFwVersion()
		{
			// Needs a known Bluetooth device that has a name. Versions are read from the device
			// only when the name matches the series expected for the configured source, and a
			// missing version becomes 0.
			if (this.BluetoothSppService.BluetoothDevice == null)
				return;
			if (this.BluetoothSppService.BluetoothDevice.Name == null)
				return;

			if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Yanmar)
			{
				// G2の場合
				if (!Bluetooth.BluetoothPrefix.IsG2Series(this.BluetoothSppService.BluetoothDevice.Name))
					return;

				this.CurrentDeviceFwVersionG2Esp = this.AgriBusDevice.EspFirmwareVersionValue ?? 0;
				this.CurrentDeviceFwVersionG2Nxp = this.AgriBusDevice.NxpFirmwareVersionValue ?? 0;
			}
			else if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet)
			{
				// G-MINI-Rの場合
				if (!Bluetooth.BluetoothPrefix.IsGMiniRSeries(this.BluetoothSppService.BluetoothDevice.Name))
					return;

				this.CurrentDeviceFwVersionGMiniR = this.AgriBusDevice.NxpFirmwareVersionValue ?? 0;
			}
		}

		private uint CheckDeviceAttitudeCounter { get; set; }

		/// <summary>
		/// For the Bluetooth device sources while connected, a mounting attitude whose X or Y is
		/// exactly 0 is treated as not calibrated. The toast repeats every sixtieth pass, about
		/// once a minute.
		/// </summary>
		private void CheckDeviceAttitude()
		{
			if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Yanmar ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BlueG3Mini ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BlueNmeaList ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet)
			{
				if (this.BluetoothSppService.IsConnected)
				{
					var mount = this.NaviSettings.CurrentImuSetting.MountingAttitude;
					if (mount.X == 0 || mount.Y == 0)
					{
						this.CheckDeviceAttitudeCounter++;
						if (this.CheckDeviceAttitudeCounter % 60 == 0)
						{
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_failed_to_calibration));
						}
					}
					else
					{
						this.CheckDeviceAttitudeCounter = 0;
					}
				}
			}
		}

		private uint CheckDeviceAccelCounter { get; set; }

		/// <summary>
		/// Same scheme for the accelerometer: a Z reading below 0.9 counts toward a toast every
		/// sixtieth pass, and any other reading resets the counter.
		/// </summary>
		private void CheckDeviceAccel()
		{
			if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Yanmar ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BlueG3Mini ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.BlueNmeaList ||
				this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet)
			{
				if (this.BluetoothSppService.IsConnected)
				{
					if (this.AgriBusDevice.ImuAccel.Z < 0.9)
					{
						this.CheckDeviceAccelCounter++;
						if (this.CheckDeviceAccelCounter % 60 == 0)
						{
							ShowToastMsg(GetResourceString(Resource.String.toast_msg_failed_to_calibration));
						}
					}
					else
					{
						this.CheckDeviceAccelCounter = 0;
					}
				}
			}
		}

		private GeoInfoModule CurrentStickOutField { get; set; }
		private GeoInfoModule LastStickOutField { get; set; }

		/// <summary>
		/// Runs only in normal guidance with an active position. It probes the point 8 m ahead
		/// along the heading, or 8 m behind when reversing, and finds the field that contains it.
		/// The warning fires once per crossing: the vehicle is in a field, the probe was in a field
		/// on the last pass, and it is not now.
		/// </summary>
		private void CheckStickOutField()
		{
			if (NaviSettings.CurrentGuidanceMode != AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal)
				return;

			if (!CurrentGnssStatus.PositionStatus.IsActive)
				return;

			var heading = GuidanceController.AutoDriveModule.MobileStatus.Heading;

			// 進行方向の8m先を調べる
			var distance = GuidanceController.AutoDriveModule.MobileStatus.Direction == Aid.Navigation.MobileStatus.DirectionEnum.Backward ? -8 : 8;
			// Heading is in degrees. The forward offset (0, distance, 0) is rotated about Z into
			// world coordinates and added to the current position.
			var worldOffset = Matrix3.RotateAroundAxisZ(heading * (Math.PI / 180.0)) * new Vector3(0, distance, 0);
			var p = CurrentGnssStatus.UtmPoint + worldOffset;

			this.CurrentStickOutField = this.StorageManager.FieldItemHandler.List.FindModuleByUtmPoint(p, true);

			if (CurrentField != null && CurrentStickOutField == null && LastStickOutField != null)
			{
				ShowToastMsg(GetResourceString(Resource.String.information_about_to_exit_the_field));
				SoundPoolPlay(SoundAlert);
			}

			LastStickOutField = CurrentStickOutField;
		}

		private uint CheckVehicleSpeedCounter { get; set; }
		/// <summary>
		/// For one GNSS source while steering is on, a speed below 0.25 gives an alert on every
		/// third pass. A higher speed resets the counter.
		/// </summary>
		private void CheckVehicleSpeed()
		{
			if (this.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Mobet && this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
			{
				if (GuidanceController.AutoDriveModule.MobileStatus.Velocity.L < 0.25)
				{
					this.CheckVehicleSpeedCounter++;
					if (this.CheckVehicleSpeedCounter % 3 == 0)
					{
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_auto_steer_low_speed));
						SoundPoolPlay(this.SoundAlert);
					}
				}
				else
				{
					this.CheckVehicleSpeedCounter = 0;
				}
			}
		}

		private uint CheckTurnGuidanceCounter { get; set; }

		/// <summary>
		/// While steering is on and a turn is in progress, every pass shows the turn-direction
		/// toast and plays the alert.
		/// </summary>
		private void CheckTurnGuidance()
		{
			if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On && this.TurnGuidanceController.IsTurning)
			{
				this.CheckTurnGuidanceCounter++;
				switch (this.TurnGuidanceController.TurnDirection)
				{
					case Aid.AgriBusCore.TurnDirectionEnum.Left:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_confirm_turnon_left));
						break;
					case Aid.AgriBusCore.TurnDirectionEnum.Right:
						ShowToastMsg(GetResourceString(Resource.String.toast_msg_confirm_turnon_right));
						break;
					default:
						break;
				}
				this.SoundPoolPlay(SoundAlert);
			}
		}

		/// <summary>
		/// After resetting to Idle, a client that is currently idle produces no toast on the next
		/// check.
		/// </summary>
		public void ClearStatus()
		{
			this.CheckedGnssCorrectionConnectionStatusNavi = GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Idle;
		}

		/// <summary>
		/// Switches the form activity to its settings view and selects the mounting menu. Does
		/// nothing without a form activity.
		/// </summary>
		private void OpenMountingSettingsForAttitude(Android.Views.View obj)
		{
			NaviApplication.NaviFormActivity?.ChangeViewTo(NaviApplication.NaviFormActivity?.SettingsForm);
			NaviApplication.NaviFormActivity?.Setting?.SelectMenu("AgriBusMounting");
		}

		private void OpenMountingSettingsForAccel(Android.Views.View obj)
		{
			NaviApplication.NaviFormActivity?.ChangeViewTo(NaviApplication.NaviFormActivity?.SettingsForm);
			NaviApplication.NaviFormActivity?.Setting?.SelectMenu("AgriBusMounting");
		}

		private void OpenVolumeSettings(Android.Views.View obj)
		{
			NaviApplication.NaviFormActivity?.ChangeViewTo(NaviApplication.NaviFormActivity?.SettingsForm);
			NaviApplication.NaviFormActivity?.Setting?.SelectMenu("Volume");
		}

		/// <summary>
		/// The last steer angle estimated from the gyro. It keeps its value while the vehicle is
		/// too slow to update it.
		/// </summary>
		public double? EstimatedSteerAngleFromGyro { get; private set; }

		/// <summary>
		/// Distances travelled since steering last turned on or off, together with the last counted
		/// positions. AutoDriveSteerTask resets one pair whenever steering is in the other state.
		/// </summary>
		private double? DistanceAutoSteerIsOn { get; set; }
		private double? DistanceAutoSteerIsOff { get; set; }
		private UtmPoint? LastUtmPointAutoSteerIsOn { get; set; }
		private UtmPoint? LastUtmPointAutoSteerIsOff { get; set; }

		/// <summary>
		/// Sets the filter ratios, waits two seconds, then loops. Every 100 ms, for the five listed
		/// sources, it copies the device's steer type into the settings, hands the steer state to
		/// the guidance module and runs the steps for the device's steer type, ending with the send
		/// calls. Other sources force steering off and wait two seconds. Cancellation ends the
		/// loop; other errors are reported and followed by a 100 ms pause.
		/// </summary>
		private async Task DoAutoDriveTasks(CancellationToken cancellationToken)
		{
			// Read only once, before the loop, yet fed to the simulated tractor on every pass.
			var autoDriveSpeedAndDirectionCommand_Speed = this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.Speed;
			this.EstimatedSteerAngleLowPass.Ratio = EstimatedSteerAngleLowPassRatio;
			this.EstimatedSteerAngleFromGyroLowPass.Ratio = EstimatedSteerAngleFromGyroLowPassRatio;

			// 接続して安定するまで少し待つ
			try
			{
				await Task.Delay(2000, cancellationToken);
			}
			catch
			{
				return;
			}

			var lastTimerCount = TimerCountUtility.TimerCount;
			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					var timerCount = TimerCountUtility.TimerCount;
					var elapsedTime = timerCount - lastTimerCount;
					lastTimerCount = timerCount;

					var gnssSource = this.NaviSettings.CurrentGnssSetting.GnssSource;

					// For one source, while steering is on, the guidance targets for gear, speed
					// and steer angle are copied into the simulated tractor module.
					if (gnssSource == GnssSourceEnum.Mfarm && this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
					{
						var simulatedTractorModule = GuidanceController.SimulatedTractorModule;

						if (GuidanceController.AutoDriveModule.GearPosition.TargetValue != null)
						{
							simulatedTractorModule.DirectionRemote.TargetValue = GuidanceController.AutoDriveModule.GearPosition.TargetValue.Value;
						}
						simulatedTractorModule.VehicleSpeedRemote.TargetValue = autoDriveSpeedAndDirectionCommand_Speed;
						if (GuidanceController.AutoDriveModule.SteeringAngle.TargetValue != null)
						{
							simulatedTractorModule.SteeringAngleRemote.TargetValue = GuidanceController.AutoDriveModule.SteeringAngle.TargetValue.Value;
						}
					}

					if (gnssSource == GnssSourceEnum.Mfarm ||
						gnssSource == GnssSourceEnum.BlueG3Mini ||
						gnssSource == GnssSourceEnum.Geonics ||
						gnssSource == GnssSourceEnum.Mobet ||
						gnssSource == GnssSourceEnum.Yanmar)
					{
						if (this.AgriBusDevice.AutoDriveConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
						{
							var currentAutoDriveType = this.AgriBusDevice.AutoDriveSteerType;
							// A known device type replaces the configured one, so the settings
							// follow whatever device is connected. None never overwrites.
							if (NaviSettings.CurrentAutoSteerSetting.AutoDriveType != currentAutoDriveType && currentAutoDriveType != AutoDriveSteerTypeEnum.None)
								NaviSettings.CurrentAutoSteerSetting.AutoDriveType = currentAutoDriveType;
						}

						var refLine = GuidanceController.AutoDriveModule.RefLine;

						GuidanceController.AutoDriveModule.AutoSteerControlCommand = AutoDriveSteerControl;

						// Order inside each case matters. AutoDriveSteerTask writes the steer
						// command, AutoDriveTask reads it back for the robot types, and only then
						// are the commands sent.
						switch (this.AgriBusDevice.AutoDriveSteerType)
						{
							case AutoDriveSteerTypeEnum.None:       // 自動操舵は機能しない（自動操舵の操作スイッチで状態を変更は可能だが、無効にしておく）
								this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
								this.AgriBusDevice.IsSendedHxgnOverrideGainMessage = false;
								break;

							case AutoDriveSteerTypeEnum.Mam:
								await this.AutoDriveTaskMAM(refLine, cancellationToken);
								break;

							case AutoDriveSteerTypeEnum.Hexagon:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.Hexagon, refLine, cancellationToken);
								await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, false);
								await AgriBusDevice.SendHxgnOverrideGainMessage(cancellationToken);
								break;

							case AutoDriveSteerTypeEnum.IsoDanfoss:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.IsoDanfoss, refLine, cancellationToken);
								await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, false);
								break;

							case AutoDriveSteerTypeEnum.KeyaRevA:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.KeyaRevA, refLine, cancellationToken);
								await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, false);
								break;

							case AutoDriveSteerTypeEnum.KeyaRevB:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.KeyaRevB, refLine, cancellationToken);
								await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, false);
								break;

							case AutoDriveSteerTypeEnum.KubotaRobot:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.KubotaRobot, refLine, cancellationToken);
								this.AutoDriveTask(refLine);
								await AgriBusDevice.SendAutoDriveCommands(cancellationToken);
								break;

							case AutoDriveSteerTypeEnum.YamahaRobot:
								await this.AutoDriveSteerTask(elapsedTime, AutoDriveSteerTypeEnum.YamahaRobot, refLine, cancellationToken);
								this.AutoDriveTask(refLine);
								await AgriBusDevice.SendAutoDriveCommands(cancellationToken);
								break;
						}

						// 待機
						await Task.Delay(100, cancellationToken);
					}
					else
					{
						this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);

						try
						{
							// 待機
							await Task.Delay(2000, cancellationToken);
						}
						catch (OperationCanceledException)
						{
							// このタスクをキャンセル
							return;
						}
					}
				}
				catch (System.Exception e)
				{
					// このタスクをキャンセル
					if (cancellationToken.IsCancellationRequested)
						break;

					Crashes.TrackError(e);

					// 待機
					await Task.Delay(100);
				}
			}
		}

		/// <summary>
		/// Starts from the device's current command values, so when the steer connection is down
		/// they are written back unchanged. It accumulates the distance for the current on or off
		/// state. Above a speed of 0.0277 it updates the gyro estimate and may auto-adjust the
		/// centre. Then it computes the turn angle, the target angle and the commands, writing each
		/// command group under its own lock.
		/// </summary>
		private async Task AutoDriveSteerTask(ulong elapsedTime, AutoDriveSteerTypeEnum steerType, RefLineItem refLine, CancellationToken cancellationToken)
		{
			var steerType_ = this.AgriBusDevice.AutoDriveSteerCommmnd.SteerType;
			var steerControlCmd_ = this.AgriBusDevice.AutoDriveSteerCommmnd.SteerControlCommand;
			var steerAngle_ = this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngle;
			var centerDrift_ = this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngleCenterDrift;
			var curvature_ = this.AgriBusDevice.AutoDriveSteerCommmnd.Curvature;
			var HxgnMotorGain_ = this.AgriBusDevice.AutoDriveSteerCommmnd.HxgnMotorGain;
			var HxgnGyroFeedback_ = this.AgriBusDevice.AutoDriveSteerCommmnd.HxgnGyroFeedback;
			var keyaOverrideTh_ = this.AgriBusDevice.AutoDriveSteerCommmnd.KeyaOverrideThreshold;

			var control_ = this.AgriBusDevice.AutoSteerMotorCommand.Control;
			var motorSteerAngle_ = this.AgriBusDevice.AutoSteerMotorCommand.SteerAngle;
			var motorSteerAngleCenterDrift_ = this.AgriBusDevice.AutoSteerMotorCommand.SteerAngleOffset;

			this.GuidanceController.AutoDriveModule.SteeringAnglePGainAdjustment = 1;

			// 操舵角フィルタ用
			if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
			{
				if (this.LastUtmPointAutoSteerIsOn.HasValue)
				{
					// Positions 0.04 apart are not counted one by one. Once the vehicle is 0.1 or
					// more from the last counted point, the whole displacement is added and that
					// point becomes the new reference.
					var vec = this.CurrentGnssStatus.UtmPoint - this.LastUtmPointAutoSteerIsOn.Value;

					// 高さ情報を捨てる
					vec.Z = 0.0;
					if (EstimatedSteerAngleFromGyroLowPassRatio <= vec.L)
					{
						this.LastUtmPointAutoSteerIsOn = this.CurrentGnssStatus.UtmPoint;
						this.DistanceAutoSteerIsOn = this.DistanceAutoSteerIsOn + vec.L;
					}
				}
				else
				{
					this.LastUtmPointAutoSteerIsOn = this.CurrentGnssStatus.UtmPoint;
					this.DistanceAutoSteerIsOn = 0.0;
				}
			}
			else
			{
				this.LastUtmPointAutoSteerIsOn = null;
				this.DistanceAutoSteerIsOn = 0.0;
			}

			// 直進区間の操舵角フィルタ用
			if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.Off)
			{
				if (this.LastUtmPointAutoSteerIsOff.HasValue)
				{
					var vec = this.CurrentGnssStatus.UtmPoint - this.LastUtmPointAutoSteerIsOff.Value;
					vec.Z = 0.0;
					if (EstimatedSteerAngleFromGyroLowPassRatio <= vec.L)
					{
						this.LastUtmPointAutoSteerIsOff = this.CurrentGnssStatus.UtmPoint;
						this.DistanceAutoSteerIsOff = this.DistanceAutoSteerIsOff + vec.L;
					}
				}
				else
				{
					this.LastUtmPointAutoSteerIsOff = this.CurrentGnssStatus.UtmPoint;
					this.DistanceAutoSteerIsOff = 0.0;
				}
			}
			else
			{
				this.LastUtmPointAutoSteerIsOff = null;
				this.DistanceAutoSteerIsOff = 0.0;
			}

			var wheelBase = this.NaviSettings.CurrentAutoSteerSetting.WheelBase;
			// The wheelbase is clamped to 0.1..10 before it feeds the gyro estimate and divides
			// the curvature.
			var trimmedWheelBase = Utility.Calc.TrimValue<double>(wheelBase, 0.1f, 10.0);

			var v = this.GuidanceController.AutoDriveModule.MobileStatus.Velocity;
			var velocity = v.L;
			var direction = this.GuidanceController.AutoDriveModule.MobileStatus.Direction;

			if (0.0277f < velocity)
			{
				// ジャイロから操舵角を推定してフィルタ処理する
				var raw = this.AgriBusDevice.ImuGyroCalibrated;
				this.EstimatedSteerAngleFromGyro = Guidance.AutoDriveModule.EstimateSteerAngleFromGyroValue(
					raw.Z, velocity, direction, trimmedWheelBase);

				if (this.EstimatedSteerAngleFromGyro != null)
				{
					this.EstimatedSteerAngleFromGyroLowPass.SetNewValue(this.EstimatedSteerAngleFromGyro.Value);
				}

				// センターアシスト計算
				if (NaviSettings.CurrentAutoSteerSetting.CenterAutoAdjustment)
				{
					// Auto-adjustment runs only while CheckAutoSteerCenterStatus is false and
					// steering has been off for more than 0.1 of distance. A filtered angle within
					// 3 of the reference angle advances the counter, and every third such pass
					// sends it as the centre. A larger difference makes it the new reference. For
					// reference 2.0, readings 2.5, 3.1 and 4.8 are all within 3, so the third
					// sends 4.8.
					if (CheckAutoSteerCenterStatus() == false)
					{
						var adjustableEstimatedSteerAngleLowPassDistanceRatio = EstimatedSteerAngleFromGyroLowPassRatio;
						if ((this.AutoDriveSteerControl == AutoDriveControlCommandEnum.Off) &&
							(adjustableEstimatedSteerAngleLowPassDistanceRatio < this.DistanceAutoSteerIsOff))
						{
							if (this.CenterAutoAdjustmentAngle.HasValue)
							{
								if (Math.Abs(this.EstimatedSteerAngleFromGyroLowPass.FilteredValue - this.CenterAutoAdjustmentAngle.Value) < 3.0)
								{
									this.CenterAutoAdjustmentCounter++;
									if (this.CenterAutoAdjustmentCounter % 3 == 0)
									{
										await this.SetAutoSteeringCenter(this.EstimatedSteerAngleFromGyroLowPass.FilteredValue, cancellationToken);
									}
								}
								else
								{
									this.CenterAutoAdjustmentCounter = 0;
									this.CenterAutoAdjustmentAngle = this.EstimatedSteerAngleFromGyroLowPass.FilteredValue;
								}
							}
							else
							{
								this.CenterAutoAdjustmentCounter = 0;
								this.CenterAutoAdjustmentAngle = this.EstimatedSteerAngleFromGyroLowPass.FilteredValue;
							}
						}
					}
				}
			}

			// （参照線の情報と比較して）自動操舵用のステアリングアングル値を算出する
			var steerAngleOfTurnGuidance = this.TurnGuidanceController.CalcSteerAngle(
				this.GuidanceController.AutoDriveModule.EstimatedRefPoint, this.GuidanceController.AutoDriveModule.EstimatedHeading);

			// The turn angle is handed to the guidance module on every pass, even when it is null
			// or steering is off.
			this.GuidanceController.AutoDriveModule.TurnSteeringAngle = steerAngleOfTurnGuidance;
			this.GuidanceController.AutoDriveModule.IsTurning = this.TurnGuidanceController.IsTurning;

			float targetAngle = 0;
			// Commands are rebuilt only while the steer connection is up; otherwise the loaded
			// values are written back.
			if (this.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
			{
				// AutoSteerSwitchON,OFFの状態に合わせてModeのDisable(OFF)|Enable(ON)を切り替える
				if (this.AgriBusDevice.IsAutoSteerSwitchON)
				{
					// The switch acts as a toggle: each pass that sees IsAutoSteerSwitchON flips
					// the state through SetAutoDriveSteerControl.
					switch (this.AutoDriveSteerControl)
					{
						case AutoDriveControlCommandEnum.Off:
							this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
							break;

						case AutoDriveControlCommandEnum.On:
							this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
							break;
					}
				}

				if (this.GuidanceController.AutoDriveModule.SteeringAngleTargetValueEnabled)
				{
					// Steering help is requested only for devices that do not accept steer
					// settings.
					bool autodriveHelpSteer = this.AgriBusDevice.AutoDriveSteerSettingsAcceptable ? false : true;

					// During a turn the turn-guidance angle is used; a null turn angle leaves the
					// target at 0.
					if (this.TurnGuidanceController.IsTurning)
					{
						// 回頭時の直線化が有効な時
						if (steerAngleOfTurnGuidance != null)
						{
							targetAngle = (float)steerAngleOfTurnGuidance.Value;
						}
					}
					else
					{
						Aid.AgriBusCore.AutoDriveSteerControlTypeEnum autodriveType = this.NaviSettings.CurrentAutoSteerSetting.ControlType;
						switch (autodriveType)
						{
							// 角度指示型
							case Aid.AgriBusCore.AutoDriveSteerControlTypeEnum.SteerAngleBase:
								// A null target makes .Value throw. That ends this pass, and
								// DoAutoDriveTasks reports the exception.
								targetAngle = this.GuidanceController.AutoDriveModule.GetSteeringAngleTargetValue(true, autodriveHelpSteer, false).Value;
								break;

							// 運動制御型
							case Aid.AgriBusCore.AutoDriveSteerControlTypeEnum.GyroFeedback:
								targetAngle = this.GuidanceController.AutoDriveModule.GetSteeringAngleTargetValue(false, autodriveHelpSteer, false).Value;

								// PD制御
								if (this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
								{
									if (this.EstimatedSteerAngleFromGyro != null &&
										0.0277f < velocity)
									{
										// 目標操舵角
										var gainedSteeringAngle = targetAngle;

										// 現在操舵角
										var realPresentSteeringAngle = this.EstimatedSteerAngleFromGyro.Value;

										// 前回の指令操舵角と現在操舵角との差
										var deltaGradient = steerAngle_ - realPresentSteeringAngle;

										// PD比例ゲイン
										var paramD = this.NaviSettings.CurrentAutoSteerSetting.ParamDGain;

										// The two lines reduce to previous + D × (goal −
										// previous). Example: previous 4, goal 10, actual 6 and D
										// 0.5 give 4 + 2 − (−1) = 7, and the integral changes by
										// (4 − 6) × 0.5 = −1.
										targetAngle = steerAngle_ + (float)((gainedSteeringAngle - realPresentSteeringAngle) * paramD);
										targetAngle -= (float)(deltaGradient * paramD);
										this.GuidanceController.AutoDriveModule.GainedOffsetIntegral += deltaGradient * paramD;
									}
								}
								break;

							default:
								targetAngle = 0;        // Just initialization
								break;
						}
					}

					EstimatedSteerAngleLowPass.SetNewValue(targetAngle);
					steerType_ = steerType;
					steerControlCmd_ = this.AutoDriveSteerControl;
					steerAngle_ = targetAngle;
					centerDrift_ = (float)this.GuidanceController.AutoDriveModule.GainedOffsetIntegral;
					// Curvature is tan(−angle) divided by the wheelbase, times 1000. For 10° on a
					// wheelbase of 2.5: tan(−0.1745) / 2.5 × 1000 ≈ −70.5.
					curvature_ = (float)(Math.Tan(-1 * targetAngle * (Math.PI / 180.0)) / trimmedWheelBase * 1000);    // No dimension
					HxgnMotorGain_ = (ushort)(int)this.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain;
					HxgnGyroFeedback_ = Utility.Calc.TrimValue<byte>(
						(byte)(this.NaviSettings.CurrentAutoSteerSetting.ParamDGain * 250), 0, 250);
					keyaOverrideTh_ = (byte)this.NaviSettings.CurrentAutoSteerSetting.KeyaOverrideThreshold;

					control_ = this.AutoDriveSteerControl == AutoDriveControlCommandEnum.On;
					motorSteerAngle_ = targetAngle;
					motorSteerAngleCenterDrift_ = (float)this.GuidanceController.AutoDriveModule.GainedOffsetIntegral;
				}
				else
				{
					// Without a target value, steering is turned off and neutral defaults are
					// sent: zero angle, drift and curvature, and a gyro feedback of 25.
					this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);

					// Default値設定
					steerType_ = steerType;
					steerControlCmd_ = AutoDriveControlCommandEnum.Off;
					steerAngle_ = 0.0f;
					centerDrift_ = 0.0f;
					curvature_ = 0.0f;
					HxgnMotorGain_ = (ushort)(int)this.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain;
					HxgnGyroFeedback_ = 25;

					// motorControl
					control_ = false;
					motorSteerAngle_ = 0f;
					motorSteerAngleCenterDrift_ = 0f;
				}
			}

			// Each group is written under the command's own SyncRoot, so a sender sees the whole
			// set from one pass.
			lock (this.AgriBusDevice.AutoDriveSteerCommmnd.SyncRoot)
			{
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerType = steerType_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerControlCommand = steerControlCmd_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngle = steerAngle_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngleCenterDrift = centerDrift_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.Curvature = curvature_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.HxgnMotorGain = HxgnMotorGain_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.HxgnGyroFeedback = HxgnGyroFeedback_;
				this.AgriBusDevice.AutoDriveSteerCommmnd.KeyaOverrideThreshold = keyaOverrideTh_;
			}

			lock (this.AgriBusDevice.AutoSteerMotorCommand.SyncRoot)
			{
				this.AgriBusDevice.AutoSteerMotorCommand.Control = control_;
				this.AgriBusDevice.AutoSteerMotorCommand.SteerAngle = motorSteerAngle_;
				this.AgriBusDevice.AutoSteerMotorCommand.SteerAngleOffset = motorSteerAngleCenterDrift_;
			}
		}

		/// <summary>
		/// Builds the speed, direction and hitch/PTO commands for the robot steer types from the
		/// guidance gear and implement targets, starting from the device's current values. Steer
		/// angle and curvature are read back from the command AutoDriveSteerTask has just written,
		/// and are zeroed in every stop case. Without a gear target, the loaded direction and speed
		/// are kept.
		/// </summary>
		private void AutoDriveTask(RefLineItem refLine)
		{
			// load
			var dir = this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.Direction;
			var spd = this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.Speed;
			var hasFrontHitch = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontHitchAvailable;
			var frontHitchPos = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontHitchPosition;
			var frontPtoEngage = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoEngagement;
			var frontPtoMode = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoMode;
			var frontPtoEco = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoEcoMode;
			var frontPtoSp = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoSpeed;
			var hasRearHitch = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearHitchAvailable;
			var rearHitchPos = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearHitchPosition;
			var rearPtoEngage = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoEngagement;
			var rearPtoMode = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoMode;
			var rearPtoEco = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoEcoMode;
			var rearPtoSp = this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoSpeed;
			float sa = this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngle;
			float cv = this.AgriBusDevice.AutoDriveSteerCommmnd.Curvature;

			if (this.GuidanceController.AutoDriveModule.GearPosition.TargetValue.HasValue)
			{
				switch (this.GuidanceController.AutoDriveModule.GearPosition.TargetValue.Value)
				{
					case -1:    // 後進ギア
						dir = AutoDriveDirectionEnum.Backward;
						// Reverse uses the moving speed times the reverse ratio; 2.0 × 0.5 gives
						// 1.0.
						spd = (float)(this.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnMoving *
							this.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnBackward);
						break;

					case 0:     // ニュートラルギア
						dir = AutoDriveDirectionEnum.Neutral;
						// 操舵と車速を停止指令。
						sa = 0f;
						cv = 0f;
						break;

					case 1:     // 前進ギア
						dir = AutoDriveDirectionEnum.Forward;
						switch (this.GuidanceController.AutoDriveModule.ImplementSwitch.TargetValue)
						{
							case 0: // 作業OFF中
								spd = (float)this.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnMoving;
								break;

							case 1: // 作業ON中
								spd = (float)this.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnWorking;
								break;

							default:    // 作業状態不明なら停止指令
								dir = AutoDriveDirectionEnum.Neutral;
								sa = 0f;
								cv = 0f;
								break;
						}
						break;

					default:        // ギア信号不明（非正規の目標値）なら停止指令
						dir = AutoDriveDirectionEnum.Neutral;
						sa = 0f;
						cv = 0f;
						break;
				}
			}

			// The front hitch and PTO are always sent as not available and don't-care, with
			// position 100. The rear follows the settings for work off or work on, and keeps these
			// defaults for any other work state.
			hasFrontHitch = false;
			frontHitchPos = 100;
			frontPtoEngage = AutoDrivePtoEngagementCommandEnum.DontCare;
			frontPtoMode = AutoDrivePtoModeCommandEnum.DontCare;
			frontPtoEco = AutoDrivePtoEcoModeCommandEnum.DontCare;
			frontPtoSp = 0;

			hasRearHitch = false;
			rearHitchPos = 100;
			rearPtoEngage = AutoDrivePtoEngagementCommandEnum.DontCare;
			rearPtoMode = AutoDrivePtoModeCommandEnum.DontCare;
			rearPtoEco = AutoDrivePtoEcoModeCommandEnum.DontCare;
			rearPtoSp = 0;
			switch (this.GuidanceController.AutoDriveModule.ImplementSwitch.TargetValue)
			{
				case 0:
					// 作業OFF
					hasRearHitch = this.NaviSettings.CurrentAutoSteerSetting.RearHitchControlEnabled;
					rearHitchPos = (float)this.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnMoving;
					rearPtoEngage = this.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving;
					rearPtoMode = this.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving;
					rearPtoEco = this.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving;
					rearPtoSp = 0f;
					break;

				case 1:
					// 作業ON
					hasRearHitch = this.NaviSettings.CurrentAutoSteerSetting.RearHitchControlEnabled;
					rearHitchPos = (float)this.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnWorking;
					rearPtoEngage = this.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking;
					rearPtoMode = this.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking;
					rearPtoEco = this.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking;
					rearPtoSp = 0f;
					break;
			}
			// store
			lock (this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.SyncRoot)
			{
				this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.Direction = dir;
				this.AgriBusDevice.AutoDriveSpeedAndDirectionCommand.Speed = spd;
			}
			lock (this.AgriBusDevice.AutoDriveHitchAndPtoCommand.SyncRoot)
			{
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontHitchAvailable = hasFrontHitch;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontHitchPosition = frontHitchPos;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoEngagement = frontPtoEngage;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoMode = frontPtoMode;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoEcoMode = frontPtoEco;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.FrontPtoSpeed = frontPtoSp;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearHitchAvailable = hasRearHitch;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearHitchPosition = rearHitchPos;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoEngagement = rearPtoEngage;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoMode = rearPtoMode;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoEcoMode = rearPtoEco;
				this.AgriBusDevice.AutoDriveHitchAndPtoCommand.RearPtoSpeed = rearPtoSp;
			}
			lock (this.AgriBusDevice.AutoDriveSteerCommmnd.SyncRoot)
			{
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerAngle = sa;
				this.AgriBusDevice.AutoDriveSteerCommmnd.Curvature = cv;
			}
		}

		/// <summary>
		/// Drives the device type that has its own steer and robot messages. The device's
		/// activation state sets the steer state. The sensitivity scales the P gain: sensitivity 5
		/// gives 0.4, 3 gives 0 and 1 gives −0.4. LED, gear, implement and error-status values are
		/// built, written under their locks, and both message sets are sent.
		/// </summary>
		private async Task AutoDriveTaskMAM(RefLineItem refLine, CancellationToken cancellationToken)
		{
			// load
			bool buzzer = this.AgriBusDevice.MamSteerCommmnd.Buzzer;
			bool grLed = this.AgriBusDevice.MamSteerCommmnd.GreenLed;
			bool red = this.AgriBusDevice.MamSteerCommmnd.RedLed;
			short sa = this.AgriBusDevice.MamSteerCommmnd.SteeringAngle;
			short vs = this.AgriBusDevice.MamSteerCommmnd.VehicleSpeed;
			MamRobotCommandMessage.SwitchControlStateEnum sc = this.AgriBusDevice.MamRobotCommmnd.SteeringControl;
			MamRobotCommandMessage.SwitchControlStateEnum pb = this.AgriBusDevice.MamRobotCommmnd.ParkingBrakeControl;
			MamRobotCommandMessage.RobotControlStatusEnum nv = this.AgriBusDevice.MamRobotCommmnd.RobotControlStatus;
			MamRobotCommandMessage.DirectionControlStateEnum dr = this.AgriBusDevice.MamRobotCommmnd.DirectionControl;
			MamRobotCommandMessage.SwitchControlStateEnum im = this.AgriBusDevice.MamRobotCommmnd.ImplementControl;

			// Mirrors the device's reported activation into the local flag, which then turns
			// steering on or off on every pass.
			if (this.AgriBusDevice.MamSteerActivated != this.AgriBusDevice.MamSteerStatus.Activated)
			{
				this.AgriBusDevice.MamSteerActivated = this.AgriBusDevice.MamSteerStatus.Activated;
			}

			if (this.AgriBusDevice.MamSteerActivated)
			{
				this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
			}
			else
			{
				this.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
			}

			// 操舵角目標値のPIDのprop値を感度設定に合わせて調整
			this.GuidanceController.AutoDriveModule.SteeringAnglePGainAdjustment = (this.AgriBusDevice.MamSteerStatus.Sensitivity - 3.0) * 0.2;

			var deg = this.GuidanceController.AutoDriveModule.GetSteeringAngleTargetValue(true, true, true);
			// The target in degrees is sent in tenths with the sign flipped: 12.34 becomes
			// (short)(−123.4) = −123. A null target is later sent as 0.
			short? sta = deg == null ? (short?)null : (short)(deg.Value * 10.0f * -1.0f);

			// LED点滅の周期
			ulong buzzSpan = 800;

			var buzzerForStartOrEnd = false;
			var greenLedForStartOrEnd = false;

			if (refLine != null)
			{
				if (refLine.RefLineExists)
				{
					greenLedForStartOrEnd = true;
				}
				else if (refLine.RefLineStartIndex != null)
				{
					// Blinking uses timer windows of 800. Green is lit in even windows and red,
					// below, in odd ones, so when both blink they alternate.
					greenLedForStartOrEnd = ((TimerCountUtility.TimerCount / buzzSpan) % 2) == 0;
				}
			}

			var revertedLedForStartOrEnd = false;

			// Red blinks while no position arrives. It is off once the line exists and has a start
			// index, and on otherwise, including when there is no line.
			if (CurrentGnssStatus.PositionStatus.IsActive == false)
			{
				// 点滅。
				revertedLedForStartOrEnd = ((TimerCountUtility.TimerCount / buzzSpan) % 2) == 1;
			}
			else if (refLine != null)
			{
				if (refLine.RefLineExists && refLine.RefLineStartIndex != null)
				{
					// 点灯なし
					revertedLedForStartOrEnd = false;
				}
				else
				{
					// 点灯
					revertedLedForStartOrEnd = true;
				}
			}
			else
			{
				// 点灯
				revertedLedForStartOrEnd = true;
			}

			if ((this.AgriBusDevice.MamSteerStatus.ButtonStatePushEdge & 0x04) != 0)
			{
				this.GuidanceController.AutoDriveModule.StartGuidance();
			}

			// The buzzer is never sounded and the speed command is always 0 here.
			buzzer = buzzerForStartOrEnd;
			grLed = greenLedForStartOrEnd;
			red = revertedLedForStartOrEnd;
			sa = sta ?? 0;
			vs = 0;

			sc = MamRobotCommandMessage.SwitchControlStateEnum.On;
			pb = MamRobotCommandMessage.SwitchControlStateEnum.NoControl;
			nv = MamRobotCommandMessage.RobotControlStatusEnum.AutoModeAutoControl;

			// Reverse gear is sent as neutral, and a null gear keeps the direction loaded from the
			// device.
			switch (this.GuidanceController.AutoDriveModule.GearPosition.TargetValue)
			{
				case -1:    // 後進ギア
					dr = MamRobotCommandMessage.DirectionControlStateEnum.Neutral;
					break;

				case 0:     // ニュートラルギア
					dr = MamRobotCommandMessage.DirectionControlStateEnum.Neutral;
					sa = 0;
					break;

				case 1:     // 前進ギア
					dr = MamRobotCommandMessage.DirectionControlStateEnum.Forward;
					break;

				case null:
					break;

				default:    // ギア信号不明（非正規の目標値）なら停止指令
					dr = MamRobotCommandMessage.DirectionControlStateEnum.Neutral;
					break;
			}

			switch (this.GuidanceController.AutoDriveModule.ImplementSwitch.TargetValue)
			{
				case 0:
					// 作業OFF
					im = MamRobotCommandMessage.SwitchControlStateEnum.Off;
					break;

				case 1:
					// 作業ON
					im = MamRobotCommandMessage.SwitchControlStateEnum.On;
					break;

				case null:
					break;

				default:
					im = MamRobotCommandMessage.SwitchControlStateEnum.NoControl;
					break;
			}

			// RTK Fixでなければエラー。
			if (CurrentGnssStatus.GnssStatus != Aid.Navigation.GnssProperties.GnssStatusEnum.RtkFix)
			{
				nv = MamRobotCommandMessage.RobotControlStatusEnum.AutoModeErrorGnss;
			}

			// 参照線がない場合はエラー。
			if ((CurrentField == null || refLine == null || CurrentField.Key != refLine.FieldItemKey))
			{
				// This check runs after the GNSS check, so a field or line mismatch overrides a
				// GNSS error.
				nv = MamRobotCommandMessage.RobotControlStatusEnum.AutoModeErrorOthers;
			}

			// store
			lock (this.AgriBusDevice.MamSteerCommmnd.SyncRoot)
			{
				this.AgriBusDevice.MamSteerCommmnd.Buzzer = buzzer;
				this.AgriBusDevice.MamSteerCommmnd.GreenLed = grLed;
				this.AgriBusDevice.MamSteerCommmnd.RedLed = red;
				this.AgriBusDevice.MamSteerCommmnd.SteeringAngle = sa;
				this.AgriBusDevice.MamSteerCommmnd.VehicleSpeed = vs;
			}

			lock (this.AgriBusDevice.MamRobotCommmnd.SyncRoot)
			{
				this.AgriBusDevice.MamRobotCommmnd.SteeringControl = sc;
				this.AgriBusDevice.MamRobotCommmnd.ParkingBrakeControl = pb;
				this.AgriBusDevice.MamRobotCommmnd.RobotControlStatus = nv;
				this.AgriBusDevice.MamRobotCommmnd.DirectionControl = dr;
				this.AgriBusDevice.MamRobotCommmnd.ImplementControl = im;
			}

			lock (this.AgriBusDevice.AutoDriveSteerCommmnd.SyncRoot)
			{
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerType = AutoDriveSteerTypeEnum.Mam;
				this.AgriBusDevice.AutoDriveSteerCommmnd.SteerControlCommand = AutoDriveSteerControl;
			}

			await AgriBusDevice.SendAutoDriveSteerCommands(cancellationToken, false);
			await AgriBusDevice.SendMamCommands(cancellationToken);
		}

		/// <summary>
		/// Flag bits are 1 when the red LED is off, 2 for green and 4 for beep; red on, green on
		/// and no beep give 2, written as two hex digits. The angle is written as four hex digits
		/// of the short, so −123 becomes FF85.
		/// </summary>
		private string CreateMMSteerText(short steerAngle, bool beep, bool greenLed, bool redLed)
		{
			var flags = (!redLed ? 1 : 0) | (greenLed ? 2 : 0) | (beep ? 4 : 0);
			return AddChecksumMM(string.Format("$PLBS,{0:X02},{1:X04},0000,0000,0000,00", flags, steerAngle)) + "\r\n\0";
		}

		/// <summary>
		/// XORs the first 28 bytes of the UTF-8 text and appends '*' followed by the two-digit hex
		/// result. For text built by CreateMMSteerText, those 28 bytes run up to the end of the
		/// third ',0000'. Null or empty text throws ArgumentNullException, and text shorter than 28
		/// bytes throws IndexOutOfRangeException.
		/// </summary>
		private string AddChecksumMM(string text)
		{
			if (string.IsNullOrEmpty(text))
				throw new ArgumentNullException(nameof(text));

			var checksum = 0;
			var bytes = System.Text.Encoding.UTF8.GetBytes(text);
			for (int i = 0; i < 28; i++)
			{
				checksum ^= bytes[i];
			}
			return string.Format("{0}*{1:X2}", text, checksum);
		}

		/// <summary>
		/// Reads NaviSettings, so it throws until settings have been created.
		/// </summary>
		public bool IsInDemoMode
		{
			get
			{
				return NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay;
			}
		}
		private bool IsSpaceAgriUser { get; set; }
		private string CurrentImplementSettingId { get; set; }

		/// <summary>
		/// Called every two seconds by GuidanceTasks without being awaited. It finds the field at
		/// the current position, then, under the lock, starts the first record, trims the track and
		/// updates the record's end values. It raises field events and starts a new record on a
		/// field change, an implement or section change, or after an hour. Without an active
		/// position, or with an invalid or unconnected GNSS status, it returns before touching
		/// records.
		/// </summary>
		private async void UpdateTaskRecording()
		{
			if (!this.IsRunning)
				return;
			if (this.CurrentGnssStatus.PositionStatus.IsActive)
				this.CurrentField = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromFieldItemDocuments(await AgriBusNaviFirestoreUtility.GetFieldItemFromPointAsync(this.CurrentGnssStatus.LatLonPoint, FirestoreService.CachedFieldItemDocuments));
			else
				return;

			switch (CurrentGnssStatus.GnssStatus)
			{
				case Aid.Navigation.GnssProperties.GnssStatusEnum.Invalid:
				case Aid.Navigation.GnssProperties.GnssStatusEnum.NoConnection:
					return;
			}

			lock (this.CurrentTaskRecordHandlerSyncRoot)
			{
				// Captured on the first pass so that IsImplementSettingsUpdated has a baseline.
				if (string.IsNullOrEmpty(CurrentImplementSettingId))
					CurrentImplementSettingId = NaviSettings.CurrentImplementSetting.Id;

				if (this.CurrentTaskRecord == null)
				{
					// 新規作業の開始
					this.AddTaskRecord(CurrentField, false, !string.IsNullOrEmpty(this.RestartingTaskGroupDocumentId));
					// The first record joins the restarting group when a restarting id is set.
					// Clearing LastTaskRecord keeps the next pass from starting a second record
					// merely because LastField is null.
					this.LastTaskRecord = null;
					this.LastField = null;
					return;
				}

				// 地図情報が自然増加するのを防ぐ実装（1km以上離れた地点より古い点を削除する）
				if (this.CurrentTaskRecord.Module?.Shape != null)
				{
					// Walks backward from the newest point. At the first pair more than 1000
					// apart, every point older than the newer of the pair is removed and the
					// reference point moves to it. With 5 points and the gap between indexes 1 and
					// 2, the loop stops at i = 2 and removes 5 − 2 − 1 = 2 points, leaving the old
					// index 2 first.
					var geometry = CurrentTaskRecord.Module.Shape;
					int count = geometry.Count;

					for (int i = 0; i < count - 1; i++)
					{
						int s = count - i - 1;
						int e = count - i - 2;
						GeoPoint p = geometry[s];

						Vector3 vec = geometry[e].UtmPoint - p.UtmPoint;

						// 1km以上離れた地点を発見したらそこまでを削除する
						if (1000 < vec.L)
						{
							lock (geometry.GeoPointRemovingSyncRoot)
							{
								geometry.SuspendUpdating();
								geometry.RefPoint.UtmPoint = p.UtmPoint;
								for (int j = 0; j < count - i - 1; j++)
								{
									if (geometry.Count > 0)
									{
										geometry.RemoveAt(0);
									}
								}

								geometry.ResumeUpdating();
								break;
							}
						}
					}
				}

				// End values are refreshed on every pass, so the record's end always reflects the
				// latest totals.
				this.CurrentTaskRecord.EndTime = DateTimeProxy.Now;
				this.CurrentTaskRecord.DistanceOnEnded = this.GuidanceController.ImplementModule.TotalDistance;
				this.CurrentTaskRecord.WorkWidthOnEnded = this.GuidanceController.ImplementModule.WorkWidth;
				this.CurrentTaskRecord.WorkedAreaOnEnded = this.GuidanceController.ImplementModule.TotalWorkedArea;
				this.CurrentTaskRecord.OverlappedAreaOnEnded = this.GuidanceController.ImplementModule.TotalOverlappedArea;
				this.CurrentTaskRecord.OutOfFieldAreaOnEnded = 0.0;

				// A different module instance with the same key does not count as a change.
				// Leaving a field raises Leave; entering from outside or from another field raises
				// Enter. AutoOnOffFill turns work off or on to match.
				if (this.CurrentField != this.LastField)
				{
					if (this.CurrentField == null || this.LastField == null ||
						this.CurrentField.Key != this.LastField.Key)
					{
						// ほ場で変更がある時、ほ場から出た・ほ場に入ったイベントを通知する
						if (CurrentField == null && LastField != null)
						{
							// ほ場から出た
							FieldChanging?.Invoke(this, new FieldChangingEventArgs(LastField, CurrentField, FieldChangingEventArgs.EnterLeaveEnum.Leave));
							if (this.NaviSettings.BasicSettings.AutoOnOffFill)
							{
								// ほ場外に出たら、作業状態をOFFにする
								GuidanceController.ImplementModule.IsWorking = false;
							}
						}
						else if (this.CurrentField != null && this.LastField == null)
						{
							// ほ場に入った
							FieldChanging?.Invoke(this, new FieldChangingEventArgs(LastField, CurrentField, FieldChangingEventArgs.EnterLeaveEnum.Enter));
							if (this.NaviSettings.BasicSettings.AutoOnOffFill)
							{
								// ほ場に入ったら、作業状態をONにする
								GuidanceController.ImplementModule.IsWorking = true;
							}
						}
						else if (this.CurrentField != null && this.LastField != null)
						{
							// 異なるほ場に入った
							FieldChanging?.Invoke(this, new FieldChangingEventArgs(LastField, CurrentField, FieldChangingEventArgs.EnterLeaveEnum.Enter));
							if (this.NaviSettings.BasicSettings.AutoOnOffFill)
							{
								// ほ場に入ったら、作業状態をONにする
								GuidanceController.ImplementModule.IsWorking = true;
							}
						}

						// ほ場が変わったら新規の作業記録を作成する
						if (this.LastTaskRecord != null)
						{
							// A field change starts a new record in the same group, except on the
							// pass right after the first record.
							this.AddTaskRecord(this.CurrentField, true, true);
						}
					}
				}

				// A settings change splits the record. The implement id is refreshed afterwards,
				// so the same change is not detected again.
				if (this.CheckSettingsUpdate)
				{
					if (this.IsImplementSettingsUpdated() || this.IsSectionSettingsUpdated())
					{
						this.AddTaskRecord(this.CurrentField, true, true);
					}
					this.CurrentImplementSettingId = NaviSettings.CurrentImplementSetting.Id;
				}

				// 1時間ごとに作業記録の新規作成
				{
					// Compares DateTime.Now with the record's start time. After an hour the record
					// is split and an ad may be shown.
					var dt = DateTime.Now - this.CurrentTaskRecord.StartTime;
					if (dt.TotalHours >= 1.0)
					{
						this.AddTaskRecord(this.CurrentField, true, true);
						this.ShowAds();
					}
				}
				this.GuidanceController.TaskRecorderModule.FieldModule = CurrentField;
				this.LastField = CurrentField;

				this.LastTaskRecord = this.CurrentTaskRecord;
			}
		}

		/// <summary>
		/// Applies only to the Free plan, with the remote flag set and internet access. The ad is
		/// shown through the form activity's UI thread, and the next ad is loaded right after.
		/// </summary>
		private void ShowAds()
		{
			var adsEnabled = NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.ads_interstitial_ad_enabled);
			if (NaviApplication.NaviService.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Free && adsEnabled &&
				Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
			{
				try
				{
					NaviApplication.NaviFormActivity?.RunOnUiThread(() =>
					{
						NaviApplication.HomeActivity?.NaviInterstitialAd?.Show(NaviApplication.HomeActivity);
					});
					NaviApplication.HomeActivity?.LoadAds(true);
				}
				catch (Exception e)
				{
					Crashes.TrackError(e);
				}
			}
		}

		/// <summary>
		/// A change in section use, in the section count, or in any width up to the record's
		/// section count counts as updated.
		/// </summary>
		private bool IsSectionSettingsUpdated()
		{
			if (this.CurrentTaskRecord.UseSectionControl != this.NaviSettings.CurrentImplementSetting.UseSectionControl)
				return true;

			if (this.CurrentTaskRecord.NumOfSections != this.NaviSettings.CurrentImplementSetting.NumOfSections)
				return true;

			for (int i = 0; i < this.CurrentTaskRecord.NumOfSections; i++)
			{
				if (this.CurrentTaskRecord.SectionWidthList[i] != this.NaviSettings.CurrentImplementSetting.SectionWidthList[i])
					return true;
			}

			return false;
		}

		/// <summary>
		/// True when the implement offset or the selected implement id changed since the last pass.
		/// </summary>
		private bool IsImplementSettingsUpdated()
		{
			if (CurrentTaskRecord.ImplmentOffset != GuidanceController.AutoDriveModule.ImplmentOffset)
				return true;

			if (this.NaviSettings.CurrentImplementSetting.Id != this.CurrentImplementSettingId)
				return true;

			return false;
		}

		/// <summary>
		/// Public entry point that splits the current record into the same group and saves all
		/// records.
		/// </summary>
		public void AddTaskRecord()
		{
			AddTaskRecord(CurrentField, true, true);
		}

		/// <summary>
		/// Needs the service running. A new track module is created and becomes the recorder's
		/// track. The record gets the field name, key, path and absolute polygon area (0 without a
		/// field or polygon). Its start and end snapshots come from the same totals, so it starts
		/// with zero deltas. The previous record is marked modified, and the new one becomes
		/// current and joins AddedTaskRecords. With saveLastTaskAtThisTime, all records are also
		/// saved at once.
		/// </summary>
		private void AddTaskRecord(GeoInfoModule currentField, bool saveLastTaskAtThisTime, bool sameTaskGroup = false)
		{
			if (!this.IsRunning)
				return;

			var module = this.CreateNewTrackModule();
			var isDemo = this.IsInDemoMode;

			var taskRecord = new TaskRecordItem(module,
				ConnectSession.CurrentUsername, this.FirestoreService.CurrentSessionId, AgriBusConnect.FirestoreUtility.CreateAgriBusNaviFirestoreId(),
				AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert,
				isDemo);

			if (currentField == null)
			{
				taskRecord.FieldName = string.Empty;
				taskRecord.FieldArea = 0.0;
				taskRecord.FieldItemPropsPath = "";
			}
			else
			{
				taskRecord.FieldName = currentField.Name;
				taskRecord.FieldItemKey = currentField.Key;

				var documentPath = FirestoreService.CachedFieldItemDocuments
					.Where(item => item.Props.Id == CurrentField.Key)
					.FirstOrDefault()?.Props.DocumentPath;
				taskRecord.FieldItemPropsPath = string.IsNullOrEmpty(documentPath) ? "" : documentPath;

				// ほ場面積を設定
				if (currentField.Shape is Polygon polygon)
				{
					taskRecord.FieldArea = Math.Abs(polygon.AreaXY);
				}
				else
				{
					taskRecord.FieldArea = 0.0;
				}
			}

			taskRecord.GroupId = "";
			taskRecord.FacebookUid = "";
			taskRecord.GoogleUid = "";
			taskRecord.DeviceId = NaviApplication.AndroidID;
			taskRecord.Status = "";
			taskRecord.Description = "";
			taskRecord.GnssSource = this.NaviSettings.CurrentGnssSetting.GnssSource;
			taskRecord.ImplmentOffset = GuidanceController.AutoDriveModule.ImplmentOffset;

			// Group chaining: a restart uses the restarting id. Otherwise the new record points to
			// the current record's root, or to the current record itself when it has none. Records
			// A, B and C made in a row all point to A.
			if (sameTaskGroup)
			{
				if (this.CurrentTaskRecord == null)
				{
					// 途中再開の場合：再開するタスクグループのプロパティドキュメントのIDにする
					taskRecord.RootTaskItemPropsIdToBeMerged = this.RestartingTaskGroupDocumentId;
				}
				else
				{
					// 同じグループのタスク記録を作る場合：rootとなるプロパティドキュメントのIDにする
					taskRecord.RootTaskItemPropsIdToBeMerged = !string.IsNullOrEmpty(this.CurrentTaskRecord.RootTaskItemPropsIdToBeMerged) ?
						this.CurrentTaskRecord.RootTaskItemPropsIdToBeMerged :
						this.CurrentTaskRecord.PropsDocumentId;
				}
			}

			var now = DateTimeProxy.Now;
			taskRecord.StartTime = now;
			taskRecord.DistanceOnStarted = this.GuidanceController.ImplementModule.TotalDistance;
			taskRecord.WorkWidthOnStarted = this.GuidanceController.ImplementModule.WorkWidth;
			taskRecord.WorkedAreaOnStarted = this.GuidanceController.ImplementModule.TotalWorkedArea;
			taskRecord.OverlappedAreaOnStarted = this.GuidanceController.ImplementModule.TotalOverlappedArea;
			taskRecord.OutOfFieldAreaOnStarted = 0.0;

			taskRecord.EndTime = now;
			taskRecord.DistanceOnEnded = this.GuidanceController.ImplementModule.TotalDistance;
			taskRecord.WorkWidthOnEnded = this.GuidanceController.ImplementModule.WorkWidth;
			taskRecord.WorkedAreaOnEnded = this.GuidanceController.ImplementModule.TotalWorkedArea;
			taskRecord.OverlappedAreaOnEnded = this.GuidanceController.ImplementModule.TotalOverlappedArea;
			taskRecord.OutOfFieldAreaOnEnded = 0.0;

			taskRecord.UseSectionControl = this.NaviSettings.CurrentImplementSetting.UseSectionControl;
			taskRecord.NumOfSections = this.NaviSettings.CurrentImplementSetting.NumOfSections;
			// Always fills 64 width slots; any slot the setting cannot supply becomes 0.
			for (int i = 0; i < 64; i++)
			{
				try
				{
					taskRecord.SectionWidthList[i] = this.NaviSettings.CurrentImplementSetting.SectionWidthList[i];
				}
				catch
				{
					taskRecord.SectionWidthList[i] = 0.0;
				}
			}

			// The track painter gets the same section layout, so the drawing matches the record.
			this.MapViewController.TrackPointsPainter.UseSectionControl = this.NaviSettings.CurrentImplementSetting.UseSectionControl;
			this.MapViewController.TrackPointsPainter.NumOfSections = this.NaviSettings.CurrentImplementSetting.NumOfSections;
			this.MapViewController.TrackPointsPainter.SectionWidthList = this.NaviSettings.CurrentImplementSetting.SectionWidthList;

			// 自動記録
			this.StorageManager.TaskRecordItemHandler.Add(taskRecord, false);

			// 古い方の作業記録の終了時刻を更新するため、SetModified() を呼ぶ
			this.CurrentTaskRecord?.SetModified();

			this.CurrentTaskRecord = taskRecord;

			this.AddedTaskRecords.Add(taskRecord);

			if (saveLastTaskAtThisTime)
			{
				this.StorageManager.TaskRecordItemHandler.SaveAll();
			}
		}

		/// <summary>
		/// Only in demo mode: imports the demo asset as TSV and adds each polygon module whose key
		/// is in DemoModuleKeyList and is not yet stored. Each is added with a localised name,
		/// marked as demo and never synced.
		/// </summary>
		private void LoadDemoModule()
		{
			if (!this.IsInDemoMode)
				return;

			string resourceName = "geoinfo_brain_1.txt";

			List<GeoInfoModule> moduleList;
			using (Stream stream = this.NaviApplication.Assets.Open(resourceName))
			using (StreamReader reader = new StreamReader(stream))  //using to avoid leaks
			{
				moduleList = (new TsvGeoInfoModuleFileHandler()).Import(stream);
			}

			if (moduleList != null)
			{
				foreach (var module in moduleList)
				{
					if (this.DemoModuleKeyList.Contains(module.Key) &&
						module.Shape is Polygon &&
						!this.StorageManager.FieldItemHandler.List.ContainsKeyInItems(module.Key))
					{
						var name = TextLocalizationTable.GetValue(module.Name, "Name");

						var fieldItem = new FieldItem(module, string.Empty, this.FirestoreService.CurrentSessionId, AgriBusNavi.Sync.BehaviorOnSyncEnum.None, AgriBusNavi.Sync.BehaviorOnSyncEnum.None, true);
						fieldItem.Name = name;

						this.StorageManager.FieldItemHandler.Add(fieldItem, false);
					}
				}
			}
		}

		/// <summary>
		/// Gives every existing guidance module a fresh track, so earlier drawn paths are dropped.
		/// </summary>
		private void ClearTrackPoints()
		{
			if (this.GuidanceController.ImplementModule != null)
				this.GuidanceController.ImplementModule.CreateAndSetNewTrack();

			if (this.GuidanceController.AutoDriveModule != null)
				this.GuidanceController.AutoDriveModule.CreateAndSetNewTrack();

			if (this.GuidanceController.TractorModule != null)
				this.GuidanceController.TractorModule.CreateAndSetNewTrack();

			if (this.GuidanceController.SimulatedTractorModule != null)
				this.GuidanceController.SimulatedTractorModule.CreateAndSetNewTrack();

			if (this.GuidanceController.FieldMakerModule != null)
				this.GuidanceController.FieldMakerModule.CreateAndSetNewTrack();
		}

		/// <summary>
		/// Runs while demo mode lasts. Each session loads the demo fields, clears old demo records,
		/// starts a record and clears the tracks. The inner loop then replays log.txt from the
		/// start again and again, clearing the record, tracks and demo records after each run. When
		/// demo mode ends, demo reference lines and fields are removed and the clock proxy returns
		/// to real time. Playback time jumps start a new record while this task runs.
		/// </summary>
		private async Task DoReplayTask(CancellationToken cancellationToken)
		{
			// 時刻ジャンプで作業記録とトラックを新規作成
			DateTimeProxy.PlaybackTimeJumped += this.DateTimeProxy_PlaybackTimeJumped;

			while (this.IsInDemoMode && !cancellationToken.IsCancellationRequested)
			{
				try
				{
					this.LoadDemoModule();
					this.StorageManager.RemoveTaskRecordItemsAndModulesForDemo();
					this.AddTaskRecord(null, false, false);

					this.ClearTrackPoints();
					this.GuidanceController.AutoDriveModule.ForDemo = true;

					while (this.IsInDemoMode && !cancellationToken.IsCancellationRequested)
					{
						this.GuidanceController.AutoDriveModule.ClearRefLine();

						using (var reader = new StreamReader(NaviApplication.Assets.Open("log.txt")))
						{
							await this.ReplayFrom(reader, cancellationToken);
						}

						this.CurrentTaskRecord = null;

						this.ClearTrackPoints();

						this.StorageManager.RemoveTaskRecordItemsAndModulesForDemo();
					}

					this.GuidanceController.AutoDriveModule.ClearRefLine();
					this.GuidanceController.AutoDriveModule.ForDemo = false;
					this.StorageManager.RemoveRefLineItemsAndModulesForDemo();
					this.StorageManager.RemoveFieldItemsAndModulesForDemo();

					DateTimeProxy.ProxyType = DateTimeProxy.ProxyTypeEnum.Real;
				}
				catch (Exception e)
				{
					Android.Util.Log.Debug("DoReplayTask", e.Message);
				}
			}

			DateTimeProxy.PlaybackTimeJumped -= this.DateTimeProxy_PlaybackTimeJumped;
		}

		/// <summary>
		/// A jump in playback time starts a fresh record and fresh tracks, so points from before
		/// and after the jump are not joined.
		/// </summary>
		private void DateTimeProxy_PlaybackTimeJumped(object sender, EventArgs e)
		{
			this.AddTaskRecord(null, false, false);
			this.ClearTrackPoints();
		}

		/// <summary>
		/// Reads tab-separated lines until the log ends, demo mode ends, replay stops or
		/// cancellation is requested. Each line is decoded into the demo handler, and the throttled
		/// positioning step runs at once. LastReplayUpdatedTime receives a millisecond timestamp.
		/// </summary>
		private async Task ReplayFrom(StreamReader reader, CancellationToken cancellationToken)
		{
			while (!reader.EndOfStream && this.IsInDemoMode && this.ReplayRunning && !cancellationToken.IsCancellationRequested)
			{
				long now = (System.Diagnostics.Stopwatch.GetTimestamp() * 1000L) / System.Diagnostics.Stopwatch.Frequency;

				this.LastReplayUpdatedTime = now;

				var recordedString = await reader.ReadLineAsync(cancellationToken);

				var lineToken = recordedString.Split(this.SplitChar);
				await ReplayOneLineOfDemoFile(recordedString, lineToken, cancellationToken);

				// ＮＭＥＡを更新したら即実行
				this.SinglePositioningTask();
			}
		}

		/// <summary>
		/// ManageExternalDeviceConnection calls this in demo mode, and ReplayFrom stops reading
		/// once the flag is cleared.
		/// </summary>
		public void StartReplayLogData()
		{
			if (this.ReplayRunning)
				return;

			this.ReplayRunning = true;
		}

		public void StopReplayLogData()
		{
			if (!this.ReplayRunning)
				return;

			this.ReplayRunning = false;
		}

		/// <summary>
		/// Lines with four tab fields carry NMEA in the fourth field and use a heading offset of
		/// 90. When the IMU is not external, the antenna is placed at (−0.3, 0, 2.0) so that
		/// attitude can be derived from the log alone. Other lines are decoded whole, with the
		/// configured antenna position and an offset of 2.5. Each line is followed by a 10 ms
		/// pause; cancellation there is swallowed, so the caller's loop checks the token itself.
		/// </summary>
		private async Task ReplayOneLineOfDemoFile(string line, string[] lineToken, CancellationToken cancellationToken)
		{
			var currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Demo];

			if (lineToken.Length == 4)
			{
				if (this.NaviSettings.CurrentImuSetting.ImuSource == ImuSourceEnum.External)
				{
					currentSensor.GnssAntennaPosFromRefPoint = NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
				}
				else
				{
					// 時系列ログだけで姿勢角計算を行うため、
					// 進行方向の左に0.3mのところにアンテナが１つあるという設定にする
					currentSensor.GnssAntennaPosFromRefPoint = new Vector3(-0.3f, 0.0, 2.0);
				}

				// Left Antenna is Main
				Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, lineToken[3], true);
				currentSensor.GnssAntennaAttitudeOffset = new Attitude(0.0, 0.0, 90.0);
			}
			else
			{
				// Right Antenna is Main
				currentSensor.GnssAntennaPosFromRefPoint = NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
				currentSensor.GnssAntennaAttitudeOffset = new Attitude(0.0, 0.0, 2.5);
				Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, line, true);
			}

			var replayLogInterval = 10;
			try
			{
				await Task.Delay(replayLogInterval, cancellationToken);
			}
			catch (OperationCanceledException)
			{
				// このタスクをキャンセル
			}
		}

		/// <summary>
		/// Because the source is fixed to Bluetooth, only four-field lines tagged Bluetooth are
		/// decoded; single-field lines are decoded whole. The clock proxy then follows the decoded
		/// UTC time. The pause is 1 + speed × 10, so speed 1.5 gives 16.
		/// </summary>
		private async void ReplayOneLine(string line, string[] lineToken, CancellationToken cancellationToken)
		{
			var currentSensor = this.GnssStatusList[(int)GnssSourceEnum.Demo];

			currentSensor.GnssAntennaPosFromRefPoint = NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
			currentSensor.GnssAntennaAttitudeOffset = new Attitude(0.0, 0.0, NaviSettings.CurrentVehicleSetting.MultiAntennaGnssHeadingOffset);

			var gnssSource = GnssSourceEnum.Bluetooth;

			if (lineToken.Length == 4)
			{
				switch (gnssSource)
				{
					case GnssSourceEnum.Internal:
						if (lineToken[2] == "Internal")
							Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, lineToken[3], true);
						break;

					case GnssSourceEnum.Bluetooth:
						if (lineToken[2] == "Bluetooth")
							Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, lineToken[3], true);
						break;

					case GnssSourceEnum.UsbSerial:
						if (lineToken[2] == "UsbSerial")
							Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, lineToken[3], true);
						break;
				}
			}
			else if (lineToken.Length == 1)
			{
				Aid.Navigation.Nmea0183Decoder.DecodeMessage(currentSensor.GnssPropertiesSource, line, true);
			}

			this.SetUtcDateTime(currentSensor.GnssPropertiesSource);

			var replayLogInterval = 1 + ((int)(this.GuidanceController.TractorModule.MobileStatus.Velocity.L * 10));
			try
			{
				await Task.Delay(replayLogInterval, cancellationToken);
			}
			catch (OperationCanceledException)
			{
				// このタスクをキャンセル
			}
		}

		/// <summary>
		/// Moves the clock proxy to the UTC time decoded from the GNSS data.
		/// </summary>
		private void SetUtcDateTime(Aid.Navigation.GnssProperties gnssProperties)
		{
			DateTimeProxy.UtcNow = gnssProperties.UtcDateTime;
		}

		public AgriBusConnect.ConnectSession ConnectSession { get; private set; }

		public int LastAutoSteeringDirection { get; private set; }

		private bool LocationUpdating { get; set; }

		public InternalImuManager InternalImuManager { get; set; }

		public bool IsBluetoothAvailable { get; set; }

		public Android.Bluetooth.BluetoothAdapter BluetoothAdapter { get; private set; }

		public Bluetooth.Classic.SPP.BluetoothSppService BluetoothSppService { get; private set; }

		public BluetoothSppHandler BluetoothSppHandler { get; set; }

		private bool LastBluetoothConnectionState { get; set; }

		public bool TcpServerRunning { get; private set; }

		public bool IsTcpServerReceivingData { get; private set; }

		public string TcpServerIpAddress { get; private set; }

		private bool TcpClientRunning { get; set; }

		public bool IsUsbSerialOpened { get; set; }

		public string UsbDeviceName { get; set; }

		private Aid.UsbSerial.UsbSerialDeviceManager UsbSerialDeviceManager { get; set; }

		public Aid.UsbSerial.UsbSerialPort ConnectedUsbSerialPort { get; set; }

		public GnssCorrection.Client.GnssCorrectionClient GnssCorrectionClient { get; set; }

		public Aid.IsoNetwork.IsoNetworkProxy IsoNetworkProxy
		{
			get { return this.AgriBusDevice.IsoNetworkProxy; }
		}

		/// <summary>
		/// Demo replay always stops the correction client. In normal guidance the client runs only
		/// for plans from Premium to Demo in PlanEnum order and for data sources in the enum range
		/// that starts at RtkLib; otherwise it is stopped. Other guidance modes leave it as it is.
		/// Because this runs every two seconds, setting changes are picked up on a later pass.
		/// </summary>
		public void ManageNtripClientConnection()
		{
			if (NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay)
			{
				this.StopGnssCorrectionDataStreamClient();
				return;
			}

			if (NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal)
			{
				var myPlan = this.AccountManager.MyPlan;
				if (AgriBusConnect.PlanEnum.Premium <= myPlan && myPlan <= AgriBusConnect.PlanEnum.Demo)
				{
					var dataSource = NaviSettings.CurrentGnssCorrectionSetting.DataSource;
					if (GnssCorrectionDataSourceEnum.RtkLib <= dataSource && dataSource <= GnssCorrectionDataSourceEnum.HokurenServerSp)
					{
						this.StartGnssCorrectionDataStreamClient();
						return;
					}
					this.StopGnssCorrectionDataStreamClient();
					return;
				}
				this.StopGnssCorrectionDataStreamClient();
			}
		}

		/// <summary>
		/// Demo replay stops every device source and starts replay. Normal guidance stops replay
		/// and, per GNSS source, starts the transport that source needs and stops the rest. Two
		/// sources also activate the device when it is not yet activated or Bluetooth has just
		/// connected. The Bluetooth state is remembered at the end of every call, which is what
		/// makes the just-connected edge fire only once.
		/// </summary>
		private async Task ManageExternalDeviceConnection(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay)
			{
				this.StopInternalImuManager();
				this.StopUsbSerial();
				this.StopBluetoothSpp();
				this.StopTcpServer();
				this.StopTcpClient();
				this.StartReplayLogData();
			}
			else if (NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal)
			{
				this.StopReplayLogData();

				// True only on the first pass after the SPP link comes up.
				var bluetoothJustConnected = this.BluetoothSppService.IsConnected != this.LastBluetoothConnectionState &&
					this.BluetoothSppService.IsConnected;

				switch (NaviSettings.CurrentGnssSetting.GnssSource)
				{
					case GnssSourceEnum.Internal:
						this.StartInternalImuManager();
						this.StopBluetoothSpp();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StopUsbSerial();
						break;

					case GnssSourceEnum.BlueG3Mini:
						this.StopInternalImuManager();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StopUsbSerial();
						this.AgriBusDevice.HookBluetoothRxDataHandler();
						this.StartBluetoothSpp();
						if (!this.AgriBusDevice.Activated || bluetoothJustConnected)
						{
							await this.AgriBusDevice.Activate(cancellationToken);
						}
						break;

					case GnssSourceEnum.Yanmar:
					case GnssSourceEnum.BlueNmeaList:
					case GnssSourceEnum.Mobet:
						this.StopInternalImuManager();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StopUsbSerial();
						this.AgriBusDevice.HookBluetoothRxDataHandler();
						this.StartBluetoothSpp();
						break;

					case GnssSourceEnum.UsbSerial:
						this.StartInternalImuManager();
						this.StopBluetoothSpp();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StartUsbSerial();
						break;

					case GnssSourceEnum.Bluetooth:
						this.StartInternalImuManager();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StopUsbSerial();
						this.AgriBusDevice.HookBluetoothRxDataHandler();
						this.StartBluetoothSpp();
						break;

					case GnssSourceEnum.Tcp:
						this.StartInternalImuManager();
						this.StopUsbSerial();
						this.StopBluetoothSpp();
						this.StopTcpClient();
						this.StartTcpServer();
						break;

					case GnssSourceEnum.Connect:
						this.StartInternalImuManager();
						this.StopUsbSerial();
						this.StopBluetoothSpp();
						this.StopTcpServer();
						this.StartTcpClient();
						break;

					case GnssSourceEnum.Efix:
						this.StopInternalImuManager();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StopUsbSerial();
						this.StartBluetoothSpp();
						break;

					case GnssSourceEnum.Geonics:
						this.StopInternalImuManager();
						this.StopTcpServer();
						this.StopTcpClient();
						this.StartUsbSerial();
						this.StartBluetoothSpp();
						if (!this.AgriBusDevice.Activated || bluetoothJustConnected)
						{
							await this.AgriBusDevice.Activate(cancellationToken);
						}
						break;

					default:
						break;
				}
			}

			this.LastBluetoothConnectionState = this.BluetoothSppService.IsConnected;
		}

		/// <summary>
		/// Starts the internal IMU only when position interpolation is enabled. If the sensor turns
		/// out to be unavailable, the setting is switched off, so later calls no longer try.
		/// </summary>
		private void StartInternalImuManager()
		{
			if (NaviSettings.CurrentImuSetting.PositionInterpolate)
			{
				this.InternalImuManager.Start();
			}

			if (this.InternalImuManager.SenserUnAvailable)
			{
				NaviSettings.CurrentImuSetting.PositionInterpolate = false;
			}
		}

		private void StopInternalImuManager()
		{
			this.InternalImuManager.Stop();
		}

		/// <summary>
		/// Needs Bluetooth to be available. If the configured address differs from the current
		/// device, or there is no current device, the service is stopped first. Then a bonded
		/// device at the configured address is connected if not already connected; the second
		/// argument tells whether its name matches the device prefix.
		/// </summary>
		public void StartBluetoothSpp()
		{
			if (!this.IsBluetoothAvailable || this.BluetoothSppService == null)
				return;

			if (NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress != this.BluetoothSppService.BluetoothDevice?.Address)
			{
				this.BluetoothSppService.Stop();
			}

			if (!string.IsNullOrEmpty(NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress))
			{
				var device = this.BluetoothAdapter?.GetRemoteDevice(NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress);
				if (device != null && device.BondState == Android.Bluetooth.Bond.Bonded && !this.BluetoothSppService.IsConnected)
				{
					this.BluetoothSppService.Connect(device, Bluetooth.BluetoothPrefix.IsAgriBusDevice(device.Name));
				}
			}
		}

		public void StopBluetoothSpp()
		{
			if (!this.IsBluetoothAvailable)
				return;

			this.BluetoothSppService?.Stop();
		}

		/// <summary>
		/// Starts the USB manager, opens an attached but closed port with the device as receiver,
		/// and reapplies the baud rate when the setting has changed.
		/// </summary>
		public void StartUsbSerial()
		{
			this.UsbSerialDeviceManager?.Start();

			if (this.ConnectedUsbSerialPort != null)
			{
				if (!this.ConnectedUsbSerialPort.IsOpened)
				{
					this.ConnectedUsbSerialPort.RxDataHandler = this.AgriBusDevice;
					this.ConnectedUsbSerialPort.Open();
					this.IsUsbSerialOpened = true;
				}

				if (this.ConnectedUsbSerialPort.Baudrate != NaviSettings.CurrentGnssSetting.UsbSerialBaudrate)
				{
					this.ConnectedUsbSerialPort.Baudrate = NaviSettings.CurrentGnssSetting.UsbSerialBaudrate;
					this.ConnectedUsbSerialPort.ResetParameters();
				}
			}
		}

		/// <summary>
		/// Closes and forgets an open port, then stops the USB manager. A port that is attached but
		/// not open is kept.
		/// </summary>
		public void StopUsbSerial()
		{
			if (this.ConnectedUsbSerialPort != null && this.ConnectedUsbSerialPort.IsOpened)
			{
				this.ConnectedUsbSerialPort.Close();
				this.ConnectedUsbSerialPort.RxDataHandler = null;
				this.ConnectedUsbSerialPort = null;
				this.IsUsbSerialOpened = false;
			}

			this.UsbSerialDeviceManager?.Stop();
		}

		/// <summary>
		/// A newly attached device replaces any current port. Its first port is opened at the
		/// configured baud rate with the device as receiver.
		/// </summary>
		private void UsbSerialDeviceManager_DeviceAttached(object sender, Aid.UsbSerial.UsbSerialDeviceEventArgs e)
		{
			if (this.ConnectedUsbSerialPort != null)
			{
				this.ConnectedUsbSerialPort.RxDataHandler = null;
				this.ConnectedUsbSerialPort.Close();
			}

			this.ConnectedUsbSerialPort = e.Device.Ports[0];
			this.ConnectedUsbSerialPort.Baudrate = NaviSettings.CurrentGnssSetting.UsbSerialBaudrate;
			this.ConnectedUsbSerialPort.RxDataHandler = this.AgriBusDevice;
			this.ConnectedUsbSerialPort.Open();
			this.IsUsbSerialOpened = true;
			this.UsbDeviceName = e.Device.UsbDevice.ProductName;
		}

		/// <summary>
		/// Only the port in use is released; other detached devices are ignored.
		/// </summary>
		private void UsbSerialDeviceManager_DeviceDetached(object sender, Aid.UsbSerial.UsbSerialDeviceEventArgs e)
		{
			if (e.Device.Ports[0] == this.ConnectedUsbSerialPort)
			{
				this.ConnectedUsbSerialPort.Close();
				this.ConnectedUsbSerialPort.RxDataHandler = null;
				this.ConnectedUsbSerialPort = null;
				this.IsUsbSerialOpened = false;
				this.UsbDeviceName = null;
			}
		}

		public void SendDataToUsbSerialPort(byte[] buffer)
		{
			if (this.ConnectedUsbSerialPort != null && this.ConnectedUsbSerialPort.IsOpened)
			{
				this.ConnectedUsbSerialPort.Write(buffer, 200);
			}
		}

		/// <summary>
		/// The flag prevents a second server from starting; the listener runs on a thread-pool
		/// task.
		/// </summary>
		public void StartTcpServer()
		{
			if (this.TcpServerRunning)
				return;

			this.TcpServerRunning = true;
			Task.Run(() => this.TcpServerBackGroudTask());
		}

		/// <summary>
		/// Stopping the listener makes a pending AcceptTcpClient throw, and the task reports that.
		/// A connection that was already accepted keeps reading until its next read returns.
		/// </summary>
		public void StopTcpServer()
		{
			if (!this.TcpServerRunning)
				return;

			this.TcpServerRunning = false;
			this.TcpServerIpAddress = null;
			this._TcpServerListener?.Stop();
		}

		/// <summary>
		/// Binds to loopback for localhost, otherwise to the parsed address; an unparsable host
		/// leaves the address null and the server stops. The first DNS address is used with the
		/// configured port and shown in TcpServerIpAddress as address:port. Only one client is
		/// accepted, and its bytes go to the device in chunks of up to 256 until it closes or the
		/// server stops. On exit the state is cleared only if no newer server has taken over, and
		/// the next management pass can start a new server.
		/// </summary>
		private async Task TcpServerBackGroudTask()
		{
			var ipAddress = IPAddress.Loopback;
			if (NaviSettings.CurrentGnssSetting.TcpHost != "localhost")
			{
				IPAddress.TryParse(NaviSettings.CurrentGnssSetting.TcpHost, out ipAddress);
			}

			if (ipAddress == null)
			{
				this.TcpServerRunning = false;
				return;
			}

			TcpListener listener = null;
			try
			{
				var addressList = Dns.GetHostEntry(ipAddress).AddressList;
				if (addressList == null || addressList.Length == 0)
					return;

				this._TcpServerListener = listener = new TcpListener(addressList[0], NaviSettings.CurrentGnssSetting.TcpPortNum);
				using (listener)
				{
					var localEndPoint = (IPEndPoint)listener.LocalEndpoint;
					this.TcpServerIpAddress = localEndPoint.Address.ToString() + ":" + localEndPoint.Port.ToString();
					listener.Start();

					using (var tcpClient = listener.AcceptTcpClient())
					using (var stream = tcpClient.GetStream())
					{
						var buffer = new Memory<byte>(new byte[256]);
						while (this.TcpServerRunning)
						{
							var length = await stream.ReadAsync(buffer, default(CancellationToken));
							if (length == 0)
								break;

							await this.AgriBusDevice.AppendByteArray(buffer.Slice(0, length));
							this.IsTcpServerReceivingData = true;
							await Task.Delay(1);
						}
					}

					listener.Stop();
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			finally
			{
				// A server started after this one was stopped keeps its state.
				if (this._TcpServerListener == listener)
				{
					this._TcpServerListener = null;
					this.TcpServerRunning = false;
					this.TcpServerIpAddress = null;
					this.IsTcpServerReceivingData = false;
				}
			}
		}

		private void StartTcpClient()
		{
			if (this.TcpClientRunning)
				return;

			this.TcpClientRunning = true;
			Task.Run(() => this.TcpClientBackGroudTask());
		}

		private void StopTcpClient()
		{
			if (!this.TcpClientRunning)
				return;

			this.TcpClientRunning = false;
		}

		/// <summary>
		/// Connects to localhost, or to the configured host when it is a valid IP address, retrying
		/// every two seconds after socket errors. Received chunks go to the device. A zero-length
		/// read, including one that follows an IO error, ends the loop. On exit it closes its
		/// connection, also stops the server listener, and clears its flag so the next management
		/// pass can start it again.
		/// </summary>
		private async Task TcpClientBackGroudTask()
		{
			TcpClient tcpClient = null;
			NetworkStream networkStream = null;
			var resBytes = new Memory<byte>(new byte[256]);

			var host = "localhost";
			if (NaviSettings.CurrentGnssSetting.TcpHost != "localhost" && IPAddress.TryParse(NaviSettings.CurrentGnssSetting.TcpHost, out _))
			{
				host = NaviSettings.CurrentGnssSetting.TcpHost;
			}

			while (this.TcpClientRunning)
			{
				if (tcpClient == null)
				{
					try
					{
						tcpClient = new TcpClient();
						tcpClient.Connect(host, NaviSettings.CurrentGnssSetting.TcpPortNum);
						networkStream = tcpClient.GetStream();
					}
					catch (SocketException e)
					{
						Crashes.TrackError(e);
						tcpClient = null;
						await Task.Delay(2000);
						continue;
					}

					if (networkStream == null)
					{
						tcpClient = null;
						await Task.Delay(2000);
						continue;
					}
				}

				if (networkStream != null)
				{
					var length = 0;
					try
					{
						length = await networkStream.ReadAsync(resBytes, default(CancellationToken));
					}
					catch (IOException e)
					{
						Crashes.TrackError(e);
					}
					if (length == 0)
						break;

					await this.AgriBusDevice.AppendByteArray(resBytes.Slice(0, length));
				}

				await Task.Delay(1);
			}

			networkStream?.Close();
			tcpClient?.Close();
			this._TcpServerListener?.Stop();
			this.TcpClientRunning = false;
		}

		/// <summary>
		/// Hashes the UTF-8 text with MD5 and writes the 16 bytes as 32 lowercase hex digits. It
		/// returns the first four and the last four digits, so a digest written as '1234…cdef'
		/// gives '1234cdef'.
		/// </summary>
		public string AgriBusCasterCalcPw(string srcStr)
		{
			// MD5ハッシュ計算オブジェクトを作成する
			System.Security.Cryptography.MD5 h = System.Security.Cryptography.MD5.Create();
			//文字列をbyte型配列に変換する
			byte[] src = System.Text.Encoding.UTF8.GetBytes(srcStr);

			//byte型配列を渡して、ハッシュ値を計算する
			byte[] bs = h.ComputeHash(src);

			//結果を文字列に変換する
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (byte b in bs)
			{
				sb = sb.Append(b.ToString("x2"));
			}
			var str = sb.ToString();

			return $"{str.Substring(0, 4)}{str.Substring(str.Length - 4, 4)}";
		}

		/// <summary>
		/// Casterへのアクセスに使うために末尾sを削除したusername
		/// </summary>
		private string UserNameOriginal
		{
			// For the caster host suffix checked here, a ten-character name with 's' at index 8 is
			// cut to its first eight characters, so 'abcdefghsx' becomes 'abcdefgh'. Other names
			// pass through unchanged, and null becomes empty. StartGnssCorrectionDataStreamClient
			// compares this value, not the raw Username, with the name it wants.
			get
			{
				var un = this.GnssCorrectionClient?.Username;
				var h = this.GnssCorrectionClient?.Host;
				if (h != null && h.EndsWith(".ntrip.example"))
				{
					if (un?.Length == 10)
					{
						if (un?.Substring(8, 1) == "s")
						{
							un = un?.Substring(0, 8);
						}
					}
				}
				return un ?? "";
			}
		}

		/// <summary>
		/// Works out protocol, host, port, mount point, credentials and GGA source from the
		/// correction settings and the plan. It then either starts an idle client with them, or
		/// stops a running client that differs in any of them. Premium and Free_AutoSync plans
		/// always take the caster branch. The GGA comes from the internal GNSS when the current
		/// status has no active GGA. A data source with no protocol mapping throws
		/// InvalidOperationException.
		/// </summary>
		private void StartGnssCorrectionDataStreamClient()
		{
			if (this.GnssCorrectionClient == null)
				this.GnssCorrectionClient = new GnssCorrection.Client.GnssCorrectionClient();
			this.GnssCorrectionClient.OnReceivedRtcmMessageAsync = this.OnRtcmMessageReceived;

			var dc = NaviSettings.CurrentGnssCorrectionSetting.DataSource;

			var agriBusCaster = dc == GnssCorrectionDataSourceEnum.ImezAgriBus || dc == GnssCorrectionDataSourceEnum.AuAgriBus;
			var hokuren = dc == GnssCorrectionDataSourceEnum.HokurenServer || dc == GnssCorrectionDataSourceEnum.HokurenServerSp;

			var myPlan = this.AccountManager.MyPlan;
			if (myPlan == AgriBusConnect.PlanEnum.Premium || myPlan == AgriBusConnect.PlanEnum.Free_AutoSync)
			{
				agriBusCaster = true;
				hokuren = false;
			}

			var host = NaviSettings.CurrentGnssCorrectionSetting.Host;
			var port = NaviSettings.CurrentGnssCorrectionSetting.Port;
			var mountPoint = NaviSettings.CurrentGnssCorrectionSetting.Path;
			var username = NaviSettings.CurrentGnssCorrectionSetting.UserName;
			var useInternalGgaMessage = string.IsNullOrEmpty(this.CurrentGnssStatus.LastGxggaMessage) ||
				!this.CurrentGnssStatus.GxggaMessageRxStatus.IsActive;

			var password = string.Empty;

			var pos =
				useInternalGgaMessage ?
				GnssStatusList[(int)GnssSourceEnum.Internal].GnssPropertiesSource :
				CurrentGnssStatus;

			if (pos.GxggaMessageRxStatus.IsActive)
			{
				this.GnssCorrectionClient.NtripUpdateNmea(pos.LastGxggaMessage);
			}

			if (!string.IsNullOrEmpty(NaviSettings.CurrentGnssCorrectionSetting.NtripPassword))
			{
				password = AidCryptoUtility.Decrypt(NaviSettings.CurrentGnssCorrectionSetting.NtripPassword);
			}

			// AgriBusCasterの場合、マウントポイント・ユーザー・パスワードはアカウントから作る（未ログインなら空）。接続先は補正設定のホストが空のときだけ既定のキャスターにする
			if (agriBusCaster)
			{
				// Caster credentials come from the last eight characters of the account name:
				// 'user12345678' gives '12345678', and a name of eight or fewer characters is used
				// whole. The password is AgriBusCasterCalcPw of that name. When enabled, a shared
				// mount point replaces the name as mount point. Without a signed-in name, the
				// mount point and credentials are empty.
				var username_ = this.ConnectSession?.CurrentUsername;
				if (!string.IsNullOrEmpty(username_))
				{
					var cnt = 8;
					var cas_len = Math.Max(0, username_.Length - cnt);

					var cas_username = username_.Substring(cas_len);
					var cas_password = this.AgriBusCasterCalcPw(cas_username);
					string sharedMountPoint = null;
					if (NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint)
					{
						sharedMountPoint = NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint;
					}

					// The correction settings' host and port point the caster where they are set.
					if (string.IsNullOrEmpty(host))
					{
						host = "caster.ntrip.example";
						port = 2101;
					}
					mountPoint = sharedMountPoint ?? cas_username;
					username = cas_username;
					useInternalGgaMessage = false;
					password = cas_password;
				}
				else
				{
					if (string.IsNullOrEmpty(host))
					{
						host = "caster.ntrip.example";
						port = 2101;
					}
					mountPoint = string.Empty;
					username = string.Empty;
					useInternalGgaMessage = false;
					password = string.Empty;
				}
			}

			// This branch takes port, user and password from its own settings fields, reads from
			// remote config whether the client should use the old server, and never uses the
			// internal GGA.
			if (hokuren)
			{
				port = NaviSettings.CurrentGnssCorrectionSetting.HokurenPort;
				username = NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName;
				// 古いサーバーに接続するかどうか
				this.GnssCorrectionClient.HokurenUseOldServer = this.NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.hokuren_old_server);

				var hokurenPassword = NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword;
				password = AidCryptoUtility.Decrypt(!string.IsNullOrEmpty(hokurenPassword) ? hokurenPassword : "");

				useInternalGgaMessage = false;
			}

			GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol protocol;
			switch (NaviSettings.CurrentGnssCorrectionSetting.DataSource)
			{
				case GnssCorrectionDataSourceEnum.RtkLib:
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)1;
					break;

				case GnssCorrectionDataSourceEnum.Pull:
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)2;
					break;

				case GnssCorrectionDataSourceEnum.Push:
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)3;
					break;

				case GnssCorrectionDataSourceEnum.AuAgriBus:
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)2;
					break;

				case GnssCorrectionDataSourceEnum.HokurenServerSp:
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)4;
					break;

				default:
					throw new System.InvalidOperationException();
			}

			// 暫定的にPULLの受信方式に限定
			if (myPlan <= AgriBusConnect.PlanEnum.Free_AutoSync)
			{
				// Plans up to Free_AutoSync override the mapped protocol: value 0 when the source
				// is Disable, value 2 otherwise.
				if (NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.Disable)
				{
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)0;
				}
				else
				{
					protocol = (GnssCorrection.Client.GnssCorrectionClient.ConnectionProtocol)2;
				}
			}

			if (this.GnssCorrectionClient.IsWorking == false)
			{
				this.GnssCorrectionClient.Protocol = protocol;
				this.GnssCorrectionClient.Host = host;
				this.GnssCorrectionClient.Port = (ushort)port;
				this.GnssCorrectionClient.Mountpoint = mountPoint;
				this.GnssCorrectionClient.Username = username;
				this.GnssCorrectionClient.Password = password;

				this.GnssCorrectionClient.Start();
			}
			else if (this.GnssCorrectionClient.Protocol != protocol ||
				this.GnssCorrectionClient.Host != host ||
				this.GnssCorrectionClient.Port != port ||
				this.GnssCorrectionClient.Mountpoint != mountPoint ||
				this.UserNameOriginal != username ||
				this.GnssCorrectionClient.Password != password ||
				this._useInternalGgaMessagePrev != useInternalGgaMessage)
			{
				// This only stops the client. A later call that finds the client not working
				// applies the new values and starts it again.
				this.GnssCorrectionClient.Stop();
			}

			this._useInternalGgaMessagePrev = useInternalGgaMessage;
		}

		/// <summary>
		/// Once the client is dropped, CheckGnssCorrectionStatus skips until a new client is made.
		/// </summary>
		public void StopGnssCorrectionDataStreamClient()
		{
			this.GnssCorrectionClient?.Stop();
			this.GnssCorrectionClient = null;
		}

		/// <summary>
		/// Forwards each correction message to the receiver in use. Bluetooth-based sources get it
		/// through the device. One source gets it only while GGA is active. USB gets the raw bytes
		/// with a timeout of 1000. The remaining listed sources drop it.
		/// </summary>
		public async Task OnRtcmMessageReceived(Aid.Rtcm.RtcmMessage rtcmMessage)
		{
			switch (this.NaviSettings.CurrentGnssSetting.GnssSource)
			{
				case GnssSourceEnum.Bluetooth:
				case GnssSourceEnum.BlueG3Mini:
				case GnssSourceEnum.Mobet:
				case GnssSourceEnum.Yanmar:
					await this.AgriBusDevice.SendMessageAsync(rtcmMessage, default(CancellationToken));
					break;

				case GnssSourceEnum.Efix:
					if (this.CurrentGnssStatus.GxggaMessageRxStatus.IsActive)
					{
						await this.AgriBusDevice.SendMessageAsync(rtcmMessage, default(CancellationToken));
					}
					break;

				case GnssSourceEnum.UsbSerial:
					if (this.ConnectedUsbSerialPort != null && this.ConnectedUsbSerialPort.IsOpened)
						await this.ConnectedUsbSerialPort.WriteAsync(rtcmMessage.BinaryData, 0, rtcmMessage.RawDataLength, 1000);
					break;

				case GnssSourceEnum.Connect:
				case GnssSourceEnum.Geonics:
				case GnssSourceEnum.BlueNmeaList:
					break;
			}
		}

		/// <summary>
		/// Creates the client once and attaches the correction callback, without starting it.
		/// </summary>
		public void InitGnssCorrectionDataStreamClient()
		{
			if (this.GnssCorrectionClient == null)
				this.GnssCorrectionClient = new GnssCorrection.Client.GnssCorrectionClient();

			this.GnssCorrectionClient.OnReceivedRtcmMessageAsync = this.OnRtcmMessageReceived;
		}

		/// <summary>
		/// Creates the internal IMU manager once and, when the list is empty, one handler per
		/// GnssSourceEnum value, so every enum value has its slot.
		/// </summary>
		public void InitNavigationSensor()
		{
			if (this.InternalImuManager == null)
			{
				this.InternalImuManager = new InternalImuManager(NaviApplication);
			}

			if (this.GnssStatusList.Count == 0)
			{
				for (int i = 0; i < Enum.GetValues(typeof(GnssSourceEnum)).Length; i++)
				{
					this.GnssStatusList.Add(new PositionAndAttitudeHandler(NaviApplication));
				}
			}
		}

		/// <summary>
		/// Registers the NMEA listener at most once, and only with fine-location permission.
		/// Registration is posted to the main looper. AddNmeaListener checks the manager again, so
		/// several posts made before the first runs still register only one listener.
		/// </summary>
		private void InitNmeaListener()
		{
			if (!this.NaviApplication.IsGrantedAccessFineLocation)
			{
				return;
			}

			if (this._LocationManager != null)
			{
				// 初期化済
				return;
			}

			if (Android.OS.Looper.MainLooper == null)
			{
				return;
			}

			var h = new Handler(Android.OS.Looper.MainLooper);
			h.Post(() =>
			{
				AddNmeaListener();
			});
		}

		/// <summary>
		/// API level 24 and later uses the newer listener with a null handler; older levels use the
		/// legacy listener. Errors are reported. A failure after the manager has been obtained
		/// leaves it set, so registration is not retried.
		/// </summary>
		public void AddNmeaListener()
		{
			if (!this.NaviApplication.IsGrantedAccessFineLocation)
			{
				return;
			}

			try
			{
				if (this._LocationManager == null)
				{
					this._LocationManager = (Android.Locations.LocationManager)this.NaviApplication.GetSystemService(Context.LocationService);
					if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
					{
						this._LocationManager?.AddNmeaListener(new NmeaListener(this), (Handler)null);
					}
					else
					{
						this._LocationManager?.AddNmeaListener(new NmeaListenerObsolete(this));
					}
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		public bool IsGpsProviderEnabled()
		{
			return this._LocationManager?.IsProviderEnabled(LocationManager.GpsProvider) ?? false;
		}

		/// <summary>
		/// Needs the manager from AddNmeaListener, an enabled GPS provider and no active request.
		/// The request runs on the main looper, and updating is marked only after it succeeds, so a
		/// failed request is tried again on a later pass.
		/// </summary>
		public void StartLocationUpdate()
		{
			if (this._LocationManager == null)
				return;

			if (this.LocationUpdating)
				return;

			// GPS プロバイダが有効になっていない場合は、何もしない
			if (IsGpsProviderEnabled() == false)
				return;

			if (Android.OS.Looper.MainLooper == null)
				return;

			var h = new Handler(Android.OS.Looper.MainLooper);
			h.Post(() =>
			{
				try
				{
					_LocationManager.RequestLocationUpdates(
						LocationManager.GpsProvider,
						10L,        // 更新間隔[ms]
						0.01f,      // 変更しきい値を 1 cm に
						this        // 受信値を受け取るILocationListener
					);
					this.LocationUpdating = true;
				}
				catch (System.Exception e)
				{
					Crashes.TrackError(e);
				}
			});
		}

		/// <summary>
		/// The flag is cleared even if removal fails, so StartLocationUpdate can request updates
		/// again.
		/// </summary>
		public void StopLocationUpdate()
		{
			if (this._LocationManager == null)
				return;

			if (!this.LocationUpdating)
				return;

			try
			{
				// GPSモジュールからの受信停止
				this._LocationManager.RemoveUpdates(this);
			}
			catch (System.Exception e)
			{
				Crashes.TrackError(e);
			}
			finally
			{
				this.LocationUpdating = false;
			}
		}

		/// <summary>
		/// Decodes each non-empty sentence into the Internal slot and runs the throttled
		/// positioning step unless in demo mode. The sentence is logged without its line ending.
		/// Sentences are ignored until InitNavigationSensor has filled the list.
		/// </summary>
		public void AppendNmeaFromNmeaListener(string nmea)
		{
			if (!string.IsNullOrEmpty(nmea))
			{
				if (this.GnssStatusList?.Count > 0)
				{
					Aid.Navigation.Nmea0183Decoder.DecodeMessage(this.GnssStatusList[(int)GnssSourceEnum.Internal].GnssPropertiesSource, nmea, true);

					if (!this.IsInDemoMode)
					{
						// NMEAを更新したら即実行
						this.SinglePositioningTask();
					}

					// ログ
					((ILogger)this.StorageManager)?.RecordLog("InternalGnss", nmea.TrimEnd(_NmeaTrimChars));
				}
			}
		}

		/// <summary>
		/// Line-end characters stripped from sentences before they are logged.
		/// </summary>
		public char[] _NmeaTrimChars = new char[] { '\r', '\n' };

		/// <summary>
		/// Only the satellite count is taken from the location extras; a missing value gives 0.
		/// </summary>
		void Android.Locations.ILocationListener.OnLocationChanged(Android.Locations.Location location)
		{
			if (this.GnssStatusList?.Count > 0)
			{
				// 衛星数
				this.GnssStatusList[(int)GnssSourceEnum.Internal].GnssPropertiesSource.NumOfSatsLocationListener = location.Extras?.GetInt("satellites") ?? 0;
			}
		}

		/// <summary>
		/// The remaining listener callbacks are not needed and do nothing.
		/// </summary>
		void Android.Locations.ILocationListener.OnProviderDisabled(string provider)
		{
		}

		void Android.Locations.ILocationListener.OnProviderEnabled(string provider)
		{
		}

		void Android.Locations.ILocationListener.OnStatusChanged(string provider, Android.Locations.Availability status, Bundle extras)
		{
		}
	}
}
