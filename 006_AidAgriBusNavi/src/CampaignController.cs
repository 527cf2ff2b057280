/*
 * Tracks install identity and version upgrades, and forwards UI and campaign flags to
 * CampaignSettings, which stores them. The constructor builds the settings from the application
 * and calls Start at once. Start counts the startup, then either stamps a new UUID and the version
 * codes on a first startup or runs OnVersionUp when the stored version differs. It then gives the
 * UUID to the Firebase event logger. The Set methods forward to CampaignSettings, which saves on
 * each change. Approving the app rating and subscribing to the standard plan also send analytics
 * events.
 */
using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// キャンペーンを管理するクラス。
    /// </summary>
    public class CampaignController
    {
        #region Constant

        /// <summary>
        /// These are the event names passed to FirebaseEventLogger when the matching action
        /// happens.
        /// </summary>
        public const string OnApproveAppRatingEventName = "OnApproveAppRating";
        public const string OnSubscribeStdPlanEventName = "OnSubscribeStdPlan";

        #endregion

        #region Property

        /// <summary>
        /// アプリケーション
        /// </summary>
        public AgriBusNaviApplication NaviApplication { get; private set; }

        /// <summary>
        /// 設定
        /// </summary>
        public CampaignSettings CampaignSettings { get; private set; }

        /// <summary>
        /// 更新インストールしたかどうか
        /// </summary>
        public bool IsUpdated { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="application">アプリケーション</param>
        public CampaignController(AgriBusNaviApplication application)
        {
            // A null application throws here, before any settings are read.
            this.NaviApplication = application ?? throw new ArgumentNullException();

            this.CampaignSettings = new CampaignSettings(application);
            // Start already runs inside the constructor, so a second call would count one more
            // startup.
            this.Start();
        }

        /// <summary>
        /// 開始
        /// </summary>
        public void Start()
        {
            // The increment is held only in memory. It is stored only when a later Save runs, such
            // as the one in either branch below.
            this.CampaignSettings.OnStartup();

            // A fresh install is assumed only when the application reports a first startup and the
            // stored count was 0, which is now 1 after OnStartup.
            if(AgriBusNaviApplication.IsFirstStartup &&
               this.CampaignSettings.StartupCount == 1)
            {
                this.CampaignSettings.Uuid = Guid.NewGuid();
                this.CampaignSettings.InstalledVersionCode = this.NaviApplication.VersionCode;
                this.CampaignSettings.CurrentVersionCode = this.NaviApplication.VersionCode;
                this.CampaignSettings.Save();
            }
            else
            {
                // Any difference, including a lower version code, runs OnVersionUp. When the code
                // is equal, IsUpdated stays false.
                if(this.CampaignSettings.CurrentVersionCode != this.NaviApplication.VersionCode)
                {
                    IsUpdated = true;
                    this.OnVersionUp();
                }
            }

            // Reading UuidText creates a UUID if none is set, so the logger always receives a
            // non-empty value.
            NaviApplication.FirebaseEventLogger.SetUuidToUserProperty(CampaignSettings.UuidText);
        }

        /// <summary>
        /// 初めてインストールしたバージョンコード
        /// </summary>
        public int InstalledVersionCode
        {
            get { return this.CampaignSettings.InstalledVersionCode; }
        }

        /// <summary>
        /// キャンペーン保存
        /// </summary>
        public void Save()
        {
            this.CampaignSettings.Save();
        }

        /// <summary>
        /// バージョンアップ処理
        /// </summary>
        public void OnVersionUp()
        {
            // Each version step between the stored code and the running code is applied in turn.
            // From 303 to 306, the loop calls VersionUp(304), VersionUp(305) and VersionUp(306).
            int beforeVersion = this.CampaignSettings.CurrentVersionCode;
            int afterVersion = this.NaviApplication.VersionCode;
            if(AgriBusNaviApplication.IsFirstStartup == false)
            {
                // When an existing install has no recorded install version, the steps start from
                // 113, whatever CurrentVersionCode holds. For a running version of 306, this calls
                // VersionUp(114) through VersionUp(306).
                if(this.CampaignSettings.InstalledVersionCode == 0)
                {
                    beforeVersion = 113; // 113で更新されているはずなので
                    this.CampaignSettings.InstalledVersionCode = 113;
                }
            }

            for(int i = beforeVersion; i < afterVersion; i++)
            {
                VersionUp(i + 1);
            }

            // The new code is stored and saved, so the next start finds no difference and skips
            // the upgrade steps. For a lower running code, the loop does nothing and only this
            // record changes.
            this.CampaignSettings.CurrentVersionCode = afterVersion;
            this.CampaignSettings.Save();
        }

        /// <summary>
        /// バージョンアップ
        /// </summary>
        /// <param name="newVersion">新バージョンコード</param>
        public void VersionUp(int newVersion)
        {
            // Only version 305 has an upgrade step. Every other code passes through with no
            // effect.
            if(newVersion == 305)
            {
                this.VersionUpTo305();
            }
        }
        /// <summary>
        /// This flag is not stored, so it is true only during the run that crossed version 305.
        /// </summary>
        public bool IsVersionUpTo305 { get; set; }
        public void VersionUpTo305()
        {
            IsVersionUpTo305 = true;
        }

        /// <summary>
        /// PrefsV3への移行が完了しているかどうか
        /// </summary>
        public bool IsMigratedToPrefsV3
        {
            get { return this.CampaignSettings.MigratedToPrefsV3; }
        }

        /// <summary>
        /// PrefsV3への移行が完了しているかどうかを設定する。
        /// </summary>
        /// <param name="isMigrated">移行が完了しているかどうか</param>
        public void SetMigratedToPrefsV3(bool isMigrated)
        {
            this.CampaignSettings.SetMigratedToPrefsV3(isMigrated);
        }

        /// <summary>
        /// 再開すべきタスクのレコードキー
        /// </summary>
        public string RestartingTaskRecordKey
        {
            get { return this.CampaignSettings.RestartingTaskRecordKey; }
        }

        /// <summary>
        /// 再開すべきタスクのレコードキーを設定する。
        /// </summary>
        /// <param name="taskRecordKey">タスクレコードキー</param>
        public void SetRestartingTaskRecordKey(string taskRecordKey)
        {
            // A null key is ignored and the stored key is kept. An empty string is still stored.
            if(taskRecordKey == null)
            {
                return;
            }

            this.CampaignSettings.SetRestartingTaskRecordKey(taskRecordKey);
        }

        /// <summary>
        /// 再開すべき基準線のキー
        /// </summary>
        public string RestartingRefLineKey
        {
            get { return this.CampaignSettings.RestartingRefLineKey; }
        }

        /// <summary>
        /// 再開すべき基準線のキーを設定する。
        /// </summary>
        /// <param name="refLineKey">基準線キー</param>
        public void SetRestartingRefLineKey(string refLineKey)
        {
            // As with the task key, null leaves the stored base line key unchanged.
            if(refLineKey == null)
            {
                return;
            }

            this.CampaignSettings.SetRestartingRefLineKey(refLineKey);
        }

        /// <summary>
        /// フルスクリーンを許可するかどうか
        /// </summary>
        public bool AllowFullScreen
        {
            get { return this.CampaignSettings.AllowFullScreen; }
        }

        /// <summary>
        /// フルスクリーンを許可するかどうかを設定する
        /// </summary>
        /// <param name="allow">許可するかどうか</param>
        public void SetAllowFullScreen(bool allow)
        {
            this.CampaignSettings.SetAllowFullScreen(allow);
        }

        /// <summary>
        /// 使い方カードを非表示にするかどうか
        /// </summary>
        public bool HideHowToCard
        {
            get { return this.CampaignSettings.HideHowToCard; }
        }

        /// <summary>
        /// 使い方カードを非表示にするかどうかを設定する
        /// </summary>
        /// <param name="hide">非表示にするかどうか</param>
        public void SetHideHowToCard(bool hide)
        {
            this.CampaignSettings.SetHideHowToCard(hide);
        }

        /// <summary>
        /// 各種チュートリアルカードを非表示にするかどうか
        /// </summary>
        public bool HideTutorialCard
        {
            get { return this.CampaignSettings.HideTutorialCard; }
        }

        /// <summary>
        /// 各種チュートリアルカードを非表示にするかどうかを設定する
        /// </summary>
        /// <param name="hide">非表示にするかどうか</param>
        public void SetHideTutorialCard(bool hide)
        {
            this.CampaignSettings.SetHideTutorialCard(hide);
        }

        /// <summary>
        /// アプリ評価の誘導を承認したことを通知する。
        /// </summary>
        public void OnApproveAppRating()
        {
            this.CampaignSettings.OnApproveAppRating();
            // Approval is both stored and logged as a campaign event. Refusal, below, is only
            // stored.
            this.NaviApplication.FirebaseEventLogger.SendCampaignEvent(OnApproveAppRatingEventName, true);
        }

        /// <summary>
        /// アプリ評価の誘導を拒否したことを通知する。
        /// </summary>
        public void OnRefuseAppRating()
        {
            this.CampaignSettings.OnRefuseAppRating();
        }

        /// <summary>
        /// スタンダードプラン(サブスクリプション)への誘導を承認したことを通知する。
        /// </summary>
        public void OnSubscribeStdPlan()
        {
            // Subscribing changes no stored setting and only sends an in-app purchase event.
            this.NaviApplication.FirebaseEventLogger.SendIapEvent(OnSubscribeStdPlanEventName);
        }

        /// <summary>
        /// 広告非表示アイテム購入後に経過した起動回数
        /// </summary>
        public int LaunchCountWithoutAds
        {
            get { return this.CampaignSettings.LaunchCountWithoutAds; }
        }

        /// <summary>
        /// 広告非表示アイテム購入後に起動したことを記録する
        /// </summary>
        public void OnLaunchCountWithoutAds()
        {
            this.CampaignSettings.OnLaunchCountWithoutAds();
        }

        #endregion
    }
}
