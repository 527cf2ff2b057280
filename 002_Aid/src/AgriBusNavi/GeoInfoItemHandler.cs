/*
 * Keeps GeoInfoItems of type T in three places: SQLite rows in Repository, the in-memory List, and
 * one module file per item in StorageDirPath, named by the item's module key. LoadAll reads the
 * rows and the file names, then puts items that have a file into List and loads modules for items
 * in Load status. Each matched key is taken out of GiModKeys, so the names left over are the
 * orphan files that RemoveUnregisterdFiles deletes. SaveAll writes changed items back to rows and
 * files, adds task records to one Firestore batch, and raises BatchCommitEnded. SyncItemCount,
 * GetPeriodicalItems and GetLastTaskRecordItem read the Items snapshot set by LoadAll or SaveAll.
 * Before either has run they return 0, an empty list or null.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.ModularComponent;
using Aid.Utility.Common;
using Android.Util;
using Firebase.Firestore;
using Java.IO;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// GeoInfoItemHandlerクラスは、ubOps-AndroidからAgriBusConnectに変更した際に
	/// StorageManagerの機能の1部を置き換えたもの。
	/// GeoInfoItemのアイテム操作と、地図情報(GeoInfoModule)の処理する
	/// </summary>
	public class GeoInfoItemHandler<T> where T : GeoInfoItem
	{
		#region Constants
		/// <summary>
		/// GeoInfoFactoryで文字列への変換に用いる改行コード
		/// </summary>
		public const string CRLF = "\r\n";

		#region private
		/// <summary>
		/// Set once by the constructor. Every module path is this directory combined with a module
		/// key, so the key is the bare file name.
		/// </summary>
		private string StorageDirPath { get; set; }
		#endregion

		#endregion
		/// <summary>
		/// {info text="GeoInfoItemのSQLite操作する処理をまとめたクラスインスタンスを取得します"}
		/// </summary>
		public GeoInfoItemRepository<T> Repository { get; } = new GeoInfoItemRepository<T>();

		/// <summary>
		/// {info text="データベースで使用するGeoInfoItemテーブルオブジェクトを取得、設定します"}
		/// </summary>
		/// <value>{info text="GeoInfoItemテーブルオブジェクト。idを主キーとする"}</value>
		public GeoInfoItemList<T> List { get; set; } = new GeoInfoItemList<T>();

		/// <summary>
		/// {info text="GeoInfoModule(地図情報)のファイルを自動で送受信する場合はGeoInfoItemSyncのインスタンスが設定されます"}
		/// </summary>
		public GeoInfoItemSync<T> Sync { get; private set; }

		/// <summary>
		/// GeoInfoModuleキーのリスト
		/// </summary>
		public List<string> GiModKeys { get; set; }

		/// <summary>
		/// 読み込んだアイテム一覧
		/// 
		/// LoadAll()呼出し毎に更新される
		/// </summary>
		private List<T> Items { get; set; }
		/// <summary>
		/// アップロード対象のアイテム一覧
		/// SyncItemCount()で算出
		/// </summary>
		public List<T> UploadableItems { get; set; }

		/// <summary>
		/// アイテムロード中の進捗状況(百分率)
		/// </summary>
		public float LoadingProgressPercentage { get; private set; } = 0f;


		/// <summary>
		/// {info text="GeoInfoModule(地図情報)のファイルを自動で送受信するかどうかで、GeoInfoItemSyncのインスタンスが渡されるかが分かれる"}
		/// </summary>
		/// <param name="sync">{info text="null:GeoInfoItemSyncを使用しない"}</param>
		public GeoInfoItemHandler(string storageDirPath, GeoInfoItemSync<T> sync)
		{
			// Sync is given this handler's own List and Repository instances, so both sides work
			// on the same objects.
			Sync = sync;

			//GeoInfoItemSync
			if (Sync != null)
				Sync.Init(this, List, Repository);

			/* 地図情報（GeoInfoModule）の保存、読み込みディレクトリ（ファイル）
			 * SQLiteのList（Repository）には、Moduleの有無状態とModuleKeyを持たせておく
			 * */
			StorageDirPath = storageDirPath;
			//地図情報（GeoInfoModule）はアプリケーション専用のディレクトリパスに保存する
			try
			{
				// If creating the directory fails, the error is only reported to Crashes and the
				// constructor still completes.
				DirectoryInfo dInfo = new DirectoryInfo(StorageDirPath);
				if (!dInfo.Exists)
				{
					dInfo.Create();
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		#region public
		/// <summary>
		/// {info text="SqliteデータベースにGeoInfoItemを保存し、ListとGeoInfoModuleの更新を行う"}
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="saveModule">{info text="trueの場合はGeoInfoModuleもファイルに保存する"}</param>
		public void Add(T item, bool saveModule)
		{
			// The row is inserted before the item joins List. The module file is written only when
			// saveModule is true and the item has a module.
			Repository.Insert(item);
			List.Add(item, false);
			if (saveModule && item.Module != null)
			{
				SaveGeoInfoModule(item.Module);
			}
		}

		/// <summary>
		/// {info text="SqliteデータベースにGeoInfoItemの属性情報を更新"}
		/// </summary>
		/// <param name="item">ID付き・attrMap更新可能GeoInfoItem</param>
		public void Update(T item)
		{
			Repository.Update(item);
		}

		/// <summary>
		/// {info text="参照線のGeoInfoItemとそのGeoInfoModuleをローカルに保存し、Firestoreに送る"}
		/// </summary>
		public System.Threading.Tasks.Task SaveRefLine(T item)
		{
			// Runs on a background task in this order: row update, module file, Firestore batch.
			// If SetToFirestore adds nothing, for example because the item has no session id, the
			// batch is committed with no writes.
			return System.Threading.Tasks.Task.Run(() =>
			{
				Update(item);
				if (item.Module != null)
					SaveGeoInfoModule(item.Module);
				var batch = FirebaseFirestore.Instance.Batch();
				SetToFirestore(batch, item);
				batch.Commit();
			});
		}
		/// <summary>
		/// {info text="SqliteデータベースのGeoInfoItemに削除属性を設定する"}
		/// </summary>
		public void Remove(string key)
		{
			// An unknown key is ignored. A found item leaves List but keeps its SQLite row, now
			// flagged Delete for sync.
			var item = List.GetItem(key);
			if (item == null)
				return;
			item.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;
			//Behavior属性のセッターで同期する
			item.BehaviorOnSyncConnect = BehaviorOnSyncEnum.Delete;
			item.LastModifiedDateTime = DateTimeProxy.Now;
			//削除予定のアイテムとして、Listから外すが、SQLiteデータベースにはアイテムそのものは有る
			List.Remove(item, false);
			//１つのトランザクションでUpdate()＋Delete()を行うとエラー（SQLiteException (5): busy)になることがあるので処理を分ける
			Repository.Update(item);
		}

		/// <summary>
		/// {info text="キーに対応するGeoInfoModuleのファイルを削除する"}
		/// </summary>
		public void RemoveModuleFile(string key)
		{
			//地図情報（GeoInfoModule）はアプリケーション専用のディレクトリパスに保存する
			string fName = Path.Combine(StorageDirPath, key);
			// Does nothing when no file exists for the key.
			RemoveGeoInfoModuleFile(fName);
		}

		/// <summary>
		/// {info text="GeoInfoModule()付属の属性情報を上書きさせる場合（作物・品種分類など）"}
		/// </summary>
		/// <param name="newItem">上書きする属性情報のみを持つGeoInfoItem</param>
		public void Replace(T oldItem, T newItem)
		{
			// Both items are required. The flags are set on newItem before it is merged into
			// oldItem, which keeps its own id, and the merged oldItem row is then updated.
			if (oldItem == null)
				throw new ArgumentNullException();
			if (newItem == null)
				throw new ArgumentNullException();

			// 保存済のitemにmergeして新規属性はSQLiteに残したい
			newItem.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.Update;
			newItem.BehaviorOnSyncConnect = BehaviorOnSyncEnum.None;

			oldItem.OverWriteExceptIdWith((GeoInfoItem)newItem);
			Repository.Update(oldItem);
		}

		/// <summary>
		/// Load a GeoInfoItem.
		/// 
		/// - If the GeoInfoModule file is not found, request to the remote GeoInfoModule
		/// 
		///  地図情報（GeoInfoModule）を読み込む。
		///  - 地図情報ファイルが見つからず、同期する場合はリモートから取得する
		/// </summary>
		public T Load(T item)
		{
			// A null item gives null.
			if (item == null)
				return null;
			string moduleFilePath = Path.Combine(StorageDirPath, item.ModuleKey);

			FileInfo geoInfoFile = new FileInfo(moduleFilePath);
			// A remote fetch is requested only when the module file is missing, never for
			// GridPointsItem, and only if Sync is set. If the fetch throws, the error is logged
			// and null is returned.
			if (!geoInfoFile.Exists)
			{
				try
				{
					if (typeof(T) != typeof(GridPointsItem) && Sync != null)
						Sync.GetFromRemote(item.ModuleKey, item.LastModifiedDateTime, item.ConnectUsername, BehaviorOnSyncEnum.Update, null);
				}
				catch (Exception e)
				{
					Log.Error(GetType().Name, e.StackTrace);
					Crashes.TrackError(e);
					return null;
				}
			}

			// Returns null when the file is still missing, unreadable or unparsable. On success
			// the module is attached with the Update behaviour.
			Aid.GeoInfo.GeoInfoModule giMod = LoadGeoInfoModule(item.ModuleKey);

			if (giMod != null)
			{
				item.SetModuleForReload(giMod, BehaviorOnSyncEnum.Update);
				return item;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Unloads the target GeoInfoItem.
		/// This reduces heap memory use.
		/// </summary>
		public void Unload(T item)
		{
			UnloadOrStoreToRemote(item, ItemStatusEnum.Unload);
		}

		/// <summary>
		/// Stores to remote.
		/// </summary>
		public void StoreToRemote(T item)
		{
			UnloadOrStoreToRemote(item, ItemStatusEnum.StoreToRemote);
		}

		/// <summary>
		/// {info text="GeoInfoItemを更新し、変更されたGeoInfoModuleを保存してからアンロードする"}
		/// </summary>
		private void UnloadOrStoreToRemote(T item, ItemStatusEnum status)
		{
			// An item without a module is left as it is: no row update and no status change.
			if (item.Module == null)
				return;

			// Update GeoInfoItem in SQLite.
			Repository.Update(item);

			// So, save geo info if geo info not be saved.
			var gMod = item.Module;
			// SaveGeoInfoModule clears IsModified only after a successful write, which is what the
			// check below relies on.
			if (gMod != null && ((Module)gMod).IsModified)
			{
				SaveGeoInfoModule(item.Module);
				// A failed write leaves the module marked modified, so it stays loaded in memory.
				if (((Module)gMod).IsModified)
					return;
			}

			// Set status to SyncInfo
			item.UnloadModuleAs(status);
		}

		/// <summary>
		/// {info text="StorageDirPath直下のGeoInfoModule(地図情報)のファイル一覧"}
		/// </summary>
		public List<string> LoadGeoInfoModuleKeys()
		{
			// Lists only the files directly under StorageDirPath. Each file name is used as a
			// module key.
			List<string> giModKeys = new List<string>();
			DirectoryInfo dInfo = new DirectoryInfo(StorageDirPath);
			FileInfo[] fInfo = dInfo.GetFiles();

			float revCnt = 100.0f / (float)fInfo.Length;
			foreach (FileInfo fileInfo in fInfo)
			{
				string moduleKey = fileInfo.Name;
				// - Check exist or not exist.
				if (!giModKeys.Contains(moduleKey))
				{
					giModKeys.Add(moduleKey);
				}
			}

			return giModKeys;
		}

		/// <summary>
		/// {info text="GeoInfoModuleの読み出し成功ならそのGeoInfoModuleインスタンス、失敗時はnull"}
		/// </summary>
		/// <param name="moduleKey"></param>
		public Aid.GeoInfo.GeoInfoModule LoadGeoInfoModule(string moduleKey)
		{
			//	地図情報（GeoInfoModule）はアプリケーション専用のディレクトリパスに保存する
			string fName = Path.Combine(StorageDirPath, moduleKey);
			// A missing file returns null without reporting anything.
			FileInfo giFile = new FileInfo(fName);
			if (giFile.Exists)
			{
				return LoadGeoInfoModule(giFile);
			}
			return null;
		} // end of LoadGeoInfoModule


		/// <summary>
		/// Reading and parsing have separate try blocks. A read failure leaves the string empty, so
		/// parsing is skipped; an empty file likewise gives null.
		/// </summary>
		static Aid.GeoInfo.GeoInfoModule LoadGeoInfoModule(FileInfo fInfo)
		{
			Aid.GeoInfo.GeoInfoModule giMod = null;
			string strGeoInfo = string.Empty;
			try
			{
				using (FileStream fs = fInfo.OpenRead())
				using (StreamReader sr = new StreamReader(fs))
				{
					strGeoInfo = sr.ReadToEnd();
				}
			}
			catch (System.Exception e)
			{
				Crashes.TrackError(e);
			}

			if (!string.IsNullOrEmpty(strGeoInfo))
			{
				try
				{
					giMod = Aid.GeoInfo.GeoInfoModule.CreateFrom(strGeoInfo);
					// A module just read from disk matches its file, so it starts out unmodified.
					if (giMod != null)
						((Module)giMod).IsModified = false;
				}
				catch (System.Exception e)
				{
					Crashes.TrackError(e);
				}
			}
			return giMod;
		} // end of LoadGeoInfoModule

		/// <summary>
		/// {info text="GeoInfoModuleの内容をStorageDirPath直下のModuleKey名のファイルに書き込む"}
		/// </summary>
		public void SaveGeoInfoModule(Aid.GeoInfo.GeoInfoModule giMod)
		{
			// A null module throws. The file name is the module's Key.
			if (giMod == null)
				throw new ArgumentNullException();

			//地図情報（GeoInfoModule）はアプリケーション専用のディレクトリパスに保存する
			string moduleKey = ((Module)giMod).Key;
			string path = Path.Combine(StorageDirPath, moduleKey);
			try
			{
				// The text is ToString() plus CRLF, encoded as UTF-8. Flush and FD.Sync push the
				// bytes to the device before IsModified is cleared. On any failure the error is
				// reported and IsModified keeps its previous value.
				string save2FileStr = giMod.ToString();
				using (var fStream = new FileOutputStream(new Java.IO.File(path)))
				{
					fStream.Write(Encoding.UTF8.GetBytes(save2FileStr + CRLF));
					fStream.Flush();
					fStream.FD.Sync();
				}
				((Module)giMod).IsModified = false;
			}
			catch (System.Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		/// <summary>
		/// {info text="GeoInfoModuleのファイルを削除する"}
		/// </summary>
		public static void RemoveGeoInfoModuleFile(string path)
		{
			// Does nothing when the file does not exist.
			FileInfo fInfo = new FileInfo(path);
			if (fInfo.Exists)
				fInfo.Delete();
		}

		/// <summary>
		/// {info text="アップロード対象のアイテム数を数え、UploadableItemsに登録する"}
		/// </summary>
		/// <param name="validFrom">ここで指定する日付よりも後の日付の</param>
		/// <param name="connectSession">ユーザ名が未設定か、このセッションのユーザ名のアイテム</param>
		public int SyncItemCount(DateTime? validFrom, ConnectSession connectSession)
		{
			// Rebuilds UploadableItems on every call, and the returned count always equals its
			// length. An item is counted only if it is not Unregistered, its username is empty or
			// matches the session, and its sync behaviour is Insert or Update. connectSession is
			// dereferenced only for items whose username is not empty.
			int itemsCount = 0;

			UploadableItems = new List<T>();

			if (Items != null)
			{
				foreach (T item in Items)
				{
					if (item.ItemStatus == ItemStatusEnum.Unregistered)
						continue;

					if (string.IsNullOrEmpty(item.ConnectUsername) || item.ConnectUsername == connectSession.CurrentUsername)
					{
						switch (item.BehaviorOnSyncConnect)
						{
							case BehaviorOnSyncEnum.None:
								continue;
							case BehaviorOnSyncEnum.Insert:
							case BehaviorOnSyncEnum.Update:
								if (item is TaskRecordItem)
								{
									// Task records are filtered by LastModifiedDateTime, whereas
									// LoadAll filters by CreatedDateTime. A task record also needs
									// a nonzero Distance.
									if (validFrom.HasValue && item.LastModifiedDateTime < validFrom.Value)
										continue;
									if (((TaskRecordItem)(object)item).Distance != 0)
									{
										itemsCount++;
										UploadableItems.Add(item);
									}
								}
								else if (item is RefLineItem)
								{
									//参照線作成に失敗したアイテム
									bool hasExceptionOccurred = false;
									try
									{
										// The start and end are read only to see whether reading
										// them throws; the values are not used. A reference line
										// of length 0.5 is still excluded by the length check
										// below.
										var refLineStart = ((RefLineItem)(object)item).RefLineStart;
										var refLineEnd = ((RefLineItem)(object)item).RefLineEnd;
									}
									catch
									{
										hasExceptionOccurred = true;
									}

									//参照線の長さが1未満のアイテム
									bool hasNoLength = false;
									if (((RefLineItem)(object)item).Length < 1)
										hasNoLength = true;

									//どちらも該当しなければアップロードリストに入れる
									if (!hasExceptionOccurred && !hasNoLength)
									{
										itemsCount++;
										UploadableItems.Add(item);
									}
								}
								else
								{
									itemsCount++;
									UploadableItems.Add(item);
								}
								break;
							case BehaviorOnSyncEnum.Delete:
							default:
								break;
						}
					}
				}
			}

			return itemsCount;
		}

		/// <summary>
		/// Collects items whose date lies inside fromDate..toDate, both ends included. Task records
		/// are matched by EndTime, other items by CreatedDateTime. Unregistered and StoreToNaas
		/// items are skipped, and so are task records modified before validFrom or with Distance
		/// under 1, even when they fall inside the range.
		/// </summary>
		public List<T> GetPeriodicalItems(DateTime fromDate, DateTime toDate, DateTime? validFrom)
		{
			List<T> items = new List<T>();

			if (Items != null)
			{
				foreach (T item in Items)
				{
					if (item.ItemStatus == ItemStatusEnum.Unregistered || item.ItemStatus == ItemStatusEnum.StoreToNaas)
						continue;

					if (item is TaskRecordItem && ((validFrom.HasValue && item.LastModifiedDateTime < validFrom.Value) || ((TaskRecordItem)(object)item).Distance < 1))
						continue;

					if (item is TaskRecordItem)
					{
						if (((TaskRecordItem)(object)item).EndTime >= fromDate && ((TaskRecordItem)(object)item).EndTime <= toDate)
							items.Add(item);
					}
					else
					{
						if (((GeoInfoItem)(object)item).CreatedDateTime >= fromDate && ((GeoInfoItem)(object)item).CreatedDateTime <= toDate)
							items.Add(item);
					}
				}
			}
			return items;
		}

		/// <summary>
		/// FindAll makes a copy, so sorting does not reorder Items. The last element after sorting
		/// is the task record with the latest StartTime.
		/// </summary>
		public TaskRecordItem GetLastTaskRecordItem()
		{
			if (Items == null)
				//シーズン開始できない
				return null;

			//アイテムのListがかなり重いので算出するのはドロップ前だけにしておきたい
			//1.作業記録アイテムだけをListへ抜き出し
			List<T> itemList = Items.FindAll(item => item is TaskRecordItem);

			//2.作業日時の順に並び替え
			itemList.Sort(new WorkReportDrawItemComparer());

			if (itemList.Count > 0)
				return (TaskRecordItem)(object)itemList.Last();
			else
				return null;
		}

		/// <summary>
		/// {info text="ロード後の状態と、保存して終了する場合の処理"}
		/// </summary>
		/// <param name="validFrom">有効期間。このDateTime以降に作成されたアイテムが読み込まれる</param>
		/// <param name="loadTodaysOnly">trueの場合、作成から48時間を過ぎたアイテムをアンロード状態にする</param>
		/// <param name="daysToUnloadFromLastModified">
		/// 最終更新日からこの数を超えた経過日数のアイテムはマップに表示させる前に、アンロードする。
		/// </param>
		public void LoadAll(DateTime? validFrom, bool loadTodaysOnly, bool autoUnload, int? daysToUnloadFromLastModified, bool reuse = false)
		{
			// With reuse, the Items and GiModKeys from the previous call are kept and orphan rows
			// are never deleted. GiModKeys then holds only the keys left unmatched last time, so
			// items matched before are not added again. Progress grows by 100/Count per item: with
			// 4 items it rises by 25 each, then ends at 100.
			var sw = new Stopwatch();
			// use reuse to avoid OutOfMemory.
			sw.Start();
			LoadingProgressPercentage = 0f;
			if (!reuse)
			{
				this.Items = Repository.FetchAll();
				GiModKeys = LoadGeoInfoModuleKeys();
			} 

			if (this.Items != null && 0 < this.Items.Count)
			{
				float loadingCntUnit = 100.0f / (float)this.Items.Count;
				foreach (T item in this.Items)
				{
					LoadingProgressPercentage += loadingCntUnit;
					//無効なアイテムは除外し、GeoInfoModuleの読出しをしない
					if (item.ItemStatus == ItemStatusEnum.Unregistered)
						continue;

					if (validFrom.HasValue && item.CreatedDateTime < validFrom.Value)
						continue;

					// For example, an item created 50 hours ago is set to Unload when
					// loadTodaysOnly is true, unless it is already Unload or StoreToNaas. The
					// change is saved to the row.
					TimeSpan daysToExpire = new(hours: 48, minutes: 0, seconds: 0);
					if (loadTodaysOnly && !(DateTime.Now - item.CreatedDateTime < daysToExpire) && item.ItemStatus != ItemStatusEnum.Unload && item.ItemStatus != ItemStatusEnum.StoreToNaas)
					{
						//Backward compatiblity
						item.ItemStatus = ItemStatusEnum.Unload;
						Repository.Update(item);
					}

					// Only items whose module file exists reach List. A Load or Unload item with
					// no file has its row deleted, except in reuse mode.
					if (!String.IsNullOrEmpty(item.ModuleKey) && GiModKeys.Contains(item.ModuleKey))
					{
						if (item.BehaviorOnSaveToStorage != BehaviorOnSyncEnum.None)
						{
							item.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;
							Repository.Update(item);
						}

						// Item use existing GeoInfoModule and be set by the file.
						if (item.ItemStatus == ItemStatusEnum.Load)
						{
							// Days counts whole days only. With a limit of 30, an item modified 31
							// days and 5 hours ago unloads (31 > 30), while one modified 30 days
							// and 23 hours ago loads.
							TimeSpan intervalDays = DateTime.Now - item.LastModifiedDateTime;
							if (daysToUnloadFromLastModified.HasValue
								&& autoUnload
								&& daysToUnloadFromLastModified.Value < intervalDays.Days)
							{
								item.ItemStatus = ItemStatusEnum.Unload;
								Repository.Update(item);
							}
							//指定日数を過ぎていないアイテムはModuleを読み込む
							else
							{
								var gMod = this.LoadGeoInfoModule(item.ModuleKey);

								//データ破損
								if (gMod == null)
								{
									// A file that exists but cannot be parsed gets its row deleted
									// and is left out of List. Its key stays in GiModKeys, so
									// RemoveUnregisterdFiles will delete the file.
									Repository.Delete(item);
									continue;
								}

								// Soft updating every item by geo info module. 
								item.SetModuleForReload(gMod, BehaviorOnSyncEnum.None);
							}
						}

						// Items that have a file join List whatever their status, so Unload items
						// are added without a loaded module.
						List.Add(item, true);

						// Nomore Module ID should be remain in GiModKeys, only rest of garbage module IDs are remain.
						GiModKeys.Remove(item.ModuleKey);

					}//Remove item 
					else if (item.ItemStatus == ItemStatusEnum.Load || item.ItemStatus == ItemStatusEnum.Unload)
					{
						//Backward compatiblity
						if (!reuse)
							Repository.Delete(item);
					}
				}//end of foreach

				List.Update(this.Items[0]);
			}


			sw.Stop();
			Android.Util.Log.Debug("____LoadAll", Items.ToString() + " Items.Count: " + Items.Count + " List.Add: " + List.ItemListArray.Length + " / StopWatch: " + sw.ElapsedMilliseconds + " ms");
			LoadingProgressPercentage = 100f;
		} // end of Load()

		/// <summary>
		/// GeoInfoModuleのファイルの内キーがGeoInfoItemListに入っていないものを削除
		/// </summary>
		public void RemoveUnregisterdFiles()
		{
			// GiModKeys is null until LoadAll has run, and then nothing is deleted. The list
			// itself is not cleared afterwards.
			var keys = GiModKeys?.ToArray();
			if (keys == null)
				return;
			foreach (var key in keys)
			{
				RemoveModuleFile(key);
			}
		}

		/// <summary>
		/// Raised when SaveAll has written the items to the storage.
		/// </summary>
		public event EventHandler BatchCommitEnded;

		/// <summary>
		/// Replaces Items with a snapshot of List. Each item's Update() runs first. Only items with
		/// a storage behaviour or a modified module are written, and task records under Distance 1
		/// and demo items are skipped entirely. The batch is committed and the event raised even
		/// when no item was written.
		/// </summary>
		public void SaveAll()
		{
			List<T> tempList = new List<T>();
			foreach (var item in List.ItemListArray)
				tempList.Add(item);

			this.Items = tempList;
			var batch = FirebaseFirestore.Instance.Batch();
			foreach (var item in List.ItemListArray)
			{
				item.Update();

				if (item.BehaviorOnSaveToStorage != BehaviorOnSyncEnum.None
					|| (item.Module != null && item.Module.IsModified))
				{
					//データベース登録処理
					if (item is TaskRecordItem && ((TaskRecordItem)(object)item).Distance < 1)
						continue;
					if (item.ForDemo)
						continue;

					switch (item.BehaviorOnSaveToStorage)
					{
						case BehaviorOnSyncEnum.Insert:
							Repository.Insert(item);
							break;
						case BehaviorOnSyncEnum.Update:
							Repository.Update(item);
							break;
						case BehaviorOnSyncEnum.Delete:
							break;
						case BehaviorOnSyncEnum.None:
							break;
						default:
							break;
					}

					// Only task records go to Firestore here. Reference lines are sent by
					// SaveRefLine.
					if (item is TaskRecordItem)
					{
						SetToFirestore(batch, item);
					}

					if (item.Module != null && item.Module.IsModified)
					{
						SaveGeoInfoModule(item.Module);
					}
				}
			}
			batch.Commit();
			BatchCommitEnded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// {info text="作業記録・参照線のプロパティと、点列をBlob(geo_points)にしたジオ情報をFirestoreのバッチに加える。作業記録はそのまとまり(root_tasks)も"}
		/// </summary>
		private void SetToFirestore(WriteBatch batch, T item)
		{
			// Items of the cloud sync before Firestore have no session or props document.
			if (item.Module?.Shape == null || item.Module.Shape.Count == 0 || string.IsNullOrEmpty(item.SessionId))
				return;
			var shape = item.Module.Shape;
			// Copies the shape points by index into a plain list for the blob helpers.
			var geoPoints = Enumerable.Range(0, shape.Count).Select(i => shape[i]).ToList();
			var min = item.ShapeMinUtmPoint;
			var max = item.ShapeMaxUtmPoint;
			var now = DateTime.Now;
			var geo = new Java.Util.HashMap();
			geo.Put("session_id", item.SessionId);
			geo.Put("created_at", AgriBusConnect.FirestoreUtility.GetJavaDate(item.CreatedDateTime));
			geo.Put("updated_at", AgriBusConnect.FirestoreUtility.GetJavaDate(now));

			if (item is TaskRecordItem taskRecord && !string.IsNullOrEmpty(taskRecord.PropsDocumentId))
			{
				// The geo document and the props document share PropsDocumentId as their id, and
				// the props document stores the geo document's path.
				var geoRef = new TaskRecordItemGeoDocument { Id = taskRecord.PropsDocumentId, SessionId = item.SessionId }.GetDocumentReference();
				geo.Put("geo_points", Blob.FromBytes(AgriBusConnect.FirestoreUtility.GetTaskRecordItemsGeometriesBlob(geoPoints, shape)));
				batch.Set(geoRef, geo);
				var props = new TaskRecordItemPropsDocument
				{
					Id = taskRecord.PropsDocumentId, SessionId = item.SessionId, Name = item.Name, Caption = item.Caption,
					StartDatetime = taskRecord.StartTime, EndDatetime = taskRecord.EndTime, Distance = taskRecord.Distance,
					WorkedArea = taskRecord.WorkedArea, WorkedAreaOnStarted = taskRecord.WorkedAreaOnStarted, WorkedAreaOnEnded = taskRecord.WorkedAreaOnEnded,
					OverlappedArea = taskRecord.OverlappedArea, GeoRef = geoRef.Path, FieldItemPropsRef = taskRecord.FieldItemPropsPath,
					ShapeMinUtmPoint = new ShapeUtmPoint(min.X, min.Y, min.Z, min.Zone.ZoneString),
					ShapeMaxUtmPoint = new ShapeUtmPoint(max.X, max.Y, max.Z, max.Zone.ZoneString),
					UpdatedAt = now,
				};
				batch.Set(props.GetDocumentReference(), props.ConvertToHashMap());

				// The records of one work share the group of the first record's props document.
				var rootId = string.IsNullOrEmpty(taskRecord.RootTaskItemPropsIdToBeMerged) ? taskRecord.PropsDocumentId : taskRecord.RootTaskItemPropsIdToBeMerged;
				// For example, a record with id a and a record whose merge target is a both
				// resolve to root a. The group then references both props documents and starts at
				// the earlier StartTime.
				var records = List.ItemListArray.OfType<TaskRecordItem>().Where(record => record.PropsDocumentId == rootId || record.RootTaskItemPropsIdToBeMerged == rootId).ToList();
				var group = new TaskGroupDocument
				{
					Id = rootId, SessionId = item.SessionId, StartDatetime = records.Min(record => record.StartTime),
					PropsDocumentRefs = records.Select(record => new TaskRecordItemPropsDocument { Id = record.PropsDocumentId, SessionId = record.SessionId }.GetDocumentReference().Path).ToList(),
				};
				batch.Set(AgriBusConnect.FirestoreUtility.GetTaskGroupDocumnetReference(item.SessionId, rootId), group.ConvertToHashMap());
			}
			else if (item is RefLineItem refLine)
			{
				// Reference lines use ModuleKey as the id of both documents, and a null start or
				// end index is written as 0.
				var geoRef = new RefLineItemGeoDocument { Id = item.ModuleKey, SessionId = item.SessionId }.GetDocumentReference();
				geo.Put("geo_points", Blob.FromBytes(AgriBusConnect.FirestoreUtility.GetRefLineItemsGeometriesBlob(geoPoints, shape)));
				batch.Set(geoRef, geo);
				var props = new RefLineItemPropsDocument
				{
					Id = item.ModuleKey, SessionId = item.SessionId, Name = item.Name, Caption = item.Caption,
					RefLineType = (RefLineItemPropsDocument.RefLineTypeEnum)refLine.RefLineType, Length = refLine.Length, GuidanceInterval = refLine.GuidanceInterval,
					RefDirection = refLine.RefDirection, RefDirectionTrim = refLine.RefDirectionTrim,
					RefPointTrimX = refLine.RefPointTrimX, RefPointTrimY = refLine.RefPointTrimY, RefPointTrimZ = refLine.RefPointTrimZ,
					RefLineStartIndex = refLine.RefLineStartIndex ?? 0, RefLineEndIndex = refLine.RefLineEndIndex ?? 0,
					GeoReference = geoRef.Path, FieldItemPropsRef = refLine.FieldItemPropsPath,
					ShapeMinUtmPoint = new ShapeUtmPoint(min.X, min.Y, min.Z, min.Zone.ZoneString),
					ShapeMaxUtmPoint = new ShapeUtmPoint(max.X, max.Y, max.Z, max.Zone.ZoneString),
					CreatedAt = item.CreatedDateTime, UpdatedAt = now,
				};
				batch.Set(props.GetDocumentReference(), props.ConvertToHashMap());
			}
		}

		/// <summary>
		/// {info text="作業記録アイテムを開始時刻の順に並べる"}
		/// </summary>
		private class WorkReportDrawItemComparer : IComparer<T>
		{
			#region IComparer メンバ
			public int Compare(T src, T dest)
			{
				if (src is TaskRecordItem
					&& dest is TaskRecordItem)
				{
					TaskRecordItem srcItem = ((TaskRecordItem)(object)src);
					TaskRecordItem destItem = ((TaskRecordItem)(object)dest);
					// Non-task items compare as equal.
					return srcItem.StartTime.CompareTo(destItem.StartTime);
				}
				return 0;
			}
			#endregion

		}
		#endregion
	}
}
