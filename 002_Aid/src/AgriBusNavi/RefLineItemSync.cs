/*
 * Synchronizes reference lines and reference points between local storage and the remote Navi API,
 * filling the hooks of the GeoInfoItemSync base class. Listing, single-item retrieval and metadata
 * updates use the V2 client, while full saves and deletions use the V1 client. Both clients are
 * built fresh on every call from CanonicalBaseUrl() and AccessToken. A single item is retrieved in
 * two steps: the item record comes first, then its geo-info TSV is downloaded from the URL the
 * record carries. Remote write methods return null on success and a RemoteAccessResult wrapping
 * the exception on failure.
 */
using Android.Util;

using Aid.AgriBusConnect.Navi;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Utility;

using Connect.Navi.Client.Api;
using Microsoft.AppCenter.Crashes;
using Connect.Navi.Client.Client;
using Connect.Navi.Client.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// 基準線・基準点の同期クラス
	/// </summary>
	public class RefLineItemSync : GeoInfoItemSync<RefLineItem>
	{
		/// <summary>
		/// リモートリストからの取得
		/// </summary>
		/// <returns></returns>
		protected override List<RemoteSyncItem> ListRemoteItems()
		{
			// The V2 client is used here because it is the one that offers ListRefLinesUsingGET.
			var client = CreateItemApi2();

			bool isError = false;
			List<RemoteRefLineItem> remoteItems = null;

			try
			{
				// All reference lines come back in a single request, and Contents holds the items.
				var res = client.ListRefLinesUsingGET(0, 99999);
				remoteItems = res.Contents;
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Receiveing list failed", excpt.StackTrace);
				// 今回は失敗としない。ローカルのアイテムだけ同期に成功し、あとは再同期。
				Crashes.TrackError(excpt);
			}

			// If the request failed, remoteItems is still null and an empty list is returned, so
			// the caller sees no remote items rather than an exception.
			var remoteList = new List<RemoteSyncItem>();

			if (remoteItems != null)
			{
				foreach (var remoteItem in remoteItems)
				{
					// The whole remote object is kept in Item so that UpdateLocalMetaData can
					// later cast it back to RemoteRefLineItem and read Name and Caption from it.
					var rsItem = new RemoteSyncItem
					{
						Item = remoteItem,
						GeoInfoKey = remoteItem.GeoInfoKey,
						LastModifiedDateTime = remoteItem.LastModifiedDateTime,
						Deleted = remoteItem.Deleted,
						MetaDataUpdatedAt = remoteItem.MetaDataUpdatedAt,
						ConnectUsername = remoteItem.Username,
					};
					remoteList.Add(rsItem);
				}
			}

			return remoteList;
		}




		/// <summary>
		/// Local アイテムの削除チェック
		/// </summary>
		/// <param name="localItem"></param>
		/// <returns></returns>
		protected override bool CheckExpiredOrIneligible(RefLineItem localItem)
		{
			// The answer depends only on the plan, not on the item: under the Free plan every
			// local reference line is reported as expired or ineligible, and under any other plan
			// none is.
			if (Plan == Aid.AgriBusConnect.PlanEnum.Free)
			{
				return true;
			}

			return false;
		}



		/// <summary>
		/// ローカルアイテムの MetaData の更新
		/// </summary>
		/// <param name="localItem"></param>
		/// <param name="remoteItem"></param>
		/// <param name="remoteMetaDataUpdatedAt"></param>
		/// <returns></returns>
		protected override void UpdateLocalMetaData(RefLineItem localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt)
		{
			try
			{
				// This cast works because ListRemoteItems stores a RemoteRefLineItem in Item. Any
				// other type throws InvalidCastException, which the catch below logs and reports.
				RemoteRefLineItem remoteRefLineItem = (RemoteRefLineItem)remoteItem.Item;

				// Only the metadata timestamp, Name and Caption are copied; geometry and guidance
				// values stay as they are. ItemHandler.Update then persists the item.
				localItem.MetaDataUpdatedAt = remoteMetaDataUpdatedAt;
				localItem.Name = remoteRefLineItem.Name;
				localItem.Caption = remoteRefLineItem.Caption;
				ItemHandler.Update(localItem);
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Updating Local RefLineItem MetaData was failed: ", excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
			}
		}

		/// <summary>
		/// ローカルアイテムの MetaData の更新
		/// </summary>
		/// <param name="localItem"></param>
		/// <param name="behaviorOnSync"></param>
		/// <returns></returns>
		protected override void UpdateLocalMetaData(RefLineItem localItem, BehaviorOnSyncEnum behaviorOnSync)
		{
			try
			{
				// Stores how the item should behave on the next sync. Any failure is logged and
				// reported but not rethrown, so the caller cannot see it.
				localItem.BehaviorOnSyncConnect = behaviorOnSync;
				ItemHandler.Update(localItem);
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Updating Local RefLineItem BehaviorOnSyncEnum was failed: ", excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
			}
		}


		/// <summary>
		/// リモートに存在しないアイテムの保存チェック
		/// </summary>
		/// <param name="localItem"></param>
		/// <returns></returns>
		protected override bool CheckSaveItemIfNotExistInRemote(RefLineItem localItem)
		{
			// Returns true for every item, so a local item with no remote counterpart always
			// passes the save check.
			return true;
		}

		/// <summary>
		/// リモートからアイテムを取得
		/// </summary>
		/// <param name="key"></param>
		/// <param name="connectUsername"></param>
		/// <returns></returns>
		public override GeoInfoItem GetFromRemote(string key, DateTime modifiedDateTime, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage, List<string> errorList)
		{
			// Failures in this method are appended to errorList and null is returned; nothing is
			// thrown to the caller. Parsing RefLineType further down is not covered by these try
			// blocks.
			var client = CreateItemApi2();
			RemoteRefLineItem remoteItem;
			try
			{
				// remote から RefLineItem を取得
				remoteItem = client.GetRefLineItemWithUsernameUsingGET(key, UTCDateTime.ToUTCString(modifiedDateTime), connectUsername);
				// An item without GeoInfoUrl counts as invalid because its geometry cannot be
				// downloaded in the next step.
				if (remoteItem == null || remoteItem.GeoInfoUrl == null)
				{
					errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\tGetRefLineItem\tResult is invalid.");
					return null;
				}
			}
			catch (ApiException excpt)
			{
				// Each error entry is tab-separated as class, method, step and detail. For an
				// ApiException the detail is the error code, a space and the message; for example,
				// code 404 with message "Not Found" gives "404 Not Found".
				var code = excpt.ErrorCode.ToString() + " ";
				var exmessages = excpt.Message ?? "";
				
				errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\tGetRefLineItem\t{code + exmessages}");
				return null;
			}
			catch (Exception excpt)
			{
				errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\tGetRefLineItem\t{excpt?.Message ?? ""}");
				return null;
			}

			// geo info をダウンロードし、GeoInfoModule を作成
			string tsv = string.Empty;
			string urlStr = remoteItem.GeoInfoUrl.Url;

			try {
				// The geometry arrives gzip-compressed at the item's URL and is read here as TSV
				// text.
				tsv = ReadGzipFromUrl(urlStr);
			}
			catch (Exception excpt) {
				errorList.Add($"{GetType().Name}\t{MethodBase.GetCurrentMethod().Name}\tReadGzipFromUrl\t{excpt?.Message ?? ""}");
				return null;
			}
			var module = GeoInfoModule.CreateFrom(tsv);
			// The module was just built from server data, so it is marked unmodified and does not
			// count as a pending local change.
			module.IsModified = false;

			// The constructor receives this sync instance's ConnectUserName; the ConnectUsername
			// property is then overwritten with the remote item's Username below.
			var serverItem = new RefLineItem(module, ConnectUserName, behaviorOnSaveToStorage);
			// CRUD 処理中は Connect に送らない。
			serverItem.LockBehavior = true;


			// The remote times are UTC strings converted to local time. MetaDataUpdatedAt is
			// nullable, so its converter falls back to a default value.
			serverItem.CreatedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.CreatedDateTime);
			serverItem.LastModifiedDateTime = UTCDateTime.ToLocalDateTime(remoteItem.LastModifiedDateTime);
			serverItem.MetaDataUpdatedAt = UTCDateTime.ToLocalDateTimeOrDefault(remoteItem.MetaDataUpdatedAt); // nullable
			serverItem.Name = remoteItem.Name;
			serverItem.Caption = remoteItem.Caption;
			serverItem.ConnectUsername = remoteItem.Username;

			// ref_line_targets
			serverItem.Description = remoteItem.Description;
			serverItem.FieldItemKey = remoteItem.FieldItemKey;
			serverItem.FieldName = remoteItem.FieldName;
			// Missing numeric values become 0.0. The float fields receive narrowed doubles, so
			// precision beyond float is lost here and again when SaveToRemote widens them back.
			serverItem.GuidanceInterval = (float)(remoteItem.GuidanceInterval ?? 0.0);
			serverItem.ImplementLeftWorkWidth = (float)(remoteItem.ImplementLeftWorkWidth ?? 0.0);
			serverItem.ImplementRightWorkWidth = (float)(remoteItem.ImplementRightWorkWidth ?? 0.0);
			serverItem.Length = remoteItem.Length ?? 0.0;
			serverItem.MaxSideOffset = remoteItem.MaxSideOffset ?? 0.0;
			serverItem.MinSideOffset = remoteItem.MinSideOffset ?? 0.0;
			serverItem.RefDirection = (float)(remoteItem.RefDirection ?? 0.0);
			serverItem.RefDirectionTrim = (float)(remoteItem.RefDirectionTrim ?? 0.0);
			serverItem.RefLineEndIndex = remoteItem.RefLineEndIndex;
			serverItem.RefLineStartIndex = remoteItem.RefLineStartIndex;
			// The type is parsed case-insensitively from a name string, which is the counterpart
			// of Enum.GetName in SaveToRemote. An unknown name throws an exception outside the try
			// blocks.
			serverItem.RefLineType = (RefLineItem.RefLineTypeEnum)Enum.Parse(typeof(RefLineItem.RefLineTypeEnum), remoteItem.RefLineType, true);
			serverItem.RefPointTrimX = remoteItem.RefPointTrimX ?? 0.0;
			serverItem.RefPointTrimY = remoteItem.RefPointTrimY ?? 0.0;
			serverItem.RefPointTrimZ = remoteItem.RefPointTrimZ ?? 0.0;
			serverItem.SightPointOffsetX = remoteItem.SightPointOffsetX ?? 0.0;
			serverItem.SightPointOffsetY = remoteItem.SightPointOffsetY ?? 0.0;
			serverItem.SightPointOffsetZ = remoteItem.SightPointOffsetZ ?? 0.0;

			// The lock is released only after every property has been set, so the assignments
			// above are not sent to Connect.
			serverItem.LockBehavior = false;
			return serverItem;
		}

		/// <summary>
		/// リモートからアイテムを削除
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected override RemoteAccessResult DeleteRemote(RefLineItem item)
		{
			// This result stays null when the call succeeds, and null is what callers treat as
			// success.
			RemoteAccessResult result = null;

			try
			{
                // Deletion goes through the V1 client and uses ModuleKey as the item key.
                var client = CreateItemApi();
                client.SetDeletedUsingPUT(item.ModuleKey, null);
			}
			catch (ApiException excpt)
			{
				Log.Error(GetType().Name, "Deleting RefLineItem from Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				// All three catch blocks do the same thing. The exception type is still available
				// afterwards through the WebException and ApiException properties of the result.
				result = new RemoteAccessResult(excpt);
			}
			catch (WebException excpt)
			{
				Log.Error(GetType().Name, "Deleting RefLineItem from Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Deleting RefLineItem from Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}

			return result;
		}


		/// <summary>
		/// アイテムを Remote に保存
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override RemoteAccessResult SaveToRemote(RefLineItem item)
		{
			RemoteAccessResult result = null;

			try
			{
				// module
				var module = item.Module;
				// When there is no module, the method returns a non-null result whose Exception is
				// null, which differs from the null returned on a successful save.
				if (module == null)
					return new RemoteAccessResult();

				var client = CreateItemApi();
				var requestModel = new SaveRefLineItemRequest();

				// ref_line_targets
				requestModel.CreatedDateTime = UTCDateTime.ToUTCString(item.CreatedDateTime);
				requestModel.Description = item.Description;
				requestModel.FieldItemKey = item.FieldItemKey;
				requestModel.FieldName = item.FieldName;
				requestModel.GeoInfoKey = item.ModuleKey;
				requestModel.GuidanceInterval = (double)item.GuidanceInterval;
				requestModel.ImplementLeftWorkWidth = (double)item.ImplementLeftWorkWidth;
				requestModel.ImplementRightWorkWidth = (double)item.ImplementRightWorkWidth;
				requestModel.LastModifiedDateTime = UTCDateTime.ToUTCString(item.LastModifiedDateTime);
				requestModel.Length = item.Length;
				requestModel.MaxSideOffset = item.MaxSideOffset;
				requestModel.MinSideOffset = item.MinSideOffset;
				requestModel.RefDirection = (double)item.RefDirection;
				requestModel.RefDirectionTrim = (double)item.RefDirectionTrim;
				requestModel.RefLineEndIndex = item.RefLineEndIndex;
				requestModel.RefLineStartIndex = item.RefLineStartIndex;
				// RefLineType is sent as the enum member name, which GetFromRemote parses back.
				requestModel.RefLineType = Enum.GetName(typeof(RefLineItem.RefLineTypeEnum), item.RefLineType);
				requestModel.RefPointTrimX = item.RefPointTrimX;
				requestModel.RefPointTrimY = item.RefPointTrimY;
				requestModel.RefPointTrimZ = item.RefPointTrimZ;
				// Sends the JSON strings of the minimum and maximum UTM points taken from the
				// item's shape.
				requestModel.ShapeMinUtmPointJson = item.ShapeMinUtmPointJson;
				requestModel.ShapeMaxUtmPointJson = item.ShapeMaxUtmPointJson;
				requestModel.SightPointOffsetX = item.SightPointOffsetX;
				requestModel.SightPointOffsetY = item.SightPointOffsetY;
				requestModel.SightPointOffsetZ = item.SightPointOffsetZ;
				requestModel.Name = item.Name;
				requestModel.Caption = item.Caption;
				requestModel.MetaDataUpdatedAt = UTCDateTime.ToUTCString(item.MetaDataUpdatedAt);

				// The geometry is sent inline as base64 gzip TSV, while GetFromRemote reads it
				// back from a URL.
				string base64edGzip = item.Base64EncodedGZipTSV();
				requestModel.Base64EncordedGzipTsv = base64edGzip;

				// ModuleKey identifies the item in the call and is also sent as GeoInfoKey in the
				// request body.
				client.SaveRefLineItem(item.ModuleKey, requestModel);
			}
			catch (ApiException excpt)
			{
				Log.Error(GetType().Name, "Saving RefLineItem to Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}
			catch (WebException excpt)
			{
				Log.Error(GetType().Name, "Saving RefLineItem to Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Saving RefLineItem to Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}

			return result;
		}





		/// <summary>
		/// Sends only Name, Caption and MetaDataUpdatedAt, with the item's LastModifiedDateTime as
		/// a UTC string alongside the key. Like the other remote writes, it returns null on
		/// success.
		/// </summary>
		protected override RemoteAccessResult TrySaveMetaDataToRemote(RefLineItem item)
		{
			RemoteAccessResult result = null;

			try
			{
				var client = CreateItemApi2();
				string key = item.ModuleKey;
				string utcLastModified = UTCDateTime.ToUTCString(item.LastModifiedDateTime);
				var request = new UpdateMetaDataRequest();
				request.Name = item.Name;
				request.Caption = item.Caption;
				request.MetaDataUpdatedAt = UTCDateTime.ToUTCString(item.MetaDataUpdatedAt);

				client.UpdateRefLineItemMetaDataUsingPUT(item.ModuleKey, utcLastModified, request);
			}
			catch (Exception excpt)
			{
				Log.Error(GetType().Name, "Saving TaskRecordItem MetaData to Remote was failed: " + excpt.Message);
				Log.Error(GetType().Name, excpt.StackTrace);
				Crashes.TrackError(excpt);
				result = new RemoteAccessResult(excpt);
			}

			return result;
		}



		/// <summary>
		/// The V1 client serves SaveToRemote and DeleteRemote; the V2 client serves listing,
		/// retrieval and metadata updates.
		/// </summary>
		private RefLineItemV1Api CreateItemApi()
		{
			var builder = new NaviApiBuilder<RefLineItemV1Api>();
			return builder.WithBaseUrl(CanonicalBaseUrl()).WithAccessToken(AccessToken).Build();
		}

		private RefLineItemV2Api CreateItemApi2()
		{
			var builder = new NaviApiBuilder<RefLineItemV2Api>();
			return builder.WithBaseUrl(CanonicalBaseUrl()).WithAccessToken(AccessToken).Build();
		}
	}





	/// <summary>
	/// リモートアクセス結果
	/// </summary>
	public class RemoteAccessResult
	{
		/// <summary>
		/// A null Exception means there is no error.
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// The as-cast gives null when the stored exception is of another type, so callers can test
		/// for this kind of failure directly.
		/// </summary>
		public WebException WebException
		{
			get { return Exception as WebException; }
		}

		public ApiException ApiException
		{
			get { return Exception as ApiException; }
		}

		/// <summary>
		/// The parameter defaults to null, so new RemoteAccessResult() holds no exception.
		/// </summary>
		public RemoteAccessResult(Exception e = null)
		{
			Exception = e;
		}
	}
}
