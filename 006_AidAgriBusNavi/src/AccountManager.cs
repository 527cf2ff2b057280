/*
 * Works out which service plan the app grants, and keeps the account caches and stored values
 * behind it. MyPlan takes the highest of several sources: the in-app purchase stage, the
 * functionality level from the web user info, a raise to Advanced for a Bluetooth RTK GNSS
 * setting, and, when offline but signed in, the plan last saved in the Android account. User info,
 * its functionality level and the stored account plan are cached in fields until ClearCache resets
 * them, which the sign-in, sign-out and sign-up handlers do. IapManager purchase and status events
 * trigger a plan recomputation, AccountInfoUpdated and a background upload of purchase info to the
 * server.
 */
using Android.Content;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Connect.Manager.Client.Model;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    public class AccountManager
    {
        /// <summary>
        /// Caches behind UserInfo, MyUserInfoAsFunctionality and MyPlanFromAndroidAccountManager.
        /// Null means not yet loaded, and ClearCache sets all three back to null.
        /// </summary>
        public UserInfo _UserInfo;
        public UserInfo.FunctionalityEnum? _MyUserInfoAsFunctionality;
        public PlanEnum? _MyPlanFromAndroidAccountManager;

        /// <summary>
        /// Opened in the constructor. The null-conditional uses elsewhere return empty reads and
        /// skip writes if it is missing.
        /// </summary>
        private ISharedPreferences _Prefs;

        private AgriBusNaviApplication NaviApplication { get; set; }
        private AgriBusNaviService NaviService { get; set; }
        private ConnectSession ConnectSession { get; set; }
        /// <summary>
        /// Each AccountManager creates its own IapManager. The constructor subscribes to its events
        /// before calling Init.
        /// </summary>
        private IapManager IapManager { get; } = new IapManager();

        /// <summary>
        /// キャッシュしたユーザープロファイル。読み込むまでは通常の設定配布として扱います。
        /// </summary>
        public FireProfile MyCachedFireProfile { get; set; } = new FireProfile();

        // To share atomic operation around the thread. Re-entrant: a sign-out raised inside
        // ConnectSession.GetUserInfo runs handlers that read the plan again on the same thread.
        private static readonly object TokenLock = new object();

        // アカウント状態にかかわらない、AgriBusNaviアプリ全体として保証する配信
        public PlanEnum MyPlan
        {
            // Each read recomputes the plan from scratch. The first read after ClearCache can
            // block on a network user-info fetch, which InvokeMyPlanAsync moves onto the thread
            // pool.
            get
            {
                // IAPは無条件で提供する配信
                bool pie = IapManager.Available && (IapManager.Pwiv || IapManager.Pciv);

                // Webで行うユーザ情報の取得
                bool ueAccInfo = MyUserInfoAsFunctionality != UserInfo.FunctionalityEnum.Basic;

                // デフォルト。全員に無償配信
                PlanEnum plan = PlanEnum.Free;

                // IAP優先
                if (pie)
                {
                    // The purchase stage can only raise the plan above Free, never lower it.
                    PlanEnum iapPlan = IapManager.GetPlanStage();
                    plan = HigherPlan(plan, iapPlan);
                }

                // MyUserInfoAsFunctionality falls back to Basic when offline or when there is no
                // user info, so this branch runs only for a fetched non-Basic level.
                if (ueAccInfo)
                {
                    // ユーザーアカウント
                    switch (MyUserInfoAsFunctionality)
                    {
                        case UserInfo.FunctionalityEnum.Basic:
                            // [Stage Free]
                            break;
                        case UserInfo.FunctionalityEnum.Standard:
                            // [Stage BeforeExpiration]
                            plan = HigherPlan(plan, PlanEnum.Standard);
                            break;
                        case UserInfo.FunctionalityEnum.Advanced:
                            // [Stage BeforeExpiration]
                            plan = HigherPlan(plan, PlanEnum.Advanced);
                            break;
                        case UserInfo.FunctionalityEnum.Professional:
                            // [Stage BeforeExpiration]
                            plan = HigherPlan(plan, PlanEnum.Professional);
                            break;
                        case UserInfo.FunctionalityEnum.Developer:
                            // [Stage BeforeExpiration]
                            plan = PlanEnum.Developer;
                            break;
                        default:
                            break;
                    }
                }

                // GNSSの設定がBluetoothの場合
                NaviGnssSettingsDocument currentGnssSetting = NaviService.NaviSettings?.CurrentGnssSetting;
                // Needs both the Bluetooth RTK source and a non-empty device address. The settings
                // object may be null, and then no raise happens; plans above Advanced from earlier
                // steps are kept.
                if (currentGnssSetting != null &&
                    currentGnssSetting.GnssSource == GnssSourceEnum.BluetoothGNSS_JAVAD_RTK &&
                    !string.IsNullOrEmpty(currentGnssSetting.BluetoothDeviceAddress))
                {
                    // Advanced未満のプランだったらAdvancedに引き上げ
                    plan = HigherPlan(plan, PlanEnum.Advanced);
                }

                // オンラインでなく、かつサインインしている場合
                if (ConnectSession.NetworkStatus != NetworkStatusEnum.Online && NaviService.ConnectSession.GetUserAndTokenInfo() != null)
                {
                    // Offline fallback: the plan that the setter wrote to the Android account
                    // while online stands in for web user info that cannot be fetched now.
                    PlanEnum planFromAndroidAccountManager = MyPlanFromAndroidAccountManager;
                    plan = HigherPlan(plan, planFromAndroidAccountManager);
                }

                return plan;
            }
        }

        /// <summary>
        /// Returns whichever plan has the larger underlying integer, so the ranking follows
        /// PlanEnum's declared values. Equal inputs return that same plan.
        /// </summary>
        private PlanEnum HigherPlan(PlanEnum plan1, PlanEnum plan2)
        {
            int maxValue = Math.Max((int)plan1, (int)plan2);
            return (PlanEnum)Enum.ToObject(typeof(PlanEnum), maxValue);
        }

        /// <summary>
        /// Gets a value indicating whether billing was downgraded
        /// </summary>
        public bool IsBillingDowngraded
        {
            get
            {
                // Reading this property has a side effect: every read that finds a downgrade sends
                // an OnCanceledBilling campaign event.
                if (MyPlan < NaviApplication.PlanAtLastLaunch)
                {
                    NaviApplication.FirebaseEventLogger.SendCampaignEvent("OnCanceledBilling", true);
                    return true;
                }
                return false;
            }
        }

        public void UpdatePlanAtLastLaunch()
        {
            // Stores only after the PlanFixation startup step has finished, so a plan computed
            // before startup settles is not saved. MyPlan is evaluated twice here.
            if (NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.PlanFixation))
            {
                PlanAtLastLaunch = MyPlan;
                // Goes through NaviService's AccountManager. That setter writes only when online
                // and signed in, and it leaves the in-memory cache as it was.
                NaviService.AccountManager.MyPlanFromAndroidAccountManager = MyPlan;
            }
        }

        private bool IsPurchaseMonthly
        {
            get
            {
                // A purchase counts as monthly only when the first purchase's PlanId is one of
                // these fixed IDs.
                HashSet<string> planMonth = new HashSet<string>() { "plan_GWJ6AHtUWCtdB7", "price_1HR6a8LC79AVHbbSBVOZvuEM", "plan_H2wa8lohhbqGO4", "price_1HR6r7LC79AVHbbSaYqqzibK" };
                // With no user info or no purchase info, the null-conditional comparison yields
                // false. Reading UserInfo here may trigger a fetch.
                return UserInfo?.PurchaseInfo?.Purchases.Count > 0 && planMonth.Contains(UserInfo?.PurchaseInfo?.Purchases[0].PlanId);
            }
        }

        public IapManager.PlanType MyPlanType
        {
            get
            {
                // The IAP plan type wins only when the store is available and one of the two IAP
                // flags is set. Otherwise the web purchase decides, and having no purchase counts
                // as Yearly.
                if (IapManager.Available)
                {
                    if (IapManager.Pwiv || IapManager.Pciv)
                    {
                        return IapManager.GetIapPlanType();
                    }
                }

                if (!this.IsPurchaseMonthly)
                    return IapManager.PlanType.Yearly;
                else
                    return IapManager.PlanType.Monthly;
            }
        }

        public PlanEnum PlanAtLastLaunch
        {
            // Write-only property: it stores the plan's integer value under planAtLastLaunch with
            // an asynchronous Apply, and nothing in this class reads it back.
            set => _Prefs?.Edit().PutInt(KeyPlanAtLastLaunch, (int)value).Apply();
        }

        private const string SharedPreferencesName = "com.galridor.AgriBusNavi_app_status";

        private const string FirstLaunch = "firstLaunch";

        private const string KeyPlanAtLastLaunch = "planAtLastLaunch";

        private const string KeyCreatedSessionIdsSoFar = "createdSessionIdsSofar";

        public string GetCreatedSessionIdsSoFar()
        {
            // Returns null when the preferences were not opened, and an empty string when nothing
            // has been saved yet.
            return _Prefs?.GetString(KeyCreatedSessionIdsSoFar, string.Empty);
        }

        public void SetCreatedSessionIdsSoFar(string newSessionId)
        {
            var str1 = GetCreatedSessionIdsSoFar();
            // Each call appends one line made of the short date, a colon, the session ID and a
            // newline. Earlier entries are kept.
            _Prefs?.Edit().PutString(KeyCreatedSessionIdsSoFar, str1 + DateTime.Now.ToShortDateString() + ": " + newSessionId + "\n").Apply();
        }

        /// <summary>
        /// ストアに接続し、IAP決済が可能な場合true、でなければfalseを返します
        /// </summary>
        public bool InAppPutchaseAvailable
        {
            get => IapManager.Available;
        }

        public AgriBusConnect.PurchaseInfo IapPurchaseInfo
        {
            get => IapManager.GetPurchaseInfo();
        }

        public bool IsPurchasedBefore(string productId) => IapManager.IsPurchasedBefore(productId);

        public AccountManager(AgriBusNaviApplication naviApplication, AgriBusNaviService naviService, ConnectSession connectSession)
        {
            NaviApplication = naviApplication ?? throw new ArgumentNullException();
            NaviService = naviService ?? throw new ArgumentNullException();
            ConnectSession = connectSession ?? throw new ArgumentNullException();

            // Handlers are attached before IapManager.Init, so events raised during initialization
            // already reach them.
            IapManager.Purchased += async (sender, e) =>
            {
                // Restarts the store connection before Update, so the purchase info synced
                // afterwards comes from the restarted session. An exception from Update is
                // reported to App Center Crashes, and the success event is still logged.
                await IapManager.StartAsync();
                try
                {
                    Update();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                NaviApplication.FirebaseEventLogger.SendIapResultOk();
            };
            IapManager.StatusUpdated += async (sender, e) =>
            {
                // Computes MyPlan on the thread pool first, refilling the caches there, before
                // listeners are told and the plan is recorded as a user property.
                await InvokeMyPlanAsync();
                AccountInfoUpdated?.Invoke(this, e);
                SyncIapStatus();
                NaviApplication.FirebaseEventLogger.SetPlanToUserProperty(MyPlan.ToString());
            };
            IapManager.Buying += (sender, e) =>
            {
                NaviApplication.FirebaseEventLogger.SendIapBuyProduct();
            };
            IapManager.CanselPurchase += (sender, e) =>
            {
                NaviApplication.FirebaseEventLogger.SendIapResultError(IapManager.IapErrCodeEnum);
            };
            IapManager.Init(NaviApplication);

            // Clears the caches so user info and the stored plan are loaded for the new account,
            // then warms MyPlan on the thread pool before Update. Sign-out and sign-up only clear.
            ConnectSession.OnSignInSuccess += async (sender, e) =>
            {
                ClearCache();
                await InvokeMyPlanAsync();
                Update();
            };
            ConnectSession.OnSignOutSuccess += (sender, e) =>
            {
                ClearCache();
            };
            ConnectSession.OnSignUpSuccess += (sender, e) =>
            {
                ClearCache();
            };

            _Prefs = NaviApplication.GetSharedPreferences(AccountManager.SharedPreferencesName, FileCreationMode.Private);
            // A value of -1 marks a missing entry, so the first-launch time is written once, as
            // DateTime ticks, and kept on later launches.
            if (_Prefs.GetLong(AccountManager.FirstLaunch, -1) < 0)
            {
                _Prefs.Edit().PutLong(AccountManager.FirstLaunch, DateTime.Now.Ticks).Apply();
            }
        }

        /// <summary>
        /// Running MyPlan here makes any blocking user-info fetch happen on a pool thread. Callers
        /// in this class await it for ordering and discard the plan.
        /// </summary>
        private Task<PlanEnum> InvokeMyPlanAsync()
        {
            return Task.Run(() =>
            {
                return MyPlan;
            });
        }

        public async Task StartInAppPurchaseAsync()
        {
            await IapManager.StartAsync();
        }

        public async Task<bool> ConsumePurchaseForce()
        {
            return await IapManager.ConsumePurchaseForce();
        }

        public event EventHandler<EventArgs> AccountInfoUpdated;

        public UserInfo UserInfo
        {
            get
            {
                // Double-checked: another thread may have filled the cache while this one waited.
                // The lock is static, so all instances share it. A null result stays uncached
                // and is fetched again on the next read.
                if (_UserInfo == null)
                {
                    Monitor.Enter(TokenLock);

                    if (_UserInfo != null)
                    {
                        Monitor.Exit(TokenLock);
                        Android.Util.Log.Debug("____GetUserInfo()", "Semaphore release without processing.");
                        return _UserInfo;
                    }

                    // Other threads reading UserInfo block on the lock until this fetch returns.
                    UserInfo userInfo = ConnectSession.GetUserInfo();
                    _UserInfo = userInfo;

                    Monitor.Exit(TokenLock);
                }

                return _UserInfo;
            }
        }

        public UserInfo.FunctionalityEnum MyUserInfoAsFunctionality
        {
            get
            {
                // Offline reads return Basic without caching, so the level is fetched on the first
                // online read. A null UserInfo also leaves the cache empty.
                if (!_MyUserInfoAsFunctionality.HasValue)
                {
                    if (ConnectSession.NetworkStatus == NetworkStatusEnum.Online)
                    {
                        _MyUserInfoAsFunctionality = UserInfo?.Functionality;
                    }
                }
                return _MyUserInfoAsFunctionality.GetValueOrDefault(UserInfo.FunctionalityEnum.Basic);
            }
        }

        public PlanEnum MyPlanFromAndroidAccountManager
        {
            get
            {
                if (!_MyPlanFromAndroidAccountManager.HasValue)
                {
                    // Set to Free up front. A missing account, empty user data or a name matching
                    // no listed plan therefore all cache Free until ClearCache.
                    _MyPlanFromAndroidAccountManager = PlanEnum.Free;
                    Android.Accounts.AccountManager manager = Android.Accounts.AccountManager.Get(NaviApplication);
                    Android.Accounts.Account[] accounts = manager.GetAccountsByType(CodeDefine.AccountTypeAgriBusWeb);
                    if (accounts.Length > 0)
                    {
                        // Only the first account of the type is consulted. The stored string is
                        // compared with the enum member names that the setter writes with
                        // ToString.
                        string planString = manager.GetUserData(accounts[0], CodeDefine.UserDataKeyMyPlanString);
                        if (!string.IsNullOrEmpty(planString))
                        {
                            if (planString == PlanEnum.Standard.ToString())
                            {
                                _MyPlanFromAndroidAccountManager = PlanEnum.Standard;
                            }
                            else if (planString == PlanEnum.Advanced.ToString())
                            {
                                _MyPlanFromAndroidAccountManager = PlanEnum.Advanced;
                            }
                            else if (planString == PlanEnum.Professional.ToString())
                            {
                                _MyPlanFromAndroidAccountManager = PlanEnum.Professional;
                            }
                            else if (planString == PlanEnum.Developer.ToString())
                            {
                                _MyPlanFromAndroidAccountManager = PlanEnum.Developer;
                            }
                        }
                    }
                }

                return _MyPlanFromAndroidAccountManager.GetValueOrDefault();
            }
            set
            {
                // Writes only when online and signed in, to the first account of the type, and
                // stores the current local time in CodeDefine's format alongside the plan. The
                // cached field is not updated.
                if (ConnectSession.NetworkStatus == NetworkStatusEnum.Online && ConnectSession.IsSignedIn)
                {
                    Android.Accounts.AccountManager manager = Android.Accounts.AccountManager.Get(NaviApplication);
                    Android.Accounts.Account[] accounts = manager.GetAccountsByType(CodeDefine.AccountTypeAgriBusWeb);
                    if (accounts.Length > 0)
                    {
                        manager.SetUserData(accounts[0], CodeDefine.UserDataKeyMyPlanString, value.ToString());
                        manager.SetUserData(accounts[0], CodeDefine.UserDataKeyLastLoginTime, DateTime.Now.ToString(CodeDefine.FORMAT_DATE_TIME_SEC));
                    }
                }
            }
        }

        public void ClearCache()
        {
            // The next read of each property fetches again. Clearing does not raise
            // AccountInfoUpdated.
            _UserInfo = null;
            _MyUserInfoAsFunctionality = null;
            _MyPlanFromAndroidAccountManager = null;
            Console.WriteLine("____ClearCache");
        }

        public void Update()
        {
            // The upload starts in the background before listeners run, so they may see
            // AccountInfoUpdated before the server has the data.
            SyncIapStatus();
            AccountInfoUpdated?.Invoke(this, new EventArgs());
        }

        #region AgriBusConnect Purchase methods

        /// <summary>
        /// Server側のPlan情報が更新される場合はtrue、でなければfalse
        /// </summary>
        /// <param name="check"></param>
        /// <returns></returns>
        public bool SyncIapStatus(bool check = false)
        {
            // Does nothing and returns false when offline or signed out.
            if (ConnectSession.NetworkStatus == NetworkStatusEnum.Online && ConnectSession.IsSignedIn)
            {
                // With check set, CheckAndroidPurchases is tried only when Pciv is set. A true
                // result returns at once and skips the upload below.
                if (check)
                {
                    // IAPが有効な場合はGoogle側の課金情報を取得し、Serverの情報と比較する
                    if (IapManager.Pciv && ConnectSession.CheckAndroidPurchases(IapPurchaseInfo))
                    {
                        return true;
                    }
                }
                // 念のため非同期処理にしており、注意する必要はありません。
                Task.Run(() =>
                {
                    // Fire-and-forget: the task is not awaited, and the purchase info is read on
                    // the pool thread when the task runs.
                    ConnectSession.TrySavePurchaseInfoToServer(IapPurchaseInfo);
                });
            }
            return false;
        }

        public async Task PurchasePaidItemAsync(string productId, bool upgrade = false, ItemType itemType = ItemType.Subscription)
        {
            await IapManager.PurchasePaidItemAsync(productId, upgrade, itemType);
        }

        /// <summary>
        /// Server側のItemId -> Planのデータ構造へ変換
        /// </summary>
        public Dictionary<string, InAppPurchasePlan> AgriBusConnectPaidPlanMap
        {

            get
            {
                Dictionary<string, InAppPurchasePlan> pm = new Dictionary<string, InAppPurchasePlan>();
                // Returns null rather than an empty map when the store has reported no products.
                // Otherwise a new map is built on each read, skipping null keys.
                if (IapManager.ProductInfoMap.Count == 0)
                    return null;
                foreach (var key in IapManager.ProductInfoMap.Keys)
                {
                    if (key != null)
                    {
                        InAppPurchasePlan map = new InAppPurchasePlan();
                        map.Price = IapManager.ProductInfoMap[key].LocalizedPrice;
                        map.Currency = IapManager.ProductInfoMap[key].CurrencyCode;
                        map.Description = IapManager.ProductInfoMap[key].Description;
                        map.Title = IapManager.ProductInfoMap[key].Name;
                        map.MicroPrice = IapManager.ProductInfoMap[key].MicrosPrice;
                        pm.Add(key, map);
                    }
                }
                return pm;
            }
        }
        #endregion

        internal void Cp(string t) => IapManager.Cp(t);
    }

    static class CodeDefine
    {
        /// <summary>
        /// Account type and user-data keys shared by the getter and setter of
        /// MyPlanFromAndroidAccountManager.
        /// </summary>
        public const string AccountTypeAgriBusWeb = "AgriBus-Web";
        public const string UserDataKeyMyPlanString = "MyPlanString";
        public const string UserDataKeyLastLoginTime = "LastLoginTime";
        public const string FORMAT_DATE_TIME_SEC = "yyyy/MM/dd HH:mm:ss";
    }
}
