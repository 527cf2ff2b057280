/*
 * Sends app usage data to Firebase Analytics. The constructor gets the analytics instance for the
 * application and turns collection on. Setters record user properties such as the UUID, user ID,
 * plan and work totals, and the Send methods build a Bundle and log it through LogEvent under an
 * aid_navi_ event name. Most values are read live from NaviApplication.NaviService, so those
 * methods expect the service and its settings to exist when they are called. Several unrelated
 * facts share the aid_navi_survey event and are told apart by the single key each bundle carries.
 */
using System;
using System.Linq;
using Android.OS;
using Firebase;
using Firebase.Analytics;
using NGeoHash;
using TimerCountUtility = Aid.Utility.TimerCountUtility;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// FirebaseEventLogger class
	/// </summary>
	public class FirebaseEventLogger
	{
		/// <summary>
		/// Firebaseインスタンス
		/// </summary>
		FirebaseAnalytics FirebaseAnalytics { get; set; }

		/// <summary>
		/// AgriBusNaviApplicationのインスタンス
		/// </summary>
		AgriBusNaviApplication NaviApplication { get; set; }

		/// <summary>
        /// アプリ内課金イベント名　OK
		/// </summary>
		public const string OnIapResultOkEventName = "OnIapResultOk";

        /// <summary>
        /// アプリ内課金イベント名　キャンセル
        /// </summary>
        public const string OnIapResultCanseledEventName = "OnIapResultCanseled";

        /// <summary>
        /// アプリ内課金イベント名　商品購入実行
        /// </summary>
        public const string OnIapBuyProductEventName = "InvokedIapBuyProduct";

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="naviApplication"></param>
		public FirebaseEventLogger(AgriBusNaviApplication naviApplication)
		{
			// The application is kept so later Send methods can read the current NaviService.
			NaviApplication = naviApplication;

			FirebaseAnalytics = FirebaseAnalytics.GetInstance(naviApplication);
			// Collection is switched on again each time a logger is constructed, which undoes an
			// earlier OptOutEventLogger call on the shared Firebase instance.
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		}

		/// <summary>
		/// オプトアウト
		/// </summary>
		public void OptOutEventLogger()
		{
			// Only analytics collection is turned off; the methods below still call LogEvent and
			// the property setters.
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
			Console.WriteLine("____Firebase EventLogger has been Opt-out");
		}

		/// <summary>
		/// UUIDを設定
		/// </summary>
		/// <param name="uuidText"></param>
		public void SetUuidToUserProperty(string uuidText)
		{
			var itmr = TimerCountUtility.TimerCountTicks;

			// The UUID is stored as the "Uuid" user property, separate from the Firebase user ID
			// set below.
			FirebaseAnalytics.SetUserProperty("Uuid", uuidText);

			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// ユーザIDを設定
		/// </summary>
		/// <param name="userId"></param>
		public void SetUserIdToUserProperty(string userId)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			// Numeric IDs are rewritten in plain form, so "007" is sent as "7"; text that does not
			// parse as an int, including values beyond int range, is sent unchanged.
			if (int.TryParse(userId, out int n))
			{
				userId = n.ToString();
			}
			FirebaseAnalytics.SetUserId(userId);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// プランを設定
		/// </summary>
		/// <param name="plan"></param>
		public void SetPlanToUserProperty(string plan)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			FirebaseAnalytics.SetUserProperty("Plan", plan);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}
		
		/// <summary>
		/// 作業統計量情報を設定
		/// </summary>
		/// <param name="naviService"></param>
		public void SetTotalWorksPropertyToUserProperty(AgriBusNaviService naviService)
		{
			var itmr = TimerCountUtility.TimerCountTicks;

			// Both totals are turned into text with double.ToString, which follows the current
			// culture, so 1234.5 can appear as "1234,5" on some locales.
			double totalDist = naviService.NaviSettings.NaviRecordItems.TotalDistance;
			double totalArea = naviService.NaviSettings.NaviRecordItems.TotalWorkedArea;

			FirebaseAnalytics.SetUserProperty("total_distance", totalDist.ToString());
			FirebaseAnalytics.SetUserProperty("total_worked_area", totalArea.ToString());

			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// サービススタートイベントを送信
		/// </summary>
		public void SendStartGuidanceEvent()
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			var bundle = new Bundle();

			// The start event carries the running totals and the width of the current implement.
			bundle.PutDouble("total_worked_area", NaviApplication.NaviService.NaviSettings.NaviRecordItems.TotalWorkedArea);
			bundle.PutDouble("total_distance", NaviApplication.NaviService.NaviSettings.NaviRecordItems.TotalDistance);
			bundle.PutDouble("working_width", NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.WorkWidth);

			LogEvent("aid_navi_service_start", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// サービスストップイベントを送信
		/// </summary>
		public void SendStopGuidanceEvent()
		{
			var itmr = TimerCountUtility.TimerCountTicks;

			// GNSS状態
			var status = System.Enum.GetName(typeof(Aid.Navigation.GnssProperties.GnssStatusEnum), NaviApplication.NaviService.CurrentGnssStatus.GnssStatus);
			SendGnssStatus(status);

			// user_propertyにtotal_distance, total_worked_areaを記録(作業終了直前で記録)
			SetTotalWorksPropertyToUserProperty(NaviApplication.NaviService);

			// Without a current task record, only the GNSS status and the totals are sent.
			if (null != NaviApplication.NaviService.CurrentTaskRecord)
            {
				// 作業面積
				double worked_area = NaviApplication.NaviService.AddedTaskRecords.Sum(t => t.WorkedArea);
				// 距離
				double dist = NaviApplication.NaviService.AddedTaskRecords.Sum(t => t.Distance);
				// 作業時間
				int worktime = 0;
				// 作業幅
				int work_width = 0;
				// ジオハッシュ
				string geohash = string.Empty;


				// 明らかにおかしな距離の取得経験があったためあえなく見送るための条件
				if (dist > 1000000 || dist < 0)
				{
					return;
				}

				// 作業時間の取得
				var workTimeTimeSpan = NaviApplication.NaviService.CurrentTaskRecord.EndTime - NaviApplication.NaviService.AddedTaskRecords[0].StartTime;
				worktime = (int)Math.Round(workTimeTimeSpan.TotalSeconds);

				//作業面積が0ならば、作業幅は記録しない
				if (0 != worked_area)
				{
					//作業幅の取得
					work_width = (int)NaviApplication.NaviService.CurrentTaskRecord.WorkWidthOnEnded;
				}

				//ジオハッシュの取得
				var bundle = new Bundle();
				bundle.PutDouble("worked_area", worked_area);
				bundle.PutDouble("distance", dist);
				bundle.PutInt("worktime_sec", worktime);
				bundle.PutInt("work_width", work_width);

				if (null != NaviApplication.NaviService.CurrentGnssStatus?.LatLonPoint)
				{
					// The hash is encoded at 9 characters and cut to 5, a geohash cell of roughly
					// 5 km a side, so only a coarse position is sent.
					geohash = GeoHash.Encode(NaviApplication.NaviService.CurrentGnssStatus.LatLonPoint.Lat,
		   									NaviApplication.NaviService.CurrentGnssStatus.LatLonPoint.Lon,
											9);
					geohash = geohash.Substring(0, 5);
					bundle.PutString("geohash", geohash);
				}
				// イベント送信
				LogEvent("aid_navi_service_stop", bundle);
			}
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// キャンペーンイベントを送信
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SendCampaignEvent(string name, object value)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			var bundle = new Bundle();
			bundle.PutString("campaign_name", name);
			// The value is stored under the campaign name itself, so name "spring" with value 3
			// gives campaign_name="spring" and spring=3; other value types send only
			// campaign_name.
			if (value is int)
			{
				bundle.PutInt(name, (int)value);
			}
			else if (value is bool)
			{
				bundle.PutBoolean(name, (bool)value);
			}
			else if (value is string)
			{
				bundle.PutString(name, (string)value);
			}

			LogEvent("aid_navi_campaign", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// イベント送信
		/// </summary>
		/// <param name="name"></param>
		/// <param name="bundle"></param>
		private void LogEvent(string name, Bundle bundle)
		{
			FirebaseAnalytics.LogEvent(name, bundle);
		}

		/// <summary>
		/// Bluetooth デバイス名イベントを送信
		/// </summary>
		/// <param name="bt_name"></param>
		public void SendBtDeviceName(string bt_name)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			// Only the first 7 characters are kept, and any of those that contain "RNBT" collapse
			// to just "RNBT"; a null name throws.
			var length = bt_name.Length >= 7 ? 7 : bt_name.Length;
			bt_name = bt_name.Substring(0, length);

			if (bt_name.Contains("RNBT"))
			{
				bt_name = "RNBT";
			}

			var bundle = new Bundle();
			bundle.PutString("bt_device", bt_name);

			LogEvent("aid_navi_survey", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// iapResultOkイベントを送信
		/// </summary>
		public void SendIapResultOk()
		{
			SendIapEvent(OnIapResultOkEventName);
		}

        /// <summary>
        /// iapResultCanseledイベントを送信
        /// </summary>
        public void SendIapResultCanseled()
        {
			SendIapEvent(OnIapResultCanseledEventName);
        }

        /// <summary>
        /// iapBuyIssuedイベントを送信
        /// </summary>
        public void SendIapBuyProduct()
        {
			SendIapEvent(OnIapBuyProductEventName);
        }

        /// <summary>
        /// iapResultErrorイベントを送信
        /// </summary>
        /// <param name="errcode"></param>
        public void SendIapResultError(IapManager.IapErrCode errcode)
        {
            // The error code's enum name is prefixed with "Error_" and sent through the same IAP
            // event as the other purchase steps.
            SendIapEvent("Error_"+ errcode.ToString());
        }

        /// <summary>
        /// iapEventイベントを送信
        /// </summary>
        /// <param name="name"></param>
        public void SendIapEvent(string name)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			var bundle = new Bundle();
			// All purchase steps share aid_navi_iapfunnel and differ only in the iap_event value.
			bundle.PutString("iap_event", name);

			LogEvent("aid_navi_iapfunnel", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// 補正情報ホストイベントを送信
		/// </summary>
		public void SendCorrectionHost()
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			// An empty host is reported as "---" unless the data source check below replaces it.
			string correctionhost = NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host;

			//補正とホストがない場合
			if (string.IsNullOrEmpty(correctionhost))
			{
				correctionhost = "---";
			}
			//補正がagribusveldatraの場合
			if (NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgribusVeldatra ||
				NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.Veldatra)
            {
				correctionhost = "veldatra";
            }
			//補正がagribuscasterの場合
			if (NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.AgribusCaster ||
				NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.Caster)
			{
				correctionhost = "agribuscaster";
			}

			var bundle = new Bundle();
			bundle.PutString("correction_host", correctionhost);

			LogEvent("aid_navi_survey", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// GNSS状態イベントを送信
		/// </summary>
		/// <param name="status"></param>
		public void SendGnssStatus(string status)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			var bundle = new Bundle();
			bundle.PutString("gnss_status", status);

			LogEvent("aid_navi_survey", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// ログイン状態を送信
		/// </summary>
		/// <param name="status"></param>
		public void SendLoginStatus(string status)
		{
			var itmr = TimerCountUtility.TimerCountTicks;
			var bundle = new Bundle();
			bundle.PutString("login_status", status);

			LogEvent("aid_navi_survey", bundle);
			var itmr2 = TimerCountUtility.TimerCountTicks;
		}

		/// <summary>
		/// オートステアリング起動イベントを送信
		/// </summary>
		public void SendAutoSteerStartingEvent()
		{
			var itmr = TimerCountUtility.TimerCountTicks;

			var bundle = new Bundle();
			// Only the start of auto-steering is reported, as a fixed "Start" value under the
			// survey event.
			bundle.PutString("autosteer", "Start");
			LogEvent("aid_navi_survey", bundle);

			var itmr2 = TimerCountUtility.TimerCountTicks;
		}
	}
}
