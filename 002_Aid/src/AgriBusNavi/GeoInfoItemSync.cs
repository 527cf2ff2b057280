/*
 * Synchronizes the local collection of geo-info items of type T with a remote service. Subclasses
 * supply the remote listing, fetch, save, delete and metadata calls. The public Sync copies
 * credentials from a session. The private Sync then lists remote items, snapshots local items
 * keyed by module key, sets a progress total and an API-call cap, and runs Download, Upload or
 * both, depending on the mode. In Sync mode, Download drops from the local list the items that are
 * deleted remotely, unchanged, or older than the server copy, so Upload only sees the rest.
 * NumInvokeApi, CurrentItemCount and TotalItemsCount are instance state shared by both passes and
 * reset on each Sync.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Android.Net;

namespace Aid.AgriBusNavi
{
    public abstract class GeoInfoItemSync<T> where T : GeoInfoItem
    {
        /// <summary>
        /// Decodes the UTF-8 preamble into the one character U+FEFF; ReadGzipFromUrl strips it when
        /// a downloaded body begins with it.
        /// </summary>
        public readonly string Bom = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
        /// <summary>
        /// CanonicalBaseUrl replaces the "{region}" placeholder with Region; a URL without the
        /// placeholder is used as is.
        /// </summary>
        public string BaseUrl { get; set; } = "https://navi-{region}.fieldlink.example/";

        /// <summary>
        /// These statics belong to each closed generic type, so every T gets one handler and one
        /// client, shared by all its instances.
        /// </summary>
        private static readonly AndroidClientHandler AndroidClientHandler;
        private static readonly HttpClient HttpClient;
        /// <summary>
        /// Caps how many modules one Upload call loads from storage; items past the cap are saved
        /// with whatever Module they already hold.
        /// </summary>
        private const int LimitOfLoadItem = 100;

        static GeoInfoItemSync()
        {
            GeoInfoItemSync<T>.AndroidClientHandler = new AndroidClientHandler() { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
            GeoInfoItemSync<T>.HttpClient = new HttpClient(GeoInfoItemSync<T>.AndroidClientHandler);
        }

        /// <summary>
        /// Download passes the local item here; when it returns true, the timestamp and metadata
        /// comparisons are skipped for that item.
        /// </summary>
        protected abstract bool CheckExpiredOrIneligible(T remoteItem);

        protected abstract void UpdateLocalMetaData(T localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt);

        /// <summary>
        /// Download and Upload always pass None here, to record that the item no longer has a
        /// pending sync action.
        /// </summary>
        protected abstract void UpdateLocalMetaData(T localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum behaviorOnSaveToStorage);

        protected GeoInfoItemHandler<T> ItemHandler { get; private set; }

        /// <summary>
        /// Upload acts only on items for which this returns true.
        /// </summary>
        protected abstract bool CheckSaveItemIfNotExistInRemote(T remoteItem);

        /// <summary>
        /// Its count feeds the progress total, and each entry drives one Download step.
        /// </summary>
        protected abstract List<RemoteSyncItem> ListRemoteItems();

        /// <summary>
        /// A null result leaves local storage unchanged; a non-null result is cast to T and added
        /// or swapped in.
        /// </summary>
        public abstract GeoInfoItem GetFromRemote(string key, DateTime modifiedDateTime, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage, List<string> errorList);

        /// <summary>
        /// Upload treats a null result as success; a non-null result carries the error.
        /// </summary>
        protected abstract RemoteAccessResult DeleteRemote(T item);

        public abstract RemoteAccessResult SaveToRemote(T item);

        /// <summary>
        /// Download ignores the returned result.
        /// </summary>
        protected abstract RemoteAccessResult TrySaveMetaDataToRemote(T item);

        public string Region { get; set; }
        protected string ConnectUserName { get; set; }
        public string AccessToken { get; set; }
        protected PlanEnum Plan { get; set; }
        public event EventHandler<ProgressEventArgs> SyncProgress;
        protected GeoInfoItemList<T> GeoInfoList { get; set; }
        protected GeoInfoItemRepository<T> Repository { get; set; }

        /// <summary>
        /// Starts with the Free plan and empty credentials. Only this overload sets Repository,
        /// which GetLocalItems needs for duplicate removal.
        /// </summary>
        public void Init(GeoInfoItemHandler<T> itemHandler, GeoInfoItemList<T> itemList, GeoInfoItemRepository<T> repository)
        {
            this.Init(itemHandler, itemList, PlanEnum.Free, string.Empty, string.Empty, string.Empty);
            this.Repository = repository;
        }

        /// <summary>
        /// Sets every field except Repository.
        /// </summary>
        public void Init(GeoInfoItemHandler<T> itemHandler, GeoInfoItemList<T> geoInfoList, PlanEnum plan, string connectUserName, string accessToken, string region)
        {
            this.ItemHandler = itemHandler;
            this.GeoInfoList = geoInfoList;
            this.ConnectUserName = connectUserName;
            this.Plan = plan;
            this.AccessToken = accessToken;
            this.Region = region;
        }

        /// <summary>
        /// Leaves every field unchanged when the session has no user info. ItemHandler and
        /// GeoInfoList must come from an earlier Init.
        /// </summary>
        public void Init(ConnectSession connectSession, PlanEnum plan)
        {
            var ui = connectSession.GetUserAndTokenInfo();

            if (ui == null) return;

            this.ConnectUserName = connectSession.CurrentUsername;
            this.AccessToken = connectSession.AccessToken;
            this.Region = ui.Region;
            this.Plan = plan;
        }

        /// <summary>
        /// Holds a real value only after JustCountDownloadable; Sync and Download reset it to 0,
        /// and Upload leaves it as it was.
        /// </summary>
        public int NumberOfDownloadableItem { get; set; }

        /// <summary>
        /// The loops stop once NumInvokeApi exceeds this, so up to limit+1 calls can run: with
        /// 10000, the call that takes the count to 10001 still happens.
        /// </summary>
        private int LimitOfInvokeApi { get; set; }

        private int NumInvokeApi { get; set; }

        private int TotalItemsCount { get; set; }

        private int CurrentItemCount { get; set; }

        /// <summary>
        /// canceled is only read, to stop the loops. canseledapi is set to true when the API cap is
        /// hit, and if it is already true the loops stop at once. Returns without syncing when the
        /// session has no user info.
        /// </summary>
        public void Sync(ConnectSession connectSession, PlanEnum plan, ref bool canceled, ref bool canseledapi, List<string> errorList, StorageManager.SyncMode syncMode)
        {
            var ui = connectSession.GetUserAndTokenInfo();

            if (ui == null) return;

            this.ConnectUserName = connectSession.CurrentUsername;
            this.AccessToken = connectSession.AccessToken;
            this.Region = ui.Region;
            this.Plan = plan;

            this.Sync(ref canceled, ref canseledapi, errorList, syncMode);
        }


        private void Sync(ref bool canceled, ref bool canseledapi, List<string> errorList, StorageManager.SyncMode syncMode)
        {
            ResetElapsedTime("Sync");

            ResetElapsedTime("GetRemoteList");

            var remoteItems = this.ListRemoteItems();

            OutputElapesdTime("GetRemoteList");

            List<T> localItemList;

            Dictionary<string, T> localItemDict;

            this.GetLocalItems(out localItemList, out localItemDict);

            this.TotalItemsCount = 0;
            this.CurrentItemCount = 0;

            // Each Download step and each Upload step adds one to CurrentItemCount, so Sync counts
            // both lists. JustCountDownloadable keeps 0, and Progress ignores that mode anyway.
            switch(syncMode)
            {
                case StorageManager.SyncMode.Sync:
                    this.TotalItemsCount = remoteItems.Count + localItemList.Count;
                    break;
                case StorageManager.SyncMode.Download:
                    this.TotalItemsCount = remoteItems.Count;
                    break;
                case StorageManager.SyncMode.Upload:
                    // A null handler or list gives 0, which suppresses progress events.
                    this.TotalItemsCount = this.ItemHandler?.UploadableItems?.Count ?? 0;
                    break;
            }

            // Reports 0% before any item is processed, when the total is non-zero.
            this.Progress(syncMode);

            this.NumInvokeApi = 0;

            switch (syncMode)
            {
                case StorageManager.SyncMode.Sync:
                    this.NumberOfDownloadableItem = 0;
                    this.LimitOfInvokeApi = 10000;
                    break;
                case StorageManager.SyncMode.Download:
                    this.NumberOfDownloadableItem = 0;
                    this.LimitOfInvokeApi = 10000;
                    break;
                case StorageManager.SyncMode.JustCountDownloadable:
                    this.NumberOfDownloadableItem = 0;
                    this.LimitOfInvokeApi = 100000;
                    break;
                case StorageManager.SyncMode.Upload:
                    this.LimitOfInvokeApi = 10000;
                    break;
            }

            switch(syncMode)
            {
                // Upload gets only the local items that Download left in the list, so items
                // already matched with the server are not sent again.
                case StorageManager.SyncMode.Sync:
                    var localItemListDownloaded = this.Download(ref canceled, ref canseledapi, errorList, syncMode, remoteItems, localItemDict, localItemList);
                    this.NumberOfDownloadableItem = 0;
                    this.Upload(ref canceled, ref canseledapi, errorList, syncMode, localItemListDownloaded);
                    break;
                case StorageManager.SyncMode.Download:
                    this.Download(ref canceled, ref canseledapi, errorList, syncMode, remoteItems, localItemDict, localItemList);
                    this.NumberOfDownloadableItem = 0;
                    break;
                case StorageManager.SyncMode.JustCountDownloadable:
                    this.Download(ref canceled, ref canseledapi, errorList, syncMode, remoteItems, localItemDict, localItemList);
                    // In counting mode, Download only counted the needed downloads, so
                    // NumInvokeApi is the number of downloadable items, capped at the limit plus
                    // one.
                    this.NumberOfDownloadableItem = this.NumInvokeApi;
                    break;
                case StorageManager.SyncMode.Upload:
                    this.Upload(ref canceled, ref canseledapi, errorList, syncMode, this.ItemHandler.UploadableItems);
                    break;
            }

            OutputElapesdTime("Sync");
        }

        private List<T> Download(ref bool canceled, ref bool canseledapi, List<string> errorList, StorageManager.SyncMode syncMode, List<RemoteSyncItem> remoteItems, Dictionary<string, T> localItemDict, List<T> localItemList)
        {
            ResetElapsedTime("ServerSide");

            foreach (var remoteItem in remoteItems)
            {
                if (canceled)
                {
                    break;
                }

                // Sets the flag for the caller, so a cap reached here also stops the later Upload
                // pass.
                if(canseledapi || this.NumInvokeApi > this.LimitOfInvokeApi)
                {
                    canseledapi = true;
                    break;
                }

                ++this.CurrentItemCount;
                this.Progress(syncMode);

                // Converted to local time so it can be compared with the local
                // LastModifiedDateTime, which is cut to millisecond precision below.
                var remoteLastModifiedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.LastModifiedDateTime);
                var remoteItemDeleted = false;
                // A null Deleted counts as not deleted.
                if(remoteItem.Deleted != null)
                {
                    if(remoteItem.Deleted == true)
                    {
                        remoteItemDeleted = true;
                    }
                }
                var localItem = default(T);

                // The remote GeoInfoKey is looked up in the dictionary keyed by ModuleKey, which
                // GetLocalItems builds.
                localItemDict.TryGetValue(remoteItem.GeoInfoKey, out localItem);

                // An item missing locally and not deleted remotely counts as one API call;
                // counting mode stops there without downloading.
                if (localItem == null)
                {
                    if(!remoteItemDeleted)
                    {
                        ++this.NumInvokeApi;
                        if (syncMode != StorageManager.SyncMode.JustCountDownloadable)
                        {
                            this.TryDownloadAndAdd(remoteItem.GeoInfoKey, remoteLastModifiedDateTime, remoteItem.ConnectUsername, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None, errorList);
                        }
                    }
                }
                else
                {
                    var localLastModifiedDateTime = DateTimeUtils.ToMilliSecondsPrecision(localItem.LastModifiedDateTime);

                    // Demo items are never changed by Download, and they stay in the list for
                    // Upload, which skips them too.
                    if (!localItem.ForDemo)
                    {
                        if (remoteItemDeleted)
                        {
                            // Only Sync mode removes the local item. Download mode keeps it and
                            // only clears any pending action.
                            if (syncMode == StorageManager.SyncMode.Sync)
                            {
                                this.ItemHandler.Remove(localItem.ModuleKey);
                                this.UpdateLocalMetaData(localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None);

                                // Taken out of the list so that Upload does not send an item the
                                // server has deleted.
                                localItemList.Remove(localItem);
                            }

                            if (localItem.BehaviorOnSyncConnect != Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None)
                            {
                                this.UpdateLocalMetaData(localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None);
                            }
                        }
                        else if (!this.CheckExpiredOrIneligible(localItem))
                        {

                            // Equal timestamps mean the content is already in sync, so the item
                            // needs no upload.
                            if (localLastModifiedDateTime.Equals(remoteLastModifiedDateTime))
                            {
                                if (syncMode == StorageManager.SyncMode.Sync)
                                {
                                    localItemList.Remove(localItem);
                                }

                                if (localItem.BehaviorOnSyncConnect != BehaviorOnSyncEnum.None)
                                {
                                    this.UpdateLocalMetaData(localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None);
                                }
                            }
                            else if (localLastModifiedDateTime < remoteLastModifiedDateTime)
                            {
                                ++this.NumInvokeApi;
                                if (syncMode != StorageManager.SyncMode.JustCountDownloadable)
                                {
                                    this.TryDownloadAndReplace(localItem, remoteItem.GeoInfoKey, remoteLastModifiedDateTime, remoteItem.ConnectUsername, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None, errorList);
                                }

                                // The downloaded copy replaces the old one, so the old item must
                                // not be uploaded. A local item newer than the remote one stays in
                                // the list for Upload.
                                if(syncMode == StorageManager.SyncMode.Sync)
                                {
                                    localItemList.Remove(localItem);
                                }
                            }

                            // Metadata is compared apart from content, after any replace, using
                            // the local item that was looked up.
                            var localMetaDataUpdatedAt = localItem.MetaDataUpdatedAt;

                            // A missing remote timestamp becomes MinValue, so any real local
                            // timestamp counts as newer and is pushed in Sync mode.
                            var remoteMetaDataUpdatedAt = remoteItem.MetaDataUpdatedAt != null ? UTCDateTime.ToLocalDateTime(remoteItem.MetaDataUpdatedAt) : DateTime.MinValue.ToLocalTime();

                            // Compared at whole seconds: 10:00:00.900 and 10:00:00.100 count as
                            // equal, so neither side is updated.
                            if (GeoInfoItemSync<T>.RoundToSecond(localMetaDataUpdatedAt) > GeoInfoItemSync<T>.RoundToSecond(remoteMetaDataUpdatedAt))
                            {
                                if (syncMode == StorageManager.SyncMode.Sync)
                                {
                                    this.TrySaveMetaDataToRemote(localItem);
                                }
                            }
                            else if (GeoInfoItemSync<T>.RoundToSecond(localMetaDataUpdatedAt) < GeoInfoItemSync<T>.RoundToSecond(remoteMetaDataUpdatedAt))
                            {
                                this.UpdateLocalMetaData(localItem, remoteItem, remoteMetaDataUpdatedAt);
                            }
                        }
                    }
                }
            }

            OutputElapesdTime("ServerSide");

            return localItemList;
        }

        private void Upload(ref bool canceled, ref bool canseledapi, List<string> errorList, StorageManager.SyncMode syncMode, List<T> localItemList)
        {
            // An empty list returns before the timer key is set.
            if (localItemList.Count == 0)
            {
                return;
            }

            ResetElapsedTime("LocalSide");

            int numLoaded = 0;

            foreach (var localItem in localItemList)
            {
                if (canceled)
                {
                    break;
                }

                if (canseledapi || this.NumInvokeApi > this.LimitOfInvokeApi)
                {
                    canseledapi = true;
                    break;
                }

                ++this.CurrentItemCount;
                this.Progress(syncMode);

                if (!localItem.ForDemo)
                {
                    // Only items with no owner, or owned by the current user, are uploaded.
                    if (string.IsNullOrEmpty(localItem.ConnectUsername) || localItem.ConnectUsername == this.ConnectUserName)
                    {
                        if (this.CheckSaveItemIfNotExistInRemote(localItem))
                        {
                            switch (localItem.BehaviorOnSyncConnect)
                            {
                                case Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None:
                                    {
                                        // Items with no pending action are skipped.
                                        continue;
                                    }
                                case Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert:
                                case Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Update:
                                    {
                                        var modelLoaded = false;
                                        // Loads modules that are not in memory, up to
                                        // LimitOfLoadItem per call. Modules loaded here are
                                        // unloaded again after the save.
                                        if (localItem.Module == null && numLoaded < GeoInfoItemSync<T>.LimitOfLoadItem)
                                        {
                                            ++numLoaded;
                                            
                                            var module = this.ItemHandler.LoadGeoInfoModule(localItem.ModuleKey);

                                            if (module != null)
                                            {
                                                localItem.SetModuleToSyncUnloadItem(module);
                                                modelLoaded = true;
                                            }
                                        }

                                        this.ResetElapsedTime("SaveToRemote");
                                        ++this.NumInvokeApi;
                                        var ret = this.SaveToRemote(localItem);
                                        // A null result means the save worked, so the pending
                                        // action is cleared in memory and in stored metadata.
                                        // Otherwise the action stays and the item is tried again
                                        // on a later upload.
                                        if (ret == null)
                                        {
                                            localItem.BehaviorOnSyncConnect = Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None;
                                            this.UpdateLocalMetaData(localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None);
                                        }
                                        else if(ret != null)
                                        {
                                            // Errors without an exception message add nothing to
                                            // errorList.
                                            if(ret.Exception?.Message != null)
                                            {
                                                errorList.Add(ret.Exception.Message);
                                            }
                                        }

                                        if(modelLoaded)
                                        {
                                            this.ItemHandler.Unload(localItem);
                                        }

                                        this.OutputElapesdTime("SaveToRemote");

                                    }
                                    break;
                                case Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Delete:
                                    {
                                        this.ResetElapsedTime("DeleteRemote");
                                        ++this.NumInvokeApi;
                                        // The pending delete is cleared and the module file
                                        // removed only when DeleteRemote returns null, or when
                                        // the server has no such item (never uploaded).
                                        var ret = this.DeleteRemote(localItem);
                                        // The not-found code is read from ApiException, while the
                                        // message reported below comes from Exception. On any
                                        // other error the item stays marked Delete.
                                        if (ret == null || ret.ApiException?.ErrorCode == (int)HttpStatusCode.NotFound)
                                        {
                                            localItem.BehaviorOnSyncConnect = Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None;
                                            this.UpdateLocalMetaData(localItem, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.None);

                                            // The module file is removed only after the remote
                                            // side confirms, so a failed delete keeps the data on
                                            // the device.
                                            this.ItemHandler.RemoveModuleFile(localItem.ModuleKey);
                                        }
                                        else if (ret.Exception?.Message != null)
                                        {
                                            errorList.Add(ret.Exception.Message);
                                        }
                                        this.OutputElapesdTime("DeleteRemote");
                                    }
                                    break;
                            }

                        }
                    }
                }
            }

            OutputElapesdTime("LocalSide");
        }

        /// <summary>
        /// Truncates rather than rounds: 12:34:56.999 becomes 12:34:56. Kind becomes Unspecified,
        /// but both sides of each comparison go through it.
        /// </summary>
        private static DateTime RoundToSecond(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Copies ItemListArray into a new list, so removals made by Download do not touch
        /// GeoInfoList. The first item seen with a given ModuleKey wins the dictionary slot.
        /// </summary>
        protected void GetLocalItems(out List<T> localItemList, out Dictionary<string, T> localItemDict)
        {
            localItemList = new List<T>(this.GeoInfoList.ItemListArray);

            localItemDict = new Dictionary<string, T>();
            foreach (var item in localItemList)
            {
                item.Update();  //リモートから落としてきたファイルのFilePathはnullのままだが、呼んでおかないとItemKeyが取れないので呼ぶ。

                if (!localItemDict.ContainsKey(item.ModuleKey))     // ModuleKeyでGeoInfoKeyを作成するのでModuleKeyで絞れば良い
                {
                    localItemDict.Add(item.ModuleKey, item);
                }
                else
                {
                    //同名の別ファイルがすでにある場合
                    var i = localItemDict[item.ModuleKey];
                    // Repository is set only by the three-argument Init.
                    Repository.Delete(item);
                }
            }
        }

        /// <summary>
        /// Fetch errors reach errorList through GetFromRemote; a null item leaves the collection
        /// unchanged.
        /// </summary>
        protected void TryDownloadAndAdd(string geoInfoKey, DateTime modifiedDateTime, string connectUsername, BehaviorOnSyncEnum behaviorOnSync, List<string> errorList)
        {
            this.ResetElapsedTime("GetFromRemote");
            var newItem = this.GetFromRemote(geoInfoKey, modifiedDateTime, connectUsername, behaviorOnSync, errorList);
            this.OutputElapesdTime("GetFromRemote");
            if (newItem != null)
            {
                this.ItemHandler.Add((T)newItem, true);
            }
        }

        /// <summary>
        /// The old item is swapped for the fetched one only when the fetch returns an item.
        /// </summary>
        protected void TryDownloadAndReplace(GeoInfoItem olditem, string geoInfoKey, DateTime modifiedDateTime, string connectUsername, BehaviorOnSyncEnum behaviorOnSync, List<string> errorList)
        {
            this.ResetElapsedTime("GetFromRemote");
            var newItem = this.GetFromRemote(geoInfoKey, modifiedDateTime, connectUsername, behaviorOnSync, errorList);
            this.OutputElapesdTime("GetFromRemote");
            if (newItem != null)
            {
                this.ItemHandler.Replace((T)olditem, (T)newItem);
            }
        }

        /// <summary>
        /// Example: 37 of 120 items gives 0.3083 × 100 = 30.83, truncated to 30. A zero total
        /// raises no event, which avoids dividing by zero.
        /// </summary>
        protected void Progress(StorageManager.SyncMode syncMode)
        {
            if(syncMode != StorageManager.SyncMode.JustCountDownloadable)
            {
                if (this.TotalItemsCount != 0)
                {
                    var induct = (int)(((float)this.CurrentItemCount / (float)this.TotalItemsCount) * 100.0f);
                    this.SyncProgress?.Invoke(this, new ProgressEventArgs(induct));
                }
            }
        }

        /// <summary>
        /// Writes module.ToString() as UTF-8 with no preamble into an in-memory gzip. leaveOpen
        /// keeps the MemoryStream usable after disposing the gzip, which writes its footer. The
        /// position is reset so the caller reads from the start. Returns null when the module is
        /// not loaded. The caller owns the stream.
        /// </summary>
        protected Stream TsvGZipStream(GeoInfoItem item)
        {
            var module = item.Module;

            if (module != null)
            {
                var tsvBody = module.ToString();

                var bytes = Encoding.UTF8.GetBytes(tsvBody);

                var compressedMemoryStream = new MemoryStream();

                using (var gzip = new GZipStream(compressedMemoryStream, CompressionMode.Compress, true))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }

                compressedMemoryStream.Position = 0;

                return compressedMemoryStream;
            }

            return null;
        }

        [Obsolete]
        protected void PutGzipTo(string url, string contents)
        {
            byte[] bytes = null;

            using (var ms = new MemoryStream())
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    var sw = new StreamWriter(gzip, Encoding.UTF8);

                    sw.Write(contents);
                    sw.Flush();
                    gzip.Flush();
                    gzip.Close();
                    bytes = ms.ToArray();
                }
            }

            var client = new WebClient();
            client.Headers.Add("Content-Type", "text/tab-separated-values");
            client.Headers.Add("Content-Encoding", "gzip");
            client.UploadData(url, "PUT", bytes);
        }

        /// <summary>
        /// Blocks on the async call. The static handler decompresses gzip or deflate responses, so
        /// the body arrives as plain text.
        /// </summary>
        protected string ReadGzipFromUrl(string url)
        {
            //AndroidClientHandlerを使うようにした
            var body = GeoInfoItemSync<T>.HttpClient.GetStringAsync(url).Result;

            // Ordinal is needed because a culture-sensitive comparison can treat U+FEFF as
            // ignorable and match any body, and then a real first character would be dropped.
            if (body.StartsWith(this.Bom, StringComparison.Ordinal))
            {
                body = body.Substring(1);
            }

            return body;
        }

        /// <summary>
        /// Records a start time per key and overwrites any earlier one, so the same key can be
        /// timed again and again.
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
        /// The key must first be set by ResetElapsedTime, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        protected void OutputElapesdTime(string key)
        {
            var elapsedTimeSpan = DateTime.Now - this.ElapseTimeBaseDateTime[key];
        }

        /// <summary>
        /// Replaces every "{region}" with Region; a null Region removes the placeholder.
        /// </summary>
        protected string CanonicalBaseUrl()
        {
            var url = this.BaseUrl;
            if (this.BaseUrl.Contains("{region}"))
            {
                url = this.BaseUrl.Replace("{region}", this.Region);
            }

            return url;
        }

        protected Dictionary<string, DateTime> ElapseTimeBaseDateTime { get; } = new Dictionary<string, DateTime>();

        /// <summary>
        /// The timestamps are strings converted by UTCDateTime.ToLocalDateTime. Deleted and
        /// MetaDataUpdatedAt may be null, which Download reads as not deleted and as no remote
        /// metadata.
        /// </summary>
        public struct RemoteSyncItem
        {
            public object Item { get; set; }

            public string GeoInfoKey { get; set; }

            public string LastModifiedDateTime { get; set; }

            public bool? Deleted { get; set; }

            public string MetaDataUpdatedAt { get; set; }

            public string ConnectUsername { get; set; }
        }

        //AndroidClientHandlerを使うようにしたため、もう要らない中の人
        private class GZipWebClient : WebClient
        {
            /// <summary>
            /// Sets automatic gzip and deflate decompression on every request this client creates.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                return request;

            }
        }
    }
}
