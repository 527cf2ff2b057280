/*
 * Loads the saved configurations of the category held in CurrentConfigurationType, and lets the
 * user make one of them the current setting. ReadConfigurationAsync awaits the category's load for
 * the current session ids, appends the results to ConfigurationSettings, sorts them newest first
 * and binds the recycler view adapter on the UI thread while a progress bar is shown.
 * EnableConfiguration takes an entry Id, looks it up in the same category's list in
 * NaviService.NaviSettings and stores the match as the current setting. It then writes that
 * setting to preferences and does category-specific follow-up work: device sends for GNSS, a flag
 * reset for auto steer, and a section guidance switch for implements. Both methods branch on
 * CurrentConfigurationType, so the entries listed and the entries searched by key come from one
 * category.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.Dialog;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// AgriBusNaviの環境設定を管理するクラスの定義
	/// 
	/// 　・AgriBusNaviの環境設定情報を保持する
	/// </summary>
	public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
	{
		//----------------------------------------
		// 各種メソッド
		//----------------------------------------

		/// <summary>
		/// 環境設定を読み込む処理
		/// </summary>
		private async Task ReadConfigurationAsync()
		{
			// formで表示するコントロール（プログレスバーを表示）
			SetProgressBarVisivility(ViewStates.Visible);

			// 読み込み
			switch (CurrentConfigurationType)
			{
				// Each case awaits its load before reading the loaded list, so the copy sees the
				// refreshed contents. Entries are appended to whatever ConfigurationSettings
				// already holds.
				case ConfigurationTypeEnum.Gnss:
					// Navi内で管理するGNSSの環境設定を取得
					await NaviService.NaviSettings.LoadGnssSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.GnssSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
				case ConfigurationTypeEnum.GnssCorrection:
					// Navi内で管理するGNSS補正情報の環境設定を取得
					await NaviService.NaviSettings.LoadGnssCorrectionSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.GnssCorrectionSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
				case ConfigurationTypeEnum.Imu:
					// Navi内で管理するIMUの環境設定を取得
					await NaviService.NaviSettings.LoadImuSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.ImuSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
				case ConfigurationTypeEnum.Vehicle:
					// Navi内で管理する車種情報の環境設定を取得
					await NaviService.NaviSettings.LoadVehicleSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.VehicleSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
				case ConfigurationTypeEnum.AutoSteer:
					// Navi内で管理する操舵制御の環境設定を取得
					await NaviService.NaviSettings.LoadAutoSteerSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.AutoSteerSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
				case ConfigurationTypeEnum.Implement:
					// Navi内で管理する作業機の環境設定を取得
					await NaviService.NaviSettings.LoadImplementSettings(NaviService.FirestoreService.SessionIds);
					NaviService.NaviSettings.ImplementSettings.ForEach(setting => { ConfigurationSettings.Add(setting); });
					break;
			}

			// ToList replaces ConfigurationSettings with a new list. The sort puts an entry
			// created later ahead of one created earlier, and because OrderByDescending is stable,
			// entries with equal CreatedAt keep their load order.
			ConfigurationSettings = ConfigurationSettings.OrderByDescending(setting => setting.CreatedAt).ToList();

			SetProgressBarVisivility(ViewStates.Gone);

			// RunOnUiThread runs the action at once when already on the UI thread and otherwise
			// queues it, because Android views must be changed on that thread.
			NaviFormActivity.RunOnUiThread(() =>
			{
				// ListViewをセットする
				ConfigurationRecyclerView.SetAdapter(_ConfigurationRecyclerViewAdapter);
			});

			// When the adapter action was queued, this check can run before the adapter is
			// actually set.
			ShowEmptyStateIfNeeded();
		}

		/// <summary>
		/// [メソッド]
		/// リソースにある環境設定の値を有効化する処理
		/// </summary>
		/// <param name="key">環境設定のキー</param>
		private async void EnableConfiguration(string key)
		{
			// 有効化するもの
			switch (CurrentConfigurationType)
			{
				// Where never returns null and Count enumerates the matches. First picks the
				// earliest entry when Ids repeat. An unknown key changes no current setting, but
				// the icon, menu and Bluetooth steps after the switch still run.
				case ConfigurationTypeEnum.Gnss:
					var gnssSettings = NaviService.NaviSettings.GnssSettings.Where(item => item.Id == key);
					if (gnssSettings is not null && gnssSettings.Count() > 0)
					{
						var setting = gnssSettings.First();
						NaviService.NaviSettings.CurrentGnssSetting = setting;
						NaviService.NaviSettings.CurrentGnssSetting.GnssSource = setting.GnssSource;
						// The entry's Name is kept as FirestoreSavedName, as in every other
						// category.
						NaviService.NaviSettings.CurrentGnssSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);

						// GNSSの環境設定が変わったので端末に送信
						if (NaviService.AgriBusDevice is not null)
						{
							// Navi内で管理するGNSSの環境設定をASに送信
							await NaviService.AgriBusDevice.SendGnssCorrectionSettings();

							// Navi内で管理するNMEA出力の環境設定をASに送信
							await NaviService.AgriBusDevice.SendNmeaOutputSettings();
						}
					}
					// GNSS is the only category that sends to the device. When a device exists,
					// the correction settings and then the NMEA output settings are sent, each
					// awaited in turn. Callers cannot await this async void method, but the
					// refresh steps at the end wait for both sends.
					break;
				// GNSS correction follows the same lookup and store pattern, with no device send.
				case ConfigurationTypeEnum.GnssCorrection:
					var gnssCorrectionSettings = NaviService.NaviSettings.GnssCorrectionSettings.Where(item => item.Id == key);
					if (gnssCorrectionSettings is not null && gnssCorrectionSettings.Count() > 0)
					{
						var setting = gnssCorrectionSettings.First();
						NaviService.NaviSettings.CurrentGnssCorrectionSetting = setting;
						NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource = setting.DataSource;
						NaviService.NaviSettings.CurrentGnssCorrectionSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);
					}
					break;
				case ConfigurationTypeEnum.Imu:
					var imuSettings = NaviService.NaviSettings.ImuSettings.Where(item => item.Id == key);
					if (imuSettings is not null && imuSettings.Count() > 0)
					{
						var setting = imuSettings.First();
						NaviService.NaviSettings.CurrentImuSetting = setting;
						NaviService.NaviSettings.CurrentImuSetting.ImuSource = setting.ImuSource;
						// Mounting attitude and gyro drift below go through setter methods rather
						// than plain assignment, unlike the face values.
						NaviService.NaviSettings.CurrentImuSetting.MountingFace = setting.MountingFace;
						NaviService.NaviSettings.CurrentImuSetting.DeviceFace = setting.DeviceFace;
						NaviService.NaviSettings.CurrentImuSetting.SetMountingAttitude(setting.MountingAttitude);
						NaviService.NaviSettings.CurrentImuSetting.SetGyroDrift(setting.GyroDrift);
						NaviService.NaviSettings.CurrentImuSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);
					}
					break;
				case ConfigurationTypeEnum.Vehicle:
					var vehicleSettings = NaviService.NaviSettings.VehicleSettings.Where(item => item.Id == key);
					if (vehicleSettings is not null && vehicleSettings.Count() > 0)
					{
						var setting = vehicleSettings.First();
						NaviService.NaviSettings.CurrentVehicleSetting = setting;
						// Vehicle positions are applied through setter methods, antenna first and
						// then rear hitch.
						NaviService.NaviSettings.CurrentVehicleSetting.SetGnssAntennaPosition(setting.GnssAntennaPosition);
						NaviService.NaviSettings.CurrentVehicleSetting.SetRearHitchRefPosition(setting.RearHitchRefPosition);
						NaviService.NaviSettings.CurrentVehicleSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);
					}
					break;
				case ConfigurationTypeEnum.AutoSteer:
					var autoSteerSettings = NaviService.NaviSettings.AutoSteerSettings.Where(item => item.Id == key);
					if (autoSteerSettings is not null && autoSteerSettings.Count() > 0)
					{
						var setting = autoSteerSettings.First();
						NaviService.NaviSettings.CurrentAutoSteerSetting = setting;
						// Every steering and rear PTO command field of the chosen entry, for both
						// working and moving, is copied onto the current auto steer setting.
						NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion = setting.AutoDriveModuleVersion;
						NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveType = setting.AutoDriveType;
						NaviService.NaviSettings.CurrentAutoSteerSetting.ControlType = setting.ControlType;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RefPointType = setting.RefPointType;
						NaviService.NaviSettings.CurrentAutoSteerSetting.SteeringSystem = setting.SteeringSystem;
						NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain = setting.HxgnMotorGain;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking = setting.RearPtoEngagementCommandOnWorking;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking = setting.RearPtoModeCommandOnWorking;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking = setting.RearPtoEcoModeCommandOnWorking;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving = setting.RearPtoEngagementCommandOnMoving;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving = setting.RearPtoModeCommandOnMoving;
						NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving = setting.RearPtoEcoModeCommandOnMoving;

						NaviService.NaviSettings.CurrentAutoSteerSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);

						// 環境設定が変わった場合は送信フラグをリセット
						if (NaviService.AgriBusDevice is not null)
						{
							// The chosen entry carries its own HxgnMotorGain, so clearing this
							// flag lets the device treat the gain message as not yet sent for the
							// new setting.
							NaviService.AgriBusDevice.IsSendedHxgnOverrideGainMessage = false;
						}
					}
					break;
				case ConfigurationTypeEnum.Implement:
					var implementSettings = NaviService.NaviSettings.ImplementSettings.Where(item => item.Id == key);
					if (implementSettings is not null && implementSettings.Count() > 0)
					{
						var setting = implementSettings.First();
						NaviService.NaviSettings.CurrentImplementSetting = setting;
						NaviService.NaviSettings.CurrentImplementSetting.SetImplementCenterPosition(setting.ImplementCenterPosition);
						// This runs after the center position is set, so the preferences are
						// written from the newly selected implement.
						NaviService.NaviSettings.CurrentImplementSetting.SetSectionWidthListToPrefs();
						NaviService.NaviSettings.CurrentImplementSetting.FirestoreSavedName = setting.Name;

						// Navi内で管理している環境設定をSharedPreferencesの「local_settings」に保存（過去バージョンとの互換性のために保持）
						NaviService.NaviSettings.SetPrefsValueForMigration(setting);

						// Section guidance is switched only after the preferences are written, and
						// it receives the same object now stored as the current implement setting.
						NaviService.GuidanceController.SectionGuidanceManager.SwitchImplementSettingsItem(NaviService.NaviSettings.CurrentImplementSetting);
					}
					// After the switch, for every category and even with no match, icon visibility
					// and the menu are refreshed and the activity is asked to enable Bluetooth.
					break;
			}

			// アイコンの表示の切り替え
			SetIconVisibility();

			// メニューを再描画
			MenuAdapter.NotifyDataSetChanged();

			// Bluetoothが無効ならオンにさせる
			NaviFormActivity.RequestEnableBluetooth();
		}
	}
}
