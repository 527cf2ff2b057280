/*
 * Loads the navigation settings documents from Firestore, keeps the loaded lists and the setting
 * in use for each kind, and turns metric values into display text and numbers in the unit that
 * BasicSettings selects. Each kind is loaded by reading one collection per session id at once,
 * waiting up to 15 seconds, skipping the sessions that have not finished and merging the rest into
 * one list. SetCurrentSettings then picks the current documents, using ids kept in secure storage
 * and the chosen setting group, and CreateInitialSettingIfNeed fills any kind that is still null
 * with a new document. Most public load methods raise
 * AgriBusNaviFirestoreUtility.BlockAccessToPrefs while they run and lower it when they finish;
 * SetPrefsValueForMigration also lowers it. Every unit helper reads BasicSettings.Unit, so
 * BasicSettings must be set before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Firebase.Firestore;
using System.Reflection;
using Microsoft.AppCenter.Crashes;
using Aid.AgriBusConnect;
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// One instance holds the state for every settings kind. Each loader replaces its whole list
    /// instead of merging into it, so a reload drops any document that is no longer returned.
    /// </summary>
    public class AgriBusNaviFirestoreSettings
    {
        #region enums
        public enum UnitEnum { Metric, Imperial }
        public enum HeadsetHookButtonUsageEnum { None, ToggleWorkState, TurnWorkStateOnWhilePushing, TurnWorkStateOffWhilePushing, AutoSteerOnOffLinkedWorkState, AutoSteerOnOffNotLinkedWorkState }
        public enum GeodeticSystemEnum { utm, wgs84 }
        public enum GuidanceLineColorStyleEnum { Red, RedBlue, Black, BlackWhite }
        /// <summary>AutoDrive and GMini are the modes the screen and the device name for driving with the device: Normal, the one mode in which the service links a device.</summary>
        public enum GuidanceModeEnum { Normal, DemoReplay, DemoVirtual, GMini = Normal, AutoDrive = Normal }
        #endregion
        #region Variables
        /// <summary>
        /// Fetches and uploads documents, and supplies DeviceId and CurrentSessionId, which the
        /// reference builders and the record-item filter use.
        /// </summary>
        FirestoreService FirestoreService;
        /// <summary>
        /// Each load method starts its own timer with this length, so loads running side by side in
        /// LoadAllFireSettings each get the full 15 seconds, not one shared budget.
        /// </summary>
        const int TIMEOUT_OF_SECONDS = 15;
        int VersionCode;
        public const string LocalHostReadable = "localhost";
        #endregion
        #region Private Functions
        /// <summary>
        /// Reads the auto-steer collection of every session at the same time and stores the merged
        /// result in AutoSteerSettings. A session that is not done within the time limit is
        /// reported and left out; it is not retried.
        /// </summary>
        private async Task LoadNaviAutoSteerSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviAutoSteerSettingsDocument>>> tasks = new List<Task<List<NaviAutoSteerSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                // The path is navi_settings_auto_steer/v1/sessions/{sessionId}/settings, the same
                // layout that GetSettingDocumentReference builds for a single document.
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_auto_steer").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviAutoSteerSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviAutoSteerSettingsDocument>> results = new List<List<NaviAutoSteerSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            // WhenAny never throws here. It returns after all reads end or after 15 seconds,
            // whichever comes first, and reads still running are left to finish unobserved.
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                // Any status other than RanToCompletion means the read is still running, faulted
                // or was cancelled. All three cases are handled alike: the read is reported as a
                // timeout and its documents are dropped.
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    // The report carries the session id and the current Connect and Firebase user
                    // ids. When the session or the signed-in user is missing, the text "null" is
                    // sent in place of the id.
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviAutoSteerSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviAutoSteerSettings { sessionIds[i]}");
                }
            }

            // Flattens the per-session lists into one, keeping the session order. Null entries are
            // kept for auto-steer, unlike the GNSS, correction and IMU loaders.
            List<NaviAutoSteerSettingsDocument> settings = new List<NaviAutoSteerSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {
                    settings.Add(setting);
                });
            }
            Log.Debug("____", "LoadNaviAutoSteerSettings: " + settings.Count);
            // Assigned even when empty. If every session timed out, the previous list is replaced
            // by an empty one.
            AutoSteerSettings = settings;

        }

        /// <summary>
        /// Loads the single per-device basic settings document at
        /// navi_settings_basic/v1/device/{deviceId}. Unlike the session loaders it has no timeout,
        /// so LoadAllFireSettings waits for it as long as the fetch takes.
        /// </summary>
        private async Task LoadNaviBasicSettings(string deviceId, bool fromCache = false)
        {
            string path = $"navi_settings_basic/v1/device/{deviceId}";
            BasicSettings = await FirestoreService.GetDocumentByDocumentPath<NaviBasicSettingsDocument>(path, fromCache);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Imperial shows inches; Metric and any unknown unit show "m". BasicSettings must not be
        /// null.
        /// </summary>
        public string UnitText
        {
            get
            {

                switch (BasicSettings.Unit)
                {
                    case AgriBusNaviFirestoreSettings.UnitEnum.Metric: return "m";
                    case AgriBusNaviFirestoreSettings.UnitEnum.Imperial: return ImperialSizeAndPositionUnit;
                    default: return "m";
                }
            }
        }
        /// <summary>
        /// Null until LoadNaviBasicSettings or CreateInitialSettingIfNeed sets it. Every unit
        /// helper below reads it, so they throw NullReferenceException before then.
        /// </summary>
        public NaviBasicSettingsDocument BasicSettings { get; private set; }
        /// <summary>
        /// Set by LoadAllFireSettings to the current session's document, with totals summed over
        /// all sessions, or created by CreateInitialSettingIfNeed.
        /// </summary>
        public NaviRecordItemsDocument NaviRecordItems { get; private set; }

        /// <summary>
        /// Each list holds the documents of all requested sessions together. Its loader replaces
        /// the list as a whole, and nothing in this class adds to it or removes from it.
        /// </summary>
        public List<NaviGnssCorrectionSettingsDocument> GnssCorrectionSettings { get; private set; }

        public List<NaviAutoSteerSettingsDocument> AutoSteerSettings { get; private set; }

        public List<NaviGnssSettingsDocument> GnssSettings { get; private set; }
        public List<NaviImplementSettingsDocument> ImplementSettings { get; private set; }
        public List<NaviImuSettingsDocument> ImuSettings { get; private set; }
        public List<NaviVehicleSettingsDocument> VehicleSettings { get; private set; }
        public List<NaviSettingGroupsDocument> SettingGroups { get; private set; }
        //現在、利用している設定
        public NaviGnssCorrectionSettingsDocument CurrentGnssCorrectionSetting { get; set; }
        public NaviAutoSteerSettingsDocument CurrentAutoSteerSetting { get; set; }
        public NaviGnssSettingsDocument CurrentGnssSetting { get; set; }
        public NaviImplementSettingsDocument CurrentImplementSetting { get; set; }
        public NaviImuSettingsDocument CurrentImuSetting { get; set; }
        public NaviVehicleSettingsDocument CurrentVehicleSetting { get; set; }
        public NaviSettingGroupsDocument CurrentSettingGroup { get; set; }
        //設定画面で操作の対象となっている設定
        public NaviGnssCorrectionSettingsDocument TargetGnssCorrectionSetting { get; set; }
        public NaviAutoSteerSettingsDocument TargetAutoSteerSetting { get; set; }
        public NaviGnssSettingsDocument TargetGnssSetting { get; set; }
        public NaviImplementSettingsDocument TargetImplementSetting { get; set; }
        public NaviImuSettingsDocument TargetImuSetting { get; set; }
        public NaviVehicleSettingsDocument TargetVehicleSetting { get; set; }
        /// <summary>
        /// The NTRIP login of the current correction setting: user name, password (kept encrypted
        /// as the correction setting keeps it) and mount point (its path).
        /// </summary>
        public NtripSetting CurrentNtripSetting => new NtripSetting(CurrentGnssCorrectionSetting);

        /// <summary>
        /// A write-only view over one correction document. Each setter writes straight into the
        /// wrapped document, so a wrapper from CurrentNtripSetting changes
        /// CurrentGnssCorrectionSetting itself. If that setting is null, any setter throws
        /// NullReferenceException.
        /// </summary>
        public class NtripSetting
        {
            private readonly NaviGnssCorrectionSettingsDocument Setting;

            public NtripSetting(NaviGnssCorrectionSettingsDocument setting)
            {
                Setting = setting;
            }

            public string ID { set => Setting.UserName = value; }
            /// <summary>
            /// A null or empty password is stored as an empty string and is never passed to the
            /// encryption.
            /// </summary>
            public string Pass { set => Setting.NtripPassword = string.IsNullOrEmpty(value) ? "" : AidCryptoUtility.Encrypt(value); }
            public string MountPoint { set => Setting.Path = value; }
        }

        /// <summary>
        /// Starts as Normal, which also has the value of GMini and AutoDrive. It changes only
        /// through SetGuidanceMode.
        /// </summary>
        public GuidanceModeEnum CurrentGuidanceMode { get; private set; }
        /// <summary>
        /// Starts false and changes only through SetCoachMode.
        /// </summary>
        public bool StartCoachMode { get; private set; } = false;
        #endregion

        //Constructor
        public AgriBusNaviFirestoreSettings(FirestoreService firestoreService, int versionCode)
        {
            // Nothing is loaded here: BasicSettings and every list stay null until one of the load
            // methods runs.
            FirestoreService = firestoreService;
            CurrentGuidanceMode = GuidanceModeEnum.Normal;
            VersionCode = versionCode;
        }
        /// <summary>
        /// Loads every settings kind and the record items for the given sessions. The loaders are
        /// started first and run while the record items are fetched and summed. The method returns
        /// only after all of them finish, with the prefs block flag held for the whole time.
        /// </summary>
        public async Task LoadAllFireSettings(List<string> sessionIds, bool fromCache = false)
        {
            // Measures the whole load; the elapsed milliseconds are written to the console at the
            // end.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // Raised before the token refresh, and lowered only after every loader has finished.
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            //Firebaseトークンをupdate
            await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
            List<Task> tasks = new List<Task>();

            //recordItemsとNaviGnssCollection以外のタスクを先に登録して完了する
            tasks.Add(LoadNaviBasicSettings(AgriBusNaviApplication.Instance.AndroidID, fromCache));
            // These loaders start now and are not awaited until the record items are handled. Each
            // sets its own list property when it ends.
            tasks.Add(LoadNaviGnssCorrectionSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviAutoSteerSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviGnssSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviImplementSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviImuSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviVehicleSettings(sessionIds, fromCache));
            tasks.Add(LoadNaviSettingGroups(sessionIds, fromCache));
            // This timer covers only the first record-items fetch below.
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            // Started after the loaders, so it runs alongside them.
            Task<List<NaviRecordItemsDocument>> loadNaviRecordTask = FirestoreService.LoadNaviRecordItems(sessionIds, fromCache);
            // On timeout only a report is made; the fetch is not cancelled and may still complete
            // later unobserved.
            if (await Task.WhenAny(loadNaviRecordTask, timeoutTask) == timeoutTask)
            {
                Crashes.TrackError(
                  new TimeoutException("LoadNaviRecordItems"));
                Log.Debug("____", "[Timed Out] LoadNaviRecordItems");
            }
            List<NaviRecordItemsDocument> NaviRecordItemsList = new List<NaviRecordItemsDocument>();
            // A fetch that timed out, faulted or was cancelled is replaced by a second fetch from
            // cache. The second fetch has no timeout and is awaited directly, so its exception, if
            // any, escapes this method.
            if (loadNaviRecordTask.Status == TaskStatus.RanToCompletion)
            {
                NaviRecordItemsList = loadNaviRecordTask.Result;
            }
            else
            {
                NaviRecordItemsList = await FirestoreService.LoadNaviRecordItems(sessionIds, true);
            }
            // Picks the record document of FirestoreService.CurrentSessionId. If no session
            // matches, NaviRecordItems keeps its previous value, which may be null.
            IEnumerable<NaviRecordItemsDocument> naviRecordResults = NaviRecordItemsList?.Where((item) =>
            {
                return item.SessionId == FirestoreService.CurrentSessionId;
            });
            if (naviRecordResults != null && naviRecordResults.Count() > 0)
            {
                // The chosen document is also an element of NaviRecordItemsList. Its own totals
                // are therefore part of the sums below before they overwrite them.
                NaviRecordItems = naviRecordResults.First();
                // Documents whose value is NaN are left out of that total only. For example,
                // sessions with TotalDistance 120 and NaN give 120, not NaN.
                IEnumerable<NaviRecordItemsDocument> naviRecordItems = NaviRecordItemsList.Where((item) => { return !double.IsNaN(item.TotalDistance); });
                IEnumerable<NaviRecordItemsDocument> naviRecordItems2 = NaviRecordItemsList.Where((item) => { return !double.IsNaN(item.TotalWorkedArea); });
                IEnumerable<NaviRecordItemsDocument> naviRecordItems3 = NaviRecordItemsList.Where((item) => { return !double.IsNaN(item.TotalOverlappedArea); });
                // Where never returns null, so each total is the plain sum and is 0 when every
                // value is NaN.
                NaviRecordItems.TotalDistance = (naviRecordItems != null) ? naviRecordItems.Sum((item) => { return item.TotalDistance; }) : 0.0;
                NaviRecordItems.TotalWorkedArea = (naviRecordItems2 != null) ? naviRecordItems2.Sum((item) => { return item.TotalWorkedArea; }) : 0.0;
                NaviRecordItems.TotalOverlappedArea = (naviRecordItems3 != null) ? naviRecordItems3.Sum((item) => { return item.TotalOverlappedArea; }) : 0.0;
            }

            // Waits for the settings loaders started above. Six of them are bounded by their own
            // 15-second timers; the basic settings load has no timeout.
            await Task.WhenAll(tasks);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;

            sw.Stop();
            Console.WriteLine($"____LoadAllFireSettingsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }
        /// <summary>
        /// Gives every kind that is still null a new document so that later code can read it. A
        /// kind already set, for example by SetCurrentSettings, is left unchanged. The sessionIds
        /// and fromCache arguments are not read.
        /// </summary>
        public void CreateInitialSettingIfNeed(List<string> sessionIds, bool fromCache = false)
        {
            if (BasicSettings == null)
            {
                BasicSettings = new NaviBasicSettingsDocument();
                var basicPrefs = BasicSettings.Prefs;
                // Same pattern for every kind: if the new document's Prefs lacks the kind's marker
                // key, Init runs; if the key is present, the new document is uploaded through
                // FirestoreService instead.
                if (!basicPrefs.Contains("unit"))
                {
                    BasicSettings.Init();
                }
                else
                {
                    BasicSettings.UploadToFireStore(FirestoreService);
                }
            }
            // The marker key for record items is total_worked_area.
            if (NaviRecordItems == null)
            {
                NaviRecordItems = new NaviRecordItemsDocument();
                var naviRecorderPrefs = NaviRecordItems.Prefs;
                if (!naviRecorderPrefs.Contains("total_worked_area"))
                {
                    NaviRecordItems.Init();
                }
                else
                {
                    NaviRecordItems.UploadToFireStore(FirestoreService);
                }
            }
            // The marker key for auto-steer is auto_drive_module_version.
            if (CurrentAutoSteerSetting == null)
            {
                CurrentAutoSteerSetting = new NaviAutoSteerSettingsDocument();
                var autoSteerPrefs = CurrentAutoSteerSetting.Prefs;
                if (!autoSteerPrefs.Contains("auto_drive_module_version"))
                {
                    CurrentAutoSteerSetting.Init();
                }
                else
                {
                    CurrentAutoSteerSetting.UploadToFireStore(FirestoreService);
                }
            }
            if (CurrentImplementSetting == null)
            {
                CurrentImplementSetting = new NaviImplementSettingsDocument();
                // The section width list is loaded before Prefs is checked, so both Init and the
                // upload see it.
                CurrentImplementSetting.LoadSectionWidthList();
                var implementPrefs = CurrentImplementSetting.Prefs;
                if (!implementPrefs.Contains("guidance_interval"))
                {
                    CurrentImplementSetting.Init();
                }
                else
                {
                    CurrentImplementSetting.UploadToFireStore(FirestoreService);
                }
            }
            if (CurrentVehicleSetting == null)
            {
                CurrentVehicleSetting = new NaviVehicleSettingsDocument();
                // Only the default branch exists, so every vehicle type follows the same path,
                // with gnss_antenna_position_x as the marker key.
                switch (CurrentVehicleSetting.VehicleType)
                {
                    default:
                        var brandedVehiclePrefs = CurrentVehicleSetting.Prefs;
                        if (!brandedVehiclePrefs.Contains("gnss_antenna_position_x"))
                        {
                            CurrentVehicleSetting.Init();
                        }
                        else
                        {
                            CurrentVehicleSetting.UploadToFireStore(FirestoreService);
                        }
                        break;
                }
            }


            // The marker key for GNSS is gnss_source.
            if (CurrentGnssSetting == null)
            {
                CurrentGnssSetting = new NaviGnssSettingsDocument();
                var gnssPrefs = CurrentGnssSetting.Prefs;
                if (!gnssPrefs.Contains("gnss_source"))
                {
                    CurrentGnssSetting.Init();
                }
                else
                {
                    CurrentGnssSetting.UploadToFireStore(FirestoreService);
                }
            }
            // The marker key for correction settings is data_source.
            if (CurrentGnssCorrectionSetting == null)
            {
                CurrentGnssCorrectionSetting = new NaviGnssCorrectionSettingsDocument();
                var gnssCorrectionPrefs = CurrentGnssCorrectionSetting.Prefs;
                if (!gnssCorrectionPrefs.Contains("data_source"))
                {
                    CurrentGnssCorrectionSetting.Init();
                }
                else
                {
                    CurrentGnssCorrectionSetting.UploadToFireStore(FirestoreService);
                }
            }
            // The marker key for IMU settings is imu_source.
            if (CurrentImuSetting == null)
            {
                CurrentImuSetting = new NaviImuSettingsDocument();
                var imuPrefs = CurrentImuSetting.Prefs;
                if (!imuPrefs.Contains("imu_source"))
                {
                    CurrentImuSetting.Init();
                }
                else
                {
                    CurrentImuSetting.UploadToFireStore(FirestoreService);
                }

            }
            return;
        }
        /// <summary>
        /// Reloads only vehicle settings, with the prefs block flag held during the load. The
        /// implement, auto-steer, correction, GNSS and IMU wrappers below follow the same pattern.
        /// </summary>
        public async Task LoadVehicleSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviVehicleSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
        }
        public async Task LoadImplementSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviImplementSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
        }

        public async Task LoadAutoSteerSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviAutoSteerSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
        }

        /// <summary>
        /// Always returns true once the load ends. Timeouts show up only as missing documents in
        /// the list, not in the result.
        /// </summary>
        public async Task<bool> LoadGnssCorrectionSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviGnssCorrectionSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
            return true;
        }

        public async Task<bool> LoadGnssSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviGnssSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
            return true;
        }

        public async Task<bool> LoadImuSettings(List<string> sessionIds, bool fromCache = false)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = true;
            await LoadNaviImuSettings(sessionIds, fromCache);
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
            return true;
        }

        /// <summary>
        /// Unlike the other single-kind loaders, it does not touch the prefs block flag.
        /// </summary>
        public async Task<bool> LoadSettingGroups(List<string> sessionIds, bool fromCache = false)
        {
            await LoadNaviSettingGroups(sessionIds, fromCache);
            return true;
        }
        /// <summary>
        /// Calls Init on all eight documents in the order listed. Any of them being null throws
        /// NullReferenceException, so CreateInitialSettingIfNeed or SetCurrentSettings must have
        /// filled them first. CurrentSettingGroup is not reset.
        /// </summary>
        public void ResetInitSettings()
        {
            BasicSettings.Init();
            NaviRecordItems.Init();
            CurrentGnssSetting.Init();
            CurrentGnssCorrectionSetting.Init();
            CurrentImuSetting.Init();
            CurrentAutoSteerSetting.Init();
            CurrentImplementSetting.Init();
            CurrentVehicleSetting.Init();
        }
        /// <summary>
        /// Picks the current document of each kind from the loaded lists. Auto-steer, implement,
        /// vehicle and setting group are found by ids kept in secure storage. Correction, GNSS and
        /// IMU are found only through the chosen setting group's ids. A kind without a match keeps
        /// its previous current document.
        /// </summary>
        public async Task SetCurrentSettings()
        {
            //tasks保存した情報を現在の設定に利用
            //基本設定
            if (BasicSettings != null)
            {
                // Assigning each property to itself runs its setter with the value just loaded.
                BasicSettings.Unit = BasicSettings.Unit;
                BasicSettings.HeadsetHookButtonUsage = BasicSettings.HeadsetHookButtonUsage;
                BasicSettings.DefaultRefLineType = BasicSettings.DefaultRefLineType;
                BasicSettings.GuidanceLineColorStyle = BasicSettings.GuidanceLineColorStyle;
                BasicSettings.GeodeticSystem = BasicSettings.GeodeticSystem;
                BasicSettings.StraightAheadMarkerType = BasicSettings.StraightAheadMarkerType;
                // AllowFullScreen is always taken from the campaign controller, never from the
                // loaded document.
                BasicSettings.AllowFullScreen = AgriBusNaviApplication.Instance.CampaignController.AllowFullScreen;
                // The reflection pass repeats the same self-assignment for every
                // JsonProperty-marked property, including those not listed above.
                SetPrefsValueForMigration(BasicSettings);
            }
            if (NaviRecordItems != null)
            {
                SetPrefsValueForMigration(NaviRecordItems);
            }
            IEnumerable<NaviAutoSteerSettingsDocument> autoSteerSearchResults = null;
            IEnumerable<NaviImplementSettingsDocument> implementSearchResults = null;
            IEnumerable<NaviVehicleSettingsDocument> vehicleSearchResults = null;
            IEnumerable<NaviSettingGroupsDocument> settingGroupSearchResults = null;
            // The id saved in secure storage under the auto-steer key selects the document.
            string currentAutoSteerSettingDocumentId = await SecureStorageUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentAutoSteerSettingDocumentId);
            // Where is deferred and the lambda captures the id variable. Count and First enumerate
            // the list again, each time reading the variable's value at that moment.
            autoSteerSearchResults = AutoSteerSettings?.Where((setting) =>
            {
                return setting.Id == currentAutoSteerSettingDocumentId;
            });
            // When no document has the saved id, or the list is null, CurrentAutoSteerSetting is
            // left as it was.
            if (autoSteerSearchResults != null && autoSteerSearchResults.Count() > 0)
            {
                CurrentAutoSteerSetting = autoSteerSearchResults.First();
                CurrentAutoSteerSetting.AutoDriveModuleVersion = CurrentAutoSteerSetting.AutoDriveModuleVersion;
                CurrentAutoSteerSetting.AutoDriveType = CurrentAutoSteerSetting.AutoDriveType;
                CurrentAutoSteerSetting.ControlType = CurrentAutoSteerSetting.ControlType;
                CurrentAutoSteerSetting.RefPointType = CurrentAutoSteerSetting.RefPointType;
                CurrentAutoSteerSetting.SteeringSystem = CurrentAutoSteerSetting.SteeringSystem;
                CurrentAutoSteerSetting.HxgnMotorGain = CurrentAutoSteerSetting.HxgnMotorGain;
                CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking = CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking;
                CurrentAutoSteerSetting.RearPtoModeCommandOnWorking = CurrentAutoSteerSetting.RearPtoModeCommandOnWorking;
                CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking = CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking;
                CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving = CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving;
                CurrentAutoSteerSetting.RearPtoModeCommandOnMoving = CurrentAutoSteerSetting.RearPtoModeCommandOnMoving;
                CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving = CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving;
                // FirestoreSavedName receives the loaded Name, the same as for every other kind
                // chosen here.
                CurrentAutoSteerSetting.FirestoreSavedName = CurrentAutoSteerSetting.Name;
                SetPrefsValueForMigration(CurrentAutoSteerSetting);
            }

            String currentImplementSettingDocumentId = await SecureStorageUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentImplementSettingDocumentId);
            implementSearchResults = ImplementSettings?.Where((setting) =>
            {
                return setting.Id == currentImplementSettingDocumentId;
            });
            if (implementSearchResults != null && implementSearchResults.Count() > 0)
            {
                CurrentImplementSetting = implementSearchResults.First();
                // The center position and the section width list are passed through their setter
                // methods, not by self-assignment.
                CurrentImplementSetting.SetImplementCenterPosition(CurrentImplementSetting.ImplementCenterPosition);
                CurrentImplementSetting.SetSectionWidthListToPrefs();
                CurrentImplementSetting.FirestoreSavedName = CurrentImplementSetting.Name;
                SetPrefsValueForMigration(CurrentImplementSetting);
            }
            // The same local variable now holds the vehicle document id. The implement results
            // were already enumerated above, so the captured lambda no longer matters for them.
            currentImplementSettingDocumentId = await SecureStorageUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentVehicleSettingDocumentId);
            vehicleSearchResults = VehicleSettings?.Where((setting) =>
            {
                return setting.Id == currentImplementSettingDocumentId;
            });
            if (vehicleSearchResults != null && vehicleSearchResults.Count() > 0)
            {
                CurrentVehicleSetting = vehicleSearchResults.First();
                // The antenna and rear-hitch positions are passed through their setter methods.
                CurrentVehicleSetting.SetGnssAntennaPosition(CurrentVehicleSetting.GnssAntennaPosition);
                CurrentVehicleSetting.SetRearHitchRefPosition(CurrentVehicleSetting.RearHitchRefPosition);
                CurrentVehicleSetting.FirestoreSavedName = CurrentVehicleSetting.Name;
                SetPrefsValueForMigration(CurrentVehicleSetting);
            }



            // The variable is reused once more, this time for the setting group id, and the
            // vehicle results were already consumed above.
            currentImplementSettingDocumentId = await SecureStorageUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentSettingGroupDocumtnId);
            settingGroupSearchResults = SettingGroups?.Where((setting) =>
            {
                return setting.Id == currentImplementSettingDocumentId;
            });
            //設定グループ適用
            if (settingGroupSearchResults != null && settingGroupSearchResults.Count() > 0)
            {
                CurrentSettingGroup = settingGroupSearchResults.First();
                // The group stores the ids of its correction, GNSS and IMU documents. Each one is
                // looked up in its own loaded list.
                var currentGnssCorrectionSettingDocumentId = CurrentSettingGroup.GnssCorrectionSettingId;
                var gnssCorrectionSearchResults = GnssCorrectionSettings?.Where((setting) =>
                {
                    return setting.Id == currentGnssCorrectionSettingDocumentId;
                });
                if (gnssCorrectionSearchResults != null && gnssCorrectionSearchResults.Count() > 0)
                {
                    CurrentGnssCorrectionSetting = gnssCorrectionSearchResults.First();
                    CurrentGnssCorrectionSetting.DataSource = CurrentGnssCorrectionSetting.DataSource;
                    CurrentGnssCorrectionSetting.FirestoreSavedName = CurrentGnssCorrectionSetting.Name;
                    SetPrefsValueForMigration(CurrentGnssCorrectionSetting);
                }
                var currentGnssSettingDocumentId = CurrentSettingGroup.GnssSettingId;
                var gnssSearchResults = GnssSettings?.Where((setting) =>
                {
                    return setting.Id == currentGnssSettingDocumentId;
                });
                if (gnssSearchResults != null && gnssSearchResults.Count() > 0)
                {
                    CurrentGnssSetting = gnssSearchResults.First();
                    CurrentGnssSetting.GnssSource = CurrentGnssSetting.GnssSource;
                    CurrentGnssSetting.FirestoreSavedName = CurrentGnssSetting.Name;
                    SetPrefsValueForMigration(CurrentGnssSetting);
                }
                // IMU is chosen only when a group is found. If the group is found but the id is
                // not, the previous CurrentImuSetting stays.
                var currentImuSettingDocumentId = CurrentSettingGroup.ImuSettingId;
                var imuSearchResults = ImuSettings?.Where((setting) =>
                {
                    return setting.Id == currentImuSettingDocumentId;
                });
                if (imuSearchResults != null && imuSearchResults.Count() > 0)
                {
                    CurrentImuSetting = imuSearchResults.First();
                    CurrentImuSetting.ImuSource = CurrentImuSetting.ImuSource;
                    CurrentImuSetting.MountingFace = CurrentImuSetting.MountingFace;
                    CurrentImuSetting.DeviceFace = CurrentImuSetting.DeviceFace;
                    // Mounting attitude and gyro drift go through their setter methods; the other
                    // IMU values are self-assigned.
                    CurrentImuSetting.SetMountingAttitude(CurrentImuSetting.MountingAttitude);
                    CurrentImuSetting.SetGyroDrift(CurrentImuSetting.GyroDrift);
                    CurrentImuSetting.FirestoreSavedName = CurrentImuSetting.Name;
                    SetPrefsValueForMigration(CurrentImuSetting);
                }

            }

        }

        /// <summary>
        /// Writes every current setting to the preferences that the documents read their values from.
        /// </summary>
        public void SaveSettingsToPreference()
        {
            // Seven documents are listed. NaviRecordItems and CurrentSettingGroup are not among
            // them, and null entries are skipped.
            foreach (FirestoreDocumentBase setting in new FirestoreDocumentBase[] { BasicSettings, CurrentGnssCorrectionSetting, CurrentAutoSteerSetting, CurrentGnssSetting, CurrentImplementSetting, CurrentImuSetting, CurrentVehicleSetting })
            {
                if (setting != null)
                {
                    SetPrefsValueForMigration(setting);
                }
            }
        }

        /// <summary>
        /// Uses reflection to read every public property marked with JsonProperty and write the
        /// same value back, which runs each setter. It lowers the prefs block flag first, so a call
        /// made while a load holds the flag also clears it.
        /// </summary>
        public void SetPrefsValueForMigration(FirestoreDocumentBase currentSetting)
        {
            AgriBusNaviFirestoreUtility.BlockAccessToPrefs = false;
            PropertyInfo[] properties = currentSetting.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if (property.GetCustomAttribute<JsonPropertyAttribute>() != null)
                {
                    var value = property.GetValue(currentSetting);
                    property.SetValue(currentSetting, value);
                }
            }
            return;
        }

        /// <summary>
        /// Returns the first group whose GNSS setting id equals the key. Failing that, it returns
        /// the first whose correction setting id does, then the first whose IMU setting id does,
        /// and null if none match. For example, if one group has the key as its IMU id and another
        /// as its GNSS id, the GNSS match wins. SettingGroups must be loaded, because Where throws
        /// on null.
        /// </summary>
        public NaviSettingGroupsDocument GetSettingGroupByDocumentId(string key)
        {
            var gnssSearchResultGroups = SettingGroups.Where((setting) =>
            {
                return setting.GnssSettingId == key;
            });
            if (gnssSearchResultGroups.Count() == 0)
            {
                var gnssCorrectionSearchResults = SettingGroups.Where((setting) =>
                {
                    return setting.GnssCorrectionSettingId == key;
                });
                if (gnssCorrectionSearchResults.Count() == 0)
                {
                    var imuSearchResults = SettingGroups.Where((setting) =>
                    {
                        return setting.ImuSettingId == key;
                    });
                    if (imuSearchResults.Count() == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return imuSearchResults.First();
                    }
                }
                else
                {
                    return gnssCorrectionSearchResults.First();
                }
            }
            else
            {
                return gnssSearchResultGroups.First();
            }

        }

        /// <summary>
        /// Builds {rootCollectionKey}/{documentVersion}/sessions/{sessionId}/settings/{documentId}.
        /// For example, ("s1", "navi_settings_gnss", "d1") gives
        /// navi_settings_gnss/v1/sessions/s1/settings/d1, the path the loaders read from.
        /// </summary>
        public DocumentReference GetSettingDocumentReference(string sessionId, string rootCollectionKey, string documentId, string documentVersion = "v1")
        {
            return FirebaseFirestore.Instance.Collection(rootCollectionKey)
                                              .Document(documentVersion)
                                              .Collection("sessions")
                                              .Document(sessionId)
                                              .Collection("settings")
                                              .Document(documentId);
        }
        /// <summary>
        /// Builds the device-level path navi_settings_basic/{version}/device/{DeviceId}.
        /// LoadAllFireSettings reads the same layout using the Android id.
        /// </summary>
        public DocumentReference GetBasicSettingDocumentReference(string documentVersion = "v1")
        {
            return FirebaseFirestore.Instance.Collection("navi_settings_basic")
                                              .Document(documentVersion)
                                              .Collection("device")
                                              .Document(FirestoreService.DeviceId);
        }
        /// <summary>
        /// Setting groups live in a "groups" subcollection, not "settings", matching
        /// LoadNaviSettingGroups.
        /// </summary>
        public DocumentReference GetSettingGroupDocumentReference(string sessionId, string documentId, string documentVersion = "v1")
        {
            return FirebaseFirestore.Instance.Collection("navi_settings_group")
                                              .Document(documentVersion)
                                              .Collection("sessions")
                                              .Document(sessionId)
                                              .Collection("groups")
                                              .Document(documentId);
        }
        /// <summary>
        /// Points at the per-session document itself; there is no subcollection.
        /// </summary>
        public DocumentReference GetNaviRecordItemDocumentReference(string sessionId, string documentVersion = "v1")
        {
            return FirebaseFirestore.Instance.Collection("navi_record_items")
                                              .Document(documentVersion)
                                              .Collection("sessions")
                                              .Document(sessionId);
        }

        public void SetGuidanceMode(GuidanceModeEnum guidanceMode)
        {
            CurrentGuidanceMode = guidanceMode;
        }

        public void SetCoachMode(bool isCoachMode)
        {
            StartCoachMode = isCoachMode;
        }

        /// <summary>
        /// Works like the auto-steer loader for the navi_settings_gnss collection, but drops null
        /// entries while merging.
        /// </summary>
        private async Task LoadNaviGnssSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviGnssSettingsDocument>>> tasks = new List<Task<List<NaviGnssSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_gnss").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviGnssSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviGnssSettingsDocument>> results = new List<List<NaviGnssSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviGnssSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviGnssSettings { sessionIds[i]}");
                }
            }

            List<NaviGnssSettingsDocument> settings = new List<NaviGnssSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {

                    // Null documents returned for a session are skipped, so GnssSettings holds no
                    // null entries.
                    if (setting != null)
                    {
                        settings.Add(setting);
                    }
                });
            }
            Log.Debug("____", "LoadNaviGnssSettings: " + settings.Count);
            GnssSettings = settings;

        }
        /// <summary>
        /// Works like the GNSS loader for navi_settings_gnss_correction, dropping null entries.
        /// </summary>
        private async Task LoadNaviGnssCorrectionSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviGnssCorrectionSettingsDocument>>> tasks = new List<Task<List<NaviGnssCorrectionSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_gnss_correction").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviGnssCorrectionSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviGnssCorrectionSettingsDocument>> results = new List<List<NaviGnssCorrectionSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviGnssCorrectionSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviGnssCorrectionSettings { sessionIds[i]}");
                }
            }
            List<NaviGnssCorrectionSettingsDocument> settings = new List<NaviGnssCorrectionSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {

                    if (setting != null)
                    {
                        settings.Add(setting);
                    }
                });
            }
            Log.Debug("____", "LoadNaviGnssCorrectionSettings　:" + settings.Count);
            GnssCorrectionSettings = settings;
        }

        /// <summary>
        /// Works like the auto-steer loader for navi_settings_implement, keeping null entries as
        /// returned.
        /// </summary>
        private async Task LoadNaviImplementSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviImplementSettingsDocument>>> tasks = new List<Task<List<NaviImplementSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_implement").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviImplementSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviImplementSettingsDocument>> results = new List<List<NaviImplementSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviImplementSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviImplementSettings { sessionIds[i]}");
                }
            }

            List<NaviImplementSettingsDocument> settings = new List<NaviImplementSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {
                    settings.Add(setting);
                });
            }
            Log.Debug("____", "LoadNaviImplementSettings: " + settings.Count);
            ImplementSettings = settings;
        }
        /// <summary>
        /// Works like the GNSS loader for navi_settings_imu, dropping null entries.
        /// </summary>
        private async Task LoadNaviImuSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviImuSettingsDocument>>> tasks = new List<Task<List<NaviImuSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_imu").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviImuSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviImuSettingsDocument>> results = new List<List<NaviImuSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviImuSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviImuSettings { sessionIds[i]}");
                }
            }

            List<NaviImuSettingsDocument> settings = new List<NaviImuSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {

                    if (setting != null)
                    {
                        settings.Add(setting);
                    }
                });
            }
            Log.Debug("____", "LoadNaviImuSettings: " + settings.Count);
            ImuSettings = settings;
        }
        /// <summary>
        /// Reads navi_settings_group/v1/sessions/{id}/groups for each session and keeps null
        /// entries. It is called both by LoadAllFireSettings and by LoadSettingGroups.
        /// </summary>
        private async Task LoadNaviSettingGroups(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviSettingGroupsDocument>>> tasks = new List<Task<List<NaviSettingGroupsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_group").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("groups");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviSettingGroupsDocument>(collectionReference, fromCache));
            }

            List<List<NaviSettingGroupsDocument>> results = new List<List<NaviSettingGroupsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviSettingGroups"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviSettingGroups { sessionIds[i]}");
                }
            }

            List<NaviSettingGroupsDocument> settings = new List<NaviSettingGroupsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {
                    settings.Add(setting);
                });
            }
            Log.Debug("____", "LoadNaviSettingGroups: " + settings.Count);
            SettingGroups = settings;
        }

        #region 走行速度
        /// <summary>
        /// Converts a speed in metres per second to display text in the chosen unit. A null speed
        /// gives "-.-", and an unknown unit gives an empty string.
        /// </summary>
        public string GetSpeedTextFrom(float? meterPerSecond)
        {
            //設定から
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    if (meterPerSecond != null)
                    {
                        // 3.6 turns m/s into km/h. For example, 2.57 m/s is 9.252 km/h, which
                        // shows as "9.2".
                        var kmPerHour = (float)meterPerSecond * 3.6f;
                        Math.Floor(kmPerHour);
                        // Shown with one decimal, cut rather than rounded, as the speed panel reads it.
                        return $"{Math.Floor(kmPerHour * 10) / 10:0.0}";
                    }
                    // A null speed reaches this return and shows the placeholder.
                    return $"{InvalidSpeed}";
                case UnitEnum.Imperial:
                    if (meterPerSecond != null)
                    {
                        // Multiplies by 3600 seconds over 1609.344 metres per mile. For example,
                        // 10 m/s is about 22.37 mph.
                        var mpHour = (float)meterPerSecond * (3600f / 1609.344f);
                        Math.Floor(mpHour);
                        // The mile value is printed with the float's default formatting, with no
                        // fixed number of decimals.
                        return $"{mpHour}";
                    }
                    return $"{InvalidSpeed}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// km/h for Metric, mph for Imperial, and empty for any other unit.
        /// </summary>
        public string SpeedUnit
        {
            get
            {
                switch (BasicSettings.Unit)
                {
                    case UnitEnum.Metric:
                        return MetricSpeedUnit;
                    case UnitEnum.Imperial:
                        return ImperialSpeedUnit;
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion

        #region 高度
        /// <summary>
        /// Returns HTML markup with a "高度" label and an enlarged value. Example: 100 m shows as
        /// 100.0 m, or 328.1 ft using 3.2808 ft per metre. A null
        /// altitude shows "-.-".
        /// </summary>
        public string GetAltitudeTextFrom(float? altitude)
        {
            //設定から
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    if (altitude != null)
                    {
                        var altitudeValue = (float)altitude;
                        return $"<strong>高度 <big><big><big><big>{altitudeValue:0.0}</big></big></big></big> {MetricSizeAndPositionUnit}</strong>";
                    }
                    // The format specifier has no effect on a string, so the placeholder prints as
                    // "-.-".
                    return $"<strong>高度 <big><big><big><big>{InvalidSpeed:0.0}</big></big></big></big> {MetricSizeAndPositionUnit}</strong>";
                case UnitEnum.Imperial:
                    if (altitude != null)
                    {
                        var altitudeValue = (float)altitude * 3.2808f;
                        return $"<strong>高度 <big><big><big><big>{altitudeValue:0.0}</big></big></big></big> {ImperialWidthAndIntervalUnit}</strong>";
                    }
                    return $"<strong>高度 <big><big><big><big>{InvalidSpeed}</big></big></big></big> {ImperialWidthAndIntervalUnit}</strong>";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region 距離
        /// <summary>
        /// Picks the unit label for a metre distance. Metric switches from m to km at 1000 m, using
        /// the absolute value. Imperial switches from yd to mi at 0.1 mile, about 160.9 m.
        /// </summary>
        public string GetDistanceUnitText(double distanceAsMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    if (Math.Abs(distanceAsMeter) < 1000)
                    {
                        return "m";
                    }
                    return "km";
                case UnitEnum.Imperial:
                    // The divisors are metres per yard and metres per mile, in single-precision
                    // form.
                    var distanceAsYard = distanceAsMeter / 0.9143999814987183;
                    var distanceAsMile = distanceAsMeter / 1609.343994140625;
                    // For example, 100 m is about 0.062 mi, so "yd" is chosen; 500 m is about 0.31
                    // mi, so "mi" is chosen.
                    if (distanceAsMile < 0.1)
                    {
                        return $"yd";
                    }
                    return $"mi";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns only the number matching the unit from GetDistanceUnitText. For example, 850 m
        /// gives "850", 2345 m gives "2.3" (km), and 100 m in Imperial gives "109" (yards).
        /// </summary>
        public string GetDistanceValueTextFrom(double distanceAsMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    if (distanceAsMeter < 1000)
                    {
                        return $"{distanceAsMeter:0}";
                    }
                    return $"{distanceAsMeter / 1000.0:0.0}";
                case UnitEnum.Imperial:
                    var distanceAsYard = distanceAsMeter / 0.9143999814987183;
                    var distanceAsMile = distanceAsMeter / 1609.343994140625;
                    if (distanceAsMile < 0.1)
                    {
                        return $"{distanceAsYard:0}";
                    }
                    return $"{distanceAsMile:0.0}";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Gives the same numbers as GetDistanceValueTextFrom with the unit appended. For example,
        /// 500 m in Imperial gives "0.3 mi".
        /// </summary>
        public string GetDistanceTextFrom(double distanceAsMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    if (distanceAsMeter < 1000)
                    {
                        return $"{distanceAsMeter:0} m";
                    }
                    return $"{distanceAsMeter / 1000.0:0.0} km";
                case UnitEnum.Imperial:
                    var distanceAsYard = distanceAsMeter / 0.9143999814987183;
                    var distanceAsMile = distanceAsMeter / 1609.343994140625;
                    if (distanceAsMile < 0.1)
                    {
                        return $"{distanceAsYard:0} yd";
                    }
                    return $"{distanceAsMile:0.0} mi";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region 面積
        /// <summary>
        /// ha for Metric, ac for Imperial, and empty for any other unit.
        /// </summary>
        public string AreaUnitText
        {
            get
            {
                switch (BasicSettings.Unit)
                {
                    case UnitEnum.Metric:
                        return "ha";
                    case UnitEnum.Imperial:
                        return "ac";
                    default:
                        return string.Empty;
                }
            }
        }
        /// <summary>
        /// Converts square metres to display text without a unit.
        /// </summary>
        public string GetAreaValueTextFrom(double areaAsSqMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    // 10 000 m² make a hectare, shown with two decimals. For example, 12 345 m²
                    // gives "1.23".
                    return $"{areaAsSqMeter / 10000:0.00}";
                case UnitEnum.Imperial:
                    // The area is first rounded to one decimal of an acre. For example, 10 000 m²
                    // is about 2.47 ac and gives "2.5".
                    var acre = Math.Round(areaAsSqMeter / 4046.8564453125, 1);
                    return $"{acre:0.0}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the same numbers as GetAreaValueTextFrom with " ha" or " ac" appended.
        /// </summary>
        public string GetAreaTextFrom(double areaAsSqMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    return $"{areaAsSqMeter / 10000:0.00} ha";
                case UnitEnum.Imperial:
                    var acre = Math.Round(areaAsSqMeter / 4046.8564453125, 1);
                    return $"{acre:0.0} ac";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns the number rather than text. Metric is not rounded, while Imperial is rounded to
        /// one decimal of an acre.
        /// </summary>
        public double GetAreaValueFrom(double areaAsSqMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    return areaAsSqMeter / 10000;
                // Here an unknown unit falls through to the acre branch, while most helpers treat
                // it as Metric or return empty.
                default:
                case UnitEnum.Imperial:
                    var acre = Math.Round(areaAsSqMeter / 4046.8564453125, 1);
                    return acre;
            }
        }

        #endregion
        #region 誤差
        /// <summary>
        /// Converts a track error in metres to centimetres (Metric or unknown) or inches. For
        /// example, 0.05 m gives 5, and 0.0254 m gives 1 in Imperial.
        /// </summary>
        public float GetTrackErrorFrom(float errorAsMeter)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return errorAsMeter / 0.01f;
                case UnitEnum.Imperial:
                    return errorAsMeter / 0.0254f;
            }
        }
        #endregion

        #region 作業幅・ガイダンス間隔
        /// <summary>
        /// Gives a width or interval in display units: metres to two decimals, or feet to three
        /// decimals. For example, 3 m gives 3.0 or 9.843 ft.
        /// </summary>
        public double GetWidthAndIntervalFrom(double asMeter)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return Math.Round(asMeter, 2);
                case UnitEnum.Imperial:
                    // The divisor is metres per foot in single-precision form.
                    return Math.Round(asMeter / 0.30480000376701355, 3);
            }
        }
        /// <summary>
        /// Formats the number from GetWidthAndIntervalFrom with default double formatting. The
        /// suffix " m" or " ft" is added only when addUnit is true.
        /// </summary>
        public string GetWidthAndIntervalTextFrom(double asMeter, bool addUnit)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    var roundedAsMeter = GetWidthAndIntervalFrom(asMeter);
                    return $"{roundedAsMeter}{(addUnit ? $" m" : "")}";
                case UnitEnum.Imperial:
                    var asFeet = GetWidthAndIntervalFrom(asMeter);
                    return $"{asFeet}{(addUnit ? $" ft" : "")}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same number as GetWidthAndIntervalTextFrom, never with a unit.
        /// </summary>
        public string GetWidthAndIntervalValueTextFrom(double asMeter)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    var asMeterValue = GetWidthAndIntervalFrom(asMeter);
                    return $"{asMeterValue}";
                case UnitEnum.Imperial:
                    var asFeetValue = GetWidthAndIntervalFrom(asMeter);
                    return $"{asFeetValue}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// m for Metric, ft for Imperial, and "m" for any other unit.
        /// </summary>
        public string WidthAndIntervalUnitText
        {
            get
            {
                switch (BasicSettings.Unit)
                {
                    case UnitEnum.Metric: return MetricWidthAndIntervalUnit;
                    case UnitEnum.Imperial: return ImperialWidthAndIntervalUnit;
                    default: return "m";
                }
            }
        }

        /// <summary>
        /// Turns a width or interval typed in display units back into metres. Metric is rounded to
        /// two decimals. Imperial feet are rounded to three decimals and then multiplied by 0.3048,
        /// so 10 ft gives 3.048 m.
        /// </summary>
        public float GetMetricWidthAndIntervalFrom(float widthAndInterval)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return (float)Math.Round(widthAndInterval, 2);
                case UnitEnum.Imperial:
                    return (float)Math.Round(widthAndInterval, 3) * 0.3048f; //ミリメートルで丸める
            }
        }
        #endregion

        #region 大きさと位置（細かい精度の場合が多い,centiMeter）
        /// <summary>
        /// Takes centimetres. Metric keeps centimetres rounded to three decimals, and Imperial
        /// divides by 2.54 to get inches, so 25.4 cm gives 10.
        /// </summary>
        public float GetShortSizeAndPositionFrom(double asCentiMeter)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return (float)Math.Round(asCentiMeter, 3);
                case UnitEnum.Imperial:
                    return (float)Math.Round(asCentiMeter / 2.54f, 3);
            }
        }

        /// <summary>
        /// Turns a short value typed in display units into metres. Metric centimetres are divided
        /// by 100 and rounded to two decimals, so 123.456 gives 1.23.
        /// </summary>
        public float GetShortMetricWidthAndIntervalFrom(float widthAndInterval)
        {
            //cmからm
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return (float)Math.Round(widthAndInterval / 100f, 2);
                case UnitEnum.Imperial:
                    // Inches are rounded to three decimals and multiplied by 0.0254, so 10 in
                    // gives 0.254 m.
                    return (float)Math.Round(widthAndInterval, 3) * 0.0254f; //ミリメートルで丸める
            }
        }


        #endregion

        #region 大きさと位置　普通の精度（Meter）
        /// <summary>
        /// Metres stay metres to three decimals in Metric. Imperial converts to inches, not feet,
        /// so 1 m gives 39.37.
        /// </summary>
        public double GetSizeAndPositionFrom(double asMeter)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return Math.Round(asMeter, 3);
                case UnitEnum.Imperial:
                    // The divisor is metres per inch in single-precision form.
                    return Math.Round(asMeter / 0.02539999969303608, 3);
            }
        }
        /// <summary>
        /// Imperial output is labelled " in" because GetSizeAndPositionFrom returns inches. The
        /// unit is added only when addUnit is true.
        /// </summary>
        public string GetSizeAndPositionTextFrom(double asMeter, bool addUnit)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    var roundedAsMeter = GetSizeAndPositionFrom(asMeter);
                    return $"{roundedAsMeter}{(addUnit ? $" m" : "")}";
                case UnitEnum.Imperial:
                    var asFeet = GetSizeAndPositionFrom(asMeter);
                    return $"{asFeet}{(addUnit ? $" in" : "")}";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Inverse of GetSizeAndPositionFrom. Metric returns metres to three decimals; Imperial
        /// inches are rounded and multiplied by 0.0254, so 10 in gives 0.254 m.
        /// </summary>
        public float GetMetricSizeAndPositionFrom(float sizeAndPosition)
        {
            switch (BasicSettings.Unit)
            {
                default:
                case UnitEnum.Metric:
                    return (float)Math.Round(sizeAndPosition, 3);
                case UnitEnum.Imperial:
                    return (float)Math.Round(sizeAndPosition, 3) * 0.0254f; //ミリメートルで丸める
            }
        }

        /// <summary>
        /// m for Metric, in for Imperial, and "m" for any other unit.
        /// </summary>
        public string SizeAndPositionUnitText
        {
            get
            {
                switch (BasicSettings.Unit)
                {
                    case UnitEnum.Metric: return MetricSizeAndPositionUnit;
                    case UnitEnum.Imperial: return ImperialSizeAndPositionUnit;
                    default: return "m";
                }
            }
        }

        /// <summary>
        /// Metric first rounds the metres to three decimals (millimetres) and then scales to
        /// centimetres, so 0.125 m gives 12.5 cm. Imperial gives inches from
        /// GetSizeAndPositionFrom.
        /// </summary>
        public string GetShortSizeAndPositionTextFrom(double asMeter, bool addUnit)
        {
            switch (BasicSettings.Unit)
            {
                case UnitEnum.Metric:
                    var asCM = GetSizeAndPositionFrom(asMeter) * 100;
                    return $"{asCM}{(addUnit ? $" cm" : "")}";
                case UnitEnum.Imperial:
                    var asInch = GetSizeAndPositionFrom(asMeter);
                    return $"{asInch}{(addUnit ? $" in" : "")}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// cm for Metric and any unknown unit, in for Imperial.
        /// </summary>
        public string ShortSizeAndPositionUnitText
        {
            get
            {
                switch (BasicSettings.Unit)
                {
                    case UnitEnum.Metric: return MetricShortSizeAndPositionUnit;
                    case UnitEnum.Imperial: return ImperialSizeAndPositionUnit;
                    default: return MetricShortSizeAndPositionUnit;
                }
            }
        }
        #endregion
        #region 誤差なし
        /// <summary>
        /// Shared placeholder for a missing value; the altitude text also uses it.
        /// </summary>
        private const string InvalidSpeed = "-.-";
        private const string MetricSpeedUnit = "km/h";
        private const string ImperialSpeedUnit = "mph";
        private const string MetricWidthAndIntervalUnit = "m";
        private const string ImperialWidthAndIntervalUnit = "ft";
        private const string MetricShortSizeAndPositionUnit = "cm";
        private const string ImperialSizeAndPositionUnit = "in";
        private const string MetricSizeAndPositionUnit = "m";
        private const string InvalidWidthAndIntervalPosition = "-.-";
        #endregion

        #region VehicleSettings
        /// <summary>
        /// Works like the auto-steer loader for navi_settings_vehicle, keeping null entries, and
        /// stores the result in VehicleSettings.
        /// </summary>
        private async Task LoadNaviVehicleSettings(List<string> sessionIds, bool fromCache = false)
        {
            List<Task<List<NaviVehicleSettingsDocument>>> tasks = new List<Task<List<NaviVehicleSettingsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                CollectionReference collectionReference = FirebaseFirestore.Instance.Collection("navi_settings_vehicle").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("settings");
                tasks.Add(FirestoreService.GetDocumentsByCollection<NaviVehicleSettingsDocument>(collectionReference, fromCache));
            }

            List<List<NaviVehicleSettingsDocument>> results = new List<List<NaviVehicleSettingsDocument>>();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));
            await Task.WhenAny(Task.WhenAll(tasks), timeoutTask);
            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    results.Add(tasks[i].Result);
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadNaviVehicleSettings"), new Dictionary<string, string>{
                            {"Session Id:",  sessionIds[i]},
                                { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        });
                    Log.Debug("____", $"[Timed Out] LoadNaviVehicleSettings { sessionIds[i]}");
                }
            }

            List<NaviVehicleSettingsDocument> settings = new List<NaviVehicleSettingsDocument>();
            foreach (var result in results)
            {
                result.ForEach((setting) =>
                {
                    // Null entries are added as returned; they are not filtered here.
                    settings.Add(setting);
                });
            }
            Log.Debug("____", "LoadNaviVehicleSettings: " + settings.Count);
            VehicleSettings = settings;

        }
        #endregion
    }
}
