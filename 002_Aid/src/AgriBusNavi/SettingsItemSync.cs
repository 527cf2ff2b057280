/*
 * Synchronizes settings documents of type T with the remote settings service through the
 * DocumentItemSync hooks. The simple class name of T selects the remote collection for listing,
 * saving, retrieving and deleting. Every call builds a fresh SettingV1Api from CanonicalBaseUrl
 * and AccessToken. Save and delete return null on success and a RemoteAccessResult wrapping the
 * exception on failure. Metadata sync is a no-op, and expiry never applies.
 */
using System;

using Connect.Sync.Client.Api;
using Connect.Sync.Client.Model;
using Newtonsoft.Json;
using Aid.AgriBusConnect.Sync;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Utility;
using Connect.Navi.Client.Api;
using System.Collections.Generic;
using Connect.Navi.Client.Client;
using Connect.Navi.Client.Model;
using Android.Util;
using Microsoft.AppCenter.Crashes;
using Aid.AgriBusConnect.Navi;

namespace Aid.AgriBusNavi
{
	public class SettingsItemSync<T> : DocumentItemSync<T> where T : SettingsItem
	{


		/// <summary>
		/// リモートリストからの取得
		/// </summary>
		/// <returns></returns>
		protected override List<RemoteSyncItem> ListRemoteItems()
		{
			// typeof(T).Name is the class name without its namespace, so the same string is sent
			// as the collection name by every method here.
			string onlyClassName = typeof(T).Name;

			var client = CreateV1Api();
			// There is no try/catch here, so an exception from List reaches the caller, unlike in
			// SaveToRemote and DeleteRemote.
			var list = client.List(onlyClassName);

			var remoteList = new List<RemoteSyncItem>();

			list.ForEach((SettingsInfo info) =>
			{

                // Only the key, the deleted flag and the two long timestamps are copied; the
                // settings content is fetched later by GetFromRemote.
                var syncItem = new RemoteSyncItem
				{
					DocumentKey = info.Key,
					Deleted = info.Deleted,
					LastModifiedDateTimeLong = info.LastModifiedDateTimeLong.Value,
					MetaDataUpdatedAtLong = info.MetaDataUpdatedAtLong.Value
				};
                remoteList.Add(syncItem);
			});

			return remoteList;
		}


		protected override bool CheckSaveItemIfNotExistInRemote(T remoteItem)
		{
			return true;
		}

		/// <summary>
		/// Remote アイテムの保存
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected override RemoteAccessResult SaveToRemote(T item)
		{
			string cn = typeof(T).Name;
			string key = item.Key;
			try
			{
				var client = CreateV1Api();
				client.Save(cn, key, item);
			}
			catch (Exception excpt)
			{
				var remoteAccessResult = new RemoteAccessResult(excpt);
				return remoteAccessResult;
			}
			return null;
		}

		/// <summary>
		/// リモートからアイテムを取得
		/// </summary>
		/// <param name="key"></param>
		/// <param name="modifiedDateTime"></param>
		/// <returns></returns>
		public override DocumentItem GetFromRemote(string key, DateTime modifiedDateTime, BehaviorOnSyncEnum behaviorOnSaveToStorage)
		{
			string cn = typeof(T).Name;

			var client = CreateV1Api();
			var src = client.Get(cn, key);
			
			// The item is rebuilt by deserializing the stored Json into T.
			return JsonConvert.DeserializeObject<T>(src.Json);
		}

		/// <summary>
		/// Local アイテムの削除または該当アイテムのライセンス失効チェック
		/// </summary>
		/// <param name="remoteItem"></param>
		/// <returns></returns>
		protected override bool CheckExpired(T remoteItem)
		{
			// Returns false for every item, so settings are never treated as expired.
			return false;
		}

		/// <summary>
		/// Remote アイテムの削除
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected override RemoteAccessResult DeleteRemote(T item)
		{
			
			var key = item.Key;
			var cn = typeof(T).Name;
			try
			{
				var client = CreateV1Api();
				client.Delete(cn, key);
			}
			catch (Exception excpt)
			{
				return new RemoteAccessResult(excpt);
			}
			return null;
		}


		protected override RemoteAccessResult TrySaveMetaDataToRemote(T item)
		{
			
			// Returns null, which reads as success, so metadata sync never reports a failure for
			// settings.
			return null;
		}


		protected override void UpdateMetaData(T localItem, RemoteSyncItem remoteItem, DateTime remoteMetaDataUpdatedAt)
		{
			
		}

		private string toJson(T item)
		{
			return JsonConvert.SerializeObject(item);
		}

		private SettingV1Api CreateV1Api()
		{
			var builder = new SyncApiBuilder<SettingV1Api>();
			// CanonicalBaseUrl is read here as a property, without a call.
			var swagPath = CanonicalBaseUrl;

			return builder.WithBaseUrl(swagPath).WithAccessToken(AccessToken).Build();
		}

        
    }
}
