/*
 * Runs a location-type foreground service that keeps the app alive under a low-priority
 * notification and links the navigation state to a paired wearable. On creation it reads the
 * connected nodes. If the first node is nearby, it records that node's id, sends "Active" on
 * "/ack" and starts a loop that publishes a "/navi" data item about once a second. Data items the
 * watch changes are written back into the application's NaviService. Binding starts the navigation
 * background tasks. Removing the task sends "Deactive", detaches the listeners and, when no home
 * activity exists, saves and tears down the NaviService.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using System;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi {
	[Service(Name = "com.example.AgriBusNavi.ForegroundService", ForegroundServiceType = Android.Content.PM.ForegroundService.TypeLocation)]
	public class AgriBusNaviForegroundService : Service, DataClient.IOnDataChangedListener, IDataApiDataListener, MessageClient.IOnMessageReceivedListener, IMessageApiMessageListener {
		/// <summary>
		/// A plain Binder with no interface of its own, so binding is useful only because OnBind
		/// starts the background tasks.
		/// </summary>
		public IBinder Binder { get; private set; } = new Android.OS.Binder();

		public const string ChannelId = "AgriBusNaviForegroundServiceChannelId";
		/// <summary>
		/// The same id is used by StartForeground and cancelled in OnDestroy, so both must refer to
		/// this constant.
		/// </summary>
		public const int NotifyId = 1;

		private NodeClient NodeClient {
			get; set;
		}
		/// <summary>
		/// Id of the nearby node chosen in SetWearableClient. While it is non-null, the send loop
		/// keeps running, and the teardown paths send "Deactive" and remove the listeners.
		/// </summary>
		private string AckNodeId {
			get; set;
		}

		/// <summary>
		/// A watch message on this path is answered with "Active", and replies also go out on
		/// "/ack".
		/// </summary>
		private static string from_watch_path = "/ack";

		public AgriBusNaviForegroundService() {
		}

		public override void OnCreate() {
			base.OnCreate();

			SetWearableClient();
		}


		/// <summary>
		/// Runs as a fire-and-forget loop on the thread pool, so the caller is not blocked, and it
		/// repeats while AckNodeId stays set.
		/// </summary>
		private void StartSendingData() {
			Task.Run(async () => {
				while(AckNodeId != null) {
					SendToWearableDevice();
					await Task.Delay(1000);
				}
			});
		}




		public override IBinder OnBind(Intent intent) {
			// Runs StartBackgroundTasks on the thread pool so that OnBind returns the binder at
			// once, and it runs again on each bind.
			Task.Run(() => {
				var app = (AgriBusNaviApplication)Application;
				app?.NaviService.StartBackgroundTasks();
			});
			return Binder;
		}


		public override bool OnUnbind(Intent intent) {
			return base.OnUnbind(intent);
		}

		/// <summary>
		/// Holds the latest startId, so StopSelfResult in OnTaskRemoved stops the service only if
		/// no newer start request has arrived.
		/// </summary>
		private int StartId { get; set; }

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
			StartId = startId;
			// On API 26 and later the channel must exist before the notification is posted, so it
			// is created on every start command.
			CreateNotificationChannel();

			// Tapping the notification opens NaviFormActivity. Immutable is the mutability flag
			// that newer Android versions require.
			var pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(NaviFormActivity)), PendingIntentFlags.Immutable);

			string contentText = "";

			// Priority -1 is the low level, matching the Low channel importance on versions
			// without channels. The title is empty text.
			var notification = new NotificationCompat.Builder(this, ChannelId)
				.SetPriority(-1)
				.SetSmallIcon(Resource.Mipmap.ic_launcher)
				.SetContentTitle(contentText)
				.SetContentIntent(pendingIntent)
				.Build();

			// From Q the location type is passed explicitly so that it matches the type declared
			// on the Service attribute.
			if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q) {
				StartForeground(NotifyId, notification, Android.Content.PM.ForegroundService.TypeLocation);
			} else {
				StartForeground(NotifyId, notification);
			}

			// NotSticky means the system does not recreate the service after killing it.
			return StartCommandResult.NotSticky;
		}

		public override void OnDestroy() {
			base.OnDestroy();
			NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
			notificationManager.Cancel(NotifyId);
			// Only runs when a nearby node was found. Listeners may still be registered when the
			// first node was not nearby.
			if(AckNodeId != null) {
				SendAckMessage("Deactive");

				WearableClass.GetDataClient(this).RemoveListener(this);
				WearableClass.GetMessageClient(this).RemoveListener(this);


			}
		}

		public override void OnTaskRemoved(Android.Content.Intent rootIntent) {
			// true also removes the notification posted by StartForeground.
			StopForeground(true);// 通知の削除
			StopSelfResult(StartId);

			if(AckNodeId != null) {
				SendAckMessage("Deactive");

				WearableClass.GetDataClient(this).RemoveListener(this);
				WearableClass.GetMessageClient(this).RemoveListener(this);
			}

			var app = AgriBusNaviApplication.Instance;
			// Teardown runs only when HomeActivity is gone. The data is saved before Stop and
			// StopNavigationServices, and the reference is cleared last so that every earlier call
			// still reaches the service.
			if( app != null && app.HomeActivity == null ) {
				AgriBusNaviApplication.Instance.NaviService?.StorageManager.SaveAll();
				AgriBusNaviApplication.Instance.NaviService?.SaveAreaAndDistanceToFire();
				AgriBusNaviApplication.Instance.NaviService?.Stop();
				AgriBusNaviApplication.Instance.NaviService?.StopNavigationServices();
				AgriBusNaviApplication.Instance.NaviService = null;
				AgriBusNaviApplication.Instance.ResetStartUpFlags();

				Log.Debug("____", "ForeGroundService TaskRemoved");
			}

			base.OnTaskRemoved(rootIntent);
		}


		void CreateNotificationChannel() {
			// Notification channels exist only from Oreo on. Older versions rely on the builder
			// priority.
			if(Build.VERSION.SdkInt >= BuildVersionCodes.O) {
				var notificationChannel = new NotificationChannel(ChannelId, GetString(Resource.String.ForegroundServiceName), NotificationImportance.Low) {
					Description = GetString(Resource.String.ForeGroundServiceDescription)
				};
				NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
				notificationManager.CreateNotificationChannel(notificationChannel);
			}
		}

		// Wearable にデータが変わったときのリスナー
		public void OnDataChanged(DataEventBuffer dataEvents) {
			// Only TypeChanged events are handled, so deleted items are ignored. Each path is
			// matched exactly.
			foreach(var ev in dataEvents) {
				if(ev.Type == DataEvent.TypeChanged) {
					if(ev.DataItem.Uri.Path.CompareTo("/isWorking") == 0) {
						var item = DataMapItem.FromDataItem(ev.DataItem);
						bool isWorking1 = item.DataMap.GetBoolean("isWorking");
						int index = item.DataMap.GetInt("index");

						// Requires a non-null NaviService. Working state and index are stored
						// first, then the form activity, if open, recolors the locus.
						AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.IsWorking = isWorking1;
						AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.Index = index;

						AgriBusNaviApplication.Instance.NaviFormActivity?.SetLocusFillColor();
					} else if(ev.DataItem.Uri.Path.CompareTo("/fillColor") == 0) {
						int index = DataMapItem.FromDataItem(ev.DataItem).DataMap.GetInt("index");
						AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.Index = index;
						AgriBusNaviApplication.Instance.NaviFormActivity?.SetLocusFillColor();
					} else if(ev.DataItem.Uri.Path.CompareTo("/odoReset") == 0) {
						bool odoReset = DataMapItem.FromDataItem(ev.DataItem).DataMap.GetBoolean("odoReset");
						((Guidance.MobileModule)AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule).Distance = 0;
						AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.WorkedArea = 0;
						AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.OverlappedArea = 0;
						AgriBusNaviApplication.Instance.NaviService.SaveAreaAndDistanceToFire();
					} else if(ev.DataItem.Uri.Path.CompareTo("/lightBarSetting") == 0) {
						int lightBarSetting = DataMapItem.FromDataItem(ev.DataItem).DataMap.GetInt("lightBarSetting");
						// The watch receives this value in every /navi item, so the comparison
						// skips assigning a setting that came back unchanged.
						if(lightBarSetting != AgriBusNaviApplication.Instance.NaviService.NaviSettings.BasicSettings.LightBarSetting)
							AgriBusNaviApplication.Instance.NaviService.NaviSettings.BasicSettings.LightBarSetting = lightBarSetting;
					}

				}
			}


		}



		public void OnMessageReceived(global::Android.Gms.Wearable.IMessageEvent messageEvent) {
			if(messageEvent.Path == from_watch_path) {
				SendAckMessage("Active");
			}
		}


		private void SendAckMessage(string message) {
			byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(message);
			WearableClass.GetMessageClient(this).SendMessage(AckNodeId, "/ack", messageBytes);
		}

		/// <summary>
		/// This is async void, so OnCreate does not wait for it, and both catch blocks swallow any
		/// failure.
		/// </summary>
		private async void SetWearableClient() {

			NodeClient = WearableClass.GetNodeClient(this);

			try {
				var nodes = await NodeClient.GetConnectedNodesAsync();

				// Only the first enumerated node is considered. For example, with two connected
				// nodes the second is never chosen.
				if(nodes.Count > 0) {
					using var e = nodes.GetEnumerator();
					e.MoveNext();
					if(e.Current is INode node) {
						if(node.IsNearby) {
							AckNodeId = node.Id;
							SendAckMessage("Active");
							StartSendingData();
						}
					}

					// Listeners are added whenever any node is connected, even when the first node
					// is not nearby. In that case AckNodeId stays null and no data is sent.
					WearableClass.GetDataClient(this).AddListener(this);
					WearableClass.GetMessageClient(this).AddListener(this);
				}


			} catch(ApiException) {
			} catch(Exception) {
			}

		}


		public void SendToWearableDevice() {
			if(AckNodeId == null)
				return;

			var naviService = AgriBusNaviApplication.Instance.NaviService;

			string workedArea = naviService.NaviSettings.GetAreaValueTextFrom((float)naviService.GuidanceController.ImplementModule.WorkedArea);
			string overlappedArea = naviService.NaviSettings.GetAreaValueTextFrom((float)naviService.GuidanceController.ImplementModule.OverlappedArea);
			string distance = naviService.NaviSettings.GetDistanceValueTextFrom((float)((Guidance.MobileModule)naviService.GuidanceController.ImplementModule).Distance);

			string areaUnit = naviService.NaviSettings.AreaUnitText;
			// The unit text is chosen from the same raw distance as the value text, so the two
			// stay consistent.
			string distanceUnit = naviService.NaviSettings.GetDistanceUnitText(((Guidance.MobileModule)naviService.GuidanceController.ImplementModule).Distance);

			// The "time" entry holds ticks, so the item content changes on every put and the Data
			// Layer reports a change each second even when the other values stay the same.
			var request = PutDataMapRequest.Create("/navi");
			request.DataMap.PutBoolean("isWorking", naviService.GuidanceController.ImplementModule.IsWorking);
			request.DataMap.PutInt("index", AgriBusNaviApplication.Instance.NaviService.GuidanceController.ImplementModule.Index);
			request.DataMap.PutLong("time", DateTime.Now.Ticks);
			request.DataMap.PutString("workedArea", workedArea + " " + areaUnit);
			request.DataMap.PutString("overlappedArea", overlappedArea + " " + areaUnit);
			request.DataMap.PutString("distance", distance + " " + distanceUnit);

			var ad = naviService.GuidanceController.AutoDriveModule;
			request.DataMap.PutBoolean("refLineExists", ad.RefLine != null && ad.RefLine.RefLineExists);
			request.DataMap.PutBoolean("isValid", ad.IsValidOffset);
			// The side error is converted by NaviSettings into track-error units, then truncated
			// to an int.
			request.DataMap.PutInt("sideError", (int)naviService.NaviSettings.GetTrackErrorFrom((float)naviService.SideError));
			request.DataMap.PutInt("lightBarSetting", naviService.NaviSettings.BasicSettings.LightBarSetting);

			// Falls back to red ARGB when the form activity or its map view is absent.
			request.DataMap.PutInt("targetRefLineColorInt", (AgriBusNaviApplication.Instance.NaviFormActivity?.GuidanceMapView?.TargetRefLineColor.ToArgb()) ?? Color.Red.ToArgb());

			float speedValue = (float)naviService.CurrentGnssStatus.SingleAntennaVelocity;
			string speed;
			// With no GNSS connection, a null speed is formatted instead of the last
			// SingleAntennaVelocity.
			if(naviService.CurrentGnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection)
				speed = naviService.NaviSettings.GetSpeedTextFrom(default(float?));
			else
				speed = naviService.NaviSettings.GetSpeedTextFrom(speedValue);

			string speedUnit = naviService.NaviSettings.SpeedUnit;
			request.DataMap.PutString("speed", speed);
			request.DataMap.PutString("speedUnit", speedUnit);

			WearableClass.GetDataClient(this).PutDataItem(request.AsPutDataRequest());
		}




	}
}
