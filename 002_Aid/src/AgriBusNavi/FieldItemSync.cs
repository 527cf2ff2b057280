/*
 * Synchronises field items between the local store and the remote Navi API by filling in the hooks
 * of GeoInfoItemSync<FieldItem>. Listing, downloads and metadata updates go through the V2 field
 * item client, while full saves and deletions go through the V1 client; both clients are built
 * fresh on each call from CanonicalBaseUrl() and AccessToken. Remote list entries are wrapped as
 * RemoteSyncItem with the raw RemoteFieldItem kept in Item, which the metadata update later casts
 * back to read name and caption. Remote call failures are caught and reported through logging,
 * crash tracking, error list lines or a RemoteAccessResult.
 */
using Connect.Navi.Client.Api;
using Connect.Navi.Client.Client;
using Connect.Navi.Client.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

using Android.Util;
using Microsoft.AppCenter.Crashes;

using Aid.AgriBusConnect.Navi;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
    public class FieldItemSync : GeoInfoItemSync<FieldItem>
    {
        /// <summary>
        /// Requests the remote field items in one call with ListMode.All and deleted set to false,
        /// then maps each entry to a RemoteSyncItem. If the request throws, the error is logged and
        /// tracked and an empty list is returned, so the caller sees the same result as a server
        /// with no items.
        /// </summary>
        protected override List<RemoteSyncItem> ListRemoteItems()
        {
            FieldItemV2Api fieldItemApi = CreateItemApi2();
            bool deleted = false;

            List<RemoteFieldItem> remoteFieldItems = null;
            try
            {
                remoteFieldItems = fieldItemApi.ListFieldItemsUsingGET1(ListMode.All.ToString(), deleted);
            }
            catch(Exception ex)
            {
                Log.Error(GetType().Name, "Receiveing list failed", ex.StackTrace);
                Crashes.TrackError(ex);
            }
            var remoteSyncItems = new List<RemoteSyncItem>();
            if (remoteFieldItems != null)
            {
                foreach (var remoteItem in remoteFieldItems)
                {
                    // The raw RemoteFieldItem is kept in Item so UpdateLocalMetaData can cast it
                    // back and read name and caption.
                    var syncItem = new RemoteSyncItem
                    {
                        Item = remoteItem,
                        GeoInfoKey = remoteItem.GeoInfoKey,
                        LastModifiedDateTime = remoteItem.LastModifiedDateTime,
                        Deleted = remoteItem.Deleted,
                        MetaDataUpdatedAt = remoteItem.MetaDataUpdatedAt,
                        ConnectUsername = remoteItem.Username,
                    };

                    remoteSyncItems.Add(syncItem);
                }
            }
            return remoteSyncItems;
        }
        /// <summary>
        /// Field items are never reported as expired or ineligible, whatever their state.
        /// </summary>
        protected override bool CheckExpiredOrIneligible(FieldItem localItem)
        {
            return false;
        }

        /// <summary>
        /// Copies name, caption and the given timestamp onto the local item and writes it through
        /// ItemHandler. The cast expects Item to hold a RemoteFieldItem, as ListRemoteItems sets
        /// it. Any failure, including a bad cast, is logged and tracked, and fields assigned before
        /// the error stay changed in memory.
        /// </summary>
        protected override void UpdateLocalMetaData(FieldItem localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt)
        {
            try
            {
                var item = (RemoteFieldItem)remoteItem.Item;
                localItem.MetaDataUpdatedAt = remoteMetaDataUpdatedAt;
                localItem.Name = item.Name;
                localItem.Caption = item.Caption;

                ItemHandler.Update(localItem);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Updating Local FieldItem MetaData was failed: ", ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Stores the given sync behaviour on the local item and persists it; errors are logged and
        /// tracked, not rethrown.
        /// </summary>
        protected override void UpdateLocalMetaData(FieldItem localItem, BehaviorOnSyncEnum behaviorOnSync)
        {
            try
            {
                localItem.BehaviorOnSyncConnect = behaviorOnSync;
                ItemHandler.Update(localItem);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Updating Local FieldItem BehaviorOnSyncEnum was failed: ", ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Every field item answers true here, for any local state.
        /// </summary>
        protected override bool CheckSaveItemIfNotExistInRemote(FieldItem localItem)
        {
            return true;
        }
        /// <summary>
        /// Downloads one field item by key, modified time and username and rebuilds it locally.
        /// Each failure appends a tab-separated line of class name, method name, failing step and
        /// message to errorList and returns null, so callers must check both the result and the
        /// list. For example an ApiException with code 404 adds a line whose last field is "404 "
        /// followed by the exception message.
        /// </summary>
        public override GeoInfoItem GetFromRemote(string key, DateTime modifiedDateTime, string connectUsername, 
            BehaviorOnSyncEnum behaviorOnSaveToStorage, List<string> errorList)
        {
            var fieldItemApi = CreateItemApi2();
            RemoteFieldItem remoteItem;
            try
            {
                var lastModifiedDateTime = UTCDateTime.ToUTCString(modifiedDateTime);
                remoteItem = fieldItemApi.GetFieldItemWithUsernameUsingGET(key, lastModifiedDateTime, connectUsername);
                // A missing item or missing GeoInfoUrl counts as an invalid result, because the
                // URL is needed below to read the module content.
                if (remoteItem == null || remoteItem.GeoInfoUrl == null)
                {
                    errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\t" +
                                    "GetFieldItem" + "\t" + "Result is invalid.");
                    return null;
                }
            }
            catch (ApiException ex)
            {
                // The error code comes first, then a space, then the message, or nothing when the
                // message is null.
                var message = $"{ex.ErrorCode} ";
                message += ex.Message ?? "";
                errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\t" +
                                "GetFieldItem" + "\t" + message);
                return null;
            }
            catch (Exception ex)
            {
                errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\t" +
                                "GetFieldItem" + "\t" + $"{ex?.Message}");
                return null;
            }

            var base64EncodedGzipTsv = string.Empty;
            var url = remoteItem.GeoInfoUrl.Url;
            try
            {
                // The returned string is passed unchanged to GeoInfoModule.CreateFrom below.
                base64EncodedGzipTsv = ReadGzipFromUrl(url);
            }
            catch (Exception ex)
            {
                errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\t" +
                                "ReadGzipFromUrl" + "\t" + $"{ex?.Message}");
                return null;
            }
            var geoInfoModule = GeoInfoModule.CreateFrom(base64EncodedGzipTsv);
            // The new module is marked as not modified, since its content matches what was just
            // downloaded.
            geoInfoModule.IsModified = false;
            // The constructor gets the current ConnectUserName and no sync behaviour; the owner is
            // replaced by the remote username below.
            var item = new FieldItem(geoInfoModule, ConnectUserName, 
                                     behaviorOnSaveToStorage, 
                                     BehaviorOnSyncEnum.None, false);

            // LockBehavior is set while remote values are copied in and cleared before the item is
            // returned. Remote timestamps are converted to local time, with the metadata timestamp
            // going through ToLocalDateTimeOrDefault.
            item.LockBehavior = true;
            item.CreatedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.CreatedDateTime);
            item.LastModifiedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.LastModifiedDateTime);
            item.MetaDataUpdatedAt = UTCDateTime.ToLocalDateTimeOrDefault(remoteItem.MetaDataUpdatedAt);
            item.Name = remoteItem.Name;
            item.Caption = remoteItem.Caption;
            item.ConnectUsername = remoteItem.Username;
            item.LockBehavior = false;
            return item;
        }
        /// <summary>
        /// Marks the item deleted on the server through the V1 client using its module key. Returns
        /// null on success and a RemoteAccessResult wrapping the exception on any failure; all
        /// three catch branches log and track the same way.
        /// </summary>
        protected override RemoteAccessResult DeleteRemote(FieldItem item)
        {
            RemoteAccessResult r = null;
            try
            {
                var fieldItemApi = CreateItemApi();
                fieldItemApi.SetFieldItemDeletedUsingPUT(item.ModuleKey, null);
            }
            catch (ApiException ex)
            {
                Log.Error(GetType().Name, "Deleting FieldItem from Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            catch (WebException ex)
            {
                Log.Error(GetType().Name, "Deleting FieldItem from Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Deleting FieldItem from Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            return r;
        }
        /// <summary>
        /// Save Item to Remote API
        /// </summary>
        /// <param name="item">A Item</param>
        public override RemoteAccessResult SaveToRemote(FieldItem item)
        {
            RemoteAccessResult r = null;
            try
            {
                var geoInfoModule = item.Module;
                // An item without a module yields a result holding no exception instead of null,
                // so the caller can tell it apart from a successful save, which returns null.
                if (geoInfoModule == null)
                    return new RemoteAccessResult(null);

                var fieldItemApi = CreateItemApi();

                // All timestamps are sent as UTC strings, together with length, area, the max and
                // min UTM point JSON, name and caption.
                var requestItem = new SaveFieldItemRequest
                {
                    GeoInfoKey = item.ModuleKey,
                    CreatedDateTime = UTCDateTime.ToUTCString(item.CreatedDateTime),
                    LastModifiedDateTime = UTCDateTime.ToUTCString(item.LastModifiedDateTime),
                    Name = item.Name,
                    Length = item.Length,
                    Area = item.Area,
                    ShapeMaxUtmPointJson = item.ShapeMaxUtmPointJson,
                    ShapeMinUtmPointJson = item.ShapeMinUtmPointJson,
                    Caption = item.Caption,
                    MetaDataUpdatedAt = UTCDateTime.ToUTCString(item.MetaDataUpdatedAt),
                };
                // The full module content is attached last and the request is sent with a PUT
                // keyed by the module key.
                var tsvGzipEncodedBase64 = item.Base64EncodedGZipTSV();
                requestItem.Base64EncordedGzipTsv = tsvGzipEncodedBase64;

                fieldItemApi.CreateOrUpdateUsingPUT(item.ModuleKey, requestItem);
            }
            catch (ApiException ex)
            {
                Log.Error(GetType().Name, "Saving FieldItem to Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            catch (WebException ex)
            {
                Log.Error(GetType().Name, "Saving FieldItem to Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Saving FieldItem to Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            return r;
        }
        /// <summary>
        /// Sends only name, caption and metadata timestamp through the V2 client, with the key and
        /// the item's last modified time as a UTC string. Returns null on success and a
        /// RemoteAccessResult carrying the exception on any failure.
        /// </summary>
        protected override RemoteAccessResult TrySaveMetaDataToRemote(FieldItem item)
        {
            RemoteAccessResult r = null;
            try
            {
                var fieldItemApi = CreateItemApi2();

                var key = item.ModuleKey;
                var lastModifiedDateTime = UTCDateTime.ToUTCString(item.LastModifiedDateTime);

                var requestItem = new UpdateMetaDataRequest
                {
                    Name = item.Name,
                    Caption = item.Caption,
                    MetaDataUpdatedAt = UTCDateTime.ToUTCString(item.MetaDataUpdatedAt),
                };
                fieldItemApi.UpdateFieldItemMetaDataUsingPUT(item.ModuleKey, lastModifiedDateTime, requestItem);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Saving TaskRecordItem MetaData to Remote was failed: " + ex.Message);
                Log.Error(GetType().Name, ex.StackTrace);
                Crashes.TrackError(ex);
                r = new RemoteAccessResult(ex);
            }
            return r;
        }
        /// <summary>
        /// Builds a new V1 client on each call, reading the base URL and access token at that
        /// moment.
        /// </summary>
        private FieldItemV1Api CreateItemApi()
        {
            var builder = new NaviApiBuilder<FieldItemV1Api>();
            return builder.WithBaseUrl(CanonicalBaseUrl())
                          .WithAccessToken(AccessToken)
                          .Build();
        }
        /// <summary>
        /// Same as CreateItemApi but for the V2 client used by listing, downloads and metadata
        /// updates.
        /// </summary>
        private FieldItemV2Api CreateItemApi2()
        {
            var builder = new NaviApiBuilder<FieldItemV2Api>();
            return builder.WithBaseUrl(CanonicalBaseUrl())
                          .WithAccessToken(AccessToken)
                          .Build();
        }
    }
}
