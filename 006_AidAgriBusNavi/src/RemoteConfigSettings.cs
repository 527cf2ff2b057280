using Android.Gms.Tasks;
using Firebase.RemoteConfig;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// Wraps Firebase Remote Config and listens for completion of its own fetch-and-activate task,
	/// so it must stay a Java object to be passed as the listener.
	/// </summary>
	public class RemoteConfigSettings : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
	{
		/// <summary>
		/// Member names are sent as the Remote Config key strings through ToString, so renaming a
		/// member changes which remote key is read.
		/// </summary>
		public enum ConfigKeys
		{
            now_users,						//  2024/05/08 "" (デフォルト値)
			space_agri_users,				//  2024/05/08 スペースアグリ(デフォルト値)

			ads_native_ad_enabled,			//	2023/06/01 ネイティブ広告表示の ON/OFF
			ads_banner_ad_enabled,			//	2023/06/01 バナー形式広告表示の ON/OFF
			ads_interstitial_ad_enabled,	//	2023/06/01 インタースティシャル広告表示の ON/OFF

			default_banner_image_id,		//	2024/01/15 デフォルトバナー画像

			youcors_available,				//	2024/03/19 nav-1 SXがYOUCORで使用可能

			days_for_free_trial,			//　情報料金の最初の期のみの期間短縮 @230712
			info_version_up_free_trial,     //	2022/03/22 情報料の無料トライアル終了案内ダイアログを表示するアプリ.VersionName（5.7.0）@220219 その次からはお金がかかる、という意味なので分かりやすい名前に変更
			fw_version_g2_esp,              //  2022/08/22 G2用 FWバージョン識別用 MCU=ARM
			fw_version_g2_nxp,              //  2022/08/22 G2用 FWバージョン識別用 MCU=NXP
			fw_version_gminir,              //  2022/08/22 GminiR用 FWバージョン識別用

			production_version_code,        //	2022/08/28 アプリ一斉リリース時の.VersionCode (22080610)

			app_update_priority,            //  2024/02/06 "high" or "low".

			app_version_min,        //	2022/11/30 この.VersionCode(netosの230302 とかのあと二桁0を取ったもの)より低いバージョンの使用を禁止する場合に設定
			connect_server_maintenance,		//	2023/06/25 サーバーメンテナンス中の場合に設定

			zendesk_api_token,				//	2023/08/31 Zendesk APIトークン

			nmea_output_settings_enabled,	//  2024/07/10 nmea出力設定不可のため常に無効

			turn_guidance_enabled,			//  2024/09/09 従来、ターン時のForce終了+オートターンExitはkml軌道としてデータを書き込んでいたが、非常に多く記録されており、性能要件を満たせない問題がある。そのため機能を無効化する。（本来はターン時にはオフライン軌道を出力しないようにするのが最善だが）
			fire_migration_retry_sids,		//	2024/11/02 Fire Migration Retry対象 Submission ID
			prefs_migration_retry_sids,		//	2024/11/24 Preferences Migration Retry対象 Submission ID

			hokuren_old_server,				//  2024/12/03 農研機構標準規格で利用する旧Youcorサーバ
        }

		/// <summary>
		/// 準備が完了したか否か
		/// </summary>
		public bool IsReady { get; private set; }

		/// <summary>
		/// 準備が完了時のアクション
		/// </summary>
		public Action Ready { get; set; }

		private FirebaseRemoteConfig RemoteConfig { get; set; }
		/// <summary>
		/// Seconds; a fetch within this window of the last one may be served from the local cache
		/// instead of the server.
		/// </summary>
		private long FetchInterval = 3600; // 1時間

		/// <summary>
		/// RemoteConfigSettingsコンストラクタ 
		/// インスタンス生成後 IsReadyを確認して値取得を行う
		/// </summary>
		public RemoteConfigSettings()
		{
			RemoteConfig = FirebaseRemoteConfig.Instance;
			FirebaseRemoteConfigSettings remoteConfigSettings = new FirebaseRemoteConfigSettings.Builder()
				.SetMinimumFetchIntervalInSeconds(FetchInterval)
				.Build();
			// Not awaited; the fetch below may start before these settings or the defaults are
			// applied.
			RemoteConfig.SetConfigSettingsAsync(remoteConfigSettings);
			IsReady = false;
			// Defaults come from an XML resource and are what the getters return until a fetch has
			// been activated.
			RemoteConfig.SetDefaultsAsync(Resource.Xml.firebase_remote_config_defaults);
			// Completion, success or failure, is reported to OnComplete on this instance.
			RemoteConfig.FetchAndActivate()
				.AddOnCompleteListener(this);
		}

		/// <summary>
		/// 更新をしてLoadするまでの時間を設けての再フェッチの為、一定期間更新をしないと反映されない。
		/// 更新反映させる必要がある際此メソッドを使用
		/// </summary>
		public void ReFetchAndActivate()
		{
			// Still bound by the minimum fetch interval, so a call inside the hour may return
			// cached values.
			RemoteConfig.FetchAndActivate()
				.AddOnCompleteListener(this);
			Console.WriteLine("RemoteConfig ReFetchAndActivate");
		}

        /// <summary>
        /// Runs on success and on failure alike; IsReady only means the attempt finished, and
        /// values may still be the defaults.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
		{
			IsReady = true;
			// Ready is invoked after each completion, including every ReFetchAndActivate, not only
			// the first.
			Ready?.Invoke();
			Console.WriteLine("RemoteConfig Loaded");
		}

		/// <summary>
		/// 値取得 Public bool Get
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool GetBoolean(ConfigKeys key)
		{
			// Unknown or unconvertible keys fall back to the library's static default rather than
			// throwing.
			return RemoteConfig.GetBoolean(key.ToString());
		}

		/// <summary>
		/// 値取得 Public String Get
		/// </summary>
		/// <param name="key"></param>
		public string GetString(ConfigKeys key)
		{
			return RemoteConfig.GetString(key.ToString());
		}

		/// <summary>
		/// 値取得 Public Double Get
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public double GetDouble(ConfigKeys key)
		{
			return RemoteConfig.GetDouble(key.ToString());
		}

		/// <summary>
		/// 値取得 Public Long/Int Get
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public long GetLong(ConfigKeys key)
		{
			return RemoteConfig.GetLong(key.ToString());
		}
	}
}
