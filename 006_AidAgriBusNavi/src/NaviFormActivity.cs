/*
 * Runs the main guidance screen as an activity that binds to the application singleton and the
 * navigation service, then builds the layout, sets the implement's work state and configures the
 * guidance map. After that it starts and binds the foreground service. It listens to the service's
 * field enter/leave events, shows a snack bar for each one, and may offer the most recently
 * updated reference line for the entered field in a list dialog. Checks for firmware version,
 * steering-center calibration, loss of RTK fix and open-sky signal each raise an alert guarded by
 * a boolean flag, so repeated calls do not stack dialogs. Dismissing one clears its flag and calls
 * ResumeScreenSettings. Nearly every member uses NaviService and NaviApplication without a null
 * check, so SetMemberVal in OnCreate must run before them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;

using Com.Tomergoldst.Tooltips;

using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Aid.AgriBusCore;
using Aid.Navigation;

using DialogController = Aid.AgriBusConnect.DialogController;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// <para>NaviFormActivity</para>
    /// <para>AgriBus-NAVIのメイン画面です。</para>
    /// <para>ガイダンスマップ、タイマー処理(センサデータの更新、アプリステータスの更新など)など、メイン機能を持っています。</para>
    /// </summary>
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", LaunchMode = LaunchMode.SingleTask, Theme = "@style/Aid.Theme.Splash", WindowSoftInputMode = SoftInput.AdjustPan, Exported = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    [IntentFilter(["android.hardware.usb.action.USB_ACCESSORY_ATTACHED"])]
    [MetaData("android.hardware.usb.action.USB_ACCESSORY_ATTACHED", Resource = "@xml/usbaccessoryfilter")]
    public partial class NaviFormActivity ( ) : AppCompatActivity ( )
        , DialogController.IExtendedActivity
        , IServiceConnection
        , ToolTipsManager.ITipListener
        , IDialogInterfaceOnClickListener
        , VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener
        , ValueAnimator.IAnimatorUpdateListener
        , InfoTrayView.IClickListener
    {
        #region Const fields

        public const int DefaultDisplayRawWidth = 1280;
        public const int DefaultDisplayRawHeight = 800;
        public const int RefLayoutWidth = 1920;
        public const int RefLayoutHeight = 1150;

        public const int NumOfNavigationSensors = 6;

        public const float CancelTrackLoadaingButtonAlpha = 0.4f;

        /// <summary>
        /// Each Normal/High pair gives two intervals for the same kind of update, and the High
        /// value is always the shorter one (for example 20 against 100).
        /// </summary>
        public const int ProcessingTimerIntervalNormal = 100;
        public const int ProcessingTimerIntervalHigh = 20;

        public const int ViewStateUpdatingIntervalNormal = 100;
        public const int ViewStateUpdatingIntervalHigh = 20;

        public const int WorkStateUpdatingIntervalNormal = 100;
        public const int WorkStateUpdatingIntervalHigh = 40;

        public const int CompassViewUpdatingIntervalNormal = 100;
        public const int CompassViewUpdatingIntervalHigh = 40;

        public const int ReplayManagementUpdatingInterval = 1000;
        public const int GuidanceInfoViewUpdatingInterval = 500;
        public const int CoachModeViewUpdatingInterval = 500;
        public const int AutoSteerConnectedViewUpdatingInterval = 500;
        public const int FieldRegistrationModeViewUpdatingInterval = 500;
        public const int CheckAutoSteerStatusInterval = 1000;
        public const int CheckDeviceFwVersionAndRtkModeInterval = 5000;
        public const int InfoTrayViewUpdatingInterval = 200;
        public const int SectionGuidanceViewUpdatingInterval = 100;
        public const int SettingsListViewsUpdatingInterval = 2000;
        public const int GnssStatsDetailUpdatingInterval = 2000;
        public const int AutoSteerDriveAgreeInterval = 2000;
        public const int AfterOnResumeTaskInterval = 9500;

        public const int NotificationRequestCodeShowNaviFormActivity = 1000;
        public const int NotificationRequestCodeFinishNaviFormActivity = 1001;

        private const string WakeLockTag = "AgbnNaviFormWakelockTag";
        public const string ExtraDataForDemo = nameof(ExtraDataForDemo);
        /// <summary>
        /// OnCreate reads this key and the next into two separate flags. The two strings differ
        /// only by "Settings" versus "Setting", so editing either one changes which intent extra
        /// sets which flag.
        /// </summary>
        public const string ExtraDataForVehicleSettingsAssistant = "ExtraDataForVeihcleSettingsAssistant";
        public const string ExtraDataForVehicleSettingAssistant = "ExtraDataForVeihcleSettingAssistant";
        public const string FinishNaviFormActivityIntent = nameof(FinishNaviFormActivityIntent);

        private PowerManager.WakeLock _WakeLock = null;

        /// <summary>
        /// Set by ShowOpenSkyDialogIfNeeded and reset to null by the dialog's dismiss handler.
        /// UpdateOpenSkyDialog does nothing while it is null or not showing.
        /// </summary>
        private AlertDialog OpenSkyDialog = null;

        public const float RefFontSize = 14f;
        public const float RefDPHeight = 600f;
        public const long DefaultVibrationTime = 30L;

        private int _CC;
        private EditText _Pet;
        private int _CoachMode;

        #endregion Const fields



        #region 画面

        /// <summary>
        /// Filled inside the background task of ShowAssistantDialog and handed to the
        /// RefLineListDialogFragment created there. Each new suggestion overwrites it.
        /// </summary>
        private RefLineItem AssistantDialogRefLine { get; set; } = null;

        #endregion 画面



        #region Eventハンドラ

        /// <summary>
        /// 圃場モジュール開始終了情報
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FieldChangingEventHandler ( object? sender, AgriBusNaviService.FieldChangingEventArgs e )
        {
            // A Leave event reports the old field's name and an Enter event the new one. A null or
            // empty name is shown as "-----". The value is wrapped as " (name) " before it becomes
            // the format argument, so a field named "A" yields " (A) ".
            if ( e.EnterLeave == AgriBusNaviService.FieldChangingEventArgs.EnterLeaveEnum.Leave )
            {
                var name = e.OldField.Name;
                ShowSnackBar ( string.Format ( GetString ( Resource.String.m50031 ), $" ({(string.IsNullOrEmpty ( name ) ? "-----" : name)}) " ) );
            }
            else if ( e.EnterLeave == AgriBusNaviService.FieldChangingEventArgs.EnterLeaveEnum.Enter )
            {
                var name = e.NewField.Name;
                ShowSnackBar ( string.Format ( GetString ( Resource.String.m50029 ), $" ({(string.IsNullOrEmpty ( name ) ? "-----" : name)}) " ) );

                // A reference-line suggestion is looked up only on Enter. A null result means no
                // dialog is shown.
                var refLine = OptimalRefLineExists ( e.NewField );
                if ( !( refLine is null ) )
                {
                    ShowAssistantDialog ( refLine );

                }
            }
        }

        /// <summary>
        /// Picks the cached reference-line document linked to the given field that has the latest
        /// UpdatedAt. It returns null in four cases: on the two free plans, when suggestion is
        /// turned off in basic settings, when the service does not allow applying a line
        /// automatically, or when no cached line references field.Key.
        /// </summary>
        private FirestoreService.RefLineItemDocuments? OptimalRefLineExists ( GeoInfoModule field )
        {
            if ( NaviService.AccountManager.MyPlan == PlanEnum.Free || NaviService.AccountManager.MyPlan == PlanEnum.NAVI_Free_2nd_Gen )
            {
                return null;
            }

            // 自動的に参照ラインを選択する設定になっていない場合は何もしない
            if ( NaviService.NaviSettings.BasicSettings.IsEnabledToSuggestOptimalRefLine == false )
            {
                return null;
            }

            // ドライブ状態を取得
            bool isAllowedToApplyRefLineAutomatic = NaviService.IsAllowedToApplyRefLineAutomatic;

            // ドライブ中でない場合は何もしない
            if ( isAllowedToApplyRefLineAutomatic == false )
            {
                return null;
            }

            FirestoreService.RefLineItemDocuments? targetItem = null;
            // maxDateTime starts at DateTime's default (its minimum value), so the first matching
            // item with any later timestamp wins. The test is a strict greater-than, so among
            // equal timestamps the earliest in the cache is kept. With A at 10:00, B at 11:00 and
            // C at 11:00, B is returned.
            DateTime maxDateTime = new ();
            var lines = NaviService.FirestoreService.CachedRefLineItemDocuments;

            int candidateCount = 0;

            foreach ( var item in lines )
            {
                // The null-conditional call together with == true counts a document whose
                // FieldItemPropsRef is null as not linked, instead of throwing.
                if ( item.Props.FieldItemPropsRef?.Contains ( field.Key ) == true )
                {
                    if ( item.Props.UpdatedAt.CompareTo ( maxDateTime ) > 0 )
                    {
                        targetItem = item;
                        maxDateTime = item.Props.UpdatedAt;
                    }
                    candidateCount++;
                }
            }
            if ( targetItem != null )
            {
                return targetItem;
            }

            return null;
        }

        /// <summary>
        /// 指定した参照ラインを使用した状態で教示支援ダイアログを表示する
        /// </summary>
        private void ShowAssistantDialog ( FirestoreService.RefLineItemDocuments refLineItem )
        {

            // Guards against a null document, so the background task never dereferences one.
            if ( refLineItem is null )
            {
                return;
            }

            // フォアグラウンドでない場合は何もしない
            if ( NaviService.ProcessImportance == Importance.Foreground || NaviService.ProcessImportance == Importance.Visible )
            {
                // Converting the document to a geo module is awaited on a thread-pool task. The
                // RefLineItem and fragment are built there too, and only Show is posted to the UI
                // thread.
                Task.Run ( async () =>
                {
                    var _geoModule = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromRefLinteItemDocuments ( refLineItem );

                    // 参照ライン読み込みに失敗した場合は何もしない
                    if ( _geoModule is null || _geoModule.Shape.Count == 0 )
                    {
                        return;
                    }

                    AssistantDialogRefLine = new RefLineItem ( _geoModule, NaviService.GetConnectUsername ( )
                        , refLineItem.Props.SessionId, refLineItem.PropsDocumentId, ( float ) refLineItem.Props.GuidanceInterval, false );
                    AssistantDialogRefLine.RefLineStartIndex = refLineItem.Props.RefLineStartIndex;
                    AssistantDialogRefLine.RefLineEndIndex = refLineItem.Props.RefLineEndIndex;
                    // Enum.ToObject converts the stored numeric type without checking it, so a
                    // number outside RefLineTypeEnum still becomes an enum value and later reaches
                    // GetRefLineTypeText as an unmatched case.
                    AssistantDialogRefLine.RefLineType = ( RefLineItem.RefLineTypeEnum ) Enum.ToObject ( typeof ( RefLineItem.RefLineTypeEnum ), refLineItem.Props.RefLineType );
                    AssistantDialogRefLine.RefDirection = ( float ) refLineItem.Props.RefDirection;
                    AssistantDialogRefLine.RefDirectionTrim = ( float ) refLineItem.Props.RefDirectionTrim;
                    AssistantDialogRefLine.RefPointTrim = refLineItem.Props.RefPointTrim;
                    AssistantDialogRefLine.GuidanceInterval = ( float ) refLineItem.Props.GuidanceInterval;

                    // Any fragment already tagged "RefLineListDialog" is removed in the same
                    // transaction that Show later commits under that tag, so at most one such
                    // dialog is attached.
                    FragmentTransaction ft = SupportFragmentManager.BeginTransaction ( );
                    Fragment? bb = SupportFragmentManager.FindFragmentByTag ( "RefLineListDialog" );
                    if ( bb != null )
                    {
                        ft.Remove ( bb );
                    }

                    RefLineListDialogFragment = new RefLineListDialogFragment ( AssistantDialogRefLine );

                    RunOnUiThread ( ( ) =>
                    {
                        RefLineListDialogFragment.Show ( ft, "RefLineListDialog" );

                    } );

                } );
            }
            else
            {
                Android.Util.Log.Debug ( "____Foreground Process has been Foreground-Service", NaviService.ProcessImportance.ToString ( ) );
            }
        }

        /// <summary>
        /// 教示支援ダイアログで表示するメッセージの文章を組み立てるメソッド
        /// </summary>
        /// <param name="refLine"></param>
        /// <returns></returns>
        private string CreateDialogBodyText ( RefLineItem refLine )
        {
            // Builds a body string whose lines are joined by "<br>" tags. With a line it gives
            // four lines: a heading, the creation time, the localized type from
            // GetRefLineTypeText, and the trimmed direction with three decimals plus a unit string
            // (12.3456 becomes "12.346"). With null it gives the heading plus one fixed message.
            string bodyText = string.Empty;

            if ( refLine != null )
            {
                bodyText += GetString ( Resource.String.m11071 )
                    + "<br>"
                    + GetString ( Resource.String.m50034 ) + " : " + refLine.CreatedDateTime.ToString ( )
                    + "<br>"
                    + GetString ( Resource.String.m10126 ) + "/" + GetString ( Resource.String.m10128 ) + " : " + GetRefLineTypeText ( refLine.RefLineType )
                    + "<br>"
                    + GetString ( Resource.String.m10131 ) + " : " + string.Format ( "{0:0.000}", refLine.TrimmedRefDirection ) + GetString ( Resource.String.m10132 );

            }
            else
            {
                bodyText += GetString ( Resource.String.m11071 )
                    + "<br>"
                    + GetString ( Resource.String.m11072 );
            }

            return bodyText;
        }

        /// <summary>
        /// Straight and Curved map to their resource strings and Robot to the literal "Robot". Any
        /// other enum value returns an empty string.
        /// </summary>
        public string GetRefLineTypeText ( RefLineItem.RefLineTypeEnum refLineType )
        {
            var refLineTypeText = string.Empty;
            switch ( refLineType )
            {
                case RefLineItem.RefLineTypeEnum.Straight:
                    refLineTypeText = GetString ( Resource.String.m10126 );
                    break;
                case RefLineItem.RefLineTypeEnum.Curved:
                    refLineTypeText = GetString ( Resource.String.m10128 );
                    break;
                case RefLineItem.RefLineTypeEnum.Robot:
                    refLineTypeText = "Robot";
                    break;
            }

            return refLineTypeText;
        }

        /// <summary>
        /// デバイスのファームウェアバージョンが最新であるかを判定する
        /// </summary>
        /// <returns></returns>
        private void CheckDeviceFwVersion ( )
        {
            // The check needs both an active SPP link and a ready remote config, and otherwise it
            // changes no need-update flag.
            if ( NaviService.BluetoothSppService.IsConnected == false )
            {
                return;
            }

            if ( NaviApplication.RemoteConfig.IsReady == false )
            {
                return;
            }

            // AgriBus-G2の場合
            if ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.AgriBusG2Receiver )
            {
                //G2アプリケーションファームウェア
                string[] needVersionArr = NaviApplication.RemoteConfig.GetString ( RemoteConfigSettings.ConfigKeys.fw_version_g2_esp ).Split ( '.' );
                uint needVersion = uint.Parse ( needVersionArr[0] ) << 24 | uint.Parse ( needVersionArr[1] ) << 16 | uint.Parse ( needVersionArr[2] ) << 8 | uint.Parse ( needVersionArr[3] );
                // A current version of 0 never counts as outdated. It always takes the else branch
                // and clears the need-update flag.
                if ( NaviService.CurrentDeviceFwVersionG2Esp < needVersion && NaviService.CurrentDeviceFwVersionG2Esp != 0 )
                {
                    // Outdated firmware shows the alert, switches auto steering off and records
                    // the need-update flag on the service.
                    ShowDeviceFwNeedUpdateDialog ( "AgriBus-G2" );
                    NaviService.SetAutoDriveSteerControl ( AutoDriveControlCommandEnum.Off );
                    NaviService.NeedUpdateG2Esp = true;
                }
                else
                {
                    NaviService.NeedUpdateG2Esp = false;
                }

                //G2コアシステム
                needVersionArr = NaviApplication.RemoteConfig.GetString ( RemoteConfigSettings.ConfigKeys.fw_version_g2_nxp ).Split ( '.' );
                // The second G2 component is checked against its own config key. If both
                // components are outdated, the second alert call returns at once because the first
                // already set IsShownDeviceFwNeedUpdateDialog.
                needVersion = uint.Parse ( needVersionArr[0] ) << 24 | uint.Parse ( needVersionArr[1] ) << 16 | uint.Parse ( needVersionArr[2] ) << 8 | uint.Parse ( needVersionArr[3] );
                if ( NaviService.CurrentDeviceFwVersionG2Nxp < needVersion && NaviService.CurrentDeviceFwVersionG2Nxp != 0 )
                {
                    ShowDeviceFwNeedUpdateDialog ( "AgriBus-G2" );
                    NaviService.SetAutoDriveSteerControl ( AutoDriveControlCommandEnum.Off );
                    NaviService.NeedUpdateG2Nxp = true;
                }
                else
                {
                    NaviService.NeedUpdateG2Nxp = false;
                }
            }
            //AgriBus-GMiniR
            if ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.AgriBusGpsBoard )
            {
                string[] needVersionArr = NaviApplication.RemoteConfig.GetString ( RemoteConfigSettings.ConfigKeys.fw_version_gminir ).Split ( '.' );
                uint needVersion = uint.Parse ( needVersionArr[0] ) << 24 | uint.Parse ( needVersionArr[1] ) << 16 | uint.Parse ( needVersionArr[2] ) << 8 | uint.Parse ( needVersionArr[3] );

                if ( NaviService.CurrentDeviceFwVersionGMiniR < needVersion && NaviService.CurrentDeviceFwVersionGMiniR != 0 )
                {
                    ShowDeviceFwNeedUpdateDialog ( "AgriBus-GMiniR" );
                    NaviService.SetAutoDriveSteerControl ( AutoDriveControlCommandEnum.Off );
                    NaviService.NeedUpdateGMiniR = true;
                }
                else
                {
                    NaviService.NeedUpdateGMiniR = false;
                }
            }
        }

        /// <summary>
        /// デバイスのファームウェア更新が必要な場合のアラート
        /// </summary>
        public bool IsShownDeviceFwNeedUpdateDialog { get; set; } = false;
        /// <summary>
        /// The flag is set synchronously before the dialog is built on the UI thread, so later
        /// calls return until the dialog is dismissed. The dismiss handler then clears the flag and
        /// calls ResumeScreenSettings.
        /// </summary>
        public void ShowDeviceFwNeedUpdateDialog ( string device )
        {
            if ( IsShownDeviceFwNeedUpdateDialog == true )
            {
                return;
            }

            IsShownDeviceFwNeedUpdateDialog = true;

            // ダイアログを設定
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder ( this, Resource.Style.AlertDialogStyle );
            dialogBuilder.SetTitle ( device );
            dialogBuilder.SetMessage ( NaviService.GetResourceString ( Resource.String.m50067 ) );

            // OK押下時の動作を設定
            dialogBuilder.SetPositiveButton ( Android.Resource.String.Ok, ( _sender, _e ) =>
            {
                try
                {
                    // Exceptions from leaving for the home activity are swallowed, so a failure
                    // there leaves the user on this screen.
                    GoBackToHomeActivityForStartGTools ( );
                }
                catch
                {
                }
            } );

            // The empty Cancel handler still closes the dialog, because AlertDialog buttons
            // dismiss it on their own. Only DismissEvent then runs.
            dialogBuilder.SetNegativeButton ( Android.Resource.String.Cancel, ( _sender, _e ) =>
            {

            } );

            RunOnUiThread ( ( ) =>
            {
                AlertDialog alertDialog = dialogBuilder.Create ( );
                alertDialog.DismissEvent += ( _sender, _e ) =>
                {
                    IsShownDeviceFwNeedUpdateDialog = false;
                    ResumeScreenSettings ( );
                };
                ShowExternalDialog ( alertDialog );
            } );
        }

        /// <summary>
        /// Each flag stops its own alert from being raised twice while one is already up. The
        /// matching DismissEvent handler resets it.
        /// </summary>
        private bool IsShownAutoSteerCenterCalStartDialog { get; set; } = false;
        private bool IsShownSwitchManualOperationDialog { get; set; } = false;
        private AlertDialog? SwitchManualOperationDialog { get; set; } = null;

        /// <summary>
        /// AutoSteerのセンター位置が初期値である場合、センサレス制御が機能しないため
        /// ダイアログを表示して設定を促します
        /// </summary>
        private void CheckAutoSteerCenterCal ( )
        {
            if ( NaviService.AutoDriveSteerConnectionStatus != AutoDriveConnectionStatusEnum.Connected )
            {
                return;
            }

            if ( NaviService.IsDismissedAutoDriveSafeUse == false )
            {
                return;
            }

            // 自動の場合は何もしない
            if ( NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoAdjustment == false )
            {
                if ( NaviService.CheckAutoSteerCenterStatus ( ) == false )
                {
                    ShowSteeringCenterDialog ( );
                }
            }
        }

        /// <summary>
        /// ステアリングセンター較正の必要性を示すアラート
        /// </summary>
        public void ShowSteeringCenterDialog ( bool cancelable = false )
        {
            if ( IsShownAutoSteerCenterCalStartDialog == true )
            {
                return;
            }

            IsShownAutoSteerCenterCalStartDialog = true;

            // ダイアログを設定
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder ( this, Resource.Style.AlertDialogStyle_Wider );
            dialogBuilder.SetTitle ( NaviService.GetResourceString ( Resource.String.m40380 ) );
            dialogBuilder.SetMessage ( NaviService.GetResourceString ( Resource.String.m40379 ) );

            if ( cancelable == true )
            {
                // Cancel押下時の動作を設定
                dialogBuilder.SetNegativeButton ( Android.Resource.String.Cancel, ( _sender, _e ) =>
                {

                } );

            }

            // OK押下時の動作を設定
            dialogBuilder.SetPositiveButton ( Android.Resource.String.Ok, async ( _sender, _e ) =>
            {
                // センター値を保存
                await SetAutoSteeringCenter ( );
            } );

            RunOnUiThread ( ( ) =>
            {
                AlertDialog alertDialog = dialogBuilder.Create ( );
                alertDialog.DismissEvent += ( _sender, _e ) =>
                {
                    ResumeScreenSettings ( );
                    IsShownAutoSteerCenterCalStartDialog = false;

                };
                ShowExternalDialog ( alertDialog );
            } );
        }

        /// <summary>
        /// 操舵センター値を設定する
        /// </summary>
        /// <returns></returns>
        private async Task SetAutoSteeringCenter ( )
        {

            // Success shows a confirmation snack bar. A false result gives no message at all.
            if ( await NaviService.SetAutoSteeringCenter ( ) == true )
            {
                ShowSnackBar ( this.GetString ( Resource.String.m40374 ) );
            }
        }

        /// <summary>
        /// 自動操舵中に測位がFIXでなくなったとき
        /// 手動操作への切り替えを促すアラート
        /// </summary>
        private void SwitchManualOperation ( )
        {
            if ( NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On )
            {
                if ( NaviService.CurrentGnssStatus.GnssStatus != GnssProperties.GnssStatusEnum.RtkFix )
                {

                    if ( IsShownSwitchManualOperationDialog == true )
                    {
                        return;
                    }

                    IsShownSwitchManualOperationDialog = true;

                    // ダイアログを設定
                    AlertDialog.Builder dialogBuilder = new AlertDialog.Builder ( this, Resource.Style.AlertDialogStyle );
                    dialogBuilder.SetTitle ( NaviService.GetResourceString ( Resource.String.m60069 ) );
                    dialogBuilder.SetMessage ( NaviService.GetResourceString ( Resource.String.m60068 ) );

                    // OK押下時の動作を設定
                    dialogBuilder.SetPositiveButton ( Android.Resource.String.Ok, ( _sender, _e ) =>
                    {
                        // OK is the only button, and it switches auto steering off.
                        NaviService.SetAutoDriveSteerControl ( AutoDriveControlCommandEnum.Off );
                    } );

                    RunOnUiThread ( ( ) =>
                    {
                        SwitchManualOperationDialog = dialogBuilder.Create ( );
                        SwitchManualOperationDialog.DismissEvent += ( _sender, _e ) =>
                        {
                            ResumeScreenSettings ( );
                            IsShownSwitchManualOperationDialog = false;

                        };
                        ShowExternalDialog ( SwitchManualOperationDialog );
                    } );
                }
                else
                {
                    SwitchManualOperationDialog?.Dismiss ( );

                }
            }
            else
            {
                SwitchManualOperationDialog?.Dismiss ( );
            }

        }

        private uint TimerProcessingCount { get; set; } = 0;

        /// <summary>
        /// 画面制御を行う各種Timer (ViewState, WorkState, ProcessingTimer) は常時使用されるが
        /// その際に使用するフラグ (ロードのように急激に負荷が高まったコンテキストで
        /// Timerが殺到するのを防止) // 2015-09-07
        /// </summary>
        private bool TimerProcessing { get; set; } = false;

        /// <summary>
        /// Both stay null until SetMemberVal runs in OnCreate. Members below dereference them
        /// directly.
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; } = null;

        private AgriBusNaviService NaviService { get; set; } = null;

        public ExternalFileHandler ExternalFileHandler { get; private set; } = null;

        /// <summary>
        /// プログレスバー
        /// </summary>
        public RawProgressBar ProgressBar { get; private set; } = null;

        /// <summary>
        /// アプリケーション起動時のプログレスバー表示の制御
        /// (プログレスバーの表示制御は行わずに別に用意するように2015-08-24)
        /// </summary>
        private bool ProgressBarAtStartup { get; set; } = true;

        /// <summary>
        /// コーチモード
        /// </summary>
        private bool StartCoachMode { get; set; } = false;

        /// <summary>
        /// 真っ直ぐ直進教示支援ダイアログ表示のフラグ
        /// </summary>
        private bool StartVehicleSettingsAssistantMode { get; set; } = false;

        /// <summary>
        /// 作業車両設定支援ダイアログ表示のフラグ
        /// </summary>
        private bool StartVehicleSettingAssistantMode { get; set; } = false;

        /// <summary>
        /// 再生中かどうかを保持
        /// </summary>
        private bool LastReplayRunning { get; set; } = false;

        /// <summary>
        /// This starting value of 512 can be replaced by SetPreferedBitmapSize, which OnCreate
        /// calls.
        /// </summary>
        public int PreferedGuidanceMapBitmapSize { get; set; } = 512;

        public int PreferedDocFormMapBitmapSize { get; set; } = 512;


        private bool IsBindedForegroundService { get; set; } = false;

        /// <summary>
        /// アクティビティ終了の通知はアクティビティへぶら下げているから、メモリ不足等でアクティビティが
        /// 終了した際に通知が残り続けてしまうので、アプリケーション終了のインテント受信時のフラグで判定
        /// </summary>
        private bool FinishNaviFormActivityFromNotification { get; set; } = false;

        /// <summary>
        /// OnRestart resets this to null before the base restart runs.
        /// </summary>
        public Bundle? OutState { get; set; } = null;

        #endregion メンバ


        #region Method

        /// <summary>
        /// The order matters here. Theme and content view come first, then the intent extras and
        /// bitmap size. SetMemberVal runs before any use of NaviService, the layout is set up
        /// before SetGuidanceMapView touches GuidanceMapView, and the foreground service is started
        /// (or state restored) before it is bound.
        /// </summary>
        protected override void OnCreate ( Bundle? savedInstanceState )
        {
            base.OnCreate ( savedInstanceState );

            SetTheme ( Resource.Style.AlertDialogStyle_Blue );

            LayoutInflater inflater = LayoutInflater;
            View contentView = inflater.Inflate ( Resource.Layout.navi_form_activity, null );

            // KeepScreenOn is set on the inflated root, so the display stays on while this view is
            // attached.
            contentView.KeepScreenOn = true;
            SetContentView ( contentView );

            StartCoachMode = Intent.GetBooleanExtra ( ExtraDataForDemo, false );
            StartVehicleSettingsAssistantMode = Intent.GetBooleanExtra ( ExtraDataForVehicleSettingsAssistant, false );
            StartVehicleSettingAssistantMode = Intent.GetBooleanExtra ( ExtraDataForVehicleSettingAssistant, false );
            SetPreferedBitmapSize ( );

            // Javaでキャッチされない uncaught exception ならば、最後にこれを呼ぶように
            Java.Lang.Thread.CurrentThread ( ).UncaughtExceptionHandler = new AgriBusNaviApplication.Ueh ( NaviApplication );

            // NaviService が取得できない場合はアクティビティを終了する
            SetMemberVal ( );
            // Without a service, the activity returns Canceled with a "reason" extra of
            // "NaviService_null" and finishes before subscribing to any event.
            if ( NaviService == null )
            {
                Intent resultIntent = new Intent ( );
                Bundle bundle = new Bundle ( );
                bundle.PutString ( "reason", "NaviService_null" );
                resultIntent.PutExtras ( bundle );
                SetResult ( Result.Canceled, resultIntent );
                Finish ( );
                return;
            }

            bool isStartedFromBoot = false;
            // A service that is not yet running is initialized and started here, and the start is
            // treated as a fresh boot. Only that path restores the previous task and reference
            // line.
            if ( NaviService.IsRunning == false )
            {// NaviServiceが起動していない場合は起動する
                NaviService.Init ( );
                NaviService.Start ( );
                isStartedFromBoot = true;
            }
            NaviService.NaviSettings?.SetCoachMode ( StartCoachMode );

            NaviService.FieldChanging += FieldChangingEventHandler;

            ShowProgressBar ( );
            InitLayout ( );
            initWidgetLayout();

            if ( isStartedFromBoot == true )
            {
                PrepareRestartDocument ( );

                // The != false test on nullable values means that a null settings chain also turns
                // the work state on. Only an explicit false leaves it unchanged.
                if ( NaviService.NaviSettings?.BasicSettings?.DefaultFillAtStartWork != false )
                {
                    SetWorkStateOn ( );

                }
            }
            else
            {
                // 既に NaviService が走っている場合は、作業機の作業状態を反映させる
                if ( NaviApplication.NaviService.GuidanceController?.ImplementModule?.IsWorking != false )
                {
                    SetWorkStateOn ( );
                }
                else
                {
                    SetWorkStateOff ( );
                }
            }

            SetGuidanceMapView ( );

            // 実行時パーミッションを要求する
            NaviApplication.RequestMultiPermissions ( this );

            // ForegroundServiceとのバインド
            Intent foregroundServiceIntent = new Intent ( this, typeof ( AgriBusNaviForegroundService ) );
            // On a first creation the foreground service is started, using StartForegroundService
            // on API 26 and later and StartService on older versions. On a recreation with saved
            // state, RetrieveInfo restores it and the service is bound without being started
            // again.
            if ( savedInstanceState == null )
            {
                if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
                {
                    StartForegroundService ( foregroundServiceIntent );
                }
                else
                {
                    StartService ( foregroundServiceIntent );
                }
            }
            else
            {
                RetrieveInfo ( savedInstanceState );
            }

            // The settings assistant opens as a non-cancelable dialog fragment tagged "wizard".
            if ( StartVehicleSettingsAssistantMode == true )
            {
                AssistantDialog = new VehicleSettingsAssistantDialogFragment ( );
                AssistantDialog.Cancelable = false;
                AssistantDialog.Show ( this.SupportFragmentManager, "wizard" );
                Android.Util.Log.Debug ( "NaviFormActivity", $"Create VehicleSettingsAssistantDialogFragment: {AssistantDialog} {this}" );
            }

            // Bind.AutoCreate creates the service if needed. This activity is the
            // IServiceConnection, so connection callbacks arrive here.
            BindService ( foregroundServiceIntent, this, Bind.AutoCreate );
            InitVehicleSettingsAssistant ( );
        }

        /// <summary>
        /// Registers this activity on the application singleton. The service comes from the
        /// application, or else from the static Instance, and the caller handles the case where
        /// both are null.
        /// </summary>
        private void SetMemberVal ( )
        {
            NaviApplication = AgriBusNaviApplication.Instance;
            NaviApplication.NaviFormActivity = this;

            NaviService = NaviApplication.NaviService ?? AgriBusNaviService.Instance;
        }

        /// <summary>
        /// プログレスバーを表示する。
        /// これを生成・コールするタイミングは保留。2015-07-15
        ///  ---  起動直後に表示する  ---  2015-09-04
        /// </summary>
        private void ShowProgressBar ( )
        {
            // The progress bar is looked up and set Invisible, while ProgressBarAtStartup is set
            // to true.
            ProgressBar = FindViewById<RawProgressBar> ( Resource.Id.cpbrogressBarRaw );
            ProgressBar.Visibility = ViewStates.Invisible;

            ProgressBarAtStartup = true;
        }

        /// <summary>
        /// Sets how numeric attribute values are shown on the map. Values are coloured with the
        /// GreenDense pattern over the range 0.0 to 1.0, nearest-neighbour interpolation fills the
        /// grid, and attributes are both drawn and filled.
        /// </summary>
        private void SetGuidanceMapView ( )
        {
            #region WormMap 用
            // Numeric属性値の (CombFillした) 値域 = (最小値, 最大値) は
            // これらの値に従って、WormMap 上で色に変換されます。
            GuidanceMapView.MapViewController.NumericAttributeInfo = new NumericAttributeInfo ( )
            {
                Name = "タンパク質含有割合",
            };
            // 凡例の色情報
            GuidanceMapView.MapViewController.NumericAttributeColorInfo = new GeoInfo.View.NumericAttributeColorInfo (
                new GeoInfo.View.DisplayingMinMaxValue ( 0.0 ),
                new GeoInfo.View.DisplayingMinMaxValue ( 1.0 ),
                GeoInfo.View.ColorPattern.GreenDense
                );


            // グリッドへの最近傍補間を使用します。
            // 補間クラスは、IInterpolator の実装を設定できます。
            GuidanceMapView.MapViewController.Interpolator = new NearestNeighborInterpolator ( );

            GuidanceMapView.MapViewController.DrawAttribute = true;
            GuidanceMapView.MapViewController.FillAttribute = true;
            #endregion WormMap 用

        }

        /// <summary>
        /// 直前の履歴から作業・参照線を引き継ぐ
        /// </summary>
        private void PrepareRestartDocument ( )
        {

            // 作業の引き継ぎ
            if ( !(string.IsNullOrEmpty ( NaviService.RestartingTaskGroupDocumentId ) ) )
            {
                // FirstOrDefault may return null when the id is not in the cache, and then the
                // start time is not carried over.
                var taskRecordItem = NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where ( item => item.PropsDocumentId == NaviService.RestartingTaskGroupDocumentId ).FirstOrDefault ( );
                // 開始時刻のみ引き継ぐ
                if ( taskRecordItem != null )
                {
                    NaviService.GuidanceStartedTime = taskRecordItem.StartDatetime;
                }

            }

            // 参照線の引き継ぎ
            if ( !(string.IsNullOrEmpty ( NaviService.RestartingRefLineDocumentId ) ) && NaviService.IsAllowedToApplyRefLineAutomatic )
            {

                // The line comes from a static on BeforeStartNaviFormActivity. Auto steering is
                // switched off right after it is set, so a restored line never starts in steering
                // mode.
                NaviService.GuidanceController.AutoDriveModule.RefLine = BeforeStartNaviFormActivity.RestartingRefLineOldModel;
                NaviService.SetAutoDriveSteerControl ( AutoDriveControlCommandEnum.Off );

                // 直近参照線として日時を更新
                var refLineItem = NaviService.FirestoreService.CachedRefLineItemDocuments.Where ( item => item.Props.Id == NaviService.RestartingRefLineDocumentId ).FirstOrDefault ( );
                if ( refLineItem != null )
                {
                    var propDocRef = refLineItem.GetPropsDocumentReference ( "v1" );
                    Dictionary<string, Java.Lang.Object> data = new ( );
                    data.Add ( "updated_at", FirestoreUtility.GetJavaDate ( DateTime.Now ) );
                    NaviService.FirestoreService.UpdateDocument ( propDocRef!, data, true );

                    // The cached UpdatedAt is also set locally, so OptimalRefLineExists
                    // immediately treats this line as the newest for its fields without waiting
                    // for Firestore.
                    refLineItem.Props.UpdatedAt = DateTime.Now;
                }

            }
        }

        /// <param name="resId"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private string GetMessage ( int resId, params Java.Lang.Object[]? args )
        {
            string msg;
            if ( args == null )
            {
                msg = NaviApplication.GetString ( resId );
            }
            else
            {
                msg = NaviApplication.GetString ( resId, args );
            }
            return msg;
        }

        protected override void OnStart ( )
        {
            base.OnStart ( );

            // Bluetooth enabling is requested on every start. Only coach mode skips the
            // guidance-start analytics event.
            RequestEnableBluetooth ( );

            if ( !StartCoachMode )
            {
                NaviApplication.FirebaseEventLogger.SendStartGuidanceEvent ( );
            }
        }

        protected override void OnRestart ( )
        {
            OutState = null;
            base.OnRestart ( );
        }

        /// <summary>
        ///  Bluetoothを有効化する
        /// </summary>
        public void RequestEnableBluetooth ( )
        {
            // 接続方式がBluetoothの場合のみ実行

            if ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Bluetooth
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.BlueG3Mini )
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.BlueNmeaList )
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.AgriBusG2Receiver )
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Efix )
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.AgriBusGpsBoard )
                && ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Geonics )
                )
            {
                return;
            }

            if ( NaviService.BluetoothAdapter != null )
            {
                if ( !NaviService.BluetoothAdapter.IsEnabled )
                {
                    Intent enableBtIntent = new Intent ( Android.Bluetooth.BluetoothAdapter.ActionRequestEnable );
                    StartActivityForResult ( enableBtIntent, 2 );
                }
                else
                {
                    NaviService.IsBluetoothAvailable = true;
                }
            }
        }

        /// <summary>
        /// 内部GNSSを使用する場合は、GPSが有効になっているかを確認する
        /// </summary>
        private void CheckLocationMode ( )
        {
            // GPS enablement is checked only when the internal Android GNSS is the source.
            if ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.AndroidInternalGNSS )
            {
                NaviApplication.CheckGPSEnable ( this );
            }
        }

        /// <summary>
        /// 空の開けた場所への移動を促すダイアログを表示する
        /// </summary>
        private void ShowOpenSkyDialogIfNeeded ( )
        {// 空が見えているか確認
            // The prompt appears only for internal GNSS with an Invalid status. It is skipped
            // whenever the support fragment manager holds any fragment.
            if ( NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.AndroidInternalGNSS )
            {
                if ( NaviService.CurrentGnssStatus.GnssStatus == GnssProperties.GnssStatusEnum.Invalid )
                {
                    if ( this.SupportFragmentManager.Fragments.Count > 0 )
                    {
                        return;
                    }

                    AlertDialog.Builder openskyDialogBuilder = new AlertDialog.Builder ( this );
                    openskyDialogBuilder.SetView ( Resource.Layout.opensky_image_view );
                    openskyDialogBuilder.SetPositiveButton ( Android.Resource.String.Ok, ( senderAlert, args ) =>
                    {

                    } );

                    OpenSkyDialog = openskyDialogBuilder.Create ( );

                    OpenSkyDialog.DismissEvent += ( sender, e ) =>
                    {
                        ResumeScreenSettings ( );
                        OpenSkyDialog = null;
                    };

                    ShowExternalDialog ( OpenSkyDialog );
                }

            }
        }

        /// <summary>
        /// 信号が受信出来ているか？2016/06/22
        /// </summary>
        private void UpdateOpenSkyDialog ( )
        {
            // Nothing is updated unless the open-sky dialog exists and is currently showing.
            if ( OpenSkyDialog == null || !OpenSkyDialog.IsShowing )
            {
                return;
            }

            TextView siglnalText = OpenSkyDialog.FindViewById<TextView> ( Resource.Id.receivedSignalView );

            // The average signal strength is rounded to one decimal, away from zero at midpoints,
            // and forced to 0 when the position is inactive. Bands are 35 and above, 25 and above,
            // and below that. For example 34.96 rounds to 35.0 and falls in the top band, while
            // 24.96 rounds to 25.0 and falls in the middle band.
            double strength = Math.Round ( NaviService.CurrentGnssStatus.SignalStrengthAverage, 1, MidpointRounding.AwayFromZero );
            if ( NaviService.CurrentGnssStatus.PositionStatus.IsActive == false )
            {
                strength = 0;
            }

            // Text and colour are changed on the UI thread, because this method may run from
            // another thread.
            RunOnUiThread ( ( ) =>
            {
                if ( strength >= 35 )
                {
                    siglnalText.Text = strength.ToString ( ) + " dB (" + GetString ( Resource.String.m21073 ) + ")";
                    siglnalText.SetTextColor ( ContextCompat.GetColorStateList ( this, Resource.Color.color_gnss_signal_greate ) );
                }
                else if ( strength >= 25 )
                {
                    siglnalText.Text = strength.ToString ( ) + " dB (" + GetString ( Resource.String.m21072 ) + ")";
                    siglnalText.SetTextColor ( ContextCompat.GetColorStateList ( this, Resource.Color.color_gnss_signal_good ) );
                }
                else
                {
                    siglnalText.Text = strength.ToString ( ) + " dB (" + GetString ( Resource.String.m21074 ) + ")";
                    siglnalText.SetTextColor ( ContextCompat.GetColorStateList ( this, Resource.Color.color_gnss_signal_bad ) );
                }
            } );
        }

        #endregion Method
    }
}
