/*
 * Android application object that starts crash reporting, analytics and remote configuration when
 * the process starts. It records device and locale facts and acts as a shared hub for the
 * navigation service and the live activities through the static Instance. After StartNaviService,
 * events from the session, the account manager and the Firestore service each set one bit in
 * StartUpFinished. OnStartUpStatusChanged refreshes the home screen on every change, and once the
 * plan and settings bits are both set it enables the drawer and may opt out of paid functions. It
 * also checks runtime permissions and GPS, showing at most one of each warning dialog at a time,
 * and provides UI-test helpers and an uncaught-exception handler that reports to App Center.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using Aid.AgriBusNavi.Guidance;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using static Android.Provider.Settings;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// AgriBusNaviアプリケーションクラス
    /// </summary>
    [Android.App.Application(
        Label = "AgriBus-NAVI",
        Icon = "@mipmap/icon",
        LargeHeap = true,
        Theme = "@style/Aid.Theme.Form",
        AllowBackup = false,
        HardwareAccelerated = true,
        Debuggable = false)]
    [Android.App.MetaData("com.google.android.gms.version", Value = "@integer/google_play_services_version")]
    public class AgriBusNaviApplication : Android.App.Application
    {
        /// <summary>
        /// Request code passed to ActivityCompat.RequestPermissions, so the requesting activity can
        /// recognise this batch in its permission-result callback.
        /// </summary>
        public const int RequestMultiPermissionsCode = 1;

        /// <summary>
        /// シングルトン変数
        /// </summary>
        public static AgriBusNaviApplication Instance { get; set; }

        /// <summary>
        /// Android IDを取得
        /// </summary>
        public string AndroidID { get; private set; }

        /// <summary>
        /// アプリケーションバージョンコードを取得
        /// </summary>
        public int VersionCode { get; private set; }

        /// <summary>
        /// 日本語かどうかを取得（新規設計時には前の言語判定の分岐は良くなさそうなので新たに追加。頻繁に見られるのでプロパティにしておく）
        /// </summary>
        public bool IsJapanese { get; private set; }
        /// <summary>
        /// ポルトガル語かどうかを取得
        /// </summary>
        public bool IsPortuguese { get; private set; }
        /// <summary>
        /// ポーランド語かどうかを取得
        /// </summary>
        public bool IsPolski { get; private set; }
        /// <summary>
        /// ドイツ語かどうかを取得
        /// </summary>
        public bool IsDeutsch { get; private set; }
        /// <summary>
        /// スペイン語かどうかを取得
        /// </summary>
        public bool IsEspanol { get; private set; }
        /// <summary>
        /// ロシア語かどうかを取得
        /// </summary>
        public bool IsRussian { get; private set; }
        /// <summary>
        /// 上記以外で英語（デフォルトの言語）
        /// </summary>
        public bool IsEnglish { get; private set; }

        /// <summary>
        /// AgriBusNavi用のサービスを取得・設定
        /// </summary>
        public AgriBusNaviService NaviService { get; set; }

        /// <summary>
        /// ホーム画面アクティビティクラスを取得・設定
        /// </summary>
        public HomeActivity HomeActivity { get; set; }
        /// <summary>
        /// ナビゲーション画面アクティビティクラスを取得・設定
        /// </summary>
        public NaviFormActivity NaviFormActivity { get; set; }
        /// <summary>
        /// 操作マニュアル画面アクティビティクラスを取得・設定
        /// </summary>
        public TutorialActivity TutorialActivity { get; set; }

        /// <summary>
        /// 走行終了後画面アクティビティクラスを取得・設定
        /// </summary>
        public AfterFinishNaviFormActivity AfterFinishNaviFormActivity { get; set; }

        /// <summary>
        /// OAuth認証画面アクティビティクラスを取得・設定
        /// </summary>
        public OAuth.WebAuthenticationCallbackActivity OAuthActivity { get; set; }

        /// <summary>
        /// ナビゲーション画面がUserLeaveHint（ホーム画面へ移行等）されたかどうか
        /// </summary>
        public bool IsNaviFormActivityUserLeaved { get; set; }

        /// <summary>
        /// 必要な権限が許可されているか判定する
        /// 必要な権限がすべて許可されている場合にはtrue、そうでない場合にはfalseを返却
        /// </summary>
        public bool IsGrantedAccessFineLocation
        {
            get
            {
                // Before API 23 (M) permissions are granted at install time, so there is nothing
                // to check at run time and the getter reports granted.
                if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.M)
                {
                    return true;
                }

                return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation)
                    == Permission.Granted;
            }
        }
        public bool IsGrantedBluetoothScan
        {
            get
            {
                // Bluetooth scan and connect are runtime permissions only from API 31 (S); older
                // devices report granted here.
                if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.S)
                {
                    return true;
                }

                return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothScan)
                    == Permission.Granted;
            }
        }
        public bool IsGrantedBluetoothConnect
        {
            get
            {
                if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.S)
                {
                    return true;
                }

                return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothConnect)
                    == Permission.Granted;
            }
        }
        public bool IsGrantedPostNotifications
        {
            get
            {
                // Notification permission exists from API 33, so any earlier device counts as
                // granted.
                if ((int)Build.VERSION.SdkInt < 33)
                {
                    return true;
                }
                return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications)
                    == Permission.Granted;
            }
        }


        public bool IsGrantedAllPermission
        {
            get
            {
                // Only location and the two Bluetooth permissions are combined. Notification
                // permission is requested by GetPermissionRequestList but does not affect this
                // result, so denying it alone does not bring up the dialog in
                // CheckPermissionsGranted.
                return IsGrantedAccessFineLocation &&
                    IsGrantedBluetoothScan &&
                    IsGrantedBluetoothConnect;
            }
        }

        /// <summary>
        /// ロケール値を取得する
        /// </summary>
        public string Locale { get; private set; } = "en";

        /// <summary>
        /// キャンペーンコントローラーを取得する
        /// </summary>
        public CampaignController CampaignController { get; private set; }

        /// <summary>
        /// AgriBusNaviにおいて、firebase analyticsのイベントログを送信するためのクラスを取得。
        /// （新規設計時において呼び方にこだわりがあったので）
        /// </summary>
        public FirebaseEventLogger FirebaseEventLogger { get; private set; }

        /// <summary>
        /// Remote Configより取得した情報を管理する
        /// （Singletonにはしていない。管理したい情報は1日1回取得しているため）
        /// </summary>
        public RemoteConfigSettings RemoteConfig { get; private set; }

        /// <summary>
        /// 起動日時（ScreenLayoutProblemCountをAndroid 8.1.0対応で上書きしようとするかどうかを判定するために使用。
        /// アプリケーション起動後、60秒経過したらそれ以降は上書きを行わないように、起動日時を記録。）
        /// </summary>
        public static DateTime StartedTime { get; set; }

        /// <summary>
        /// Set in OnCreate to true while AppLaunchChecker has no record of a start from the
        /// launcher.
        /// </summary>
        public static Boolean IsFirstStartup { get; set; }

        /// <summary>
        /// Read from shared preferences in OnCreate; this class only reads it and never writes it
        /// back.
        /// </summary>
        public Aid.AgriBusConnect.PlanEnum PlanAtLastLaunch { get; set; }


        /// <summary>
        /// [Debug用途]複数回ナビ画面内でダイアログが出ないようにするためのフラグ。DispatchTouchEvent内部のダイアログ表示メソッドなどに実装。
        /// 2回目以降DispatchTouchEventがコールされた時にはダイアログが2回以上何度も出てしまう現象が起きる。
        /// その挙動を抑止するためのフラグ。400ms後にFalseにし、ダイアログ表示可能状態とする。
        /// </summary>
        public bool PreventDoubleShowingDialogAtStartUp { get; set; }

        /// <summary>
        /// Constructor that Xamarin.Android needs for types the runtime creates from a Java handle;
        /// all setup happens in OnCreate instead.
        /// </summary>
        public AgriBusNaviApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownerShip) : base(handle, ownerShip)
        {
        }

        public override void OnCreate()
        {
            // Order matters below: CheckLocale runs before CampaignController is built, and
            // Instance is assigned only at the end. Code reached from these constructors therefore
            // cannot rely on AgriBusNaviApplication.Instance yet; it receives this instead.
            base.OnCreate();

            // プラグインCrossCurrentActivityを初期化
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);

            // Firebase関連の初期化
            Firebase.FirebaseApp.InitializeApp(this);

            // AppCenterの初期化処理
            AppCenter.Start("{APPCENTER_APP_SECRET}", typeof(Crashes));

            // 端末固有のAndroid_IDをアプリ変数に記憶させておく
            AndroidID = Secure.GetString(
                ApplicationContext.ContentResolver,
                Secure.AndroidId
                );
            // バージョンナンバー
            PackageInfo info = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.Activities);
            // GetLongVersionCode puts versionCodeMajor in the upper 32 bits and versionCode in the
            // lower 32; the int cast keeps only the lower 32 bits.
            VersionCode = (int)PackageInfoCompat.GetLongVersionCode(info);

            // 言語の確認（キャンペーンの表示判定を行う上でJapaneseを先に行う必要がある）
            IsFirstStartup = !AppLaunchChecker.HasStartedFromLauncher(this);
            CheckLocale();

            // 起動時からUnhandledExceptionが発生したらAppCenterへ送信する設定
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = new Ueh(this);

            // Firebase Analytics用のログ送信クラスを初期化
            FirebaseEventLogger = new FirebaseEventLogger(this);

            // Remote configのオブジェクトを生成
            RemoteConfig = new RemoteConfigSettings();

            // 最終プランを取得しておく
            var sharedPreferences = GetSharedPreferences("com.galridor.AgriBusNavi_app_status", FileCreationMode.Private);
            // GetInt returns 0 when the key has never been written, and that 0 is cast straight to
            // PlanEnum.
            this.PlanAtLastLaunch = (Aid.AgriBusConnect.PlanEnum)sharedPreferences.GetInt("planAtLastLaunch", 0);

            // キャンペーンコントローラを初期化
            this.CampaignController = new CampaignController(this);

            // シングルトン生成
            AgriBusNaviApplication.Instance = this;
        }

        /// <summary>
        /// AgriBusNavi用のサービスを開始する
        /// </summary>
        public void StartNaviService()
        {
            // The service must exist before the listeners are attached, because
            // SetStartUpEventListeners subscribes to its session and account manager. Calling this
            // again builds a new service and attaches a fresh set of listeners to it.
            NaviService = new AgriBusNaviService(this);
            SetStartUpEventListeners();
        }


        public override void OnLowMemory()
        {
            base.OnLowMemory();
        }

        /// <summary>
        /// Layout buckets chosen by orientation and width in dp. The ScreenLayout getter returns
        /// only the first six, so ForEasy and ForEasyWithTips never come from it.
        /// </summary>
        public enum ScreenLayoutResource
        {
            PortraitUnderW600dp = 0,
            PortraitOverW600dp = 1,
            PortraitOverW720dp = 2,
            LandscapeUnderW960dp = 3,
            LandscapeOverW960dp = 4,
            LandscapeOver1024dp = 5,
            ForEasy = 6,
            ForEasyWithTips = 7
        }

        public ScreenLayoutResource ScreenLayout
        {
            get
            {
                // スマートフォンを横持ちしている時
                if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    // Landscape widths split at 960 and 1024 dp: 800 gives LandscapeUnderW960dp,
                    // 1000 gives LandscapeOverW960dp and 1280 gives LandscapeOver1024dp.
                    if (Resources.Configuration.ScreenWidthDp < 960)
                        return ScreenLayoutResource.LandscapeUnderW960dp;
                    else if (1024 <= Resources.Configuration.ScreenWidthDp)
                        return ScreenLayoutResource.LandscapeOver1024dp;
                    else
                        return ScreenLayoutResource.LandscapeOverW960dp;

                }
                // スマートフォンを縦持ちしている時
                else if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
                {
                    // Portrait widths split at 600 and 720 dp: 360 gives PortraitUnderW600dp, 650
                    // gives PortraitOverW600dp and 800 gives PortraitOverW720dp.
                    if (Resources.Configuration.ScreenWidthDp < 600)
                        return ScreenLayoutResource.PortraitUnderW600dp;
                    else if (720 <= Resources.Configuration.ScreenWidthDp)
                        return ScreenLayoutResource.PortraitOverW720dp;
                    else
                        return ScreenLayoutResource.PortraitOverW600dp;

                }

                // Any orientation that is neither landscape nor portrait, such as undefined, falls
                // back to the smallest portrait layout.
                return ScreenLayoutResource.PortraitUnderW600dp;
            }
        }

        /// <summary>
        /// 起動シーケンスの各状況を１つのビット列として保持する（最適化した結果intにした）
        /// </summary>
        [Flags]
        public enum StartUpSequence
        {
            /// <summary>
            /// Each value is a distinct bit, so the steps can be OR-ed together in whatever order
            /// their events arrive.
            /// </summary>
            JustBegun = 1,
            UserAndTokenInfo = 2,
            PlanFixation = 4,
            ReadyToAccessFirestore = 8,
            InitSettings = 16,
        }

        /// <summary>
        /// Starts as JustBegun (1); after plan fixation and settings, for example, the value is
        /// 1|4|16 = 21.
        /// </summary>
        public StartUpSequence StartUpFinished { get; private set; } = StartUpSequence.JustBegun;

        public void ResetStartUpFlags()
        {
            // Clears every step bit except JustBegun, so the startup handlers redo their one-time
            // work, such as the LoadAll guarded by the PlanFixation bit.
            StartUpFinished = StartUpSequence.JustBegun;
        }

        public bool HasFinisedStartUpSequence
        {
            get
            {
                // Only PlanFixation and InitSettings decide completion; UserAndTokenInfo and
                // ReadyToAccessFirestore are recorded but not required. InitSettings is set only
                // by the FinishedInitSettings handler, so the sequence can finish only after
                // SetFirestoreServiceEventListeners has been called.
                return StartUpFinished.HasFlag(StartUpSequence.PlanFixation) && StartUpFinished.HasFlag(StartUpSequence.InitSettings);
            }
        }

        /// <summary>
        /// 各種処理が初めに発生する起動時処理を通過するためのイベントリスナーを設定する。
        /// アプリケーション最終起動後に編集内容を更新しに行くための処理も含む
        /// </summary>
        private void SetStartUpEventListeners()
        {
            // トークン有効の処理が終わったらホーム画面遷移する処理
            NaviService.ConnectSession.OnRefreshTokenSuccess += (sender, e) =>
            {
                // 起動を時短するために１回目だけでは初期化処理が終わらない。２回目以降は何度もホーム画面への遷移処理が走らないようにブロックする
                if (HasFinisedStartUpSequence)
                    return;

                // Reached only until startup has finished; after that, the early return above
                // keeps repeated token refreshes from re-running OnStartUpStatusChanged.
                StartUpFinished |= StartUpSequence.UserAndTokenInfo;
                OnStartUpStatusChanged();
            };
            NaviService.AccountManager.AccountInfoUpdated += (sender, e) =>
            {
                // 初回のプラン確定で、端末に保存した圃場・作業記録・参照線をそのプランで読み込む（一度だけ）
                lock (NaviService.StorageManager)
                {
                    // The lock covers both the check and the bit update, so LoadAll runs once even
                    // if account updates arrive on several threads at the same time; later updates
                    // skip the load.
                    if (!StartUpFinished.HasFlag(StartUpSequence.PlanFixation))
                    {
                        NaviService.StorageManager.LoadAll(NaviService.AccountManager.MyPlan);
                    }
                    StartUpFinished |= StartUpSequence.PlanFixation;
                }
                // Called outside the lock, so the home-screen refresh and the opt-out check do not
                // run while StorageManager is held.
                OnStartUpStatusChanged();

                // Firestoreへプランを更新
                var plan = NaviService.AccountManager.MyPlan;
                // Unlike the load above, the plan is sent to the session on every account update.
                // Until the ReadyToAccessFirestore bit is set, each update also starts the
                // Firestore initial settings again.
                NaviService.ConnectSession.UpdatePlan(plan);
                // Firestoreへアクセスできるようになったら最初の同期処理に入る
                if (!StartUpFinished.HasFlag(StartUpSequence.ReadyToAccessFirestore))
                {
                    // ここでFirestoreの初回設定を行う
                    NaviService.FirestoreInitialSettings(NaviService.ConnectSession);
                }

                // ActivityにてプランによるFragment切り換えを行う
                HomeActivity?.DoAfterPlanFixed();
            };
        }

        /// <summary>
        /// Firestoreを扱うnamespaceのクラスインスタンス（ファイアストアサービス）のイベントリスナーをセットする
        /// </summary>
        public void SetFirestoreServiceEventListeners()
        {
            // Must run after StartNaviService has created NaviService and its FirestoreService.
            // The ready event records the Firestore step, then calls SaveAppLaunchToFirestore for
            // the current user.
            NaviService.FirestoreService.ReadyToAccessFirestoreEventHandler += (sender, e) =>
            {
                StartUpFinished |= StartUpSequence.ReadyToAccessFirestore;
                OnStartUpStatusChanged();

                NaviService.FirestoreService.SaveAppLaunchToFirestore(NaviService.ConnectSession.CurrentUsername);
            };
            NaviService.FinishedInitSettings += (sender, e) =>
            {
                // Setting this bit can complete the startup sequence, so OnStartUpStatusChanged
                // runs before the guidance controllers below are created.
                StartUpFinished |= StartUpSequence.InitSettings;
                OnStartUpStatusChanged();

                // 再オープン時の処理と以前の作業の一覧取得後の処理を完了
                LoadNaviSettingsCompleted();

                // 設定を取得する処理が終わったら、HomeFragmentへ向けて作業情報を開始する
                Task.Run(async () =>
                {
                    // Runs on a thread-pool thread so the event handler returns at once. The
                    // follow-users lookup is awaited first, and only then are the work items
                    // requested.
                    await NaviService.FirestoreService.GetFollowUsersSessionIds(NaviService.ConnectSession.CurrentUsername);
                    GetNecessaryItemsOfWork();
                });
            };
        }

        private void LoadNaviSettingsCompleted()
        {
            // ナビゲーション画面のガイダンスコントローラを起動
            NaviService.GuidanceController = new GuidanceController();
            // Both controllers are replaced with new instances each time the settings event fires.
            NaviService.TurnGuidanceController = new TurnGuidanceController();

            // Firebase Analytics用のログ送信クラスのユーザープロパティに作業数をセットする
            this.FirebaseEventLogger.SetTotalWorksPropertyToUserProperty(NaviService);
        }

        /// <summary>
        /// 起動シーケンスの状況変化発生時フック
        /// 特にキャンペーン・締結状況の確認後、走行データ作成可能になった時に初回同期処理を直ちに行う処理を動作させるためのメソッド
        /// </summary>
        private void OnStartUpStatusChanged()
        {
            // Logs the set flags by name, for example "JustBegun, PlanFixation", because ToString
            // on a Flags enum lists each member that is set.
            Android.Util.Log.Debug("____OnStartUpStatusChanged", StartUpFinished.ToString());

            // ホーム画面の表示を更新する
            HomeActivity?.RunOnUiThread(() =>
            {
                // Every step change refreshes the home fragment, posted to the UI thread so it
                // works whichever thread raised the event. If the activity or the fragment is
                // null, nothing is refreshed.
                HomeActivity?.HomeFragment?.RefreshViews();
            });

            // プランと初期同期処理の双方が完了していなかったら戻る
            if (!HasFinisedStartUpSequence)
                return;

            // ドロワーを有効にする
            HomeActivity?.SetDrawerEnabled();

            // 直近内容が無料プランに戻る等の事象があれば締結状況または締結状況確認のプランへの記録を更新する
            if (NaviService.AccountManager.IsBillingDowngraded || CampaignController.IsUpdated)
            {
                // Reached on every status change after startup has finished, so the downgrade and
                // campaign check is repeated whenever a later startup event fires.
                NaviService.OptOutPaidFunctions();
            }
        }

        private void GetNecessaryItemsOfWork()
        {
            // ここのLoadByDocumentId処理が行われた際に、FirestoreServiceの_cacheもしくは_refLineCacheに記録が残る
            // 記録が残ったら、HomeFragmentのOnResume処理にて、最終作業の表示が行われる
            if (!String.IsNullOrEmpty(CampaignController.RestartingTaskRecordKey))
            {
                // Only keys that the campaign controller holds are loaded; an empty or null key
                // skips that request.
                NaviService.FirestoreService.LoadTaskRecordItemDocumentsByPropsDocumentId(CampaignController.RestartingTaskRecordKey, true);
            }
            if (!String.IsNullOrEmpty(CampaignController.RestartingRefLineKey))
            {
                NaviService.FirestoreService.LoadAndCacheRefLineItemDocumentsByPropsDocumentId(CampaignController.RestartingRefLineKey, true);
            }
            // Window of the last 48 hours: at 12:00 on a Wednesday, the task-record group is
            // loaded from 12:00 on the Monday up to now.
            var referenceDate = DateTime.Now.AddHours(-48);
            NaviService.FirestoreService.LoadAndCachePeriodicalTaskRecordGroup(referenceDate, DateTime.Now, "v1", true);

            // その他の作業関係の情報を取得
            NaviService.FirestoreService.LoadFieldItems(100, true, false);
            NaviService.FirestoreService.LoadRefLineItems(100, true, false);
        }

        /// <summary>
        /// 端末のロケール値をチェックする
        /// </summary>
        public void CheckLocale()
        {
            // マシン語であるJAPANESEなどが返ってくるのを避けるため、言語コードで判定して返す
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.N)
            {
                // From API 24 (N) a device can list several locales; the first one, which has the
                // highest priority, is used.
                Locale = Resources.Configuration.Locales.Get(0).Language;
            }
            else
            {
                Locale = Resources.Configuration.Locale.Language;
            }


            // Compares the lower-cased language code alone, so a device set to pt-BR still matches
            // pt, because Language excludes the region.
            IsJapanese = "ja".Equals(Locale.ToLower());
            IsPortuguese = "pt".Equals(Locale.ToLower());
            IsPolski = "pl".Equals(Locale.ToLower());
            IsDeutsch = "de".Equals(Locale.ToLower());
            IsEspanol = "es".Equals(Locale.ToLower());
            IsRussian = "ru".Equals(Locale.ToLower());
            // Exactly one flag ends up true: any language not listed above, such as fr, is treated
            // as English.
            IsEnglish = !IsJapanese && !IsPortuguese && !IsPolski
                && !IsDeutsch && !IsEspanol && !IsRussian;
        }

        /// <summary>
        /// カメラ・位置情報・BT端末をスキャンする権限に対する許可を要求する
        /// </summary>
        public void RequestMultiPermissions(Android.App.Activity activity)
        {
            // Collects only permissions not yet granted, so calling this again after a partial
            // grant asks just for the rest.
            List<string> requestList = GetPermissionRequestList();

            if (requestList.Count > 0)
            {
                // The result goes to the activity's permission-result callback with
                // RequestMultiPermissionsCode. When nothing is missing, no request is made at all.
                ActivityCompat.RequestPermissions(activity, requestList.ToArray(), RequestMultiPermissionsCode);
            }
        }
        
        /// <summary>
        /// カメラ・位置情報・BT端末をスキャンする権限が許可されているかを確認し、権限が許可されていなかったらダイアログを表示する
        /// </summary>
        public void CheckPermissionsGranted(Android.App.Activity activity)
        {
            // If any of the three combined permissions is denied the dialog is shown; otherwise
            // nothing happens.
            if (!IsGrantedAllPermission)
            {
                ShowPermissionsDeniedDialog(activity);
            }
        }

        /// <summary>
        /// アプリケーションに対して権限を与えていないことを通知するダイアログが表示されているかどうかを追跡する
        /// </summary>
        private bool IsShownPermissionsDenied { get; set; }

        /// <summary>
        /// アプリケーションに対して権限を与えていないことを通知する
        /// </summary>
        public void ShowPermissionsDeniedDialog(Android.App.Activity activity)
        {
            // Guards against stacked dialogs: while one denied dialog is open, further calls
            // return immediately.
            if (IsShownPermissionsDenied)
            {
                return;
            }

            // Set before the dialog is posted to the UI thread, so a second call arriving before
            // it is shown also returns. DismissEvent clears it, and it fires for either button as
            // well as for back or outside taps.
            IsShownPermissionsDenied = true;

            // アプリケーションに対して権限が与えられていないことを通知するダイアログ
            AlertDialog.Builder dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            dialogBuilder.SetMessage(Resource.String.dialog_request_session_list_permission);
            dialogBuilder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) =>
            {
                // アプリ起動権限設定画面を起動する
                Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
                // The activity is started from the application context, which needs NewTask
                // outside an activity; the intent opens this app's details page in system
                // settings.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(intent);
                return;
            });
            dialogBuilder.SetNegativeButton(global::Android.Resource.String.Cancel, (sender, e) =>
            {
                // アプリケーションに対して権限が与えられていないことを通知するダイアログのボタンを押下した際の処理
                return;
            });

            activity.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();

                dialog.DismissEvent += (sender, e) =>
                {
                    IsShownPermissionsDenied = false;
                };
                dialog.Show();
            });
        }

        /// <summary>
        /// GPSが有効かどうかをチェックし、有効でなければダイアログを出す
        /// </summary>
        public void CheckGPSEnable(Android.App.Activity activity)
        {
            // A device whose provider list lacks GPS gets the no-GPS warning; one with GPS present
            // but switched off gets the prompt to turn it on; otherwise nothing is shown.
            LocationManager manager = (LocationManager)GetSystemService(LocationService);

            // GPS端末でないとき
            if (!manager.AllProviders.Contains(LocationManager.GpsProvider))
            {
                ShowNoGPSDialog(activity);
            }
            // GPS信号が無効
            else if (!manager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                ShowTurnOnGPSDialog(activity);
            }
        }

        private bool IsShownNoGPSDialog { get; set; }

        /// <summary>
        /// GPSがない端末を使おうとしていること事に対して警告するダイアログを表示する
        /// </summary>
        private void ShowNoGPSDialog(Android.App.Activity activity)
        {
            if (IsShownNoGPSDialog)
            {
                return;
            }

            // Same one-at-a-time guard as the permission dialog, cleared when the dialog is
            // dismissed.
            IsShownNoGPSDialog = true;

            // GPSがない端末を使おうとしていること事に対して警告するダイアログ
            AlertDialog.Builder dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            dialogBuilder.SetMessage(Resource.String.dialog_request_session_list_no_gps);
            dialogBuilder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) =>
            {
                return;
            });

            activity.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();

                dialog.DismissEvent += (sender, e) =>
                {
                    IsShownNoGPSDialog = false;
                };
                dialog.Show();
            });
        }

        private bool IsShownTurnOnGPSDialog { get; set; }

        /// <summary>
        /// GPSがオフの状態のため、オンにすることに対して誘導するダイアログを表示する
        /// </summary>
        private void ShowTurnOnGPSDialog(Android.App.Activity activity)
        {
            if (IsShownTurnOnGPSDialog)
            {
                return;
            }

            IsShownTurnOnGPSDialog = true;

            // GPSがオフの状態のため、オンにすることに対して誘導するダイアログ
            AlertDialog.Builder dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            // API 28 (P) and later get a different message resource; the buttons are the same in
            // both cases.
            if ((int)Build.VERSION.SdkInt < (int)Android.OS.BuildVersionCodes.P)
            {
                // API27以下（A8.1.0以下）の場合
                dialogBuilder.SetMessage(Resource.String.dialog_request_session_list_gps);
            }
            else
            {
                // API28以上（A9.0以上）の場合
                dialogBuilder.SetMessage(Resource.String.dialog_request_session_list_gps_api28_over);
            }
            dialogBuilder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) =>
            {
                // GPS設定ページを起動するためのインテント
                Intent intent = new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
                // NewTask is needed because StartActivity is called on the application, not on the
                // activity that shows the dialog.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(intent);
                return;
            });
            dialogBuilder.SetNegativeButton(global::Android.Resource.String.Cancel, (sender, e) =>
            {
                // GPSがオフの状態のため、オンにすることに対して誘導するダイアログのボタンを押下した際の処理
                return;
            });

            activity.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();

                dialog.DismissEvent += (sender, e) =>
                {
                    IsShownTurnOnGPSDialog = false;
                };
                dialog.Show();
            });
        }

        private List<string> GetPermissionRequestList()
        {
            // Filled in the same order as the checks: location, Bluetooth scan, Bluetooth connect,
            // notifications. On a fully granted device, or below API 23, the list stays empty.
            List<string> requestList = new List<string>
            {
            };

            if (!IsGrantedAccessFineLocation)
            {
                requestList.Add(Android.Manifest.Permission.AccessFineLocation);
            }
            if (!IsGrantedBluetoothScan)
            {
                requestList.Add(Android.Manifest.Permission.BluetoothScan);
            }
            if (!IsGrantedBluetoothConnect)
            {
                requestList.Add(Android.Manifest.Permission.BluetoothConnect);
            }
            if (!IsGrantedPostNotifications)
            {
                requestList.Add(Android.Manifest.Permission.PostNotifications);
            }
            return requestList;
        }

        #region Xamarin.Uiテストコード
        /// <summary>
        /// Set only by XamarinUiTestDisableSnackbar below; nothing in this class clears it.
        /// </summary>
        public bool XamarinUiTestDisableSnackbarFlag { get; set; }

        /// <summary>
        /// Xamarin.Uiテストコード プランが認識されないエラーのスナックバーを表示しないようにする
        /// Android SDKの「UIAutomator」などから呼び出されることを意図している
        /// </summary>
        [Java.Interop.Export("XamarinUiTestDisableSnackbar")]
        public void XamarinUiTestDisableSnackbar()
        {
            // The Export attribute makes this callable by name from the Java side, so test tooling
            // can reach it without a C# reference.
            XamarinUiTestDisableSnackbarFlag = true;
        }

        /// <summary>
        /// Xamarin.Uiテストコード ナビ設定画面アプリ設定メニューの文字を取得する
        /// Android SDKの「UIAutomator」などから呼び出されることを意図している
        /// </summary>
        [Java.Interop.Export("XamarinUiTestGetSettingMenuString")]
        public string XamarinUiTestGetSettingMenuString(int index)
        {
            // Indexes follow the settings menu with gaps: 8, 9, 13 to 19, anything above 23 and
            // any negative index return an empty string.
            switch (index) {
                // プロファイル・プラン
                case 0:
                    return Resources.GetString(Resource.String.text_profile_plan);
                // アカウント変更Enable
                case 1:
                    return Resources.GetString(Resource.String.text_setting_account_menu);
                // 位置補正
                case 2:
                    return Resources.GetString(Resource.String.text_gps_rtk);
                // RTK BlueTooth
                case 3:
                    return Resources.GetString(Resource.String.text_rtk_settings);
                // VirtualGNSS
                case 4:
                    return Resources.GetString(Resource.String.text_virtual_gnss);
                // 作業一時停止
                case 5:
                    return Resources.GetString(Resource.String.dialog_setting_pause);
                // 写真
                case 6:
                    return Resources.GetString(Resource.String.nav_menu_camera);
                // 画面上での距離表示
                case 7:
                    return Resources.GetString(Resource.String.text_navi_on_screen_distance);
                // その他設定「距離の単位」
                case 10:
                    return Resources.GetString(Resource.String.text_settings_distance_unit);
                // 言語
                case 11:
                    return Resources.GetString(Resource.String.text_settings_language);
                // デザインテーマ
                case 12:
                    return Resources.GetString(Resource.String.text_screen_theme);
                // スタートガイダンス
                case 20:
                    return Resources.GetString(Resource.String.nav_menu_start_guidance);
                // 耕作距離の算出方法
                case 21:
                    return Resources.GetString(Resource.String.text_tillage_distance);
                // ブザー
                case 22:
                    return Resources.GetString(Resource.String.text_buzzer_switch);
                // 「アプリケーション設定」
                case 23:
                    return Resources.GetString(Resource.String.text_application_settings);
                default:
                    return "";
            }
        }

        public void TestFirebaseAnalyticsLogging()
        {
            // Calls each logger method once with fixed test values, so every user property and
            // event can be seen arriving.
            FirebaseEventLogger.SetUuidToUserProperty("TestUuid");
            FirebaseEventLogger.SetUserIdToUserProperty("TestUserName");
            FirebaseEventLogger.SetPlanToUserProperty("TestPlan");
            FirebaseEventLogger.SetTotalWorksPropertyToUserProperty(NaviService);
            FirebaseEventLogger.SendStartGuidanceEvent();
            FirebaseEventLogger.SendStopGuidanceEvent();
            FirebaseEventLogger.SendBtDeviceName("TestBTDeviceName");
            FirebaseEventLogger.SendIapResultOk();
            FirebaseEventLogger.SendIapBuyProduct();
            FirebaseEventLogger.SendIapResultError(IapManager.IapErrCode.OtherException);
            FirebaseEventLogger.SendIapEvent("TestIapEventName");
            FirebaseEventLogger.SendCorrectionHost();
            FirebaseEventLogger.SendGnssStatus("TestGnssStatus");
            FirebaseEventLogger.SendAutoSteerStartingEvent();
        }
        #endregion

        /// <summary>
        /// UnhandledExceptionを捕捉してAppCenterへ集計を送信するクラス
        /// </summary>
        public class Ueh : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
        {
            public AgriBusNaviApplication App { get; private set; }
            /// <summary>
            /// Null when no default handler existed; in that case UncaughtException ends the
            /// process itself.
            /// </summary>
            private readonly Java.Lang.Thread.IUncaughtExceptionHandler _previousHandler;
            public Ueh(AgriBusNaviApplication app)
            {
                App = app;
                // A handler set on one thread passes on past the application's own, so an error is
                // tracked once.
                var previousHandler = Java.Lang.Thread.DefaultUncaughtExceptionHandler;
                _previousHandler = previousHandler is Ueh ueh ? ueh._previousHandler : previousHandler;
            }

            /// <summary>
            /// TrackError is called here, and then the previous default handler is called, or the
            /// process is ended if there was none.
            /// </summary>
            public void UncaughtException(Java.Lang.Thread t, Java.Lang.Throwable e)
            {
                // Splits the trace at each mention of NaviFormActivity.cs. Element 1 is the text
                // after the first mention, up to a second mention if there is one, and an empty
                // string is sent when the file does not appear.
                var naviFormActivityParts = e.StackTrace.Split("NaviFormActivity.cs");
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "at", "Thread.DefaultUncaughtExceptionHandler" },
                    { "message", e.Message },
                    { "stackTrace", e.StackTrace.ToString() },
                    { "naviformactivity", naviFormActivityParts.Length > 1 ? naviFormActivityParts[1] : "" },
                });
                // Chaining lets the earlier handler finish the crash handling; without one, the
                // process is killed so it does not keep running after an uncaught error.
                if (_previousHandler != null)
                {
                    _previousHandler.UncaughtException(t, e);
                }
                else
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            }
        }
    }
}
