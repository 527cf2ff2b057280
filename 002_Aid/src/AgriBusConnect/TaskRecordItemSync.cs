/*
 * Fills in the task record hooks of the generic GeoInfo item sync. It lists remote records back to
 * the plan's retention cutoff, drops local records older than that cutoff, and builds full local
 * items by fetching each record and then downloading its gzip geo data from the URL given. It also
 * pushes saves, deletes and name/caption metadata. Every call builds a fresh API client from the
 * inherited base URL and access token. The write methods return null on success and a
 * RemoteAccessResult wrapping the exception on failure, while GetFromRemote returns null and
 * appends a tab-separated entry to errorList.
 */
using Android.Runtime;
using Android.Util;
using Aid.AgriBusConnect.Navi;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Utility;
using Connect.Navi.Client.Client;
using Connect.Navi.Client;
using Connect.Navi.Client.Api;
using Connect.Navi.Client.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace Aid.AgriBusConnect
{
    public class TaskRecordItemSync : GeoInfoItemSync<TaskRecordItem>
    {
        /// <summary>
        /// Asks the server only for records at or after the plan's cutoff, sent as a UTC string. A
        /// failed request is logged and reported, then yields the same empty list as having no
        /// records.
        /// </summary>
        protected override List<RemoteSyncItem> ListRemoteItems()
        {
            TaskRecordItemV1Api api = CreateItemApi();
            DateTime dateForTaskRecordRetentionPeriod = ConnectUtils.GetStartTimeForTaskRecordRetentionBy(Plan);
            List<RemoteTaskRecordItem> remoteItems = null;
            try
            {
                remoteItems = api.ListTaskRecordItemsUsingGET(ListMode.All.ToString(), UTCDateTime.ToUTCString(dateForTaskRecordRetentionPeriod));
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Receiveing list failed", e.StackTrace);
                Crashes.TrackError(e);
            }
            var items = new List<RemoteSyncItem>();
            if (remoteItems != null)
            {
                foreach (var remoteItem in remoteItems)
                {
                    // The original remote record is kept in Item so that UpdateLocalMetaData can
                    // cast it back to RemoteTaskRecordItem.
                    var item = new RemoteSyncItem()
                    {
                        Item = remoteItem,
                        GeoInfoKey = remoteItem.GeoInfoKey,
                        LastModifiedDateTime = remoteItem.LastModifiedDateTime,
                        Deleted = remoteItem.Deleted,
                        MetaDataUpdatedAt = remoteItem.MetaDataUpdatedAt,
                        ConnectUsername = remoteItem.Username
                    };
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Uses the same cutoff as ListRemoteItems, so a local record is expired exactly when the
        /// server listing would leave it out. For example, on a Free plan at 10:00 on day 3, a
        /// record that started at 09:59 on day 1 is expired.
        /// </summary>
        protected override bool CheckExpiredOrIneligible(TaskRecordItem localItem)
        {
            DateTime startTime = localItem.StartTime;
            DateTime dateForTaskRecordRetentionPeriod = ConnectUtils.GetStartTimeForTaskRecordRetentionBy(Plan);
            if (startTime < dateForTaskRecordRetentionPeriod) return true;
            return false;
        }

        /// <summary>
        /// Copies only the name and caption, plus the given metadata timestamp, and writes the item
        /// back through ItemHandler. Any failure, including a failed cast, is logged and not
        /// rethrown.
        /// </summary>
        protected override void UpdateLocalMetaData(TaskRecordItem localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt)
        {
            try
            {
                RemoteTaskRecordItem taskRecordItem = (RemoteTaskRecordItem)remoteItem.Item;
                localItem.MetaDataUpdatedAt = remoteMetaDataUpdatedAt;
                localItem.Name = taskRecordItem.Name;
                localItem.Caption = taskRecordItem.Caption;
                ItemHandler.Update(localItem);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Updating Local TaskRecordItem MetaData was failed: ", e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Records how this item should behave during sync and saves it at once, with the same
        /// log-and-swallow handling on failure.
        /// </summary>
        protected override void UpdateLocalMetaData(TaskRecordItem item, BehaviorOnSyncEnum behaviorOnSync)
        {
            try
            {
                item.BehaviorOnSyncConnect = behaviorOnSync;
                ItemHandler.Update(item);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Updating Local TaskRecordItem BehaviorOnSyncEnum was failed: ", e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// The answer is the record's Complete flag alone.
        /// </summary>
        protected override bool CheckSaveItemIfNotExistInRemote(TaskRecordItem localItem)
        {
            return localItem.Complete;
        }

        /// <summary>
        /// Works in two steps, fetching the record for the given modified time and then downloading
        /// its geo data. A failure at either step adds "Class\tMethod\tStep\tMessage" to errorList
        /// and returns null, so the caller must check for null.
        /// </summary>
        public override GeoInfoItem GetFromRemote(string key, DateTime modifiedDateTime, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage, List<string> errorList)
        {
            TaskRecordItemV1Api api = CreateItemApi();

            RemoteTaskRecordItem remoteItem;
            try
            {
                remoteItem = api.GetTaskRecordItemUsingGET(key, UTCDateTime.ToUTCString(modifiedDateTime));
                // A missing GeoInfoUrl is treated as invalid because the download step below needs
                // that URL.
                if (remoteItem == null || remoteItem.GeoInfoUrl == null)
                {
                    errorList.Add(string.Format("{0}\t{1}\t{2}\t{3}", GetType().Name, MethodBase.GetCurrentMethod().Name, "GetTaskRecordItem", "Result is invalid."));
                    return null;
                }
            }
            catch (ApiException e)
            {
                // Puts the API error code before the message, for example "404 " followed by the
                // server's text.
                string errCode = e.ErrorCode.ToString() + " ";
                string message = e.Message ?? "";
                errorList.Add(string.Format("{0}\t{1}\t{2}\t{3}", GetType().Name, MethodBase.GetCurrentMethod().Name, "GetTaskRecordItem", errCode + message));
                return null;
            }
            catch (Exception e)
            {
                errorList.Add(string.Format("{0}\t{1}\t{2}\t{3}", GetType().Name, MethodBase.GetCurrentMethod().Name, "GetTaskRecordItem", e?.Message ?? ""));
                return null;
            }

            string result = string.Empty;
            string url = remoteItem.GeoInfoUrl.Url;

            try
            {
                result = ReadGzipFromUrl(url);
            }
            catch (Exception e)
            {
                errorList.Add(string.Format("{0}\t{1}\t{2}\t{3}", GetType().Name, MethodBase.GetCurrentMethod().Name, "ReadGzipFromUrl", e?.Message ?? ""));
                return null;
            }

            GeoInfoModule module = GeoInfoModule.CreateFrom(result);
            // The module is parsed straight from the remote content, so it starts with no local
            // changes.
            module.IsModified = false;
            // The constructor gets the current ConnectUserName, but ConnectUsername is overwritten
            // below with the remote record's Username.
            TaskRecordItem item = new TaskRecordItem(module, ConnectUserName, behaviorOnSaveToStorage);
            // LockBehavior stays true while every property is copied and is set back to false just
            // before the item is returned.
            item.LockBehavior = true;
            item.CreatedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.CreatedDateTime);
            item.LastModifiedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.LastModifiedDateTime);
            // Unlike the other timestamps, the metadata time goes through the OrDefault
            // conversion.
            item.MetaDataUpdatedAt = UTCDateTime.ToLocalDateTimeOrDefault(remoteItem.MetaDataUpdatedAt);
            item.Name = remoteItem.Name;
            item.Caption = remoteItem.Caption;
            item.ConnectUsername = remoteItem.Username;

            // Nullable remote numbers and flags fall back to 0 or false when the server omits
            // them.
            item.Complete = remoteItem.Complete ?? false;
            item.Description = remoteItem.Description;
            item.DeviceId = remoteItem.DeviceId;
            item.DistanceOnEnded = remoteItem.DistanceOnEnded ?? 0;
            item.DistanceOnStarted = remoteItem.DistanceOnStarted ?? 0;
            item.EndTime = UTCDateTime.ToLocalDateTime(remoteItem.EndTime);
            item.FacebookUid = remoteItem.FacebookUid;
            item.FieldArea = remoteItem.FieldArea ?? 0;
            item.FieldItemKey = remoteItem.FieldItemKey;
            item.FieldName = remoteItem.FieldName;
            item.ForDemo = remoteItem.ForDemo ?? false;
            item.GoogleUid = remoteItem.GoogleUid;
            item.GroupId = remoteItem.GroupId;
            item.OutOfFieldAreaOnEnded = remoteItem.OutOfFieldAreaOnEnded ?? 0;
            item.OutOfFieldAreaOnStarted = remoteItem.OutOfFieldAreaOnStarted ?? 0;
            item.OverlappedAreaOnEnded = remoteItem.OverlappedAreaOnEnded ?? 0;
            item.OverlappedAreaOnStarted = remoteItem.OverlappedAreaOnStarted ?? 0;
            item.StartTime = UTCDateTime.ToLocalDateTime(remoteItem.StartTime);
            item.Status = remoteItem.Status;
            item.WorkWidthOnEnded = remoteItem.WorkWidthOnEnded ?? 0;
            item.WorkedAreaOnEnded = remoteItem.WorkedAreaOnEnded ?? 0;
            item.WorkWidthOnStarted = remoteItem.WorkWidthOnStarted ?? 0;
            item.WorkedAreaOnStarted = remoteItem.WorkedAreaOnStarted ?? 0;
            // The GNSS source is parsed by enum name. A null or unknown value leaves the item's
            // existing GnssSource unchanged.
            if (Enum.TryParse(remoteItem.GnssSource, out GnssSourceEnum gnssSource)) item.GnssSource = gnssSource;
            item.LockBehavior = false;
            return item;

        }

        /// <summary>
        /// Marks the record as deleted on the server through a PUT keyed by ModuleKey. The three
        /// catch blocks handle errors the same way, and each returns the exception wrapped in the
        /// result.
        /// </summary>
        protected override RemoteAccessResult DeleteRemote(TaskRecordItem item)
        {
            RemoteAccessResult result = null;
            try
            {
                TaskRecordItemV1Api api = CreateItemApi();
                api.SetTaskRecordItemDeletedUsingPUT(item.ModuleKey);
            }
            catch (ApiException e)
            {
                Log.Error(GetType().Name, "Deleting TaskRecordItem from Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            catch (WebException e)
            {
                Log.Error(GetType().Name, "Deleting TaskRecordItem from Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Deleting TaskRecordItem from Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            return result;
        }

        /// <summary>
        /// An item with no module returns a non-null result holding no exception, which the caller
        /// can tell apart from both success (null) and a caught failure.
        /// </summary>
        public override RemoteAccessResult SaveToRemote(TaskRecordItem item)
        {
            RemoteAccessResult result = null;
            try
            {
                GeoInfoModule module = item.Module;
                if (module == null)
                {
                    return new RemoteAccessResult(null);
                }

                TaskRecordItemV1Api itemApi = CreateItemApi();

                // The helper builds the request body from the item, and the save is keyed by the
                // item's ModuleKey.
                Connect.Navi.Client.Model.SaveTaskRecordItemRequest itemRequest = TaskRecordItemHelper.ToSaveTaskRecordItemRequest(item);
                itemApi.SaveTaskRecordItem(item.ModuleKey, itemRequest);
            }
            catch (ApiException e)
            {
                Log.Error(GetType().Name, "Saving TaskRecordItem to Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            catch (WebException e)
            {
                Log.Error(GetType().Name, "Saving TaskRecordItem to Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Saving TaskRecordItem to Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            return result;
        }

        /// <summary>
        /// Goes through the V2 API and sends the item's LastModifiedDateTime as a UTC string with
        /// the request. The request carries only MetaDataUpdatedAt, Name and Caption, and its other
        /// constructor fields are null.
        /// </summary>
        protected override RemoteAccessResult TrySaveMetaDataToRemote(TaskRecordItem item)
        {
            RemoteAccessResult result = null;
            try
            {
                TaskRecordItemV2Api api = CreateItemApi2();
                string itemKey = item.ModuleKey;
                string lastModifiedDateTime = UTCDateTime.ToUTCString(item.LastModifiedDateTime);
                UpdateMetaDataRequest request = new UpdateMetaDataRequest(
                    null,
                    UTCDateTime.ToUTCString(item.MetaDataUpdatedAt),
                    null,
                    null);
                request.Name = item.Name;
                request.Caption = item.Caption;
                api.UpdateTaskRecordMetaDataUsingPUT(item.ModuleKey, lastModifiedDateTime, request);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Saving TaskRecordItem MetaData to Remote was failed: " + e.Message);
                Log.Error(GetType().Name, e.StackTrace);
                Crashes.TrackError(e);
                result = new RemoteAccessResult(e);
            }
            return result;
        }

        /// <summary>
        /// The builder reads CanonicalBaseUrl and AccessToken each time it is called, so every
        /// client gets the values in effect at that moment.
        /// </summary>
        private TaskRecordItemV1Api CreateItemApi()
        {
            NaviApiBuilder<TaskRecordItemV1Api> builder = new NaviApiBuilder<TaskRecordItemV1Api>();
            return builder.WithBaseUrl(CanonicalBaseUrl())
                          .WithAccessToken(AccessToken)
                          .Build();
        }

        private TaskRecordItemV2Api CreateItemApi2()
        {
            NaviApiBuilder<TaskRecordItemV2Api> builder = new NaviApiBuilder<TaskRecordItemV2Api>();
            return builder.WithBaseUrl(CanonicalBaseUrl())
                          .WithAccessToken(AccessToken)
                          .Build();
        }

    }
}
