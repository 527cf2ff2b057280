/*
 * Drives the navigation screen's periodic refresh. DoTimerProcessing increments a tick counter
 * and, for each view or check, runs its update whenever the counter is a multiple of that item's
 * interval divided by the tick period, so one timer feeds many rates. The update methods read live
 * state from NaviService, such as GNSS status, the guidance controller, settings and the account
 * plan, and push it into views, posting view work to the UI thread. GetAccuracyCentimetre holds
 * the shared rule for choosing centimetre accuracy over HDOP, and both the light bar and the
 * accuracy text use it. The remaining members handle Bluetooth discovery and device-selection
 * results, bound-service connection flags, opening web pages and the auto-steer safety dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using Aid.AgriBusCore;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Views;
using Aid.Navigation;
using Android.Animation;
using Android.Locations;
using Aid.Utility;
using Plugin.InAppBilling;
using Com.Tomergoldst.Tooltips;
using Android.Graphics;
using Android.Net;
using BumpTech.GlideLib;
using Microsoft.AppCenter.Crashes;

namespace Aid.AgriBusNavi
{
	public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection, ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
	{
		#region プロパティ

		/// <summary>
		/// ナビフォーム
		/// </summary>
		private ViewGroup NaviForm { get; set; }

		private ViewFlipper NaviFormViewFlipper { get; set; }

		/// <summary>
		/// 環境設定フォーム
		/// </summary>
		public LinearLayout SettingsForm { get; set; }

		/// <summary>
		/// 作業フォーム
		/// </summary>
		internal ViewGroup GuidanceForm { get; set; }

		/// <summary>
		/// 作業フォーム画面（地図ビュー）
		/// </summary>
		public GuidanceMapView GuidanceMapView { get; set; }

		/// <summary>
		/// 作業フォーム画面（地図ビュー）用バッファ3D
		/// </summary>
		private MapViewBuffer3D GuidanceMapViewBuffer { get; set; }

		/// <summary>
		/// DPと端末間の比率
		/// </summary>
		public float DPRatio { get; private set; }

		/// <summary>
		/// テキストサイズ
		/// </summary>
		public float TextSize
		{
			get
			{
				// A DPRatio at or above 1 keeps the reference size; below 1 the font shrinks by
				// only half of the shortfall.
				if (1.0f <= DPRatio)
				{
					return RefFontSize;
				}
				else
				{
					// For example, DPRatio 0.6 gives 1 - (0.4 / 2) = 0.8, so the text is 80% of
					// RefFontSize.
					return (1.0f - ((1.0f - DPRatio) / 2.0f)) * RefFontSize;
				}
			}
		}

		#endregion

		#region 30msタイマーによる定期処理

		/// <summary>
		/// 30msタイマーによる定期処理
		/// </summary>
		private void DoTimerProcessing()
		{
			// 1. AndroidGameViewの10msタイマーと同期させるために3回に1回実行させる。本処理は30msタイマー。-->AndroidGameViewの更新レートUpdateHighRate=FalseなのでAndroidGameViewの更新レートを20msタイマーに制限する
			// 2. TimerProcessingCountは30msタイマーによる計数
			int updateRate = (NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate == true) ? ProcessingTimerIntervalHigh : ProcessingTimerIntervalNormal;

			// The counter is the one clock for every block below. Each block tests it against
			// interval / updateRate using integer division, so an interval of 300 with a tick of
			// 30 fires on every tenth tick. Each interval must be at least updateRate; otherwise
			// the quotient is zero, the modulo throws, and the surrounding catch only reports it.
			TimerProcessingCount++;

			// 3Hz
			try
			{
				// Every check sits in its own try, so an exception in one update is reported
				// through App Center Crashes and the later updates in the same tick still run.
				if ((TimerProcessingCount % (ReplayManagementUpdatingInterval / updateRate)) == 0)
				{
					UpdateReplaying();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 10Hz
			int compassUpdateRate = (NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate == true) ? CompassViewUpdatingIntervalHigh : CompassViewUpdatingIntervalNormal;

			// The compass interval switches with the high-rate setting just as updateRate does, so
			// both are chosen from the same flag.
			try
			{
				if ((TimerProcessingCount % (compassUpdateRate / updateRate)) == 0)
				{
					UpdateCompassView();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 2Hz
			try
			{
				if ((TimerProcessingCount % (InfoTrayViewUpdatingInterval / updateRate)) == 0)
				{
					UpdateInfoTrayView();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 30Hz
			try
			{
				// Unlike the other blocks, this catch discards exceptions without reporting them.
				if ((TimerProcessingCount % (SectionGuidanceViewUpdatingInterval / updateRate)) == 0)
				{
					UpdateSectionGuidanceView();
				}
			}
			catch
			{
			}

			// 2Hz
			try
			{
				if ((TimerProcessingCount % (GuidanceInfoViewUpdatingInterval / updateRate)) == 0)
				{
					// UpdateGuidanceInfoView sets view properties directly, so it is wrapped here
					// to run on the UI thread. Methods such as UpdateCoachModeView post their own
					// view work instead.
					this.RunOnUiThread(() =>
					{
						UpdateGuidanceInfoView();
					});
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 2Hz
			try
			{
				if ((TimerProcessingCount % (CoachModeViewUpdatingInterval / updateRate)) == 0)
				{
					UpdateCoachModeView();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 2Hz
			try
			{
				if ((TimerProcessingCount % (AutoSteerConnectedViewUpdatingInterval / updateRate)) == 0)
				{
					UpdateAutoSteerConnectedView();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 2Hz
			try
			{
				if ((TimerProcessingCount % (FieldRegistrationModeViewUpdatingInterval / updateRate)) == 0)
				{
					UpdateFieldRegistrationModeView();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 1Hz
			try
			{
				if ((TimerProcessingCount % (CheckAutoSteerStatusInterval / updateRate)) == 0)
				{
					CheckAutoSteerCenterCal();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 45,600秒毎
			try
			{
				if ((TimerProcessingCount % (CheckDeviceFwVersionAndRtkModeInterval / updateRate)) == 0)
				{
					CheckDeviceFwVersion();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 10Hz
			int viewUpdateRate = (NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate == true) ? WorkStateUpdatingIntervalHigh : WorkStateUpdatingIntervalNormal;

			try
			{
				// UpdateWorkState changes button state and colour, so it is posted to the UI
				// thread.
				if ((TimerProcessingCount % (viewUpdateRate / updateRate)) == 0)
				{
					this.RunOnUiThread(() =>
					{
						UpdateWorkState();
					});
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 20Hz
			int guidanceUpdateRate = (NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate == true) ? ViewStateUpdatingIntervalHigh : ViewStateUpdatingIntervalNormal;

			try
			{
				if ((TimerProcessingCount % (guidanceUpdateRate / updateRate)) == 0)
				{
					// Both calls share one try, so if UpdateViewState throws, UpdateWidgetState is
					// skipped for that tick.
					UpdateViewState();
					UpdateWidgetState();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 2Hz
			try
			{
				// This test uses equality rather than modulo. The location-mode check and the
				// open-sky dialog therefore run only on the single tick where the counter equals
				// the quotient, and not again while the counter keeps rising.
				if ((TimerProcessingCount == (AfterOnResumeTaskInterval / updateRate)))
				{
					this.RunOnUiThread(() =>
					{
						CheckLocationMode();
						ShowOpenSkyDialogIfNeeded();
					});
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 0.5Hz
			try
			{
				if ((TimerProcessingCount % (GnssStatsDetailUpdatingInterval / updateRate)) == 0)
				{
					// The status dialog refresh and the open-sky dialog update share one interval.
					UpdateGnssStatsDetailView();
					UpdateOpenSkyDialog();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}

			// 0.5Hz
			try
			{
				if ((TimerProcessingCount % (AutoSteerDriveAgreeInterval / updateRate)) == 0)
				{
					// The dialog method guards on mode, connection and IsNoticedAutoDriveSafeUse,
					// so repeated calls show the dialog only while that flag is false.
					ShowAutoDriveAgreeDialog();
				}
			}
			catch (System.Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}
		}

		/// <summary>
		/// 作業中のタスクのリプレイ状態を更新します。
		/// </summary>
		private void UpdateReplaying()
		{
			// Only demo replay mode is tracked; in other modes LastReplayRunning keeps its
			// previous value.
			if (NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay)
			{
				// LastReplayRunning is written only when the service's flag differs from it.
				if (NaviService.ReplayRunning != LastReplayRunning)
				{
					LastReplayRunning = NaviService.ReplayRunning;
				}
			}
		}

		/// <summary>
		/// GNSS関連情報のダイアログを表示状態を更新します。
		/// </summary>
		private void UpdateGnssStatsDetailView()
		{
			// The dialog is looked up by the tag it was shown with; a null result means no
			// fragment with that tag is attached.
			AndroidX.Fragment.App.Fragment currentFragment = SupportFragmentManager.FindFragmentByTag("StatusDialog");

			if (currentFragment != null)
			{
				this.RunOnUiThread(() =>
				{
					var statusDialogFragment = StatusDialogFragment;

					// Comparing hash codes ties the found fragment to the StatusDialogFragment
					// property. Only that instance, and only when its tag also matches, gets
					// UpdateStatus.
					if (currentFragment.GetHashCode().Equals(statusDialogFragment?.GetHashCode()))
					{
						if (StatusDialogFragment?.Tag == "StatusDialog")
						{
							StatusDialogFragment?.UpdateStatus();
						}
					}
				});
				// This method switches the service's satellite detail flag on when the dialog is
				// found and off when it is not.
				NaviService.EnableSatelliteInfoUpdate = true;
			}
			else
			{
				NaviService.EnableSatelliteInfoUpdate = false;
			}
		}

		/// <summary>
		/// GNSS関連情報のダイアログを閉じます。
		/// </summary>
		public void DismissStatusDialog()
		{
			// Does nothing when no status dialog fragment is held.
			StatusDialogFragment?.Dismiss();
		}

		/// <summary>
		/// Bluetoothの検出モードを開始します。
		/// </summary>
		private void BluetoothEnsureDiscoverable()
		{
			// A discoverability request is raised only when the adapter is not already connectable
			// and discoverable.
			if (NaviService.BluetoothAdapter.ScanMode != Android.Bluetooth.ScanMode.ConnectableDiscoverable)
			{
				var discoverableIntent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable);
				// The duration extra is in seconds, so this asks the system for a 300-second
				// discoverable window.
				discoverableIntent.PutExtra(Android.Bluetooth.BluetoothAdapter.ExtraDiscoverableDuration, 300);
				StartActivity(discoverableIntent);
			}
		}

		/// <summary>
		/// Bluetooth SPPのデバイス選択ダイアログを表示します。
		/// </summary>
		public void BluetoothSppSelectDevice()
		{
			Intent serverIntent = new Intent(this, typeof(BluetoothSppDeviceListActivity));
			// Request code 1 is matched in OnActivityResult, which stores the chosen device
			// address.
			this.StartActivityForResult(serverIntent, 1);
		}

		/// <summary>
		/// 外部アプリケーションから戻ってきた時の処理。
		/// </summary>
		/// <param name="requestCode">要求コード</param>
		/// <param name="resultCode">結果ステータス</param>
		/// <param name="data">データ</param>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			// Request code 1 is the SPP device picker started by BluetoothSppSelectDevice, and
			// code 2 sets Bluetooth availability. Other codes and any non-Ok result leave settings
			// untouched.
			switch (requestCode)
			{
				case 1:
					if (resultCode == Result.Ok)
					{
						// The address read from the device_address extra replaces the current GNSS
						// setting's Bluetooth address.
						string address = data.Extras.GetString("device_address");
						NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress = address;
					}
					break;
				case 2:
					if (resultCode == Result.Ok)
					{
						NaviService.IsBluetoothAvailable = true;
					}
					break;
				default:

					break;
			}
		}

		/// <summary>
		/// 自動操舵時の安全チェックのダイアログを表示します。
		/// </summary>
		private void ShowAutoDriveAgreeDialog()
		{
			// 自動操舵接続中以外とは何もしない
			if (NaviService.NaviSettings.CurrentGuidanceMode != AgriBusNaviFirestoreSettings.GuidanceModeEnum.AutoDrive)
			{
				return;
			}
			// Both guards must pass before anything is shown: the guidance mode is AutoDrive and
			// the steering connection is Connected.
			if (NaviService.AutoDriveSteerConnectionStatus != Aid.AgriBusCore.AutoDriveConnectionStatusEnum.Connected)
			{
				return;
			}

			// 自動操舵モードがOFFの場合は処理しない
			if (NaviService.IsNoticedAutoDriveSafeUse == false && NaviService.AgriBusDevice.AutoDriveSteerType != AutoDriveSteerTypeEnum.None)
			{
				// The flag is set before the dialog is built, so later ticks skip this block even
				// if showing the dialog fails.
				NaviService.IsNoticedAutoDriveSafeUse = true;

				AndroidX.Fragment.App.FragmentTransaction ft = NaviApplication.NaviFormActivity?.SupportFragmentManager.BeginTransaction();

				// Any fragment already holding the tag is removed in the same transaction that
				// shows the new one, so at most one safety dialog carries the tag.
				AndroidX.Fragment.App.Fragment prev = NaviApplication.NaviFormActivity?.SupportFragmentManager.FindFragmentByTag("AutoSteerSafeUse");

				if (prev != null)
				{
					ft.Remove(prev);
				}

				// Create and show the dialog.
				AutoSteerSafeUseDialogFragment autoSteerSafeUseDialogFragment = new AutoSteerSafeUseDialogFragment();
				autoSteerSafeUseDialogFragment.Show(ft, "AutoSteerSafeUse");
			}
		}

		/// <summary>
		/// アグリバスコネクト支援サイトを開きます。
		/// </summary>
		public void GoToAgriBusWebPage()
		{
			//ディープリンク用URI
			Android.Net.Uri uri = Android.Net.Uri.Parse("https://app.guidance-portal.example");
			LaunchBrowser(uri);
		}

		/// <summary>
		/// アグリバスコネクトヘルプセンターを開きます。
		/// </summary>
		public void GoToAgriBusHelpCenter()
		{
			//ディープリンク用URI
			Android.Net.Uri uri = Android.Net.Uri.Parse("https://support.helpdesk.example/");
			LaunchBrowser(uri);
		}

		/// <summary>
		/// ブラウザを起動します。
		/// </summary>
		private void LaunchBrowser(Android.Net.Uri uri)
		{
			// ウェブページを表示
			var intent = new Intent(Intent.ActionView, uri);
			// NewTask lets the browser open as its own task.
			intent.SetFlags(ActivityFlags.NewTask);
			StartActivity(intent);
		}

		// Boundサービスに接続されたが、メッセージはactivity経由で受け渡す
		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			// The binder argument is ignored; only IsBindedForegroundService records the
			// connection.
			IsBindedForegroundService = true;
		}

		/// <summary>
		/// Boundサービスから切断された。Serviceが異常終了した時などに実行される
		/// </summary>
		/// <param name="name"></param>
		public void OnServiceDisconnected(ComponentName name)
		{
			// The flag is cleared here so that code reading it treats the service as unbound after
			// an unexpected stop.
			IsBindedForegroundService = false;
		}
		#endregion

		/// <summary>
		/// OnTipDismissedのデフォルト実装
		/// </summary>
		/// <param name="p0"></param>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		public void OnTipDismissed(View p0, int p1, bool p2)
		{

		}

		// ***************************
		// 作業状態に応じた表示状態の更新
		// ***************************

		private void UpdateWorkState()
		{
			//記録ボタンの状態
			if (NaviService.GuidanceController.ImplementModule.IsWorking)
			{
				// The record button is highlighted while the implement reports that it is working.
				LocusFillButtonHandler.State = ImageButtonHandler.ButtonState.HighLight;
			}
			else
			{
				LocusFillButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
			}
			// SetLocusFillColor runs on every pass, after the button state has been set.
			SetLocusFillColor();
		}

		private void UpdateCompassView()
		{
			//コンパス表示がActiveならば回転

			float heading = (float)(GuidanceMapView.ViewParameter.RefDirection + GuidanceMapView.ViewParameter.CameraRotation);

			// The heading is the camera rotation added to the reference direction. The compass is
			// redrawn only when that sum changes, which avoids an invalidate on every tick.
			if (heading != CompassView.Heading)
			{
				CompassView.Heading = heading;
				RunOnUiThread(() =>
				{
					CompassView.Invalidate();
				});
			}

			this.RunOnUiThread(() =>
			{
			});
		}

		private void UpdateInfoTrayView()
		{

			// Invalidate must run on the UI thread, so the redraw is posted there.
			this.RunOnUiThread(() =>
			{
				GuidanceFormInfoTrayView.Invalidate();
			});
		}

		private void UpdateCoachModeView()
		{

			this.RunOnUiThread(() =>
			{
				CoachModeView.Invalidate();
			});
		}

		private void UpdateAutoSteerConnectedView()
		{
			this.RunOnUiThread(() =>
			{
				// The auto-steer button is hidden when GNSS comes from the location listener and
				// shown for every other source.
				if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.LocationListener)
				{
					AutoSteerBtnBase.Visibility = ViewStates.Gone;
				}
				else
				{
					AutoSteerBtnBase.Visibility = ViewStates.Visible;
				}
				// The connected banner follows the steer control command and is visible only while
				// that command is On.
				AutoSteerConnectedView.Visibility =
					(NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On) ?
					ViewStates.Visible : ViewStates.Gone;
				AutoSteerConnectedView.Invalidate();

				ViewGroup.MarginLayoutParams marginLayoutParams = (ViewGroup.MarginLayoutParams)LightBarView.LayoutParameters;
				// The light bar drops by 8 dp when either banner is showing; 8 times the display
				// density converts this to pixels, so a density of 2.0 gives 16 px.
				// UpdateFieldRegistrationModeView applies the same rule, so whichever runs last
				// leaves a margin consistent with both banners.
				if (AutoSteerConnectedView.Visibility == ViewStates.Visible || FieldRegistrationModeView.Visibility == ViewStates.Visible)
				{
					//単位dpに変換してデバイス依存としてピクセルに再変換
					marginLayoutParams.TopMargin = (int)(8 * Resources.DisplayMetrics.Density);
				}
				else
				{
					marginLayoutParams.TopMargin = 0;
				}
				// Reassigning LayoutParameters makes the view pick up the changed margin.
				LightBarView.LayoutParameters = marginLayoutParams;

				//自動ハンドル操舵による転回中は、転回方向に応じて転回表示を行う。
				try
				{
					// While turning with a left or right direction, exactly one turn indicator is
					// visible, and Glide requests are resumed only for that view. When not
					// turning, or when the direction is neither left nor right, both indicators
					// are hidden and paused.
					if (NaviService.TurnGuidanceController.IsTurning)
					{
						if (NaviService.TurnGuidanceController.TurnDirection == TurnDirectionEnum.Left)
						{
							TurningLeftView.Visibility = ViewStates.Gone;
							Glide.With(TurningLeftView).PauseRequests();
							TurningRightView.Visibility = ViewStates.Visible;
							Glide.With(TurningRightView).ResumeRequests();
						}
						else if (NaviService.TurnGuidanceController.TurnDirection == TurnDirectionEnum.Right)
						{
							TurningRightView.Visibility = ViewStates.Gone;
							Glide.With(TurningRightView).PauseRequests();
							TurningLeftView.Visibility = ViewStates.Visible;
							Glide.With(TurningLeftView).ResumeRequests();
						}
						else
						{
							TurningLeftView.Visibility = ViewStates.Gone;
							Glide.With(TurningLeftView).PauseRequests();
							TurningRightView.Visibility = ViewStates.Gone;
							Glide.With(TurningRightView).PauseRequests();
						}
					}
					else
					{
						TurningLeftView.Visibility = ViewStates.Gone;
						Glide.With(TurningLeftView).PauseRequests();
						TurningRightView.Visibility = ViewStates.Gone;
						Glide.With(TurningRightView).PauseRequests();
					}
				}
				catch (Exception)
				{
					// On an exception the indicators keep their current state until the next tick.
					return;
				}
			});
		}

		private void UpdateFieldRegistrationModeView()
		{
			this.RunOnUiThread(() =>
			{
				// The registration banner's visibility mirrors NaviService.FieldRegistrationMode.
				FieldRegistrationModeView.Visibility = NaviService.FieldRegistrationMode ? ViewStates.Visible : ViewStates.Gone;
				FieldRegistrationModeView.Invalidate();

				ViewGroup.MarginLayoutParams marginLayoutParams = (ViewGroup.MarginLayoutParams)LightBarView.LayoutParameters;
				if (AutoSteerConnectedView.Visibility == ViewStates.Visible || FieldRegistrationModeView.Visibility == ViewStates.Visible)
				{
					//単位dpに変換してデバイス依存としてピクセルに再変換
					marginLayoutParams.TopMargin = (int)(8 * Resources.DisplayMetrics.Density);
				}
				else
				{
					marginLayoutParams.TopMargin = 0;
				}
				LightBarView.LayoutParameters = marginLayoutParams;
			});
		}

		/// <summary>
		/// 衛星測位データから、cm単位での測位精度を取得
		/// </summary>
		/// <returns></returns>
		private double? GetAccuracyCentimetre()
		{
			// The value starts as null, which callers treat as no centimetre accuracy.
			double? accuracyCentimetre = null;

			switch (NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.GnssSource)
			{
				// Only the USB, Bluetooth and SkyForce sources read the device's centimetre
				// accuracy. Any other source, or a null anywhere in the chain, yields null, and
				// the device value itself may also be null.
				case GnssSourceEnum.Usb:
				case GnssSourceEnum.Bluetooth:
				case GnssSourceEnum.SkyForce:
					accuracyCentimetre = NaviApplication.NaviService?.AgriBusDevice?.GnssAccuracyCentimetre;
					break;
				default:
					break;
			}
			return accuracyCentimetre;
		}

		private void UpdateSectionGuidanceView()
		{
			// Free and Paid plans keep the bottom panel visible but mark the section view invalid.
			// Section guidance is drawn only for other plans that have section control enabled.
			if (NaviService.AccountManager.MyPlan == PlanEnum.Free || NaviService.AccountManager.MyPlan == PlanEnum.Paid)
			{
				//安全のため表示しない
				this.RunOnUiThread(() =>
				{
					BottomCenterPanels.Visibility = ViewStates.Visible;
					GuidanceFormSectionGuidanceView.IsValid = false;
				});
				return;
			}
			// With section control on, the panel is shown, marked valid and redrawn; otherwise it
			// is removed from the layout. Each branch returns after posting, so exactly one state
			// is applied per tick.
			if (NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl)
			{
				this.RunOnUiThread(() =>
				{
					BottomCenterPanels.Visibility = ViewStates.Visible;
					GuidanceFormSectionGuidanceView.IsValid = true;
					GuidanceFormSectionGuidanceView.Invalidate();
				});
				return;
			}
			//安全のため表示しない
			this.RunOnUiThread(() =>
			{
				BottomCenterPanels.Visibility = ViewStates.Gone;
				GuidanceFormSectionGuidanceView.IsValid = false;
			});
		}

		private void UpdateGuidanceInfoView()
		{
			// The light bar is set to Invisible rather than Gone, so it keeps its layout space
			// when the source is the location listener.
			if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.LocationListener)
			{
				LightBarView.Visibility = ViewStates.Invisible;
			}
			else
			{
				LightBarView.Visibility = ViewStates.Visible;
			}

			GnssProperties gnssStatus = NaviService.CurrentGnssStatus;
			// When the position is not active, all three views show NoConnection instead of the
			// last reported status.
			if (gnssStatus.PositionStatus.IsActive)
			{
				LightBarView.GnssStatus = gnssStatus.GnssStatus;
				StatusView.GnssStatus = gnssStatus.GnssStatus;
				GnssStateView.GnssStatus = gnssStatus.GnssStatus;
			}
			else
			{
				LightBarView.GnssStatus = Navigation.GnssProperties.GnssStatusEnum.NoConnection;
				StatusView.GnssStatus = Navigation.GnssProperties.GnssStatusEnum.NoConnection;
				GnssStateView.GnssStatus = Navigation.GnssProperties.GnssStatusEnum.NoConnection;
			}

			//自動操舵中は、方位の品質(モバイル)をライトバーに表示する
			if (NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.AutoDrive
				&& (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Usb || NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.SkyForce))
			{
				// Heading status reaches the views only in AutoDrive with the USB or SkyForce
				// source; otherwise 0 is written.
				LightBarView.GPlusHeadingStatus = NaviService.AgriBusDevice.HeadingStatus;
				StatusView.GPlusHeadingStatus = NaviService.AgriBusDevice.HeadingStatus;
				GnssStateView.GPlusHeadingStatus = NaviService.AgriBusDevice.HeadingStatus;
			}
			else
			{
				LightBarView.GPlusHeadingStatus = 0;
				StatusView.GPlusHeadingStatus = 0;
				GnssStateView.GPlusHeadingStatus = 0;
			}

			Guidance.AutoDriveModule gController = NaviService.GuidanceController.AutoDriveModule;

			// RefLineExists requires both a reference line object and that object's own
			// RefLineExists flag.
			this.LightBarView.RefLineExists = gController.RefLine != null && gController.RefLine.RefLineExists;
			// new int() is 0, so the detecting percentage is reset on every pass.
			this.LightBarView.RefLineDetectingPercentage = new int();
			this.LightBarView.IsValid = gController.IsValidOffset;

			// A side error is shown only when one exists and the auto-drive module is not turning.
			// Otherwise the light bar shows 0 and is marked invalid, overriding the IsValid value
			// set just above.
			if (NaviService.SideError.HasValue == true && gController.IsTurning == false)
			{
				// The raw side error is converted by the settings to track-error units and then
				// truncated to an int.
				this.LightBarView.SideError = (int)NaviService.NaviSettings.GetTrackErrorFrom(NaviService.SideError.Value);
			}
			else
			{
				this.LightBarView.SideError = 0;
				this.LightBarView.IsValid = false;
			}

			LightBarView.GuidanceMode = NaviService.NaviSettings.CurrentGuidanceMode;
			LightBarView.GnssSource = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;
			// The satellite count comes from the location-listener field when that is the source,
			// and from the receiver count otherwise.
			LightBarView.GnssNumOfSats = (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.LocationListener) ? gnssStatus.NumOfSatsLocationListener : gnssStatus.NumOfSats;

			double? accCm = GetAccuracyCentimetre();

			//GPlus
			if ((NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Usb) || (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.SkyForce) || (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Bluetooth && accCm != null))
			{
				// Accuracy mode always applies to USB and SkyForce, and to Bluetooth only when a
				// centimetre value exists; a missing value is sent as -1. Every other case shows
				// HDOP.
				LightBarView.GnssAccuracyType = LightBarView.AccuracyTypeEnum.Accuracy;
				StatusView.GnssAccuracyType = StatusView.AccuracyTypeEnum.Accuracy;
				if (accCm != null)
				{
					LightBarView.GnssAccuracy = (float)accCm;
					StatusView.GnssAccuracy = (float)accCm;
				}
				else
				{
					LightBarView.GnssAccuracy = -1;
					StatusView.GnssAccuracy = -1;
				}
			}
			//GPS
			else
			{
				LightBarView.GnssAccuracyType = LightBarView.AccuracyTypeEnum.Dop;
				LightBarView.GnssAccuracy = (float)gnssStatus.Hdop;
				StatusView.GnssAccuracyType = StatusView.AccuracyTypeEnum.Dop;
				StatusView.GnssAccuracy = (float)gnssStatus.Hdop;
			}

			LightBarView.Speed = (float)gnssStatus.SingleAntennaVelocity;
			LightBarView.WorkedArea = (float)NaviService.GuidanceController.ImplementModule.WorkedArea;
			LightBarView.Distance = (float)NaviService.GuidanceController.ImplementModule.Distance;

			StatusView.Speed = (float)gnssStatus.SingleAntennaVelocity;
			StatusView.WorkedArea = (float)NaviService.GuidanceController.ImplementModule.WorkedArea;
			StatusView.Distance = (float)NaviService.GuidanceController.ImplementModule.Distance;

			//UIスレッド上で呼び出します。
			Application.SynchronizationContext.Post(_ =>
			{
				// These text and redraw updates are queued through the application's
				// synchronization context, so they run later on the UI thread rather than inside
				// this call.
				LightBarView.TargetRefLineColor = GuidanceMapView.TargetRefLineColor;
				LightBarView.Invalidate();
				StatusView.Invalidate();

				//エリア表示
				UpdateSpeedView();
				UpdateAreaView();
				UpdateDistanceView();

				//重複エリア表示
				UpdateOverlappedAreaView();

				//高度
				UpdateAltitudeView();

				//衛星測位、加速度センサー の画面
				UpdateGnssStateView();
				UpdateAccStateView();

				GnssStateView.UpdateGnssStateView();

			}, null);

			//TrackPointsの色分け
			GuidanceFormInfoTrayView.Item = NaviService.CurrentTaskRecord;
			// The info tray gets the current task record and the recorder module's current
			// attribute, and the map's selected field follows the service's current field.
			GuidanceFormInfoTrayView.CurrentValue = GuidanceFormInfoTrayView.GetCurrentAttibute(NaviService.GuidanceController.TaskRecorderModule);
			GuidanceMapView.MapViewController.SelectedGeoInfoModule = NaviService.CurrentField;
		}

		public void UpdateTrackInfo()
		{
			// An empty or null attribute name clears both the name and the colour info on the map;
			// otherwise both are copied from the info tray.
			if (string.IsNullOrEmpty(GuidanceFormInfoTrayView.NumericAttributeInfoName))
			{
				GuidanceMapView.TrackPointsNumericAttributeInfoName = string.Empty;
				GuidanceMapView.TrackPointsNumericAttributeColorInfo = null;
			}
			else
			{
				GuidanceMapView.TrackPointsNumericAttributeInfoName = GuidanceFormInfoTrayView.NumericAttributeInfoName;
				GuidanceMapView.TrackPointsNumericAttributeColorInfo = GuidanceFormInfoTrayView.NumericAttributeColorInfo;
			}
		}

		private void UpdateVTObjectView()
		{

		}

		/// <summary>
		/// 高度情報を更新します。
		/// </summary>
		private void UpdateAltitudeView()
		{
			// Altitude in metres is taken from the Z of the current position; when the status is
			// NoConnection, null is passed instead.
			float altitudeMeter = (float)NaviService.CurrentGnssStatus.LatLonPoint.Z;

			if (NaviService.CurrentGnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection)
			{
				NaviService.NaviSettings.GetAltitudeTextFrom(null);
			}
			else
			{
				NaviService.NaviSettings.GetAltitudeTextFrom(altitudeMeter);
			}
		}

		/// <summary>
		/// 面積を更新します。
		/// </summary>
		private void UpdateAreaView()
		{
			string valueText;

			// Worked area is formatted by the settings, and the unit label comes from the same
			// settings, so value and unit match.
			valueText = NaviService.NaviSettings.GetAreaValueTextFrom((float)NaviService.GuidanceController.ImplementModule.WorkedArea);

			AreaView.Text = valueText;
			AreaUnitView.Text = NaviService.NaviSettings.AreaUnitText;
		}

		/// <summary>
		/// 重複エリアを更新
		/// </summary>
		private void UpdateOverlappedAreaView()
		{
			string valueText;

			// Overlapped area uses the same formatter and unit label as worked area.
			valueText = NaviService.NaviSettings.GetAreaValueTextFrom((float)NaviService.GuidanceController.ImplementModule.OverlappedArea);


			OverlappedAreaView.Text = valueText;
			OverlappedAreaUnitView.Text = NaviService.NaviSettings.AreaUnitText;
		}

		/// <summary>
		/// 距離を更新します。
		/// </summary>
		private void UpdateDistanceView()
		{
			string valueText;
			string unitText;

			valueText = NaviService.NaviSettings.GetDistanceValueTextFrom((float)NaviService.GuidanceController.ImplementModule.Distance);
			// The unit text is computed from the same distance value as the number.
			unitText = NaviService.NaviSettings.GetDistanceUnitText(NaviService.GuidanceController.ImplementModule.Distance);

			DistanceView.Text = valueText;
			DistanceUnitView.Text = unitText;
		}

		/// <summary>
		/// 速度を更新します。整数部と小数第1位を分けて表示し、受信がなければ無効表示にします。
		/// </summary>
		private void UpdateSpeedView()
		{
			var gnssStatus = NaviService.CurrentGnssStatus;
			// With no connection the speed is null, and GetSpeedTextFrom turns that into its
			// no-value text.
			float? speed = gnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection ? null : (float)gnssStatus.SingleAntennaVelocity;
			string speedText = NaviService.NaviSettings.GetSpeedTextFrom(speed);

			// Parsing uses the invariant culture, so only text with a dot decimal separator is
			// split. Any other text, such as a placeholder, is shown whole with an empty decimal
			// part.
			if (double.TryParse(speedText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value))
			{
				// Truncated to one decimal, e.g. 12.37 shows as "12" and ".3".
				int tenths = (int)System.Math.Floor(value * 10);
				SpeedIntegerPartView.Text = (tenths / 10).ToString();
				SpeedDecimalPartView.Text = "." + (tenths % 10).ToString();
			}
			else
			{
				SpeedIntegerPartView.Text = speedText;
				SpeedDecimalPartView.Text = string.Empty;
			}
			SpeedUnitView.Text = NaviService.NaviSettings.SpeedUnit;
		}

		/// <summary>
		/// 衛星測位状態(Satellite Status数値)の表示内容を更新します。
		/// </summary>
		private void UpdateGnssStateView()
		{
			if (NaviService.CurrentGnssStatus != null)
			{
				GnssProperties gnssStatus = NaviService.CurrentGnssStatus;

				int numOfSats = NaviApplication?.NaviService?.NaviSettings?.CurrentGnssSetting?.GnssSource == GnssSourceEnum.LocationListener ? gnssStatus.NumOfSatsLocationListener : gnssStatus.NumOfSats;

				string numOfSatsText;
				// A negative count or NoConnection shows "--"; otherwise the count is zero-padded
				// to two digits, so 7 becomes "07".
				if (numOfSats < 0 || gnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection)
				{
					numOfSatsText = "--";
				}
				else
				{
					numOfSatsText = $"{numOfSats:00}";
				}

				SatsStateView.Text = numOfSatsText;
			}
		}

		/// <summary>
		/// 衛星測位精度状態(Satellite Status数値)の表示内容を更新します。
		/// </summary>
		private void UpdateAccStateView()
		{

			LightBarView.AccuracyTypeEnum accuracyType;
			float accuracy;

			GnssProperties gnssStatus = NaviService.CurrentGnssStatus;

			double? accCm = GetAccuracyCentimetre();

			//GPlus
			if ((NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Usb) || (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.SkyForce) || (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Bluetooth && accCm != null))
			{
				// The selection matches UpdateGuidanceInfoView: USB, SkyForce, or Bluetooth with a
				// centimetre value use accuracy, with -1 when the value is missing; everything
				// else uses HDOP.
				accuracyType = LightBarView.AccuracyTypeEnum.Accuracy;
				if (accCm != null)
				{
					accuracy = (float)accCm;
				}
				else
				{
					accuracy = -1;
				}
			}
			//GPS
			else
			{
				accuracyType = LightBarView.AccuracyTypeEnum.Dop;
				accuracy = (float)gnssStatus.Hdop;
			}

			string accuracyText = string.Empty;
			string accuracyValueText = string.Empty;

			switch (accuracyType)
			{
				case LightBarView.AccuracyTypeEnum.Dop:
					accuracyText = "DOP";
					// A value below 10 shows one decimal (1.26 gives "1.3"), a value below 999
					// shows a whole number, and anything larger is capped at "999". Negative
					// values or NoConnection give "--".
					if (accuracy < 0 || gnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection)
					{
						accuracyValueText = "--";
					}
					else if (accuracy < 10)
					{
						accuracyValueText = $"{accuracy:0.0}";
					}
					else if (accuracy < 999)
					{
						accuracyValueText = $"{accuracy:0}";
					}
					else
					{
						accuracyValueText = $"{999:0}";
					}
					break;
				case LightBarView.AccuracyTypeEnum.Accuracy:
					accuracyText = "ACC";
					// The bands are the same as for DOP, with " cm" appended, so 12.4 gives "12
					// cm".
					if (accuracy < 0 || gnssStatus.GnssStatus == Navigation.GnssProperties.GnssStatusEnum.NoConnection)
					{
						accuracyValueText = "--";
					}
					else if (accuracy < 10)
					{
						accuracyValueText = $"{accuracy:0.0} cm";
					}
					else if (accuracy < 999)
					{
						accuracyValueText = $"{accuracy:0} cm";
					}
					else
					{
						accuracyValueText = $"{999:0} cm";
					}
					break;
				default:
					break;
			}

			// The second argument is a string, so the 0.0 format is ignored and the label and
			// value are simply joined with a space, as in "ACC 3.4 cm".
			string stateText = string.Format("{0} {1:0.0}", accuracyText, accuracyValueText);
			AccStateView.Text = stateText;
		}
	}
}
