/*
 * Keeps the app's Firestore session and item caches. The constructor recovers or creates a session
 * id in SharedPreferences, reconciles Firebase Auth with the ConnectSession, and then registers
 * itself as the auth-state listener. OnAuthStateChanged routes to InitialSettings before startup
 * ends, and otherwise to post sign-in or sign-out work; these fill SessionIds and raise the ready
 * or reload events. Loaders query one Firestore path per own and followed session id in parallel,
 * wait up to TIMEOUT_OF_SECONDS, and merge the results into three caches of field, task record and
 * ref line items. Write helpers refresh the token and await only when online.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Extensions;
using Android.Util;
using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Connect.Navi.Client.Model;
using Newtonsoft.Json;
using Microsoft.Maui.ApplicationModel;
using Android.Gms.Maps.Model;
using Android.Locations;
using GeoPoint = Aid.GeoInfo.GeoPoint;

namespace Aid.AgriBusNavi
{
    // AgriBusNaviの新DB(Firestore)に関する通信の窓口
    public class FirestoreService : Java.Lang.Object, FirebaseAuth.IAuthStateListener
    {
        /// <summary>
        /// Keys for values kept in SecureStorage. The constructor reads CurrentSessionId from here
        /// only as a fallback when SharedPreferences has no session id, and then moves the value
        /// across and removes the secure key, so later launches read SharedPreferences alone.
        /// </summary>
        public enum FirestoreSecureStorageKey
        {
            CurrentSessionId,
            CurrentAutoSteerSettingDocumentId,
            CurrentImplementSettingDocumentId,
            CurrentVehicleSettingDocumentId,
            CurrentSettingGroupDocumtnId,
            FirebaseAccessTokenExpiredAt,
        }

        //SharedPreferences をファイルに保存するため
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_fire_token";
        /// <summary>
        /// SharedPreferences key holding the current session id. GetStringFromSp returns an empty
        /// string when it is absent, and every reader treats an empty value as "no session yet".
        /// RegenerateSessionId blanks it before making a new id, so a failed creation leaves it
        /// empty rather than stale.
        /// </summary>
        public const string KeyCurrentSessionId = "current_session_id";
        /// <summary>
        /// Chunk size for whereIn and document-id lookups in GetDocumentsByDocumentIds and
        /// GetDocumentsByQueryWithWhereIn. For example, 23 ids give Math.Ceiling(23 / 10.0) = 3
        /// batches of 10, 10 and 3 ids, each sent as its own query and then merged.
        /// </summary>
        private const int NUMBER_OF_LOAD = 10;
        /// <summary>
        /// Shared deadline for every fan-out load. Queries that have not completed when the delay
        /// ends are reported to Crashes as TimeoutException, and their results are left out of that
        /// call, although the underlying tasks are not cancelled.
        /// </summary>
        private const int TIMEOUT_OF_SECONDS = 20;

        /// <summary>
        /// Raised through ExecReadyToAccessFirestoreEventHandler once SessionIds holds at least the
        /// current id. That happens in InitialSettings when no Firebase user exists, or in
        /// SignInToFirebaseWithCustomToken when the user is already signed in and the pool ids have
        /// been loaded.
        /// </summary>
        public event EventHandler ReadyToAccessFirestoreEventHandler;
        /// <summary>
        /// Invoked by ProcessAfterSignInWithCustomToken after the session id pool has been updated
        /// and SessionIds refreshed for the newly signed-in user, so subscribers can reload items
        /// under the new id set.
        /// </summary>
        public event EventHandler NeedReloadAfterFirebaseSignInEventHandler;
        public event EventHandler NeedGeoItemMigrationEventHandler;
        /// <summary>
        /// Supplies the custom token and the sign-in state. The constructor's background task also
        /// locks on this instance to wait for its creator.
        /// </summary>
        private ConnectSession ConnectSession;
        /// <summary>
        /// One listener instance is attached to every SignInWithCustomToken task started by
        /// SignInToFirebaseWithCustomToken. The sign-in outcome itself is handled in
        /// OnAuthStateChanged.
        /// </summary>
        private FirebaseAuthCompleteListener SignInWithCustomTokenCompleteListener = new FirebaseAuthCompleteListener();
        /// <summary>
        /// Entries are unique by Props.Id only because callers check the Id before AddGeoItemCache.
        /// PullToRefreshFieldItemDocuments assigns a new list here, so any reference taken earlier
        /// keeps the old contents.
        /// </summary>
        public List<FieldItemDocuments> CachedFieldItemDocuments { get; private set; } //画面に表示するリストを兼ねる
        /// <summary>
        /// Replaced entries are removed and re-added by LoadTaskRecordItemDocuments, which moves
        /// them to the end. That matters because paging uses the last element's StartDatetime.
        /// </summary>
        public List<TaskRecordItemDocuments> CachedTaskRecordItemDocuments { get; private set; } //画面からは参照されず、履歴作成時に使用
        /// <summary>
        /// LoadRefLineItemDocuments with preload=true assigns a fresh list here. Paging reads the
        /// last element's Props.CreatedAt, so the order of insertion drives the next page.
        /// </summary>
        public List<RefLineItemDocuments> CachedRefLineItemDocuments { get; private set; } //画面に表示するリストを兼ねる

        /// <summary>
        /// Clears the three lists in place rather than replacing them, so views holding these list
        /// references see them empty. ProcessingAfterSignOutFromFirebase calls this so the previous
        /// user's items do not remain.
        /// </summary>
        public void GeoItemCacheClear()
        {
            CachedFieldItemDocuments.Clear();
            CachedTaskRecordItemDocuments.Clear();
            CachedRefLineItemDocuments.Clear();
        }

        /// <summary>
        /// Dispatches on the runtime type into the matching cache list. It does no duplicate check,
        /// and an IGeoItemDocuments of any other type is ignored. Callers are expected to check the
        /// props Id first.
        /// </summary>
        private void AddGeoItemCache(IGeoItemDocuments item)
        {
            if(item is FieldItemDocuments)
            {
                CachedFieldItemDocuments.Add((FieldItemDocuments)item);
                Log.Debug("AddGeoItemCache_FieldItemDocument", item.PropsDocumentId);
            }
            else if(item is TaskRecordItemDocuments)
            {
                CachedTaskRecordItemDocuments.Add((TaskRecordItemDocuments)item);
                Log.Debug("AddGeoItemCache_TaskRecordItemDocument", item.PropsDocumentId);
            }
            else if(item is RefLineItemDocuments)
            {
                CachedRefLineItemDocuments.Add((RefLineItemDocuments)item);
                Log.Debug("AddGeoItemCache_RefLineItemDocument", item.PropsDocumentId);
            }
        }

        // SharedPreferencesのインスタンスを保持
        private ISharedPreferences Prefs { get; set; }
        //firebaseにログインするためのIdToken(custom_token)有効期限 = 5分以内
        public static long? FirebaseAccessTokenExpiredAt { get; set; }
        // SessionId
        public string CurrentSessionId { get; private set; }
        /// <summary>
        /// Stored as given by the constructor's caller; the shown code does not change it
        /// afterwards.
        /// </summary>
        public string DeviceId { get; private set; }
        public FirebaseFirestoreException SetDocumentError { get; set; }
        /// <summary>
        /// Set only in the constructor when no session id can be found in SharedPreferences or
        /// SecureStorage although the campaign startup count is above 2.
        /// </summary>
        public bool SecureStorageLoadError { get; private set; }
        /// <summary>
        /// Session ids that count as this device's or user's own: the current id plus every
        /// session_id_pool id carrying the user's name. AddSessionIdOnMemory keeps it free of
        /// duplicates. RegenerateSessionId replaces it with a one-element list. IsMine and all
        /// loaders read it.
        /// </summary>
        public List<string> SessionIds { get; private set; } = new List<string>();
        /// <summary>
        /// Filled by GetSessionIds with followingUser=true. Ids are appended without a duplicate
        /// check, so calling GetFollowUsersSessionIds twice adds each followed id again. Loaders
        /// append this list after SessionIds.
        /// </summary>
        public List<string> FollowUsersSessionIds { get; private set; } = new List<string>();
        public List<MigrationItem> MigrationFieldItems { get; private set; }
        public List<MigrationItem> MigrationTaskRecordItems { get; private set; }
        public List<MigrationItem> MigrationRefLineItems { get; private set; }

        /// <summary>
        /// 初期通信を行う
        /// </summary>
        /// <param name="connectSession"></param>
        /// <param name="deviceId"></param>
        public FirestoreService(ConnectSession connectSession, string deviceId)
        {
            // Get Shared Preference
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
            // Assigned before Task.Run because the background task locks on this object, and its
            // null or signed-in state decides the sign-in path.
            ConnectSession = connectSession;
            // All six lists are created before the background work starts, so Clear, Add and the
            // Load methods do not meet null even if called early.
            CachedFieldItemDocuments = new List<FieldItemDocuments>();
            CachedTaskRecordItemDocuments = new List<TaskRecordItemDocuments>();
            CachedRefLineItemDocuments = new List<RefLineItemDocuments>();
            MigrationFieldItems = new List<MigrationItem>();
            MigrationTaskRecordItems = new List<MigrationItem>();
            MigrationRefLineItems = new List<MigrationItem>();
            DeviceId = deviceId;
            // Runs off the calling thread, so the constructor returns before the session id is
            // resolved. CurrentSessionId stays null until this task or InitialSettings sets it.
            // The auth listener is added only at the end, so OnAuthStateChanged cannot fire before
            // the preferences are settled.
            Task.Run(async () => {
                // Waits until the service that made this instance has subscribed to its events.
                lock (ConnectSession) { }
                // CurrentSessionIdを取得
                // SharedPreferencesに無い時はSecureStorageから読み込みを試行する
                var sessionId = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, KeyCurrentSessionId, string.Empty);
                // Falls back to SecureStorage only when SharedPreferences is empty. A found value
                // is copied into SharedPreferences and the secure key removed, so the fallback
                // runs at most once per stored id.
                if (string.IsNullOrEmpty(sessionId))
                {
                    sessionId = await SecureStorageUtility.GetValueFromSecureStorage(FirestoreSecureStorageKey.CurrentSessionId);
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, sessionId);
                        SecureStorageUtility.RemoveSecureStorageKey(FirestoreSecureStorageKey.CurrentSessionId);
                    }
                }

                // No id anywhere: create a new pool document and record it in SharedPreferences,
                // the account manager, CurrentSessionId and SessionIds. Startup counts of 2 or
                // less are not flagged as a load error.
                if (string.IsNullOrEmpty(sessionId))
                {
                    if (AgriBusNaviApplication.Instance.CampaignController.CampaignSettings.StartupCount > 2) SecureStorageLoadError = true;//SessionIdが残っているはずなのに読み込めなかった時はエラーとして記録する
                    // CreateSessionId writes a session_id_pool document with a null username and
                    // returns its id. The user's name is attached later by
                    // UpdateSessionIdPoolAndSessionIdRelations.
                    sessionId = await CreateSessionId();
                    AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, sessionId);
                    // The account manager keeps its own record of every id created; each path that
                    // creates an id makes this same call.
                    AgriBusNaviService.Instance.AccountManager.SetCreatedSessionIdsSoFar(sessionId);
                    CurrentSessionId = sessionId;
                    AddSessionIdOnMemory(sessionId);
                }
                else
                {
                    // When set, a custom-token sign-in follows below. The stored session id itself
                    // is kept either way.
                    var isDiscardSessionId = false;
                    var user = FirebaseAuth.Instance.CurrentUser;
                    // Four cases. Connect signed in with no Firebase user, or Connect signed in
                    // with a different Firebase UID, both need a custom-token sign-in. Connect
                    // signed in with the same UID only marks the token as expired. Connect signed
                    // out with a Firebase user signs out and starts a new id.
                    if (ConnectSession.IsSignedIn)
                    {
                        if (user == null)
                        {
                            //firebaseにログインしていない状況となり、firebase.CreateSessionIdを呼ぶ必要がある
                            isDiscardSessionId = true;
                        }
                        else
                        {
                            // Firebase users here are created from the custom token with the
                            // Connect username as UID, so a mismatch means the Firebase session
                            // belongs to someone else.
                            if (user.Uid != ConnectSession.CurrentUsername)
                            {
                                //firebaseにログインしているUID != Connect上のユーザー名
                                //firebaseにログインし直す必要がある
                                isDiscardSessionId = true;
                            }
                            else
                            {
                                // FirebaseAccessTokenの有効期限が切れたものとして扱う
                                var expiredDate = DateTimeOffset.Now;
                                expiredDate = expiredDate.AddMinutes(-5);
                                // Stores now minus 5 minutes in Unix seconds, for example now T
                                // becomes T − 300. The next RefreshFirebaseAccessTokenIfNeed then
                                // sees the token as expired and refreshes it before the first
                                // write.
                                FirebaseAccessTokenExpiredAt = expiredDate.ToUnixTimeSeconds();
                            }
                        }
                    }
                    else
                    {
                        // Connect is signed out. With no Firebase user nothing is changed, and the
                        // existing id is kept for offline use.
                        if (user == null)
                        {
                            //ネットに繋がって無さそう
                            Log.Debug("____", "Not login to Firebase and AgriBus-Web");
                        }
                        else
                        {
                            //AgriBus-WebにログインしていないのにFirebaseにログインしている
                            AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, string.Empty);
                            // The Firebase user and the old session id no longer match the Connect
                            // state. The id is blanked first, Firebase is signed out, and a fresh
                            // unclaimed id replaces it.
                            FirebaseAuth.Instance.SignOut();
                            var newId = await CreateSessionId();
                            AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, newId);
                            AgriBusNaviService.Instance.AccountManager.SetCreatedSessionIdsSoFar(newId);
                            CurrentSessionId = newId;
                            AddSessionIdOnMemory(newId);
                        }
                    }

                    // 上記で条件を満たした場合はFirebaseにログイン
                    if (isDiscardSessionId)
                    {
                        // The token comes synchronously from ConnectSession. An empty or null
                        // token skips the sign-in silently here, unlike
                        // SignInToFirebaseWithCustomToken, which reports it.
                        var customToken = ConnectSession.GetFirebaseCustomToken();
                        if (!string.IsNullOrEmpty(customToken))
                        {
                            // Awaited so the Firebase user is in place before the listener is
                            // added below.
                            await FirebaseAuth.Instance.SignInWithCustomToken(customToken);
                        }
                    }
                }
                // Firebase calls a newly added AuthStateListener with the current state.
                // Registering last means the first OnAuthStateChanged sees the sign-in state
                // settled by the steps above.
                FirebaseAuth.Instance.AddAuthStateListener(this);
            });
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~FirestoreService()
        {
            // Unregisters the listener when the object is finalized, so Firebase stops calling
            // OnAuthStateChanged on it.
            FirebaseAuth.Instance.RemoveAuthStateListener(this);
        }

        #region FirebaseAuth
        /// <summary>
        /// 認可を得るためにFirebaseとConnectに掛け合い(self::OnAuthStateChanged())
        /// Connectからダウンロードしたセッショントークンを使う
        /// </summary>
        public async void SignInToFirebaseWithCustomToken(string connectUserName)
        {
            // async void, so callers cannot await it. When a sign-in is needed it only starts one,
            // and the rest happens in OnAuthStateChanged and then
            // ProcessAfterSignInWithCustomToken. Otherwise it refreshes the token, loads the pool
            // ids and raises the ready event directly.
            if (CheckNeedSignInWithCustomToken(connectUserName))
            {
                var token = GetCustomToken();
                if(!string.IsNullOrEmpty(token))
                {
                    // Not awaited. Completion goes to SignInWithCustomTokenCompleteListener, and
                    // the auth-state change drives the follow-up work.
                    FirebaseAuth.Instance.SignInWithCustomToken(token).AddOnCompleteListener(SignInWithCustomTokenCompleteListener);
                }
                else
                {
                    // Without a token the Connect session is signed out, and the case is reported
                    // to Crashes with the user, the session id and a message that tells a null
                    // token from an empty one.
                    AgriBusNaviService.Instance.ConnectSession.SignOut();
                    var msg = string.Empty;
                    if(token == null)
                    {
                        msg = "get customToken but it was null";
                    }
                    else if(token == string.Empty)
                    {
                        msg = "get customToken but it was empty";
                    }
                    var dic = new Dictionary<string, string>
                    {
                        { "ErrMsg", msg },
                        { "ConnectUsername", connectUserName },
                        { "SessionId", CurrentSessionId }
                    };
                    Crashes.TrackError(new NullReferenceException(), dic);
                }
            }
            else
            {
                // Same Firebase user as Connect: refresh the token if needed, merge the user's
                // pool ids into SessionIds, then signal that Firestore can be used.
                await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
                await GetSessionIds(connectUserName);
                ExecReadyToAccessFirestoreEventHandler();
                Console.WriteLine("Already logged into Firebase: {0}", connectUserName);
            }
        }

        /// <summary>
        /// Keeps SessionIds free of duplicates. A repeated id is ignored.
        /// </summary>
        private void AddSessionIdOnMemory(string sessionId)
        {
            if (!SessionIds.Contains(sessionId))
            {
                SessionIds.Add(sessionId);
            }
        }

        /// <summary>
        /// A null list is accepted and adds nothing. Each id still goes through the duplicate
        /// check.
        /// </summary>
        private void AddSessionIdsOnMemory(List<string> sessionIds)
        {
            if (sessionIds != null)
            {
                sessionIds.ForEach(sessionId =>
                {
                    AddSessionIdOnMemory(sessionId);
                });
            }
        }

        /// <summary>
        /// Public so other code can re-raise readiness. It does nothing when there are no
        /// subscribers.
        /// </summary>
        public void ExecReadyToAccessFirestoreEventHandler()
        {
            ReadyToAccessFirestoreEventHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Claims the current session id for the user in two places. It updates the pool document
        /// with the username, which GetSessionIds later queries by. Then it makes sure the user's
        /// session_id_relations document lists the id, creating the document on first use.
        /// </summary>
        private async Task UpdateSessionIdPoolAndSessionIdRelations(string currentSessionId, string connectUsername)
        {
            //フィールドデータの検索を効率よくするためのId管理機構(session_id_pool + session_id_relations)
            var firestore = FirebaseFirestore.Instance;

            // Pool documents are keyed by session id. Firestore's Update needs the document to
            // exist already, and CreateSessionId is what creates it.
            var sessionIdPoolRef = firestore.Collection("session_id_pool").Document(currentSessionId);
            var sessionIdPoolItem = new Dictionary<string, Java.Lang.Object>()
            {
                {"username", connectUsername},
                {"updated_at", FirestoreUtility.GetJavaDate(DateTime.Now)},
            };
            // Awaited so the username is stored before GetSessionIds queries the pool by username
            // in ProcessAfterSignInWithCustomToken.
            await UpdateDocument(sessionIdPoolRef, sessionIdPoolItem);

            var path = AgriBusNaviFirestoreUtility.GetSessionIdRelationsDocumentPath(connectUsername);
            // Returns null when the user has no relations document yet, which selects the create
            // branch below.
            var sessionIdRelationsDocument = await GetDocumentByDocumentPath<SessionIdRelationsDocument>(path);

            // Java HashMap and ArrayList are used because the Firestore Android binding takes Java
            // objects for maps and arrays.
            var item = new HashMap();
            var now = DateTime.Now;
            var sessionIds = new ArrayList();
            sessionIds.Add(currentSessionId);
            // First time for this user: the document is written with the current id as the only
            // element and with the same timestamp in all three date fields.
            if (sessionIdRelationsDocument == null)
            {
                //Connectにログイン中 && 初期データが無い状態
                item.Put("session_ids", sessionIds);
                item.Put("created_at", FirestoreUtility.GetJavaDate(now));
                item.Put("should_sync", FirestoreUtility.GetJavaDate(now));
                item.Put("updated_at", FirestoreUtility.GetJavaDate(now));
                var sessionIdRelationsRef = firestore.Collection("session_id_relations").Document($"{connectUsername}");
                SetDocument(sessionIdRelationsRef, item);
            }
            else
            {
                //Connectにログイン中 && すでにデータが存在する時(バックグラウンドアプリ起動、アプリ更新後の起動、Connectの再ログイン)
                var receivedSessionIds = sessionIdRelationsDocument.SessionIds;
                // Appends only when absent. For example, server [a, b] with current c writes [a,
                // b, c]; with current b nothing is written.
                if (!receivedSessionIds.Contains(currentSessionId))
                {
                    //新たに現在のセッションIdをサーバー側で管理しているリストに追加する必要がある場合
                    sessionIds = new ArrayList(receivedSessionIds);
                    sessionIds.Add(currentSessionId);
                    var sessionIdRelationsRef = firestore.Collection("session_id_relations").Document($"{connectUsername}");
                    var sessionIdRelationsParams = new Dictionary<string, Java.Lang.Object>();
                    {
                        sessionIdRelationsParams["session_ids"] = sessionIds;
                        sessionIdRelationsParams["should_sync"] = FirestoreUtility.GetJavaDate(now);
                        sessionIdRelationsParams["updated_at"] = FirestoreUtility.GetJavaDate(now);
                    }
                    UpdateDocument(sessionIdRelationsRef, sessionIdRelationsParams);
                }
            }
        }

        /// <summary>
        /// SessionIds 메모리 캐시를 갱신
        /// </summary>
        /// <param name="connectUserName"></param>
        /// <returns></returns>
        private async Task GetSessionIds(string connectUserName, bool followingUser = false)
        {
            // Lists the user's session ids from session_id_pool by matching username. Each pool
            // document's id is the session id. At most 500 are returned, and the query sets no
            // order.
            var whereField = FieldPath.Of("username");
            var query = FirebaseFirestore.Instance.Collection("session_id_pool")
                .WhereEqualTo(whereField, connectUserName)
                .Limit(500);
            var repository = new FirestoreRepository<SessionIdPoolDocument>();
            var result = await repository.GetByQuery(query);
            Android.Util.Log.Debug("____GetSessionIds via session_id_pool", result?.Count.ToString() ?? "null");
            // A null result leaves both lists unchanged. An empty result adds nothing.
            if (result != null)
            {
                var sessionIds = new List<string>();
                foreach (var r in result)
                {
                    sessionIds.Add(r.Id);
                }
                // Followed users' ids go to FollowUsersSessionIds with no duplicate check; the
                // user's own ids go through AddSessionIdsOnMemory.
                if (followingUser)
                {
                    foreach (var sessionId in sessionIds)
                    {
                        FollowUsersSessionIds.Add(sessionId);
                    }
                }
                else
                {
                    AddSessionIdsOnMemory(sessionIds);
                }
            }
        }
        #endregion

        /// <summary>
        /// 条件を満たした場合にConnect authenticate/nextにアクセスし、custom_token(firebaseのログイン用)を取得するフラグ
        /// </summary>
        /// <param name="connectUserName"></param>
        /// <returns></returns>
        private bool CheckNeedSignInWithCustomToken(string connectUserName)
        {
            // 非ログイン状態であれば Custom Tokenを使ってログイン
            var currentUser = FirebaseAuth.Instance.CurrentUser;
            // Firebase認証トークンが切れていたら再度customToken受け取ってfirebaseにログインする
            if (currentUser == null) return true;

            // 異なるユーザーでサインイン中である場合に、ログイン中のユーザーを削除し
            // 現在のセッションIDに手動でサインインを行います
            if (currentUser.Uid != connectUserName) return true;

            // Same UID as the Connect user: the existing Firebase session is reused and no custom
            // token is requested.
            return false;
        }

        private string GetCustomToken()
        {
            // The token comes straight from ConnectSession; null or empty is handled by the
            // caller.
            var customToken = ConnectSession.GetFirebaseCustomToken();
            return customToken;
        }

        // 起動処理が終わる前は InitialSettings() を行い、終わった後はサインイン/サインアウト後の処理を行う
        // 複数回呼ばれる時があるので注意
        public void OnAuthStateChanged(FirebaseAuth auth) //3 Login with custom token
        {
            // Before startup finishes, every callback goes to InitialSettings with the UID or
            // null. If the Connect session had a refresh error, the session id is regenerated and
            // the caches are cleared first. After startup, a user means post sign-in work and no
            // user means post sign-out work.
            if (!AgriBusNaviApplication.Instance.HasFinisedStartUpSequence)
            {
                if (AgriBusNaviService.Instance.ConnectSession.RefreshError != null)
                {
                    // Run in the background so the awaited regeneration does not block the auth
                    // callback thread. auth.CurrentUser is read after the await, so it reflects
                    // the state at that moment.
                    Task.Run(async () =>
                    {
                        await ProcessingAfterSignOutFromFirebase();
                        InitialSettings(auth.CurrentUser?.Uid);
                    });
                }
                else
                {
                    InitialSettings(auth.CurrentUser?.Uid);
                }
            }
            else
            {
                if(auth.CurrentUser != null)
                {
                    // The UID is passed as the Connect username, matching how
                    // CheckNeedSignInWithCustomToken compares them.
                    ProcessAfterSignInWithCustomToken(auth.CurrentUser.Uid);
                }
                else
                {
                    //サインアウトした場合
                    ProcessingAfterSignOutFromFirebase();
                }
            }
        }

        private void ProcessAfterSignInWithCustomToken(string connectUsername)
        {
            // Order matters. The pool and relations update comes first so the username query in
            // GetSessionIds finds the current id. Then subscribers reload, the launch record is
            // written to the relations document, and App Center gets the user id.
            Task.Run(async () =>
            {
                //firestoreにデータを保存
                await UpdateSessionIdPoolAndSessionIdRelations(CurrentSessionId, connectUsername);
                // Runs after the pool update has been awaited, so the query sees the current id
                // under this username.
                await GetSessionIds(connectUsername);
                NeedReloadAfterFirebaseSignInEventHandler.Invoke(this, EventArgs.Empty);
                SaveAppLaunchToFirestore(connectUsername);
                Microsoft.AppCenter.AppCenter.SetUserId(connectUsername);
            });
        }

        /// <summary>
        /// SignOut
        /// </summary>
        /// <returns></returns>
        private async Task ProcessingAfterSignOutFromFirebase()
        {
            // A new unclaimed session id replaces the old one, SessionIds shrinks to just that id,
            // the caches are emptied and the App Center user id is reset to empty.
            await RegenerateSessionId();
            GeoItemCacheClear();
            Microsoft.AppCenter.AppCenter.SetUserId(string.Empty);
        }

        public void RemoveFieldItemFromCache(FieldItemDocuments fieldItem)
        {
            // IndexOf uses the list's Equals lookup, so only the first match is removed. An item
            // that is not present is a no-op.
            int index = CachedFieldItemDocuments.IndexOf(fieldItem);
            if (index >= 0)
            {
                CachedFieldItemDocuments.RemoveAt(index);
            }
        }

        #region session_id create and get
        private void InitialSettings(string connectUserName = null)
        {
            // Runs in the background. The session id comes from SharedPreferences, or a new one is
            // created if it is empty.
            Task.Run(async () => {
                // CurrentSessionIdを取得
                var sessionId = await GetCurrentSessionId();
                CurrentSessionId = sessionId;

                // With no Firebase user, only the current id is known, so readiness is signalled
                // with SessionIds holding just that id.
                if (string.IsNullOrEmpty(connectUserName))
                {
                    AddSessionIdOnMemory(CurrentSessionId);
                    ExecReadyToAccessFirestoreEventHandler();
                }
                else
                {
                    SignInToFirebaseWithCustomToken(connectUserName); //1 Connectにログイン -> ExecReadyToAccessFirestoreEventHandler
                }

            });
        }

        private async Task<string> GetCurrentSessionId()
        {
            // KeyStore系のbugの影響でSecureStorageからSessionIdが読めなくなる可能性があるので
            // SharedPreferencesのみに記録する
            var firstTokenFromSp = AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, KeyCurrentSessionId, string.Empty);
            // SessionIdがnullだったら新規につくる
            if (string.IsNullOrEmpty(firstTokenFromSp))
            {
                firstTokenFromSp = await CreateSessionId();
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, firstTokenFromSp);
                AgriBusNaviService.Instance.AccountManager.SetCreatedSessionIdsSoFar(firstTokenFromSp);
            }
            // An existing id is returned as stored, without checking that its pool document still
            // exists.
            return firstTokenFromSp;
        }

        public async Task RegenerateSessionId()
        {
            // Blanking first means that if CreateSessionId throws, the next startup finds no id
            // and creates one, rather than reusing the old one.
            AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, string.Empty);
            var newId = await CreateSessionId();
            AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, KeyCurrentSessionId, newId);
            AgriBusNaviService.Instance.AccountManager.SetCreatedSessionIdsSoFar(newId);
            CurrentSessionId = newId;
            // Replacing the list drops all earlier ids, so IsMine returns false for them until
            // GetSessionIds fills the list again.
            SessionIds = new List<string> { newId };
        }

        private async Task<string> CreateSessionId()
        {
            var store = FirebaseFirestore.Instance;
            var item = new HashMap();
            var now = DateTime.Now;
            //DB上ではn年n月n日 n時n分・・・みたいな形で記録される
            item.Put("username", null);
            item.Put("created_at", FirestoreUtility.GetJavaDate(now));
            item.Put("updated_at", FirestoreUtility.GetJavaDate(now));

            // The id is generated on the client, so the document can be created offline and the id
            // used at once.
            var id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var documentReference = store.Collection("session_id_pool").Document(id);
            // SetDocument awaits only when online. Offline, the write is queued by Firestore and
            // the new id is returned without waiting for the server.
            await SetDocument(documentReference, item);
            Android.Util.Log.Debug("____ created new session id", documentReference.Id);
            return documentReference.Id;
        }
        #endregion

        #region get firestore data(once)

        /// <summary>
        /// クエリを指定してデータを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<List<T>> GetDocumentsByQuery<T>(Query query, bool fromCache = false) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            var result = await repository.GetByQuery(query, fromCache);
            // A null repository result becomes an empty list, so callers can enumerate without
            // null checks.
            return result?.ToList() ?? new List<T>();
        }


        /// <summary>
        /// ドキュメントパスを指定してドキュメントを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="documentPath"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<T> GetDocumentByDocumentPath<T>(string documentPath, bool fromCache = false) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            var result = await repository.Get(documentPath, fromCache);
            // Passes the repository result through; null means the document was not found or could
            // not be read.
            return result;
        }

        /// <summary>
        /// ドキュメントパスから複数のドキュメントを取得
        /// リストの中にnullの値が入っていることがあるので注意
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="documentPathList"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<List<T>> GetDocumentsByDocumentPathList<T>(List<string> documentPathList, bool fromCache = false) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            var tasks = new List<Task<T>>();
            // Empty or null paths are skipped, and the rest are fetched in parallel. For example,
            // ["a", "", "b"] with b missing starts 2 reads and returns [a]. Task.WhenAll keeps
            // input order, so results follow the order of the non-empty paths.
            documentPathList.ForEach(documentPath =>
            {
                if (!string.IsNullOrEmpty(documentPath))
                {
                    tasks.Add(repository.Get(documentPath, fromCache));
                }
            });
            var results = await Task.WhenAll(tasks);
            //候補なしはnullが格納されているので削除する
            return results?.Where(result => result != null).ToList();
        }

        /// <summary>
        /// 指定したコレクション以下のドキュメントをすべて取得
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionRef"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<List<T>> GetDocumentsByCollection<T>(CollectionReference collectionRef, bool fromCache = false) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            var result = await repository.GetByCollectionReference(collectionRef, fromCache);
            // Same null-to-empty rule as GetDocumentsByQuery.
            return result?.ToList() ?? new List<T>();
        }

        public async Task<List<T>> GetDocumentsByCollectionFromServer<T>(CollectionReference collectionRef) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            var result = await repository.GetByCollectionReferenceFromServer(collectionRef);
            // Variant that reads from the server; the Check…FromServer helpers use it for their
            // existence tests.
            return result?.ToList() ?? new List<T>();
        }

        /// <summary>
        /// 指定したコレクション以下のドキュメントIdからドキュメントをすべて取得
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionRef"></param>
        /// <param name="documentIds"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<List<T>> GetDocumentsByDocumentIds<T>(CollectionReference collectionRef, List<string> documentIds, bool fromCache = false) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            //propsのドキュメントIdからwhereInを使って条件に合致したドキュメントを取得
            //10個以上はインデックスは作れないので分けて纏める
            var batchCount = Math.Ceiling(documentIds.Count() / (double)NUMBER_OF_LOAD);
            var tasks = new List<Task<IList<T>>>();
            for (int i = 0; i < batchCount; i++)
            {
                var batchedIds = documentIds.Skip(i * NUMBER_OF_LOAD).Take(NUMBER_OF_LOAD).ToList();
                // The batch is turned into a Java object array for the repository's document-id
                // query.
                tasks.Add(repository.GetByDocumentIds(collectionRef, new ArrayList(batchedIds).ToArray(), fromCache));
            }

            var results = await Task.WhenAll(tasks);
            var documents = new List<T>();
            foreach (var result in results)
            {
                // A null batch result is skipped, so one failed batch still lets the others'
                // documents through.
                if (result == null) continue;
                result.ToList().ForEach(document => {
                    documents.Add(document);
                });
            }
            return documents;
        }

        /// <summary>
        /// クエリを使って複数のドキュメントを取得
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionRef"></param>
        /// <param name="fieldPath"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public async Task<List<T>> GetDocumentsByQueryWithWhereIn<T>(CollectionReference collectionRef, FieldPath fieldPath, List<Java.Lang.Object> values) where T : IIdentifiable
        {
            var repository = new FirestoreRepository<T>();
            //propsのドキュメントIdからwhereInを使って条件に合致したドキュメントを取得
            //10個以上はインデックスは作れないので分けて纏める
            var batchCount = Math.Ceiling(values.Count() / (double)NUMBER_OF_LOAD);
            var tasks = new List<Task<IList<T>>>();
            for (int i = 0; i < batchCount; i++)
            {
                var batchedValues = values.Skip(i * NUMBER_OF_LOAD).Take(NUMBER_OF_LOAD).ToList();
                var query = collectionRef.WhereIn(fieldPath, batchedValues);
                tasks.Add(repository.GetByQuery(query));
            }
            var results = await Task.WhenAll(tasks);
            var documents = new List<T>();
            foreach (var result in results)
            {
                if (result == null) continue;
                result.ToList().ForEach(document => {
                    documents.Add(document);
                });
            }
            return documents;
        }

        /// <summary>
        /// 指定したコレクション以下で特定のドキュメントIDに合致するドキュメントを取得
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionRef"></param>
        /// <param name="documentId"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<T> GetDocumentByDocumentId<T>(CollectionReference collectionRef, string documentId, bool fromCache = false) where T : IIdentifiable
        {
            // Uses the batched lookup with a single id and returns the first match, or null when
            // nothing matches.
            var document = (await GetDocumentsByDocumentIds<T>(collectionRef, new List<string> { documentId }, fromCache)).FirstOrDefault();
            return document;
        }

        /// <summary>
        /// このユーザーの全セッションの設定ドキュメントを取得する
        /// </summary>
        public Task<List<NaviGnssSettingsDocument>> LoadGnssSettings() => LoadSettingsOfSessions<NaviGnssSettingsDocument>("navi_settings_gnss");
        /// <summary>
        /// Each loader reads the named root collection's settings subcollection for every session
        /// id in SessionIds and returns them merged.
        /// </summary>
        public Task<List<NaviGnssCorrectionSettingsDocument>> LoadGnssCorrectionSettings() => LoadSettingsOfSessions<NaviGnssCorrectionSettingsDocument>("navi_settings_gnss_correction");
        public Task<List<NaviImuSettingsDocument>> LoadImuSettings() => LoadSettingsOfSessions<NaviImuSettingsDocument>("navi_settings_imu");
        public Task<List<NaviVehicleSettingsDocument>> LoadVehicleSettings() => LoadSettingsOfSessions<NaviVehicleSettingsDocument>("navi_settings_vehicle");
        public Task<List<NaviAutoSteerSettingsDocument>> LoadAutoSteerSettings() => LoadSettingsOfSessions<NaviAutoSteerSettingsDocument>("navi_settings_auto_steer");
        public Task<List<NaviImplementSettingsDocument>> LoadImplementSettings() => LoadSettingsOfSessions<NaviImplementSettingsDocument>("navi_settings_implement");

        private async Task<List<T>> LoadSettingsOfSessions<T>(string rootCollectionKey) where T : IIdentifiable
        {
            // Copies SessionIds first, so a replacement or addition during the await does not
            // disturb the enumeration. For example, 3 session ids with 2 settings documents each
            // give 6 documents in session order.
            var results = await Task.WhenAll(new List<string>(SessionIds).Select(sessionId =>
                GetDocumentsByCollection<T>(AgriBusNaviFirestoreUtility.GetCollectionReference(rootCollectionKey, "settings", sessionId))));
            return results.SelectMany(result => result).ToList();
        }

        /// <summary>
        /// 【使用されていない機能】特定のgeo × normal item のデータを取得
        /// assetsから新規アプリ導入時にDBに置いて削除したデータを取得するのに使用
        /// </summary>
        /// <param name="sessionIds"></param>
        /// <param name="fromCache"></param>
        /// <returns></returns>
        public async Task<List<NaviRecordItemsDocument>> LoadNaviRecordItems(List<string> sessionIds, bool fromCache = false)
        {
            // The sessions collection's document ids are session ids, so the id-batched lookup
            // fetches one record document per given session.
            var collectionRef = FirebaseFirestore.Instance.Collection("navi_record_items").Document("v1").Collection("sessions");
            //propsのドキュメントIdからwhereInを使って条件に合致したドキュメントを取得
            //10個以上はインデックスは作れないので分けて纏める
            var documents = await GetDocumentsByDocumentIds<NaviRecordItemsDocument>(collectionRef, sessionIds, fromCache);
            return documents;
        }
        #endregion

        #region write to firestore
        /// <summary>
        /// 更新内容を送信
        /// </summary>
        /// <param name="batch"></param>
        public async Task BatchCommit(WriteBatch batch, bool forceAsync = false)
        {
            // Refreshes the access token first. Online, it awaits the commit unless forceAsync is
            // set. Offline, it starts the commit without awaiting, because a Firestore write task
            // completes only when the server confirms it, while the local cache reflects the write
            // at once.
            await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceAsync)
                {
                    batch.Commit();
                }
                else
                {
                    await batch.Commit();
                }
            }
            else
            {
                batch.Commit();
            }
        }

        /// <summary>
        /// 単発でデータを更新
        /// </summary>
        /// <param name="documentRef"></param>
        public async Task UpdateDocument(DocumentReference documentRef, IDictionary<string, Java.Lang.Object> keyValuePairs, bool forceAsync = false)
        {
            // Same online and offline rule as BatchCommit. Firestore's Update fails for a missing
            // document, so use SetDocument for new ones.
            await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceAsync)
                {
                    documentRef.Update(keyValuePairs);
                }
                else
                {
                    await documentRef.Update(keyValuePairs);
                }
            }
            else
            {
                documentRef.Update(keyValuePairs);
            }
        }

        /// <summary>
        /// 単発でデータを削除
        /// </summary>
        /// <param name="documentRef"></param>
        /// <returns></returns>
        public async Task DeleteDocument(DocumentReference documentRef, bool forceAsync = false)
        {
            // Same online and offline rule as BatchCommit, applied to a single delete.
            await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceAsync)
                {
                    documentRef.Delete();
                }
                else
                {
                    await documentRef.Delete();
                }
            }
            else
            {
                documentRef.Delete();
            }
        }

        /// <summary>
        /// 単発でデータを書き込み
        /// </summary>
        /// <param name="documentRef"></param>
        /// <param name="values"></param>
        public async Task SetDocument(DocumentReference documentRef, HashMap values)//主に新規ドキュメント作成時に呼ばれる
        {
            // Unlike the other writers this one has no forceAsync and awaits whenever online.
            // Failures are passed to OnDocumentFailureListener with the document path, in both
            // branches.
            await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await documentRef.Set(values)
                  .AddOnFailureListener(new OnDocumentFailureListener(documentRef.Path));
            }
            else
            {
                documentRef.Set(values)
                  .AddOnFailureListener(new OnDocumentFailureListener(documentRef.Path));
            }
        }
        #endregion

        /// <summary>
        /// SessionIdQueueに該当のSessionIdがあれば、それが自分自身がアップロードしたものかチェックする
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public bool IsMine(string sessionId)
        {
            // Checks only SessionIds, so items under followed users' ids in FollowUsersSessionIds
            // return false.
            if (SessionIds.Contains(sessionId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// firestoreにアプリ起動記録を保存する
        /// 表立った目的は日にち毎の課金者定着率の計測、保存されるSessionIdは最新のSessionIdのものなので使い物にならない
        /// session_id_relationの目的を読めば選ぶべき手法だとわかるかもしれない。
        /// </summary>
        public void SaveAppLaunchToFirestore(string connectUsername)
        {
            // Needs both a username and a current session id, and writes only while a Firebase
            // user exists.
            if (string.IsNullOrEmpty(connectUsername) || string.IsNullOrEmpty(CurrentSessionId)) return;

            var user = FirebaseAuth.Instance.CurrentUser;
            if (user != null)
            {
                //firestoreにアプリ起動記録を保存する
                //表立った目的は日にち毎の課金者定着率の計測、保存されるSessionIdは最新のSessionIdのものなので使い物にならない
                //session_id_relationの目的を読めば選ぶべき手法だとわかるかもしれない。
                var firestore = FirebaseFirestore.Instance;
                var documentRef = firestore.Collection("session_id_relations").Document(connectUsername);
                // Stored as one nested map field, last_app_launch, so each launch overwrites the
                // previous record in the user's relations document.
                HashMap item = new HashMap();
                item.Put("session_id", CurrentSessionId);
                item.Put("app_launched_at", FirestoreUtility.GetJavaDate(DateTime.Now));
                var insertParams = new Dictionary<string, Java.Lang.Object>()
                {
                    {"last_app_launch", item }
                };
                UpdateDocument(documentRef, insertParams);
            }
        }

        #region FirestoreService ver 4.n以降
        /// <summary>
        /// フォローしてるユーザーのセッションIdをとるメソッド
        /// </summary>
        /// <param name="connectUsername"></param>
        /// <returns></returns>
        public async Task GetFollowUsersSessionIds(string connectUsername)
        {
            // Reads connect_users/{username} and loads the pool ids of each followed username one
            // after another into FollowUsersSessionIds. It does nothing when the document or its
            // Follows list is missing or empty.
            if (string.IsNullOrEmpty(connectUsername)) return;

            var path = $"connect_users/{connectUsername}";
            var doc = await GetDocumentByDocumentPath<ConnectUserDocument>(path);
            if (doc != null && doc.Follows != null && doc.Follows.Count > 0)
            {
                foreach (var username in doc.Follows)
                {
                    await GetSessionIds(username, followingUser: true);
                }
            }
        }

        public async Task<List<FieldItemPropsDocument>> GetFieldItemProps(bool fromCache = false, int limit = 100)
        {
            // Issues one query per own and followed session id for its newest `limit` props by
            // created_at, all in parallel. For example, 3 own and 2 followed ids with limit 100
            // give 5 queries and up to 500 props.
            var sw = new Stopwatch();
            sw.Start();

            // A copy is used so that the later loops index the same ids that the tasks were built
            // from.
            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);

            var fieldItemProps = new List<FieldItemPropsDocument>();
            //直近10個分だけ纏めて取ってくる
            var tasks = new List<Task<List<FieldItemPropsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                var collectionRef = FirebaseFirestore.Instance.Collection("geo_items_field").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("field_item_props");
                var field = FieldPath.Of("created_at");
                var query = collectionRef.OrderBy(field, Query.Direction.Descending).Limit(limit);
                tasks.Add(GetDocumentsByQuery<FieldItemPropsDocument>(query, fromCache));
            }

            //全てのアイテム取りますよ
            var results = new List<List<FieldItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            // WhenAny returns when either all queries finish or the timeout elapses. It does not
            // throw for faulted queries, which are handled by the status check below.
            await Task.WhenAny(Task.WhenAll(tasks), timeout);

            for (int i = 0; i < sessionIds.Count; i++)
            {
                // Any task that is not RanToCompletion, whether faulted or still running, is
                // reported as a timeout, and its session's props are left out.
                if (tasks[i].Status == TaskStatus.RanToCompletion) { 
                    results.Add(tasks[i].Result);
                    if(tasks[i].Result.Count > 0)
                    {
                        Android.Util.Log.Debug("___GetFieldItemProps", $"{sessionIds[i]} {tasks[i].Result.Count}");
                    }
                }
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("GetFieldItemProps"), 
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] GetFieldItemProps {sessionIds[i]}");
                }
            }

            // Flattened in session order. No duplicate filtering happens here; LoadFieldItems
            // checks ids against the cache.
            foreach (var props in results)
            {
                props.ForEach(props => fieldItemProps.Add(props));
            }

            sw.Stop();
            Console.WriteLine("GetFieldItemPropsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");

            return fieldItemProps;
        }

        public async Task<List<RefLineItemPropsDocument>> GetRefLineItemProps(bool fromCache = false, int limit = 100)
        {
            // Same fan-out, timeout and merge as GetFieldItemProps, applied to
            // ref_line_item_props.
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);
            var refLineItemProps = new List<RefLineItemPropsDocument>();
            //直近10個分だけ纏めて取ってくる
            var tasks = new List<Task<List<RefLineItemPropsDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                var collectionRef = FirebaseFirestore.Instance.Collection("geo_items_ref_line").Document("v1").Collection("sessions").Document(sessionIds[i]).Collection("ref_line_item_props");
                var field = FieldPath.Of("created_at");
                var query = collectionRef.OrderBy(field, Query.Direction.Descending).Limit(limit);
                tasks.Add(GetDocumentsByQuery<RefLineItemPropsDocument>(query, fromCache));
            }
            //全てのアイテム取りますよ
            var results = new List<List<RefLineItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(tasks), timeout);

            for (int i = 0; i < sessionIds.Count; i++)
            {
                // Tasks that did not complete in time are reported and their sessions skipped.
                if (tasks[i].Status == TaskStatus.RanToCompletion) { 
                    results.Add(tasks[i].Result);
                    if (tasks[i].Result.Count > 0)
                    {
                        Android.Util.Log.Debug("___GetRefLineItemProps", $"{sessionIds[i]} {tasks[i].Result.Count}");
                    }
                } 
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("GetRefLineItemProps"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] GetRefLineItemProps {sessionIds[i]}");
                }
            }

            foreach (var props in results)
            {
                props.ForEach(props => refLineItemProps.Add(props));
            }

            sw.Stop();
            Console.WriteLine("GetRefLineItemPropsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");

            return refLineItemProps;
        }

        public async Task LoadFieldItems(int limit = 100, bool fromCache = false, bool loadGeo = true)
        {
            // Adds props that are not cached yet, by Id. With loadGeo, it then fetches geo for
            // every fetched props, including ones already cached, and attaches each geo to every
            // cached entry whose GeoReference equals the geo's DocumentPath.
            var sw = new Stopwatch();
            sw.Start();

            var fieldItems = await GetFieldItemProps(fromCache, limit);
            fieldItems.ForEach(props =>
            {
                // Linear lookup against the current cache for each props, so a props already
                // present keeps its existing entry.
                if (!CachedFieldItemDocuments.Select(documents => documents.Props.Id).Contains(props.Id))
                {
                    var newItem = new FieldItemDocuments(props);
                    AddGeoItemCache(newItem);
                }
            });

            if (loadGeo)
            {
                // Empty GeoReference values are skipped by GetDocumentsByDocumentPathList, and
                // missing geo documents are dropped, so some entries can keep Geo null.
                var geoRefList = fieldItems.Select(props => props.GeoReference).ToList();
                var geoDocuments = await GetDocumentsByDocumentPathList<FieldItemGeoDocument>(geoRefList, fromCache);
                geoDocuments.ForEach(geo =>
                {
                    for (int i = 0;i < CachedFieldItemDocuments.Count;i++) 
                    {
                        if(CachedFieldItemDocuments[i].Props.GeoReference == geo.DocumentPath)
                        {
                            var item = CachedFieldItemDocuments[i];
                            item.SetGeo(geo);
                            CachedFieldItemDocuments[i] = item;
                        }
                    }
                });
            }
            sw.Stop();
            Android.Util.Log.Debug("____LoadFieldItems にかかった時間", $"　{sw.ElapsedMilliseconds}ミリ秒" + $" fieldItems:{fieldItems.Count} loadGeo:{loadGeo}");
        }

        public async Task LoadRefLineItems(int limit = 100, bool fromCache = false, bool loadGeo = true)
        {
            // Parallel to LoadFieldItems for ref lines: it adds missing props by Id and optionally
            // attaches geo by path.
            var sw = new Stopwatch();
            sw.Start();

            var reflineItems = await GetRefLineItemProps(fromCache, limit);
            reflineItems.ForEach(props =>
            {
                if (!CachedRefLineItemDocuments.Select(documents => documents.Props.Id).Contains(props.Id))
                {
                    var newItem = new RefLineItemDocuments(props);
                    AddGeoItemCache(newItem);
                }
            });

            if (loadGeo)
            {
                var geoRefList = reflineItems.Select(props => props.GeoReference).ToList();
                var geoDocuments = await GetDocumentsByDocumentPathList<RefLineItemGeoDocument>(geoRefList, fromCache);
                geoDocuments.ForEach(geo =>
                {
                    for (int i = 0; i < CachedRefLineItemDocuments.Count; i++)
                    {
                        if (CachedRefLineItemDocuments[i].Props.GeoReference == geo.DocumentPath)
                        {
                            var item = CachedRefLineItemDocuments[i];
                            item.SetGeo(geo);
                            CachedRefLineItemDocuments[i] = item;
                        }
                    }
                });
            }
            sw.Stop();
            Android.Util.Log.Debug("____LoadRefLineItems にかかった時間", $"　{sw.ElapsedMilliseconds}ミリ秒" + $" reflineItems:{reflineItems.Count} loadGeo:{loadGeo}");
        }

        public async Task LoadFieldItemDocuments(bool preload, string version = "v1", int limit = 10)
        {
            // Pages field props by ascending name. preload starts from the beginning; otherwise
            // each session's query starts after the last cached entry's name. Each session returns
            // up to `limit`, and after merging only the first `limit` names overall are kept.
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);

            var fieldPropsTasks = new List<Task<List<FieldItemPropsDocument>>>();
            //直近10個分だけ最初に纏めて取ってくる。
            for (int i = 0; i < sessionIds.Count; i++)
            {
                var startAfter = string.Empty;
                // The cursor is the same for every session, because it comes from the shared cache
                // rather than from that session's own results.
                if (CachedFieldItemDocuments.Count != 0 && !preload)
                {
                    startAfter = CachedFieldItemDocuments[CachedFieldItemDocuments.Count - 1].Props.Name;
                }
                var field = FieldPath.Of("name");
                var query = FirebaseFirestore.Instance.Collection("geo_items_field").Document(version).Collection("sessions").Document(sessionIds[i]).Collection("field_item_props")
                    .OrderBy(field, Query.Direction.Ascending).StartAfter(new Java.Lang.String(startAfter)).Limit(limit);
                // fromCache is not passed here, so the repository's default source is used.
                fieldPropsTasks.Add(GetDocumentsByQuery<FieldItemPropsDocument>(query));
            }

            //全てのアイテム取りますよ
            var results = new List<List<FieldItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(fieldPropsTasks), timeout);

            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (fieldPropsTasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(fieldPropsTasks[i].Result);
                } 
                else 
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadFieldItemDocuments"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] LoadFieldItemDocuments {sessionIds[i]}");
                }
            }

            var srcFieldProps = new List<FieldItemPropsDocument>();
            //ここで新しいfield_itemsのリストが作られる、
            var fieldItemProps = results.SelectMany(result => result).OrderBy(props => props.Name).Take(limit).ToList();
            fieldItemProps.ForEach(props =>
            {
                if (!CachedFieldItemDocuments.Select(documents => documents.Props.Id).Contains(props.Id))
                {
                    var newItem = new FieldItemDocuments(props);
                    AddGeoItemCache(newItem);

                }
            });

            //その後field_itemsのリストを使ってgeoを取ってくる
            var geoRefList = fieldItemProps.Select(props => props.GeoReference).ToList();
            // Geo is fetched only for the kept page and matched to cache entries by document path.
            var geoDocuments = await GetDocumentsByDocumentPathList<FieldItemGeoDocument>(geoRefList);
            geoDocuments.ForEach(geo =>
            {
                for (int i = 0; i < CachedFieldItemDocuments.Count; i++)
                {
                    if (CachedFieldItemDocuments[i].Props.GeoReference == geo.DocumentPath)
                    {
                        var item = CachedFieldItemDocuments[i];
                        item.SetGeo(geo);
                        CachedFieldItemDocuments[i] = item;
                    }
                }
            });

            Console.WriteLine("____LoadFieldItemDocumentsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        public async Task PullToRefreshFieldItemDocuments(string version = "v1")
        {
            // With nothing cached there is no date to refresh from, so the first page is loaded
            // instead.
            if (CachedFieldItemDocuments == null || CachedFieldItemDocuments.Count == 0)
            {
                await LoadFieldItemDocuments(true);
                return;
            }

            // Taken before the cache is replaced. For example, cached items created at T1 < T2 <
            // T3 mean everything created at or after T1 is fetched again.
            var earlierDatetime = FirestoreUtility.GetJavaDate(CachedFieldItemDocuments.Min(documents => documents.Props.CreatedAt));
            //キャッシュをクリアして再度取り直す
            CachedFieldItemDocuments = new List<FieldItemDocuments>();
            //更新前の更新された日時よりも後のデータを全て取得する
            var fieldPropsTasks = new List<Task<List<FieldItemPropsDocument>>>();
            // Queries only SessionIds; followed users' ids are not included in this refresh.
            for (int i = 0; i < SessionIds.Count; i++)
            {
                var field = FieldPath.Of("created_at");
                var query = FirebaseFirestore.Instance.Collection("geo_items_field").Document(version).Collection("sessions")
                    .Document(SessionIds[i]).Collection("field_item_props")
                    .WhereGreaterThanOrEqualTo(field, earlierDatetime);
                fieldPropsTasks.Add(GetDocumentsByQuery<FieldItemPropsDocument>(query));
            }

            //全てのアイテム取りますよ
            var results = new List<List<FieldItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(fieldPropsTasks), timeout);
            for (int i = 0; i < SessionIds.Count; i++)
            {
                if (fieldPropsTasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(fieldPropsTasks[i].Result);
                } 
                else 
                {
                    Crashes.TrackError(
                        new TimeoutException("PullToRefreshFieldItemDocuments"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", SessionIds[i] }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] PullToRefreshFieldItemDocuments");
                }
            }

            var srcFieldProps = new List<FieldItemPropsDocument>();
            //ここで新しいfield_itemsのリストが作られる、
            var fieldItemProps = results.SelectMany(result => result).OrderBy(props => props.Name).ToList();
            fieldItemProps.ForEach(props =>
            {
                {
                    var newItem = new FieldItemDocuments(props);
                    AddGeoItemCache(newItem);

                }
            });

            //その後field_itemsのリストを使ってgeoを取ってくる
            var geoRefList = fieldItemProps.Select(props => props.GeoReference).ToList();
            // Geo for the refreshed items is fetched and attached by path.
            var geoDocuments = await GetDocumentsByDocumentPathList<FieldItemGeoDocument>(geoRefList);
            geoDocuments.ForEach(geo =>
            {
                for (int i = 0; i < CachedFieldItemDocuments.Count; i++)
                {
                    if (CachedFieldItemDocuments[i].Props.GeoReference == geo.DocumentPath)
                    {
                        var item = CachedFieldItemDocuments[i];
                        item.SetGeo(geo);
                        CachedFieldItemDocuments[i] = item;
                    }
                }
            });
        }

        public async Task LoadRefLineItemDocuments(bool preload, string version = "v1", int limit = 10)
        {
            // Pages ref line props by created_at descending. preload empties the cache and starts
            // from now; otherwise each session's query starts after the last cached entry's
            // CreatedAt. Only props are loaded, and geo comes later through
            // RefLineItemDocuments.GeoPoints.
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);

            if (preload)
            {
                CachedRefLineItemDocuments = new List<RefLineItemDocuments>();
            }

            var refLinePropsTasks = new List<Task<List<RefLineItemPropsDocument>>>();
            //直近10個分だけ最初に纏めて取ってくる。
            for (int i = 0; i < sessionIds.Count; i++)
            {
                // For example, if the last cached item was created at T, each session returns up
                // to `limit` items created before T, newest first.
                var startAfter = CachedRefLineItemDocuments.Count == 0 || preload ? DateTime.Now : CachedRefLineItemDocuments[CachedRefLineItemDocuments.Count - 1].Props.CreatedAt;
                var field = FieldPath.Of("created_at");
                var query = FirebaseFirestore.Instance.Collection("geo_items_ref_line").Document(version).Collection("sessions").Document(sessionIds[i]).Collection("ref_line_item_props")
                    .OrderBy(field, Query.Direction.Descending).StartAfter(FirestoreUtility.GetJavaDate(startAfter)).Limit(limit);
                refLinePropsTasks.Add(GetDocumentsByQuery<RefLineItemPropsDocument>(query));
            }

            //全てのアイテム取りますよ
            var results = new List<List<RefLineItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(refLinePropsTasks), timeout);

            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (refLinePropsTasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(refLinePropsTasks[i].Result);
                } 
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadRefLineItemDocuments"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] LoadRefLineItemDocuments {sessionIds[i]}");
                }
            }

            var srcRefLineProps = new List<RefLineItemPropsDocument>();
            //ここで新しいref_line_itemsのリストが作られる、
            var refLineItemProps = results.SelectMany(result => result).OrderByDescending(props => props.CreatedAt).Take(limit).ToList();
            refLineItemProps.ForEach(props =>
            {
                if (!CachedRefLineItemDocuments.Select(documents => documents.Props.Id).Contains(props.Id))
                {
                    var newItem = new RefLineItemDocuments(props);
                    AddGeoItemCache(newItem);
                }
            });

            Console.WriteLine("____LoadRefLineItemDocumentsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        public async Task LoadTaskRecordItemDocuments(bool preload, PlanEnum plan, string version = "v1", bool fromCache = false, int limit = 10)
        {
            // Pages root task groups by started_at descending, starting from now on preload or
            // after the last cached record's StartDatetime. Groups older than the plan's retention
            // start are dropped, the group's props are fetched by path, and each group becomes a
            // TaskRecordItemDocuments.
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);

            var taskGroupTasks = new List<Task<List<TaskGroupDocument>>>();
            for (int i = 0; i < sessionIds.Count; i++)
            {
                // A cached record's StartDatetime is the earliest StartDatetime among its props,
                // or DateTime.MinValue if it has none.
                var startAfter = CachedTaskRecordItemDocuments.Count == 0 || preload ? DateTime.Now : CachedTaskRecordItemDocuments[CachedTaskRecordItemDocuments.Count - 1].StartDatetime;
                var field = FieldPath.Of("started_at");
                var query = FirebaseFirestore.Instance.Collection("geo_items_task_group").Document(version).Collection("sessions").Document(sessionIds[i]).Collection("root_tasks")
                    .OrderBy(field, Query.Direction.Descending).StartAfter(FirestoreUtility.GetJavaDate(startAfter)).Limit(limit);
                taskGroupTasks.Add(GetDocumentsByQuery<TaskGroupDocument>(query, fromCache));
            }

            //全てのアイテム取りますよ
            var results = new List<List<TaskGroupDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(taskGroupTasks), timeout);

            for (int i = 0; i < sessionIds.Count; i++)
            {
                if (taskGroupTasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(taskGroupTasks[i].Result);
                } 
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("LoadTaskRecordItemDocuments"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] LoadTaskRecordItemDocuments {sessionIds[i]}");
                }
            }

            var taskGroupList = new List<TaskGroupDocument>();
            //ここで新しいtask_groupのリストが作られる、
            var startTime = ConnectUtils.GetStartTimeForTaskRecordRetentionBy(plan);
            // Strictly after the retention start. For example, with a retention start S, a group
            // that started exactly at S is excluded. The newest `limit` remain after merging.
            taskGroupList = results.SelectMany(result => result).Where(group => group.StartDatetime > startTime).OrderByDescending(group => group.StartDatetime).Take(limit).ToList();

            var propsDocumentPathList = new List<string>();
            taskGroupList.ForEach(item =>
            {
                // Every props path of every kept group goes into one parallel fetch, and missing
                // documents are dropped.
                item.PropsDocumentRefs.ForEach(path => propsDocumentPathList.Add(path));
            });
            var taskRecordItemPropsList = await GetDocumentsByDocumentPathList<TaskRecordItemPropsDocument>(propsDocumentPathList);
            // Snapshot of cached root ids taken before any removal below.
            var cachedRootPropsIds = CachedTaskRecordItemDocuments.Select(documents => documents.PropsDocumentId).ToList();

            taskGroupList.ForEach(taskGroup =>
            {
                var rootPropsDocumentId = taskGroup.Id;
                // A group's props are those whose DocumentPath is listed in its PropsDocumentRefs.
                var propsList = taskRecordItemPropsList.Where(props => taskGroup.PropsDocumentRefs.Contains(props.DocumentPath)).ToList();

                if (cachedRootPropsIds.Contains(rootPropsDocumentId))
                {
                    //キャッシュ上でリロードした時に足りない時
                    //geoのデータが足りないデータは読み直す
                    var discard = CachedTaskRecordItemDocuments.Where(documents => documents.PropsDocumentId == rootPropsDocumentId).FirstOrDefault();
                    // Removing and then adding moves the replaced record to the end of the cache,
                    // which changes the cursor for the next non-preload page.
                    CachedTaskRecordItemDocuments.Remove(discard);
                }
                var newItem = new TaskRecordItemDocuments(propsList, rootPropsDocumentId);
                AddGeoItemCache(newItem);

            });

            Console.WriteLine("____LoadTaskRecordItemDocumentsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }
        #endregion

        public async Task LoadAndCachePeriodicalTaskRecordGroup(DateTime fromDate, DateTime toDate, string version = "v1", bool fromCache = false)
        {
            // Reads only CurrentSessionId's root tasks with started_at in [fromDate, toDate). It
            // fetches every props document individually, keeps those that completed before the
            // timeout, then adds new groups or replaces cached ones at the same index.
            var sw = new Stopwatch();
            sw.Start();

            //taskgroupから遡る
            var query = FirebaseFirestore.Instance.Collection("geo_items_task_group").Document(version).Collection("sessions").Document(CurrentSessionId).Collection("root_tasks")
                .WhereGreaterThanOrEqualTo("started_at", FirestoreUtility.GetJavaDate(fromDate))
                .WhereLessThan("started_at", FirestoreUtility.GetJavaDate(toDate));
            var taskGroupsResults = await GetDocumentsByQuery<TaskGroupDocument>(query, fromCache);

            var cachedRootPropsIds = CachedTaskRecordItemDocuments.Select(documents => documents.PropsDocumentId).ToList();
            var propsTasks = new List<Task<TaskRecordItemPropsDocument>>();
            taskGroupsResults.ForEach(taskGroup =>
            {
                taskGroup.PropsDocumentRefs.ForEach(propsDocumentPath =>
                {
                    propsTasks.Add(GetDocumentByDocumentPath<TaskRecordItemPropsDocument>(propsDocumentPath));
                });
            });
            var propsResults = new List<TaskRecordItemPropsDocument>();

            // 20秒後にタイムアウトするTask
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            // One timeout report covers the whole call, while completed reads are still used
            // below.
            var firstCompletedTask = await Task.WhenAny(Task.WhenAll(propsTasks), timeoutTask);
            if (firstCompletedTask == timeoutTask)
            {
                Crashes.TrackError(
                        new TimeoutException("LoadAndCachePeriodicalTaskRecordGroup")
                    );
                Android.Util.Log.Debug("____", $"[Timed Out] LoadAndCachePeriodicalTaskRecordGroup");
            }

            foreach (var result in propsTasks)
            {
                // Only completed reads are taken, so a group may be built with fewer props than it
                // references.
                if (result.Status == TaskStatus.RanToCompletion)
                {
                    propsResults.Add(result.Result);
                }
            }

            taskGroupsResults.ForEach(taskGroup =>
            {
                var rootPropsDocumentId = taskGroup.Id;
                var propsList = propsResults.ToList().Where(props => taskGroup.PropsDocumentRefs.Contains(props.DocumentPath)).ToList();
                var newItem = new TaskRecordItemDocuments(propsList, rootPropsDocumentId);
                // A new group is appended. A known one is swapped in place, which keeps its
                // position in the cache.
                if (!cachedRootPropsIds.Contains(rootPropsDocumentId))
                {
                    AddGeoItemCache(newItem);
                }
                else
                {
                    //キャッシュ上でリロードした時に足りない時
                    //geoのデータが足りないデータは読み直す
                    var discard = CachedTaskRecordItemDocuments.Where(documents => documents.PropsDocumentId == rootPropsDocumentId).FirstOrDefault();
                    int index = CachedTaskRecordItemDocuments.IndexOf(discard);
                    //置き換える
                    CachedTaskRecordItemDocuments[index] = newItem;

                }
            });

            sw.Stop();
            Android.Util.Log.Debug("____LoadAndCachePeriodicalTaskRecordGroup にかかった時間", $"　{sw.ElapsedMilliseconds}ミリ秒" + $" taskrecordItems:{taskGroupsResults.Count}");
        }

        /// <summary>
        /// PropsId(オーバーロード)画面遷移などで足りない情報を取ってくる時に使う
        /// geo系を含む一式取得する
        /// </summary>
        /// <param name="rootTaskPropsDocumentId"></param>
        /// <returns></returns>
        public async Task LoadTaskRecordItemDocumentsByPropsDocumentId(string rootTaskPropsDocumentId, bool fromCache = false)
        {
            var sw = new Stopwatch();
            sw.Start();

            // Looks only under CurrentSessionId. A record already cached is not replaced, even if
            // the server copy differs.
            var collectionRef = AgriBusNaviFirestoreUtility.GetCollectionReference("geo_items_task_group", "root_tasks", CurrentSessionId);
            var taskGroup = await GetDocumentByDocumentId<TaskGroupDocument>(collectionRef, rootTaskPropsDocumentId, fromCache);
            if (taskGroup != null)
            {
                // The props are read by path in parallel, and missing ones are dropped.
                var propsDocuments = await GetDocumentsByDocumentPathList<TaskRecordItemPropsDocument>(taskGroup.PropsDocumentRefs, fromCache);
                var newItem = new TaskRecordItemDocuments(propsDocuments, rootTaskPropsDocumentId);
                if (!CachedTaskRecordItemDocuments.Select(item => item.PropsDocumentId).Contains(newItem.PropsDocumentId))
                {
                    AddGeoItemCache(newItem);
                }
            }
            sw.Stop();
            Console.WriteLine("____LoadTaskRecordItemDocumentsByPropsDocumentIdにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        /// <summary>
        /// PropsId(オーバーロード)画面遷移などで足りない情報を取ってくる時に使う
        /// geo系を含む一式取得する
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public async Task LoadAndCacheRefLineItemDocumentsByPropsDocumentId(string documentId, bool fromCache = false)
        {
            var sw = new Stopwatch();
            sw.Start();

            // Reads the props by id under CurrentSessionId, then its geo by the props'
            // GeoReference. An existing cache entry gets both replaced in place; otherwise a new
            // entry is added.
            var collectionRef = AgriBusNaviFirestoreUtility.GetCollectionReference("geo_items_ref_line", "ref_line_item_props", CurrentSessionId);
            var refLineItemProps = await GetDocumentByDocumentId<RefLineItemPropsDocument>(collectionRef, documentId, fromCache);
            var refLineItemGeo = await GetDocumentByDocumentPath<RefLineItemGeoDocument>(refLineItemProps.GeoReference, fromCache);

            var cachedData = CachedRefLineItemDocuments.Where(documents => documents.Props.Id == refLineItemProps.Id).FirstOrDefault();
            if (cachedData == null || cachedData.Props == null)
            {
                var addData = new RefLineItemDocuments(refLineItemProps, refLineItemGeo);
                AddGeoItemCache(addData);
            }
            else
            {
                cachedData.SetProps(refLineItemProps);
                cachedData.SetGeo(refLineItemGeo);
            }
            sw.Stop();
            Console.WriteLine("____LoadAndCacheRefLineItemDocumentsByPropsDocumentIdにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        /// <summary>
        /// PropsId(オーバーロード)画面遷移などで足りない情報を取ってくる時に使う
        /// geo系を含む一式取得する
        /// </summary>
        /// <param name="propsDocumentId"></param>
        /// <returns></returns>
        public async Task LoadFieldItemDocumentsByPropsDocumentId(string propsDocumentId)
        {
            // Same flow as the ref line version: read the props by id under CurrentSessionId, then
            // the geo, then update or add the cache entry.
            var collectionRef = AgriBusNaviFirestoreUtility.GetCollectionReference("geo_items_field", "field_item_props", CurrentSessionId);
            var fieldItemProps = await GetDocumentByDocumentId<FieldItemPropsDocument>(collectionRef, propsDocumentId);
            var fieldItemGeo = await GetDocumentByDocumentPath<FieldItemGeoDocument>(fieldItemProps.GeoReference);

            var cachedData = CachedFieldItemDocuments.Where(documents => documents.Props.Id == fieldItemProps.Id).FirstOrDefault();
            if(cachedData == null || cachedData.Props == null)
            {
                var addData = new FieldItemDocuments(fieldItemProps, fieldItemGeo);
                AddGeoItemCache(addData);
            }
            else
            {
                cachedData.SetProps(fieldItemProps);
                cachedData.SetGeo(fieldItemGeo);
            }
        }

        /// <summary>
        /// propsのドキュメントパスから圃場情報(geoを含む)を取り直してキャッシュを更新する
        /// 非同期で並列で処理を行い全て終われば、コールバックで返却される
        /// </summary>
        /// <param name="propsDocuments"></param>
        /// <param name="callback"></param>
        public async void LoadFieldItemDocumentsByProps(List<FieldItemPropsDocument> propsDocuments, Action<List<FieldItemDocuments>> callback)
        {
            // async void: results come only through the callback, which receives the whole live
            // CachedFieldItemDocuments list, not just the reloaded items. Props are re-read by
            // path, then their geo, both in parallel.
            var propsTasks = new List<Task<FieldItemPropsDocument>>();
            propsDocuments.Select(props => props.DocumentPath).ToList().ForEach(path =>
                {
                    propsTasks.Add(GetDocumentByDocumentPath<FieldItemPropsDocument>(path));
                });

            var propsResults = (await Task.WhenAll(propsTasks)).Where(props => props != null).ToArray();
            var geoTasks = new List<Task<FieldItemGeoDocument>>();
            if (propsResults.Length > 0)
            {
                for (int i = 0; i < propsResults.Length; i++)
                {
                    var geoPath = propsResults[i].GeoReference;
                    geoTasks.Add(GetDocumentByDocumentPath<FieldItemGeoDocument>(geoPath));
                }
            }
            var geoResults = (await Task.WhenAll(geoTasks)).Where(geo => geo != null).ToArray();
            propsResults.ToList().ForEach(props =>
            {
                var cachedData = CachedFieldItemDocuments.Where(documents => documents.Props.Id == props.Id).FirstOrDefault();
                // A props that is not cached is added only when its geo was found, so an item
                // without geo is not added here.
                if ((cachedData == null || cachedData.Props == null))
                {
                    var geo = geoResults.ToList().Where(geo => geo.DocumentPath == props.GeoReference).FirstOrDefault();
                    if (geo != null)
                    {
                        var newItem = new FieldItemDocuments(props, geo);
                        AddGeoItemCache(newItem);
                    }
                }
                else
                {
                    for (int i = 0; i < CachedFieldItemDocuments.Count; i++)
                    {
                        if(CachedFieldItemDocuments[i].Props.Id == props.Id)
                        {
                            CachedFieldItemDocuments[i].SetProps(props);
                            // A cached entry gets the new props and the geo matched by path, which
                            // is null if that geo was not found.
                            CachedFieldItemDocuments[i].SetGeo(geoResults.ToList().Where(geo => geo.DocumentPath == props.GeoReference).FirstOrDefault());
                            break;
                        }
                    }
                }
            });
            callback(CachedFieldItemDocuments);
        }

        /// <summary>
        /// ドキュメントパスから圃場のドキュメントを取得する
        /// キャッシュにあればそれを返却する
        /// </summary>
        /// <param name="documentPath"></param>
        /// <returns></returns>
        public async Task<FieldItemDocuments> GetFieldItemDocuments(string documentPath)
        {
            // A cache hit by DocumentPath is returned as is. A miss reads only the props, and the
            // new entry starts with Geo null, to be filled later by GeoPoints().
            var cache = CachedFieldItemDocuments?.Where(documents => documents.Props.DocumentPath == documentPath)?.FirstOrDefault();
            if (cache != null) return cache;

            var props = await GetDocumentByDocumentPath<FieldItemPropsDocument>(documentPath);
            if (props != null)
            {
                var newDocument = new FieldItemDocuments(props);
                AddGeoItemCache(newDocument);
                return newDocument;
            }
            return null;
        }

        /// <summary>
        /// 圃場名、面積、LatLngs(緯線経線の座標が入ったList)で登録(Geoを含む)
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="area"></param>
        /// <param name="latLngs"></param>
        /// <returns></returns>
        public async Task CreateFieldItem(string fieldName, double area, List<LatLng> latLngs, bool needReload = true)
        {
            // Writes a geo document and a props document under CurrentSessionId in one batch, with
            // ids made on the client. The props hold the name, the area, the summed edge length,
            // the UTM bounding box and a reference to the geo document. An empty point list writes
            // nothing.
            if (latLngs.Count == 0) return;
            var batch = FirebaseFirestore.Instance.Batch();

            var now = DateTime.Now;
            var dateProps = FirestoreUtility.GetJavaDate(now);

            // 圃場位置情報を保存するドキュメントを作成して値を保存
            var propsDocumentId = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var fieldPropsDocRef = FirebaseFirestore.Instance.Collection("geo_items_field").Document("v1").Collection("sessions").Document(CurrentSessionId)
               .Collection("field_item_props").Document(propsDocumentId);

            var geoDocumentId = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var fieldGeoDocRef = FirebaseFirestore.Instance.Collection("geo_items_field").Document("v1").Collection("sessions").Document(CurrentSessionId)
               .Collection("field_item_geo").Document(geoDocumentId);

            // The bounding box corners are stored so that GetAroundFields can range-query
            // shape_min_utm_point.x.
            var shapeMinUtmPoint = GetShapeMinUtmPoint(latLngs);
            var shapeMinUtmPointMap = new HashMap();
            shapeMinUtmPointMap.Put("utm_zone", shapeMinUtmPoint.Zone.ZoneString);
            shapeMinUtmPointMap.Put("x", shapeMinUtmPoint.X);
            shapeMinUtmPointMap.Put("y", shapeMinUtmPoint.Y);
            shapeMinUtmPointMap.Put("z", shapeMinUtmPoint.Z);

            var shapeMaxUtmPoint = GetShapeMaxUtmPoint(latLngs);
            var shapeMaxUtmPointMap = new HashMap();
            shapeMaxUtmPointMap.Put("utm_zone", shapeMaxUtmPoint.Zone.ZoneString);
            shapeMaxUtmPointMap.Put("x", shapeMaxUtmPoint.X);
            shapeMaxUtmPointMap.Put("y", shapeMaxUtmPoint.Y);
            shapeMaxUtmPointMap.Put("z", shapeMaxUtmPoint.Z);

            HashMap fieldItemProps = new HashMap();
            fieldItemProps.Put("session_id", CurrentSessionId);
            fieldItemProps.Put("name", fieldName ?? "");
            fieldItemProps.Put("caption", "");
            fieldItemProps.Put("area", area);
            // Sum of the distances between consecutive points, see GetLengthBetweenCoordinates.
            var length = GetLengthBetweenCoordinates(latLngs);
            fieldItemProps.Put("length", length);
            fieldItemProps.Put("shape_max_utm_point", shapeMaxUtmPointMap);
            fieldItemProps.Put("shape_min_utm_point", shapeMinUtmPointMap);
            fieldItemProps.Put("old_geo_info_key", null);
            // Stored as a DocumentReference, which the props document exposes as GeoReference for
            // later geo lookups.
            fieldItemProps.Put("geo_ref", fieldGeoDocRef);
            fieldItemProps.Put("created_at", dateProps);
            fieldItemProps.Put("updated_at", dateProps);
            fieldItemProps.Put("should_sync", FirestoreUtility.GetJavaDate(DateTime.Now));

            HashMap fieldItemGeo = new HashMap();
            // Altitude is set to 0 for every point before the points are packed into the binary
            // blob.
            var geoPoints = latLngs.Select(latLng => new GeoPoint(latLng.Latitude, latLng.Longitude, 0)).ToList();
            var geoPointsBlob = AgriBusNaviFirestoreUtility.GetFieldItemsGeometriesBlob(geoPoints);
            fieldItemGeo.Put("session_id", CurrentSessionId);
            fieldItemGeo.Put("geo_points", Blob.FromBytes(geoPointsBlob));
            fieldItemGeo.Put("created_at", dateProps);
            fieldItemGeo.Put("updated_at", dateProps);

            batch.Set(fieldGeoDocRef, fieldItemGeo);
            // Both sets go in one batch, so Firestore applies them together.
            batch.Set(fieldPropsDocRef, fieldItemProps);
            await BatchCommit(batch);
            // Reloading reads the new props and geo back into CachedFieldItemDocuments. With
            // needReload false the cache does not change.
            if(needReload) await LoadFieldItemDocumentsByPropsDocumentId(propsDocumentId);
        }

        public List<GeoPoint> GetGeoPointList(Shape shape)
        {
            // Copies the shape's points by index, in order, into a new list.
            var list = new List<GeoPoint>();
            for (int i = 0; i < shape.Count; i++)
            {
                list.Add(shape[i]);
            }
            return list;
        }

        /// <summary>
        /// 指定したSessionIds配列の中の圃場情報からから現在地付近を絞る
        /// </summary>
        /// <param name="currentLocation"></param>
        /// <returns></returns>
        public async Task GetAroundFields(UtmPoint currentLocation, int offset_meter = 300, bool fromCache = false, int start = 0, int batchSize = 10)
        {
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);
            // RemoveRange throws if start is larger than the combined id count.
            sessionIds.RemoveRange(0, start);

            // For example, 4 ids after the skip with batchSize 10 means 4 queries.
            batchSize = Math.Min(batchSize, sessionIds.Count);

            var fieldItemProps = new List<FieldItemPropsDocument>();
            var geoDocumentPathList = new List<string>();

            var tasks = new List<Task<List<FieldItemPropsDocument>>>();

            //直近規定回数分だけ纏めて取ったうえで、現在地付近を絞る
            for (int i = 0; i < batchSize; i++)
            {
                var query = FirebaseFirestore.Instance.Collection("geo_items_field").Document("v1").Collection("sessions").Document(sessionIds[i])
                    .Collection("field_item_props")
                    //x軸の始点が近いか
                    .WhereGreaterThanOrEqualTo("shape_min_utm_point.x", currentLocation.X - offset_meter)
                    .WhereLessThanOrEqualTo("shape_min_utm_point.x", currentLocation.X + offset_meter);
                tasks.Add(GetDocumentsByQuery<FieldItemPropsDocument>(query, fromCache));
            }

            // 読み込まれた結果が入る
            var results = new List<List<FieldItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(tasks), timeout);

            for (int i = 0; i < batchSize; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(tasks[i].Result);
                    if (tasks[i].Result.Count > 0)
                    {
                        Android.Util.Log.Debug("___GetAroundFields", $"{sessionIds[i]} {tasks[i].Result.Count}");
                    }
                } 
                else
                {
                    Crashes.TrackError(
                        new TimeoutException("GetAroundFields"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" },
                            { "IsInternetAvailable", NetworkUtility.CheckInternetIsAvailable().ToString() },
                            { "NetworkAccess", Connectivity.NetworkAccess.ToString() }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] GetAroundFields {sessionIds[i]}");
                }
            }

            foreach (var props in results)
            {
                // For example, location X=500000, Y=4000000 with offset 300 keeps props whose min
                // corner lies in x 499700–500300 and y 3999700–4000300. Props with a null min
                // point fail the comparison and are dropped.
                props.Where(props => props.ShapeMinUtmPoint?.Y >= currentLocation.Y - offset_meter && props.ShapeMinUtmPoint?.Y <= currentLocation.Y + offset_meter)
                    .ToList().ForEach(props => fieldItemProps.Add(props));
            }

            // 被っているものの取り除き前提で新たに取得するものを発掘する
            fieldItemProps.ForEach(props =>
            {
                // Comparing with false means nothing is added when the cache itself is null.
                if (CachedFieldItemDocuments?.Select(documents => documents.Props.Id)?.Contains(props.Id) == false)
                {
                    var newItem = new FieldItemDocuments(props);
                    AddGeoItemCache(newItem);
                }
                // Geo is requested only for cached entries that still lack it, so repeated scans
                // do not re-read geo already attached.
                if (CachedFieldItemDocuments?.Where(item => item.Props.Id == props.Id && item.Geo == null).FirstOrDefault() != null)
                {
                    geoDocumentPathList.Add(props.GeoReference);
                }
            });

            if (geoDocumentPathList.Count > 0)
            {
                var geoDocuments = await GetDocumentsByDocumentPathList<FieldItemGeoDocument>(geoDocumentPathList);
                geoDocuments.ForEach(geo =>
                {
                    for (int i = 0; i < CachedFieldItemDocuments.Count; i++)
                    {
                        // Attaches geo only where it is still missing, so an existing Geo is kept.
                        if (CachedFieldItemDocuments[i].Props.GeoReference == geo.DocumentPath && CachedFieldItemDocuments[i].Geo == null)
                        {
                            CachedFieldItemDocuments[i].SetGeo(geo);
                        }
                    }
                });
            }
            sw.Stop();
            Console.WriteLine("___GetAroundFieldsにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        public async Task GetAroundRefLines(UtmPoint currentLocation, int offset_meter = 300, bool fromCache = false, int start = 0, int batchSize = 10)
        {
            // Same scan and filter as GetAroundFields, applied to ref line props.
            var sw = new Stopwatch();
            sw.Start();

            var sessionIds = new List<string>(SessionIds);
            sessionIds.AddRange(FollowUsersSessionIds);
            sessionIds.RemoveRange(0, start);

            batchSize = Math.Min(batchSize, sessionIds.Count);

            var refLineItemProps = new List<RefLineItemPropsDocument>();
            var geoDocumentPathList = new List<string>();
            var tasks = new List<Task<List<RefLineItemPropsDocument>>>();

            //直近規定回数分だけ纏めて取ったうえで、現在地付近を絞る
            for (int i = 0; i < batchSize; i++)
            {
                var query = FirebaseFirestore.Instance.Collection("geo_items_ref_line").Document("v1").Collection("sessions").Document(sessionIds[i])
                    .Collection("ref_line_item_props")
                    //x軸の始点が近いか
                    .WhereGreaterThanOrEqualTo("shape_min_utm_point.x", currentLocation.X - offset_meter)
                    .WhereLessThanOrEqualTo("shape_min_utm_point.x", currentLocation.X + offset_meter);

                tasks.Add(GetDocumentsByQuery<RefLineItemPropsDocument>(query, fromCache));
            }

            // 読み込まれた結果が入る
            var results = new List<List<RefLineItemPropsDocument>>();

            // 20秒後にタイムアウトするTask
            var timeout = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_OF_SECONDS));

            await Task.WhenAny(Task.WhenAll(tasks), timeout);

            for (int i = 0; i < batchSize; i++)
            {
                if (tasks[i].Status == TaskStatus.RanToCompletion) {
                    results.Add(tasks[i].Result);
                    if (tasks[i].Result.Count > 0)
                    {
                        Android.Util.Log.Debug("___GetAroundRefLines", $"{sessionIds[i]} {tasks[i].Result.Count}");
                    }
                }
                else 
                {
                    Crashes.TrackError(
                        new TimeoutException("GetAroundRefLines"),
                        new Dictionary<string, string>
                        {
                            { "Session Id:", sessionIds[i] },
                            { "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername ?? "null" },
                            { "FirebaseAuth.Uid", FirebaseAuth.Instance.CurrentUser?.Uid ?? "null" },
                            { "IsInternetAvailable", NetworkUtility.CheckInternetIsAvailable().ToString() },
                            { "NetworkAccess", Connectivity.NetworkAccess.ToString() }
                        }
                    );
                    Android.Util.Log.Debug("____", $"[Timed Out] GetAroundRefLines {sessionIds[i]}");
                }
            }

            foreach (var props in results)
            {
                props.Where(props => props.ShapeMinUtmPoint?.Y >= currentLocation.Y - offset_meter && props.ShapeMinUtmPoint?.Y <= currentLocation.Y + offset_meter)
                    .ToList().ForEach(props => refLineItemProps.Add(props));
            }

            // 被っているものを取り除いて新たに取得するものを発掘する
            refLineItemProps.ForEach(props =>
            {
                if (CachedRefLineItemDocuments?.Select(documents => documents.Props.Id)?.Contains(props.Id) == false)
                {
                    var newItem = new RefLineItemDocuments(props);
                    AddGeoItemCache(newItem);
                }
                if (CachedRefLineItemDocuments?.Where(item => item.Props.Id == props.Id && item.Geo == null).FirstOrDefault() != null)
                {
                    geoDocumentPathList.Add(props.GeoReference);
                }
            });

            if (geoDocumentPathList.Count > 0)
            {
                var geoDocuments = await GetDocumentsByDocumentPathList<RefLineItemGeoDocument>(geoDocumentPathList);
                geoDocuments.ForEach(geo =>
                {
                    for (int i = 0; i < CachedRefLineItemDocuments.Count; i++)
                    {
                        // Unlike GetAroundFields, the geo is set on every entry with a matching
                        // path, including ones that already had geo.
                        if (CachedRefLineItemDocuments[i].Props.GeoReference == geo.DocumentPath)
                        {
                            CachedRefLineItemDocuments[i].SetGeo(geo);
                        }
                    }
                });
            }
            sw.Stop();
            Console.WriteLine("___GetAroundRefLinesにかかった時間" + $"　{sw.ElapsedMilliseconds}ミリ秒");
        }

        /// <summary>
        /// 緯度経度リストからUTM最小座標を計算
        /// </summary>
        /// <param name="latLngs"></param>
        /// <returns></returns>
        private UtmPoint GetShapeMinUtmPoint(List<LatLng> latLngs)
        {
            // 座標リストをUTM座標に変換
            var utmPoints = latLngs.Select(latLng => new LatLonPoint(latLng.Latitude, latLng.Longitude, 0))
                .Select(latLngPoint => latLngPoint.ToUtmPoint()).ToList();

            // 各座標から X・Y・Z 座標の最小値を取得
            var utm_x_min = utmPoints.Select(utmPoint => utmPoint.X).Min();
            var utm_y_min = utmPoints.Select(utmPoint => utmPoint.Y).Min();
            var utm_z_min = utmPoints.Select(utmPoint => utmPoint.Z).Min();

            // Zone情報をセット
            var zone = new UtmZone(latLngs[0].Latitude, latLngs[0].Longitude);

            // Each axis minimum is taken independently, so the result need not be a real vertex.
            // For example, points (x 10, y 5) and (x 3, y 8) give (3, 5). The zone comes from the
            // first point. An empty list makes Min throw.
            return new UtmPoint(utm_x_min, utm_y_min, utm_z_min, zone);
        }

        /// <summary>
        /// 緯度経度リストからUTM最大座標を計算
        /// </summary>
        /// <param name="latLngs"></param>
        /// <returns></returns>
        private UtmPoint GetShapeMaxUtmPoint(List<LatLng> latLngs)
        {
            // 座標リストをUTM座標に変換
            var utmPoints = latLngs.Select(latLng => new LatLonPoint(latLng.Latitude, latLng.Longitude, 0))
                .Select(latLngPoint => latLngPoint.ToUtmPoint()).ToList();

            // 各座標から X・Y・Z 座標の最大値を取得
            var utm_x_max = utmPoints.Select(utmPoint => utmPoint.X).Max();
            var utm_y_max = utmPoints.Select(utmPoint => utmPoint.Y).Max();
            var utm_z_max = utmPoints.Select(utmPoint => utmPoint.Z).Max();

            // Zone情報をセット
            var zone = new UtmZone(latLngs[0].Latitude, latLngs[0].Longitude);

            // Per-axis maxima, for example (x 10, y 8) from the points above, with the zone of the
            // first point.
            return new UtmPoint(utm_x_max, utm_y_max, utm_z_max, zone);
        }

        /// <summary>
        /// 緯度経度リストから隣り合わせの座標同士の距離を計算
        /// </summary>
        /// <param name="latLngs"></param>
        /// <returns></returns>
        private double GetLengthBetweenCoordinates(List<LatLng> latLngs)
        {
            // Sums the distances between consecutive pairs: n points give n−1 segments, and 0 or 1
            // point gives 0.
            var length = 0D;
            for (int i = 0; i < latLngs.Count - 1; i++)
            {
                float[] results = new float[3];
                var latLng1 = latLngs[i];
                var latLng2 = i == latLngs.Count - 1 ? latLngs[0] : latLngs[i + 1];
                // Location.DistanceBetween writes the distance in meters into results[0].
                Location.DistanceBetween(latLng1.Latitude, latLng1.Longitude, latLng2.Latitude, latLng2.Longitude, results);
                length += results[0];
            }
            return length;
        }

        /// <summary>
        /// 座標の地理情報が正しい値か確認
        /// </summary>
        /// <param name="item"></param>
        /// <param name="geoPoints"></param>
        /// <returns></returns>
        private bool CheckNumericValuesIsCorrect(GeoInfoItem item, List<GeoPoint> geoPoints)
        {
            // Rejects NaN or infinite values in either bounding corner or in any point's latitude,
            // longitude or Z.
            if (!CheckShapeUtmPointValuesIsCorrect(item.ShapeMaxUtmPoint)) return false;
            if (!CheckShapeUtmPointValuesIsCorrect(item.ShapeMinUtmPoint)) return false;

            for (int i = 0; i < geoPoints.Count; i++)
            {
                if (!double.IsFinite(geoPoints[i].LatLonPoint.Lat)) return false;
                if (!double.IsFinite(geoPoints[i].LatLonPoint.Lon)) return false;
                if (!double.IsFinite(geoPoints[i].LatLonPoint.Z)) return false;
            }

            return true;
        }

        /// <summary>
        /// 座標値（ネスト）の地理情報が正しい値か確認
        /// </summary>
        /// <param name="item"></param>
        /// <param name="geoPoints"></param>
        /// <returns></returns>
        private bool CheckNumericValuesIsCorrect(GeoInfoItem item, List<List<GeoPoint>> geoPoints)
        {
            // Same checks as the flat overload, applied to every point of every sublist.
            if (!CheckShapeUtmPointValuesIsCorrect(item.ShapeMaxUtmPoint)) return false;
            if (!CheckShapeUtmPointValuesIsCorrect(item.ShapeMinUtmPoint)) return false;

            for (int i = 0; i < geoPoints.Count; i++)
            {
                for (int j = 0; j < geoPoints[i].Count; j++)
                {
                    if (!double.IsFinite(geoPoints[i][j].LatLonPoint.Lat)) return false;
                    if (!double.IsFinite(geoPoints[i][j].LatLonPoint.Lon)) return false;
                    if (!double.IsFinite(geoPoints[i][j].LatLonPoint.Z)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// UTM地理情報が正しい値か確認
        /// </summary>
        /// <param name="utmPoint"></param>
        /// <returns></returns>
        private bool CheckShapeUtmPointValuesIsCorrect(UtmPoint utmPoint)
        {
            // Finite X, Y and Z are required; a single NaN or infinity fails.
            if (!double.IsFinite(utmPoint.X)) return false;
            if (!double.IsFinite(utmPoint.Y)) return false;
            if (!double.IsFinite(utmPoint.Z)) return false;
            return true;
        }

        #region Migration
        private async Task<bool> CheckExistSettingsGroupFromServer(string sessionId)
        {
            // True when the session has at least one settings group document on the server.
            var collectionRef = FirebaseFirestore.Instance.Collection("navi_settings_group").Document("v1").Collection("sessions").Document(sessionId).Collection("groups");
            var documents = await GetDocumentsByCollectionFromServer<NaviSettingGroupsDocument>(collectionRef);
            return documents.Count > 0;
        }

        private async Task<bool> CheckExistAutoSteerSettingsFromServer(string sessionId)
        {
            // Same server existence test for auto steer settings.
            var collectionRef = FirebaseFirestore.Instance.Collection("navi_settings_auto_steer").Document("v1").Collection("sessions").Document(sessionId).Collection("settings");
            var documents = await GetDocumentsByCollectionFromServer<NaviAutoSteerSettingsDocument>(collectionRef);
            return documents.Count > 0;
        }
        private async Task<bool> CheckExistImplementSettingsFromServer(string sessionId)
        {
            // Same server existence test for implement settings.
            var collectionRef = FirebaseFirestore.Instance.Collection("navi_settings_implement").Document("v1").Collection("sessions").Document(sessionId).Collection("settings");
            var documents = await GetDocumentsByCollectionFromServer<NaviImplementSettingsDocument>(collectionRef);
            return documents.Count > 0;
        }
        private async Task<bool> CheckExistVehicleSettingsFromServer(string sessionId)
        {
            // Same server existence test for vehicle settings.
            var collectionRef = FirebaseFirestore.Instance.Collection("navi_settings_vehicle").Document("v1").Collection("sessions").Document(sessionId).Collection("settings");
            var documents = await GetDocumentsByCollectionFromServer<NaviVehicleSettingsDocument>(collectionRef);
            return documents.Count > 0;
        }
        #endregion

        /// <summary>
        /// Pairs a field's props with its geo document. Geo can be null and is fetched on demand by
        /// GeoPoints.
        /// </summary>
        public class FieldItemDocuments : IGeoItemDocuments
        {
            public FieldItemPropsDocument Props { get; private set; }
            public FieldItemGeoDocument Geo { get; private set; }
            public string PropsDocumentId { get; }
            public DateTime DateTimeForSorting { get; }

            public FieldItemDocuments(FieldItemPropsDocument props, FieldItemGeoDocument geo = null)
            {
                Props = props;
                Geo = geo;
                // With null props, PropsDocumentId stays null and DateTimeForSorting keeps its
                // default value.
                if (props != null)
                {
                    PropsDocumentId = props.Id;
                    DateTimeForSorting = props.CreatedAt;
                }
            }

            public async Task<List<GeoPointForFieldItem>> GeoPoints()
            {
                // Fetches the geo only once, while it is missing, and returns null when there is
                // still no geo or no points.
                if (Props != null && Geo == null)
                {
                    await GetGeoDocuments(Props.GeoReference);
                }
                return Geo != null && Geo.GeoPoints != null ? Geo.GeoPoints : null;
            }

            private async Task GetGeoDocuments(string geoRef)
            {
                var repository = new FirestoreRepository<FieldItemGeoDocument>();
                // The result is stored even when null, so a missing document leaves Geo null and a
                // later call tries again.
                var geo = await repository.Get(geoRef);
                SetGeo(geo);
            }

            public void SetProps(FieldItemPropsDocument props)
            {
                Props = props;
            }

            public void SetGeo(FieldItemGeoDocument geo)
            {
                Geo = geo;
            }
        }

        /// <summary>
        /// ディレクトリ構造の最小単位はPropertyにコレクションが含まれた物
        /// </summary>
        public class TaskRecordItemDocuments : IGeoItemDocuments
        {
            /// <summary>
            /// Id of the root props document; the single-value properties below read that root's
            /// props from PropsList.
            /// </summary>
            public string PropsDocumentId { get; }
            public string SessionId
            {
                get
                {
                    // Null when the root props are not in PropsList.
                    return PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.SessionId).FirstOrDefault();
                }
            }
            public string Name
            {
                get
                {
                    return PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.Name).FirstOrDefault();
                }
                set
                {
                    // Writes through to the root props object, so the root props must be present
                    // in PropsList.
                    GetRootPropsDocument().Name = value;
                }
            }
            public string Caption
            {
                get
                {
                    return PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.Caption).FirstOrDefault();
                }
                set
                {
                    GetRootPropsDocument().Caption = value;
                }
            }
            public string FieldItemPropsRef
            {
                get
                {
                    return PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.FieldItemPropsRef).FirstOrDefault();
                }
            }
            public double Distance
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // Sum of every props' Distance, and 0 for an empty list.
                        return PropsList.Sum(props => props.Distance);
                    }
                    return 0;
                }
            }
            public double WorkedArea
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        return PropsList.Sum(props => props.WorkedArea);
                    }
                    return 0;
                }
            }
            public double OverlappedArea
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        return PropsList.Sum(props => props.OverlappedArea);
                    }
                    return 0;
                }
            }
            public double WorkedAreaOnStarted
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // The earliest start value among the props.
                        return PropsList.Min(props => props.WorkedAreaOnStarted);
                    }
                    return 0;
                }
            }
            public double WorkedAreaOnEnded
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // The latest end value among the props.
                        return PropsList.Max(props => props.WorkedAreaOnEnded);
                    }
                    return 0;
                }
            }
            public DateTime StartDatetime
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // The earliest props StartDatetime, or DateTime.MinValue when the list is
                        // empty.
                        return PropsList.Min(props => props.StartDatetime);
                    }
                    return DateTime.MinValue;
                }
            }
            public DateTime EndDatetime
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        return PropsList.Max(props => props.EndDatetime);
                    }
                    return DateTime.MinValue;
                }
            }
            public DateTime UpdatedAt
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        return PropsList.Max(props => props.UpdatedAt);
                    }
                    return DateTime.MinValue;
                }
            }
            public ShapeUtmPoint ShapeMaxUtmPoint
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // Per-axis maxima across all props, with a missing point counted as 0. The
                        // zone comes from the root props, or empty if absent.
                        var shapeMaxUtmPointX = PropsList.Max(props => props.ShapeMaxUtmPoint?.X ?? 0);
                        var shapeMaxUtmPointY = PropsList.Max(props => props.ShapeMaxUtmPoint?.Y ?? 0);
                        var shapeMaxUtmPointZ = PropsList.Max(props => props.ShapeMaxUtmPoint?.Z ?? 0);
                        var shapeMaxUtmPointZone = PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.ShapeMaxUtmPoint?.UtmZone).FirstOrDefault() ?? string.Empty;
                        return new ShapeUtmPoint(shapeMaxUtmPointX, shapeMaxUtmPointY, shapeMaxUtmPointZ, shapeMaxUtmPointZone);
                    }
                    return new ShapeUtmPoint(0, 0, 0, string.Empty);
                }
            }
            public ShapeUtmPoint ShapeMinUtmPoint
            {
                get
                {
                    if (PropsList.Count > 0)
                    {
                        // Per-axis minima across all props; the zone again comes from the root
                        // props.
                        var shapeMinUtmPointX = PropsList.Min(props => props.ShapeMinUtmPoint.X);
                        var shapeMinUtmPointY = PropsList.Min(props => props.ShapeMinUtmPoint.Y);
                        var shapeMinUtmPointZ = PropsList.Min(props => props.ShapeMinUtmPoint.Z);
                        var shapeMinUtmPointZone = PropsList.Where(props => props.Id == PropsDocumentId).Select(props => props.ShapeMinUtmPoint?.UtmZone).FirstOrDefault() ?? string.Empty;
                        return new ShapeUtmPoint(shapeMinUtmPointX, shapeMinUtmPointY, shapeMinUtmPointZ, shapeMinUtmPointZone);
                    }
                    return new ShapeUtmPoint(0, 0, 0, string.Empty);
                }
            }
            public DateTime DateTimeForSorting { get; }
            public List<TaskRecordItemPropsDocument> PropsList { get; private set; }

            /// <summary>
            /// Filled by the GetGeoDocuments chains; null results are stored too and filtered when
            /// read.
            /// </summary>
            private List<TaskRecordItemGeoDocument> geometries;

            public TaskRecordItemDocuments(List<TaskRecordItemPropsDocument> propsList, string rootPropsDocumentId)
            {
                PropsDocumentId = rootPropsDocumentId;
                PropsList = propsList;
                // Sort key from the root props' start; it is the default DateTime if the root is
                // not in the list.
                DateTimeForSorting = propsList.Where(props => props.Id == rootPropsDocumentId).Select(props => props.StartDatetime).FirstOrDefault();
                geometries = new List<TaskRecordItemGeoDocument>();
            }

            public async Task<List<List<GeoPointForTaskRecordItem>>> GeoPoints()
            {
                if (PropsList != null && PropsList.Count > 0)
                {
                    // Fetches only when no non-null geometry is held yet, starting one chain per
                    // props in parallel.
                    if (geometries.Where(geo => geo != null).ToList().Count == 0)
                    {
                        var tasks = new List<Task>();

                        PropsList.ForEach(props =>
                        {
                            tasks.Add(GetGeoDocuments(props.GeoRef));
                        });

                        await Task.WhenAll(tasks);
                    }
                }

                var result = new List<List<GeoPointForTaskRecordItem>>();
                // Non-null geometries ordered by CreatedAt, each contributing one point list.
                geometries.Where(geo => geo != null).OrderBy(item => item.CreatedAt).Select(item => item.GeoPoints).ToList().ForEach(geoPoints => result.Add(geoPoints));

                return result;
            }

            public TaskRecordItemPropsDocument GetRootPropsDocument()
            {
                return PropsList.Where(props => props.Id == PropsDocumentId).FirstOrDefault();
            }

            public DocumentReference GetTaskGroupDocumentRef(string version = "v1")
            {
                // Builds the root task path from the root props' SessionId and PropsDocumentId.
                return FirebaseFirestore.Instance.Collection("geo_items_task_group").Document(version).Collection("sessions")
                    .Document(SessionId).Collection("root_tasks")
                    .Document(PropsDocumentId);
            }

            private async Task GetGeoDocuments(string geoRef)
            {
                var repository = new FirestoreRepository<TaskRecordItemGeoDocument>();
                // Follows NextGeoRef one document at a time and adds each result, so a record's
                // geometry can span a chain of geo documents.
                var geo = await repository.Get(geoRef);
                geometries.Add(geo);
                if (geo != null && geo.NextGeoRef != null)
                {
                    await GetGeoDocuments(geo.NextGeoRef);
                }
            }
        }

        /// <summary>
        /// Pairs a ref line's props with its geo. The constructor reads props.Id, so props must not
        /// be null.
        /// </summary>
        public class RefLineItemDocuments : IGeoItemDocuments
        {

            public RefLineItemPropsDocument Props { get; private set; }
            /// <summary>
            /// A public field, so it can also be set directly, outside SetGeo.
            /// </summary>
            public RefLineItemGeoDocument Geo;
            public string PropsDocumentId { get; }
            public DateTime DateTimeForSorting { get; }

            public RefLineItemDocuments(RefLineItemPropsDocument props, RefLineItemGeoDocument geo = null)
            {
                Props = props;
                Geo = geo;
                PropsDocumentId = props.Id;
                DateTimeForSorting = props.CreatedAt;
            }

            public async Task<List<GeoPointForRefLineItem>> GeoPoints()
            {
                if (Props != null && Geo == null)
                {
                    await GetGeoDocuments(Props.GeoReference);
                }
                // Null when the geo is still missing after one fetch attempt.
                return Geo?.GeoPoints;
            }
            private async Task GetGeoDocuments(string geoRef)
            {
                var repository = new FirestoreRepository<RefLineItemGeoDocument>();
                var geo = await repository.Get(geoRef);
                SetGeo(geo);
            }

            public void SetProps(RefLineItemPropsDocument props)
            {
                Props = props;
            }
            public void SetGeo(RefLineItemGeoDocument geo)
            {
                Geo = geo;
            }

            public DocumentReference GetPropsDocumentReference(string version = "v1")
            {
                return Props.GetDocumentReference("v1");
            }

            public DocumentReference GetGeoDocumentReference(string version = "v1")
            {
                return Geo.GetDocumentReference("v1");
            }
        }
    }
}
