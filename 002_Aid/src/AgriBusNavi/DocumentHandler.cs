/*
 * Keeps document items in step between a local list and repository and a remote server. The
 * abstract sync class gets the remote list and builds a keyed copy of the local items. It walks
 * each remote entry and, by comparing tick timestamps, downloads the item, hides it, or exchanges
 * metadata. It then walks the local items nothing matched and pushes inserts, updates and
 * deletions according to each item's sync flag. Derived classes supply every remote call. The
 * handler owns the list and repository, passes them to its sync object in its constructor, and
 * pairs list changes with repository writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi.Sync;
using AI = Aid.AgriBusNavi;

namespace Aid.AgriBusNavi
{
    /// <summary>情報項目基底クラス</summary>
    public abstract class DocumentItemSync<T>
       where T : DocumentItem
    {
        /// <summary>
        /// Holds the UTF-8 byte order mark as a string, made by decoding the bytes that
        /// Encoding.UTF8.GetPreamble returns.
        /// </summary>
        public readonly string Bom = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
        public string BaseUrl { get; set; } = "https://sync-{region}.connect-service.example/";
        /// <summary>
        /// Puts Region in place of the {region} placeholder, e.g. BaseUrl "a-{region}/" with Region
        /// "jp" gives "a-jp/". A URL without the placeholder comes back as it is. A null Region
        /// removes the placeholder, because string.Replace treats a null replacement as empty.
        /// </summary>
        protected string CanonicalBaseUrl
        {
            get
            {
                var ret = BaseUrl;
                
                // 接続リージョン情報あり
                if (BaseUrl.Contains("{region}"))
                {
                    // 「region」を置換
                    ret = BaseUrl.Replace("{region}", Region);
                }
                
                return ret;
            }
        }

        /// <summary>
        /// Set only through Init. Sync sends all hide, add, replace and flag-persisting writes
        /// through it.
        /// </summary>
        protected DocumentItemHandler<T> Handler { get; private set; }
        public string Region { get; set; }
        protected string ConnectUserName { get; set; }
        public string AccessToken { get; set; }
        protected PlanEnum Plan { get; set; }
        /// <summary>
        /// Key of the document that is open. Sync does not hide that document even when the server
        /// marks it deleted.
        /// </summary>
        protected string CurrentKey { get; set; }
        protected DocumentItemList<T> List { get; set; }
        protected DocumentItemRepository<T> Repository { get; set; }
        public event System.EventHandler<ProgressEventArgs> SyncProgress;
        /// <summary>
        /// Start times keyed by a label such as "Sync" or "GetFromRemote". ResetElapsedTime writes
        /// them and OutputElapesdTime reads them, so each read needs a reset with the same key
        /// first.
        /// </summary>
        protected Dictionary<string, System.DateTime> ElapseTimeBaseDateTime { get; } =
                                           new Dictionary<string, System.DateTime>();
        protected DocumentItemSync() { }

        /// <summary>
        /// Shorter overload used by the handler's constructor. It passes the Free plan and empty
        /// user name, token and region, which stay until the public Sync fills them from a session.
        /// </summary>
        public void Init(DocumentItemHandler<T> handler, DocumentItemList<T> list, DocumentItemRepository<T> repository)
        {
            Init(handler, list, repository, PlanEnum.Free, string.Empty, string.Empty, string.Empty);
        }

        public void Init(DocumentItemHandler<T> handler, DocumentItemList<T> list, DocumentItemRepository<T> repository,
             PlanEnum plan, string connectUserName, string accessToken, string region)
        {
            // Sync reads List and Repository directly but writes through Handler, so all three are
            // expected to describe the same store.
            Handler = handler;
            List = list;
            Repository = repository;
            ConnectUserName = connectUserName;
            // 同期処理がPlanに対応していないため、Freeとして扱う
            Plan = Aid.AgriBusConnect.PlanEnum.Free;
            AccessToken = accessToken;
            Region = region;
        }

        /// <summary>サーバー同期</summary>
        /// <param name="connectSession">AgriBusConnect セッションディクショナリ</param>
        /// <param name="plan">ユーザープラン</param>
        /// <param name="canceled">同期中断指示情報</param>
        /// <param name="currentKey">カレントドキュメントのキー</param>
        public void Sync(ConnectSession connectSession, PlanEnum plan, ref bool canceled, string currentKey)
        {
            // セッションだめ
            var uati = connectSession.GetUserAndTokenInfo();
            // With no user and token info, the method returns before any field changes, so earlier
            // credentials, Region, Plan and CurrentKey stay as they were.
            if (uati == null)
            {
                return;
            }
            
            // 0.権限コードの取得
            ConnectUserName = connectSession.CurrentUsername;
            AccessToken = connectSession.AccessToken;
            Region = uati.Region;

            
            // フィールド登録
            Plan = plan;
            // These fields are set before the private Sync runs, because the derived remote calls
            // it makes read AccessToken, Region and ConnectUserName.
            CurrentKey = currentKey;
            
            this.Sync(ref canceled);
        }

        /// <summary>
        /// Runs in two passes. The remote pass handles every server entry and removes each settled
        /// item from the local work list. The local pass then handles what is left, which is items
        /// missing remotely, locally newer items and expired items.
        /// </summary>
        private void Sync(ref bool canceled)
        {
            ResetElapsedTime("Sync");
            ResetElapsedTime("GetRemoteList");

            // E010.情報項目REMOTE一覧取得
            var remoteItemList = ListRemoteItems();
            OutputElapesdTime("GetRemoteList");

            // localItemList is a working copy. Items are taken out of it as they are settled, and
            // what remains goes to the local pass.
            List<T> localItemList;
            Dictionary<string, T> localItemDict;
            GetLocalItems(out localItemList, out localItemDict);

            // The total counts both full lists, but the local pass only visits leftovers. For
            // example, with 5 remote and 5 local items that all match with equal times, the last
            // event reports 50.
            var totalItemsCount = remoteItemList.Count + localItemList.Count;
            var currentItemCount = 0;

            // 同期進捗イベント伝播
            Progress(totalItemsCount, currentItemCount);
            ResetElapsedTime("ServerSide");

            // E020.REMOTE > E1>> 比較ループ
            foreach (var remoteItem in remoteItemList)
            {
                // Checked before each remote item. After a break the local pass starts, but its
                // own check stops it at once.
                if (canceled)
                {
                    // 中断要求指示を受けた場合はループを抜ける
                    break;
                }

                currentItemCount++;
                Progress(totalItemsCount, currentItemCount);
                var documentKey = remoteItem.DocumentKey;
                // The long value is read as DateTime ticks. DateTime.Equals compares only ticks,
                // so a difference in Kind does not count as a change.
                var remoteModifiedDateTime = new System.DateTime(remoteItem.LastModifiedDateTimeLong);


                // 権限上ここで「物理削除」するのは NG
                bool isRemoteDeleted = false;
                // A null Deleted is treated the same as false.
                if (remoteItem.Deleted.HasValue)
                {
                    if (remoteItem.Deleted.Value)
                    {
                        // サーバー削除フラグあり
                        isRemoteDeleted = true;
                    }
                }

                
                T localItem;
                localItem = null;

                // A missing key leaves localItem null, which sends the item to the
                // download-or-ignore branch below.
                localItemDict.TryGetValue(documentKey, out localItem);

                // An item that exists only on the server is downloaded as an Insert. If the server
                // has deleted it, nothing is done locally.
                if (localItem == null)
                {
                    if (isRemoteDeleted == false)
                    {
                        // E1>> 該当する情報項目がLOCALに存在しない、かつremoteに削除要求が無い。
                        TryDownloadAndAdd(documentKey, remoteModifiedDateTime, BehaviorOnSyncEnum.Insert);
                    }
                    // 権限上物理削除NG
                    else
                    {
                        // E1>> 該当する情報項目がLOCALに存在しない、かつremoteに削除要求もある。
                        // 何もしない
                    }
                }
                else if (localItem.ForDemo || localItem.ItemStatus == ItemStatusEnum.BackUpMade)
                {
                    // デモMode or アーカイブ(保存用モード)は同期対象外
                }
                else
                {
                    // E1>> 該当する情報項目がLOCALに存在する。
                    var localModifiedDateTime = localItem.LastModifiedDateTime;

                    // The local copy is only hidden through Handler.Remove, never erased. The open
                    // document is left visible.
                    if (isRemoteDeleted)
                    {
                        // remote削除指示あり
                        // E1>>         WEBとLOCAL双方同一IDの情報項目が存在し、かつremote削除指示あり、
                        if (localItem.Key != CurrentKey)
                        {
                            // カレント以外をDELを実行
                            // local非表示＆remoteフラグ有
                            Handler.Remove(localItem.Key); // 「非表示」扱い
                        }
                        else
                        {
                            // カレントは何もしない
                        }

                        // Taken out of the work list whether or not it was hidden, so the local
                        // pass will not upload it back.
                        localItemList.Remove(localItem);
                    } 
                    else
                    {
                        // remote削除指示なし

                        // E1>>         WEBとLOCAL双方同一IDの情報項目が存在し、かつremote削除指示がない場合
                        if (CheckExpired(localItem))
                        {
                            // 期限切れの情報項目は更新処理から除外
                        }
                        else
                        {
                            // remote削除指示なしで以下２通りに分岐する・・
                            // E2>>             情報項目の最終更新日時が同じだったら何もしない・・・
                            if (localModifiedDateTime.Equals(remoteModifiedDateTime))
                            {
                                // 更新不要
                                localItemList.Remove(localItem);
                            }
                            // E3>>             情報項目の最終更新日時が異なる場合、WEBとLOCALで更新日時を比較して
                            else
                            {
                                // A newer local item stays in localItemList, so the local pass may
                                // upload it according to its BehaviorOnSyncConnect flag.
                                if (localModifiedDateTime.Ticks > remoteModifiedDateTime.Ticks)
                                {
                                    // WEBの方が古い。上書き保存を促す
                                    // E4>>             ローカルの方が新らしかったら催促
                                }
                                else
                                {
                                    // E5>>             WEBの方が新らしかったらローカルへ
                                    TryDownloadAndAdd(documentKey, remoteModifiedDateTime, BehaviorOnSyncEnum.Update);
                                    // Once downloaded, the item needs no upload in the local pass.
                                    localItemList.Remove(localItem);
                                }
                            }

                            // E6>>     情報項目メタデータDL
                            // Remote4 ∈ 「Remote3:WEB更新日付」
                            var remoteMetaDataModifiedDateTime = new System.DateTime(remoteItem.MetaDataUpdatedAtLong);
                            var localMetaDataModifiedDateTime = localItem.MetaDataUpdatedAt;

                            if (localMetaDataModifiedDateTime > remoteMetaDataModifiedDateTime)
                            {
                                // LOCALの方が新しかったら
                                // E7>> ローカルの方が新らしかったら上書きアップロード
                                TrySaveMetaDataToRemote(localItem);
                            }
                            else if (localMetaDataModifiedDateTime < remoteMetaDataModifiedDateTime)
                            {
                                // E8>> WEBの方が新らしかったら上書きダウンロード
                                // E9>> DownLoad WEB Local の順で上書き保存
                                // Remote5 ∈ Remote4
                                UpdateMetaData(localItem, remoteItem, remoteMetaDataModifiedDateTime);
                            }
                        }
                    }
                } // Else Close ・・・ E1

            } //　Remote2->　E02情報項目ループ
            OutputElapesdTime("ServerSide");

            
            // E020.Local側にだけ存在する情報項目の処理
            ResetElapsedTime("LocalSide");


            // E040;    Local側にだけ存在する情報項目の処理（サーバー削除＆サーバー新規アップロード）
            foreach (var localDocumentItem in localItemList)

            {
                if (canceled)
                {
                    break;
                }

                currentItemCount++;
                Progress(totalItemsCount, currentItemCount);

                if (localDocumentItem.ForDemo) continue;

                // The derived class decides whether an item missing from the server may be acted
                // on. A false result leaves its flag as it is.
                if (CheckSaveItemIfNotExistInRemote(localDocumentItem))
                {
                    // A null RemoteAccessResult counts as success. Only then is the flag reset to
                    // None and saved, so a failed push keeps its flag and is tried again on the
                    // next sync.
                    switch (localDocumentItem.BehaviorOnSyncConnect)
                    {
                        case BehaviorOnSyncEnum.None:
                            continue;

                        case BehaviorOnSyncEnum.Insert:
                            ResetElapsedTime("SaveToRemote");
                            // 更新処理が成功終了した場合
                            if (SaveToRemote(localDocumentItem) == null )
                            {
                                localDocumentItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.None;
                                Handler.Update(localDocumentItem);
                            }
                            OutputElapesdTime("SaveToRemote");
                            continue;

                        case BehaviorOnSyncEnum.Update:
                            ResetElapsedTime("SaveToRemote");
                            // 更新処理が成功終了した場合
                            if (SaveToRemote(localDocumentItem) == null)
                            {
                                localDocumentItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.None;
                                Handler.Update(localDocumentItem);
                            }
                            OutputElapesdTime("SaveToRemote");
                            continue;

                        case BehaviorOnSyncEnum.Delete:
                            ResetElapsedTime("DeleteRemote");
                            if (DeleteRemote(localDocumentItem) == null)
                            {
                                localDocumentItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.None;
                                Handler.Update(localDocumentItem);
                            }
                            OutputElapesdTime("DeleteRemote");
                            // break only leaves the switch, so the loop moves on just as continue
                            // does in the other cases.
                            break;

                        default:
                            continue;
                    }
                }
            }
            OutputElapesdTime("LocalSide");
            OutputElapesdTime("Sync");
        }

        /// <summary>
        /// Copies List.ItemListArray so that later removals from the working list leave List
        /// unchanged. Update is called on each item before it is keyed.
        /// </summary>
        protected void GetLocalItems(out List<T> localItemList, out Dictionary<string, T> localItemDict)
        {
            // E05;    Local側にだけ存在する情報項目の処理（物理削除＆サーバー新規アップロード）

            // E10.情報項目LOCAL一覧取得
            localItemList = new List<T>(List.ItemListArray);

            localItemDict = new Dictionary<string, T>();
            
            foreach (var localItem in localItemList)
            {
                // E11.情報項目ディレクトリスキャン（情報項目ディレクトリに存在する情報項目ファイルをスキャンして取りこぼしをチェック）
                // E12.Local情報項目処理
                localItem.Update();

                // When keys repeat, the first item keeps the dictionary slot and each later one is
                // deleted from the repository. The later ones stay in localItemList and still
                // reach the local pass.
                if (localItemDict.ContainsKey(localItem.Key) == false)
                {
                    localItemDict.Add(localItem.Key, localItem);
                }
                else
                {
                    var exitingLocalItem = localItemDict[localItem.Key];
                    Repository.Delete(localItem);
                }
            }
        }

                /// <summary>ドキュメント取得ラッパー(取得失敗の場合はオブジェクト追加を行わない)</summary>
        /// <param name="DocumentKey">ドキュメントキー</param>
        protected void TryDownloadAndAdd(string DocumentKey, DateTime modifiedDateTime, BehaviorOnSyncEnum behaviorOnSync)
        {
            ResetElapsedTime("GetFromRemote");
            // A null result from the derived download means failure, and nothing is added.
            var docItem = GetFromRemote(DocumentKey, modifiedDateTime, behaviorOnSync);
            OutputElapesdTime("GetFromRemote");

            // 有効な情報項目を取得できた場合
            if (docItem != null)
            {
                // Handler.Add both appends to List and inserts into the repository; a local copy
                // of the same key is overwritten in place instead. A failed download (null) leaves
                // both untouched.
                var localItem = List.GetItem(DocumentKey);
                if (localItem != null)
                {
                    // The returned DocumentItem is cast to T, which throws InvalidCastException if
                    // the derived class returns another type. Replace marks the new content for a
                    // storage update and no server sync.
                    this.Handler.Replace(localItem, (T)docItem);
                }
                else
                {
                    this.Handler.Add((T)docItem);
                }
            }
        }

        /// <summary>同期進捗イベント通知</summary>
        protected void Progress(int totalItemsCount, int currentItemCount)
        {
            // With a total of zero, no event is raised, which avoids dividing by zero. The
            // percentage is truncated, e.g. 3 of 8 gives 37.5 and reports 37.
            if (totalItemsCount != 0)
            {
                var percentage = (int)((float)currentItemCount / totalItemsCount * 100);
                SyncProgress?.Invoke(this, new AI.ProgressEventArgs(percentage));
            }
        }


        /// <summary>
        /// The server's view of one item. Both long fields are read as DateTime ticks.
        /// </summary>
        public struct RemoteSyncItem
        {
            public string DocumentKey { get; set; }
            public bool? Deleted { get; set; }
            public long LastModifiedDateTimeLong { get; set; }
            public long MetaDataUpdatedAtLong { get; set; }
        }


        #region 派生クラス実装箇所
        /// <summary>
        /// Derived classes supply these. The base class treats null RemoteAccessResult values as
        /// success and null GetFromRemote results as failure.
        /// </summary>
        protected abstract bool CheckExpired(T remoteItem);
        protected abstract void UpdateMetaData(T localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt);
        protected abstract bool CheckSaveItemIfNotExistInRemote(T remoteItem);
        protected abstract List<RemoteSyncItem> ListRemoteItems();
        public abstract DocumentItem GetFromRemote(string key
            , DateTime modifiedDateTime
            , BehaviorOnSyncEnum behaviorOnSaveToStorage);
        protected abstract RemoteAccessResult DeleteRemote(T item);
        protected abstract RemoteAccessResult SaveToRemote(T item);
        protected abstract RemoteAccessResult TrySaveMetaDataToRemote(T item);
        #endregion

        /// <summary>
        /// Adds the label on first use and overwrites its start time after that.
        /// </summary>
        protected void ResetElapsedTime(string key)
        {
            if (this.ElapseTimeBaseDateTime.ContainsKey(key))
            {
                this.ElapseTimeBaseDateTime[key] = DateTime.Now;
            }
            else
            {
                this.ElapseTimeBaseDateTime.Add(key, DateTime.Now);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the key was never reset.
        /// </summary>
        protected void OutputElapesdTime(string key)
        {
            TimeSpan _timeSpan = DateTime.Now - this.ElapseTimeBaseDateTime[key];
        }
    }

    /// <summary>DocumentItemHandlerインターフェース</summary>
    public class DocumentItemHandler<T>
       where T : DocumentItem
    {
        public DocumentItemSync<T> Sync { get; private set; }
        public DocumentItemRepository<T> Repository { get; } = new DocumentItemRepository<T>();
        public DocumentItemList<T> List { get; } = new DocumentItemList<T>();

        public float LoadingProgressPercentage { get; private set; }

        /// <summary>
        /// A null sync object is allowed. Otherwise the handler passes in its own list and
        /// repository, so sync and handler work on the same store.
        /// </summary>
        public DocumentItemHandler(DocumentItemSync<T> sync)
        {
            this.Sync = sync;

            if (this.Sync != null)
            {
                this.Sync.Init(this, this.List, this.Repository);
            }
        }
        
        // General DocumentItem methods implementations

        public void Add(T item)
        {
            this.List.Add(item);
            this.Repository.Insert(item);
        }

        /// <summary>情報項目の更新 </summary>
        public void Update(T item)
        {
            // Only the repository is written. The list already holds the same item.
            this.Repository.Update(item);
        }

        /// <summary>情報項目の削除(更新で実行)</summary>
        public void Remove(string key)
        {
            var existingItem = this.List.GetItem(key);

            if (existingItem == null)
            {
                // 削除対象が存在しない場合何もしない
                return;
            }

            // 端末上のデータは保存処理の対象外とする
            existingItem.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;

            // Sync処理で、端末上のデータとWebデータの整合を取るためにDeleteLocalを設定
            existingItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.Delete;

            this.List.Remove(existingItem, false); // 一覧から非表示にする
            this.Repository.Update(existingItem);
        }
                
        /// <summary>既存項目書き換え</summary>
        public void Replace(T oldItem, T newItem)
        {
            // Either argument being null throws ArgumentNullException before any flag changes.
            if (oldItem == null)
            {
                throw new ArgumentNullException();
            }

            if (newItem == null)
            {
                throw new ArgumentNullException();
            }

            // 上書きモードにして書き換え
            newItem.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.Update;
            // Connectサーバーへの同期は行わない
            newItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.None;
            
            // AgriBusNaviではここでノート内容更新時刻の再取得をしていない
            oldItem.OverWriteExceptIdWith(newItem);

            // SQLITE上の情報項目書き換え（強制アップロード抑止には反映されない）
            this.Repository.Update(oldItem);
        }

        /// <summary>スタートアップで情報項目を一覧に取得</summary>
        public void LoadAll()
        {
            // Progress rises by 100/count per document, e.g. 4 documents add 25 each. It is set to
            // exactly 100 at the end, because float steps may not add up to 100, and also for a
            // null or empty fetch.
            LoadingProgressPercentage = 0;
            var documents = this.Repository.FetchAll();

            if (documents != null)
            {
                if (0 < documents.Count)
                {
                    float progressStep = 100f / documents.Count;

                    foreach (var document in documents)
                    {
                        LoadingProgressPercentage += progressStep;

                        // Unregistered documents still add to progress but are not listed. Others
                        // are validated and added with List.Add only, since they already come from
                        // the repository.
                        if (document.ItemStatus != ItemStatusEnum.Unregistered)
                        // 積項目状態が「NotUsedOrInvalid」以外なら
                        {
                            document.Validate();

                            // ドキュメントリストに積項目を持つドキュメントを追加
                            List.Add(document);
                        }
                    }
                }
            }

            LoadingProgressPercentage = 100f;
        }

        /// <summary>ドキュメントを最終端末ローカルストレージへに保存</summary>
        public void SaveAll()
        {
            // Update runs on every item, even ones skipped afterwards.
            foreach (var item in this.List.ItemListArray)
            {
                item.Update();

                if (item.BehaviorOnSaveToStorage == BehaviorOnSyncEnum.None)
                {
                    continue;
                }

                // Demo items are never written to storage.
                if (item.ForDemo)
                {
                    continue;
                }

                switch (item.BehaviorOnSaveToStorage)
                {
                    case BehaviorOnSyncEnum.None: //何も措置の意志が登場していない物の場合
                        continue;
                    
                    // Delete items are not written here. Remove has already saved their flags to
                    // the repository.
                    case BehaviorOnSyncEnum.Delete:
                        continue;

                    case BehaviorOnSyncEnum.Insert:
                        this.Repository.Insert(item); // 初めてのドキュメントをInsert
                        continue;

                    case BehaviorOnSyncEnum.Update:
                        this.Repository.Update(item);   // Document同士の上書き
                        continue;

                    default:
                        continue;
                }
            }
        }
    }
}
