/*
 * Keeps geographic items in an ordered list and in a dictionary keyed by ModuleKey, with one
 * shared lock object guarding the list, and reports changes through the Added, Removed and Updated
 * events. Items enter through Add, are marked removed (and optionally dropped) through Remove, and
 * are changed in place through Replace. FilteredList subscribes to those events and rebuilds a
 * filtered, sorted view each time one fires. The spatial queries walk a locked array snapshot,
 * either finding the polygon module that holds a UTM point or comparing shapes vertex by vertex
 * within a 0.01 tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;
using Aid.AgriBusNavi.Sync;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// GeoInfoItemのリストを管理する
    /// </summary>
    /// <typeparam name="T">GeoInfoItem</typeparam>
    public class GeoInfoItemList<T> where T : GeoInfoItem
    {

        /// <summary>
        /// Added, Removed and Updated are raised while ItemListHandleSyncRoot is held, except for
        /// Update. A handler can therefore read the list on the same thread, because Monitor locks
        /// are re-entrant, but other threads wait until the handler returns.
        /// </summary>
        public event EventHandler<GeoInfoItemEventArgs> Added;
        public event EventHandler<GeoInfoItemEventArgs> Removed;
        public event EventHandler<GeoInfoItemEventArgs> Updated;

        /// <summary>
        /// リストを使うときは、これを使って排他制御してね
        /// </summary>
        public object ItemListHandleSyncRoot { get; } = new object();

        /// <summary>
        /// リスト
        /// </summary>
        private List<T> ItemList { get; } = new List<T>();

        /// <summary>
        /// ディクショナリ
        /// </summary>
        private Dictionary<string, T> ItemDictionary { get; } = new Dictionary<string, T>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GeoInfoItemList()
        {

        }

        /// <summary>
        /// ディクショナリを使用して指定されたキーを持つアイテムを取得
        /// </summary>
        /// <param name="key">アイテムのキー</param>
        /// <returns>指定したキーに対応するアイテム、存在しない場合は null</returns>
        public T GetItem(string key)
        {
            // Reads the dictionary without taking ItemListHandleSyncRoot, so callers that need a
            // consistent view alongside the list should lock it themselves.
            if (ItemDictionary.ContainsKey(key))
            {
                return ItemDictionary[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 指定したキーがアイテムのキーとして含まれているかどうかを判定
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>存在する場合はtrue、存在しない場合はfalse</returns>
        public bool ContainsKeyInItems(string key)
        {
            // The lookup is by ModuleKey only; an item with an equal key but a different instance
            // still counts as present.
            return ItemDictionary.ContainsKey(key);
        }

        /// <summary>
        /// 指定したアイテムがアイテム他のものと同一参照として含まれているかどうかを判定
        /// </summary>
        /// <param name="item">比較するアイテム</param>
        /// <returns>存在する場合はtrue、存在しない場合はfalse</returns>
        public bool ContainsInItems(T item)
        {
            // List.Contains uses T's equality, which is reference equality unless GeoInfoItem
            // overrides Equals.
            lock (ItemListHandleSyncRoot)
            {
                return ItemList.Contains(item);
            }
        }

        /// <summary>
        /// アイテムを挿入
        /// </summary>
        /// <param name="index">挿入先のインデックス</param>
        /// <param name="item">追加するアイテム</param>
        private void InsertItem(int index, T item)
        {
            // The list and the dictionary must always hold the same items. Both duplicate checks
            // run before either collection changes, so a rejected insert leaves both untouched.
            lock (ItemListHandleSyncRoot)
            {
                if (ItemList.Contains(item))
                {
                    throw new ArgumentException(); // すでに指定したアイテムが含まれている
                }

                // A null ModuleKey would make this dictionary call throw ArgumentNullException
                // instead of the ArgumentException below.
                if (ItemDictionary.ContainsKey(item.ModuleKey))
                {
                    throw new ArgumentException(); // すでに同じキーのアイテムが含まれている
                }

                // List.Insert throws ArgumentOutOfRangeException when index is below 0 or above
                // Count. That happens before the dictionary is touched, so the two collections
                // stay in step.
                ItemList.Insert(index, item);
                ItemDictionary.Add(item.ModuleKey, item);
            }
        }

        /// <summary>
        /// アイテムを追加
        /// </summary>
        /// <param name="item">追加するアイテム</param>
        private void AddItem(T item)
        {
            // Same rules as InsertItem: throws on the same instance or the same ModuleKey, and
            // appends only after both checks pass.
            lock (ItemListHandleSyncRoot)
            {
                if (ItemList.Contains(item))
                {
                    throw new ArgumentException(); // すでに指定したアイテムが含まれている
                }

                if (ItemDictionary.ContainsKey(item.ModuleKey))
                {
                    throw new ArgumentException(); // すでに同じキーのアイテムが含まれている
                }

                ItemList.Add(item);
                ItemDictionary.Add(item.ModuleKey, item);
            }
        }

        /// <summary>
        /// キーを使ってアイテムを削除
        /// </summary>
        /// <param name="key">JSONファイル名</param>
        private void RemoveItem(string key)
        {
            // GetItem runs inside this lock, so the lookup and both removals form one step for
            // other code that takes the lock.
            lock (ItemListHandleSyncRoot)
            {
                var item = GetItem(key);

                // An unknown key is ignored silently instead of throwing.
                if (item is not null)
                {
                    int index = ItemList.IndexOf(item);
                    ItemList.Remove(item);
                    ItemDictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// アイテムを除去
        /// </summary>
        /// <param name="item">除去するアイテム</param>
        private void RemoveItem(T item)
        {
            // The null check sits inside the lock, but it reads no shared state. Removing an item
            // that is absent is a no-op for both collections.
            lock (ItemListHandleSyncRoot)
            {
                if (item is null)
                {
                    throw new ArgumentNullException();
                }

                ItemList.Remove(item);
                ItemDictionary.Remove(item.ModuleKey);
            }
        }

        /// <summary>
        /// 指定したアイテムを追加
        /// </summary>
        /// <param name="item">追加するアイテム</param>
        /// <param name="withoutSort">イベントを送出しない場合はtrue</param>
        public void Add(T item, bool withoutSort = false)
        {
            // Add is the only public way in. A null item throws, and an item whose ModuleKey is
            // already present is skipped without any event.
            if (item is null)
            {
                throw new ArgumentNullException();
            }

            // 同一キーを持つアイテムが存在する（イベント不要）
            if (ItemDictionary.ContainsKey(item.ModuleKey))
            {
                return;
            }

            // AddItem repeats the key check under the lock, so two threads adding the same key at
            // once get an ArgumentException in the slower one.
            AddItem(item);

            // イベントを送出
            if (withoutSort == false)
            {
                // withoutSort set to true only suppresses the Added event; the item is still
                // stored. For example, Add(x, true) leaves x in the list but no FilteredList
                // refreshes to show it.
                lock (ItemListHandleSyncRoot)
                {
                    var handler = this.Added;
                    if (handler is not null)
                    {
                        // The index is read inside the lock so it matches the list the handler
                        // sees. It is normally Count - 1 because AddItem appends.
                        handler(this, new GeoInfoItemEventArgs(item, this.ItemList.IndexOf(item)));
                    }
                }
            }
        }

        /// <summary>
        /// 指定したアイテムを除去
        /// </summary>
        /// <param name="item">除去するアイテム</param>
        /// <param name="forceRemovingItem">強制的に削除する場合はtrue</param>
        public void Remove(T item, bool forceRemovingItem = false)
        {
            // Remove always sets ItemRemoved first. With forceRemovingItem the item is dropped
            // from both collections and no event fires. Without it the item stays stored and only
            // Removed is raised.
            if (item is null)
            {
                throw new ArgumentNullException();
            }

            // すでに削除済み（イベント不要）
            if (item.ItemStatus == ItemStatusEnum.ItemRemoved)
            {
                // Returning here makes a second Remove on the same item a no-op, including when
                // the second call passes the force flag.
                return;
            }

            // 削除済みにステータスする
            item.ItemStatus = ItemStatusEnum.ItemRemoved;

            if (forceRemovingItem == true)
            {
                this.RemoveItem(item);
            }

            // イベントを発行
            if (forceRemovingItem == false)
            {
                // On the non-forced path the item is still in ItemList, so IndexOf returns its
                // real position; FilteredList then leaves it out because its status is
                // ItemRemoved.
                lock (ItemListHandleSyncRoot)
                {
                    var handler = this.Removed;
                    if (handler is not null)
                    {
                        handler(this, new GeoInfoItemEventArgs(item, this.ItemList.IndexOf(item)));
                    }
                }
            }
        }

        /// <summary>
        /// 指定した項目を置き換え
        /// </summary>
        /// <param name="oldItem">置き換え対象</param>
        /// <param name="newItem">新しい値</param>
        public void Replace(T oldItem, T newItem)
        {
            // Null and membership checks run under the lock, so the list cannot change between the
            // checks and the overwrite.
            lock (ItemListHandleSyncRoot)
            {
                if (oldItem is null)
                {
                    throw new ArgumentNullException();
                }

                if (newItem is null)
                {
                    throw new ArgumentNullException();
                }

                // oldItem must already be stored; newItem must not be. newItem is never inserted;
                // it only supplies data to OverWriteExceptIdWith on oldItem.
                if (!ItemList.Contains(oldItem))
                {
                    throw new ArgumentException(); // 指定された置き換え対象が含まれていなかった
                }

                if (ItemList.Contains(newItem))
                {
                    throw new ArgumentException(); // すでに指定したアイテムが含まれている
                }

                // Because oldItem keeps its list position and is not re-added to the dictionary,
                // the dictionary stays keyed by whatever ModuleKey oldItem had when it was added.
                oldItem.OverWriteExceptIdWith(newItem);

                // Updated reports oldItem, the object that stays stored, together with its current
                // index.
                var handler = this.Updated;
                if (handler is not null)
                {
                    handler(this, new GeoInfoItemEventArgs(oldItem, this.ItemList.IndexOf(oldItem)));
                }
            }
        }

        /// <summary>
        /// 指定した項目を更新イベント発行
        /// </summary>
        /// <param name="dummyitem">更新イベント発行に使う更新済みの値</param>
        public void Update(T dummyitem)
        {
            // Only raises Updated. Nothing is stored, the index is fixed at 0, and no lock is
            // taken, so handlers may run on any calling thread.
            this.Updated?.Invoke(this, new GeoInfoItemEventArgs(dummyitem, 0));
        }

        /// <summary>
        /// フィルターをかけたリストを作成
        /// </summary>
        /// <returns>フィルタリングされたアイテムリスト</returns>
        public FilteredList CreateFilteredList()
        {
            // Each call builds a new view that stays subscribed to this list's events until its
            // RemoveEvents is called.
            return new FilteredList(this);
        }

        /// <summary>
        /// リストに含まれるデモ用圃場の削除
        /// </summary>
        public void RemoveItemsAndModulesForDemo()
        {
            // The loop runs over a snapshot array because forced Remove deletes items from
            // ItemList while the loop is still going.
            var itemList = ItemListArray;

            foreach (var item in itemList)
            {
                if (item.ForDemo == true)
                {
                    if (item.ItemStatus != ItemStatusEnum.ItemRemoved)
                    {
                        // Forced removal drops demo items from both collections and raises no
                        // Removed event, so existing FilteredList views keep showing them until
                        // their next refresh.
                        this.Remove(item, true);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したUTM座標を含むモジュールを探す
        /// </summary>
        /// <param name="point">UTM座標</param>
        /// <param name="takeNewOne">複数見つかった場合に最新のものを採用する場合はtrue</param>
        /// <returns>見つけたモジュール、ない場合はnull</returns>
        public GeoInfo.GeoInfoModule FindModuleByUtmPoint(GeoInfo.UtmPoint point, bool takeNewOne)
        {
            // With takeNewOne false every later match overwrites this, so the last matching item
            // in list order wins. With it true, the match with the latest LastModifiedDateTime
            // wins, and the first one found wins on ties.
            GeoInfo.GeoInfoModule foundModule = null;

            // The loop walks a locked snapshot, so it can run while other threads change the list.
            foreach (var item in ItemListArray)
            {
                try
                {
                    var module = item.Module;
                    if (module is null) continue;

                    // These offsets feed a cheap bounding-box test of the module shape before the
                    // exact polygon test.
                    Geometry.Vector3 distanceFromMin = module.Shape.MinUtmPoint - point;
                    Geometry.Vector3 distanceFromMax = module.Shape.MaxUtmPoint - point;

                    // 矩形の内側に点が含まれるかを判定
                    if ((distanceFromMin.X <= 0)
                        && (distanceFromMin.Y <= 0)
                        && (0 <= distanceFromMax.X)
                        && (0 <= distanceFromMax.X))
                    {
                        // Only Polygon shapes can match. Any other shape that passes the box test
                        // is skipped.
                        if (module.Shape is GeoInfo.Polygon polygon)
                        {
                            // The point is shifted by RefUtmPoint before Contains, so the polygon
                            // test works in coordinates relative to the polygon's reference point.
                            GeoInfo.VectorizedPolygon vp = new GeoInfo.VectorizedPolygon(polygon, polygon.RefPoint.UtmPoint, Geometry.Matrix3.Identity, false);

                            // 概算ではなく、精査する
                            if (vp.Contains(point - vp.RefUtmPoint))
                            {
                                if (takeNewOne)
                                {
                                    if (foundModule is null)
                                    {
                                        foundModule = module; // フラグ有効でまだモジュールが見つかってない場合は、そのまま見つける
                                    }
                                    else
                                    {
                                        // The lifted comparison on nullable values is false when
                                        // either LastModifiedDateTime is null, so a module with no
                                        // timestamp never displaces the current choice.
                                        if (foundModule?.LastModifiedDateTime < module?.LastModifiedDateTime)
                                        {
                                            foundModule = module; // フラグ有効で見つけたものより新しいものを見つけた場合はそちらを採用
                                        }
                                    }
                                }
                                else
                                {
                                    foundModule = module; // フラグ無効の場合は見つけたものを採用
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // 例外をキャッチ
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    // Any exception is reported to App Center Crashes and ends the whole search,
                    // returning whatever was found before it. The remaining items are not checked.
                    break;
                }
            }

            // Returns null when nothing matched.
            return foundModule;
        }

        /// <summary>
        /// 同じ形状があるかどうかチェック
        /// </summary>
        /// <returns>TRUE: すでに存在する</returns>
        public bool AlreadyExistsSameShape(GeoInfo.GeoInfoModule mod)
        {
            // Items marked ItemRemoved and items without a Module are skipped; the first shape
            // match returns true at once.
            foreach (var item in ItemListArray)
            {
                if (item.ItemStatus == Sync.ItemStatusEnum.ItemRemoved)
                {
                    continue;
                }

                if (item.Module is not null)
                {
                    if (IsSameShape(mod, item.Module))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 2つの圃場モジュールが同じ形状かどうかのチェックを行う
        /// </summary>
        /// <param name="gmod1">圃場モジュール1</param>
        /// <param name="gmod2">圃場モジュール2</param>
        /// <returns>TRUE: 同じ形状 FALSE: 異なる形状</returns>
        private bool IsSameShape(GeoInfo.GeoInfoModule gmod1, GeoInfo.GeoInfoModule gmod2)
        {
            // A missing shape on either side counts as different, even when both are null.
            if (gmod1.Shape is null) return false;
            if (gmod2.Shape is null) return false;

            // Vertex counts must be equal; no matching of different counts is attempted.
            if (gmod1.Shape.Count != gmod2.Shape.Count)
                return false;

            // Vertices are compared pairwise at the same index, so the same outline stored from a
            // different starting vertex or in reverse order is reported as different.
            for (int i = 0, i_az = gmod1.Shape.Count; i < i_az; i++)
            {
                var pnt1 = gmod1.Shape[i];
                var pnt2 = gmod2.Shape[i];

                Geometry.Vector3 dist = pnt2.UtmPoint - pnt1.UtmPoint;

                // One vertex pair over SameShapeDiffThreshold rejects the whole shape. For
                // example, if every pair differs by 0.005 the shapes are the same, but a single
                // pair at 0.02 makes them different.
                if (SameShapeDiffThreshold < dist.L)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 同一形状の圃場であると判断するための誤差許容幅（m）
        /// </summary>
        public const double SameShapeDiffThreshold = 0.01;   // 10mm

        /// <summary>
        /// 配列形式・リスト形式・ディクショナリ形式をまとめたクラス
        /// ソートに便利
        /// </summary>
        public class FilteredList
        {
            /// <summary>
            /// Nothing is the only case that returns 0 outright and keeps no defined order.
            /// </summary>
            public enum SortByEnum
            {
                Nothing,
                CreatedDate,
                Name
            }

            public enum SortTypeEnum
            {
                Ascendant,
                Descendant
            }

            #region プロパティ

            /// <summary>
            /// 元データの圃場リスト
            /// </summary>
            GeoInfoItemList<T> OriginalData { get; set; }

            /// <summary>
            /// 見られる用の圃場リスト
            /// </summary>
            public List<T> List { get; set; }

            /// <summary>
            /// 見られる用の圃場リスト（ロードされているもの）
            /// </summary>
            public List<T> ListLoaded { get; private set; }

            /// <summary>
            /// 見られる用の圃場ディクショナリ
            /// </summary>
            public Dictionary<string, T> Dictionary { get; } = new Dictionary<string, T>();

            /// <summary>
            /// ソートするパラメータ
            /// </summary>
            public SortByEnum SortBy { get; set; } = SortByEnum.CreatedDate;

            /// <summary>
            /// ソートするタイプ
            /// </summary>
            public SortTypeEnum SortType { get; set; }

            #endregion

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="originalData">元データ</param>
            internal FilteredList(GeoInfoItemList<T> originalData)
            {
                // The handlers keep this view referenced from the source list, so RemoveEvents
                // must be called before dropping the view; otherwise it stays alive and refreshes
                // on every change.
                OriginalData = originalData;
                OriginalData.Added += CopyRefresh;
                OriginalData.Removed += CopyRefresh;
                OriginalData.Updated += CopyRefresh;
                Refresh();
            }

            /// <summary>
            /// イベントを解放する
            /// </summary>
            public void RemoveEvents()
            {
                // Unsubscribing stops automatic refreshes, but List, ListLoaded and Dictionary
                // keep their last contents and Refresh can still be called by hand.
                OriginalData.Added -= CopyRefresh;
                OriginalData.Removed -= CopyRefresh;
                OriginalData.Updated -= CopyRefresh;
            }

            /// <summary>
            /// イベントから呼ばれる
            /// </summary>
            /// <param name="sender">送信元</param>
            /// <param name="e">送出された引数</param>
            private void CopyRefresh(object sender, GeoInfoItemEventArgs e)
            {
                Refresh();
            }

            /// <summary>
            /// 最新の状況に更新する
            /// </summary>
            public virtual void Refresh()
            {
                // A new List is built on every refresh, so references that callers held to the old
                // List no longer change. Items whose status is the enum default or ItemRemoved are
                // left out.
                List = OriginalData.ItemList.FindAll(t => {
                    if (t.ItemStatus != default(ItemStatusEnum) && t.ItemStatus != ItemStatusEnum.ItemRemoved)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });

                List.Sort((t1, t2) =>
                {
                    // The ordering is chosen on each comparison from t1's runtime type: a
                    // FieldItem first argument gives name ascending, and anything else gives
                    // CreatedDateTime descending.
                    SortByEnum SortBy = t1 is FieldItem ? SortByEnum.Name : SortByEnum.CreatedDate;
                    SortTypeEnum SortType = t1 is FieldItem ? SortTypeEnum.Ascendant : SortTypeEnum.Descendant;

                    switch (SortBy)
                    {
                        case SortByEnum.Nothing:  // ソートしないリスト
                            return 0;
                        case SortByEnum.CreatedDate:
                            switch (SortType)
                            {
                                case SortTypeEnum.Ascendant:
                                    // Equal creation times compare as equal.
                                    return t1.CreatedDateTime.CompareTo(t2.CreatedDateTime);
                                case SortTypeEnum.Descendant:
                                    return t2.CreatedDateTime.CompareTo(t1.CreatedDateTime);
                            }
                            break;
                        case SortByEnum.Name:
                            switch (SortType)
                            {
                                case SortTypeEnum.Ascendant:
                                    // string.Compare here is culture-sensitive and orders a null
                                    // name before any non-null one.
                                    return string.Compare(t1.Name, t2.Name);
                                case SortTypeEnum.Descendant:
                                    return -1 * string.Compare(t1.Name, t2.Name);
                            }
                            break;
                        default:
                            return 0;
                    }
                    return 0;

                });

                // The dictionary is cleared and rebuilt to mirror List after sorting. If two items
                // share a ModuleKey, the one later in sorted order replaces the earlier one
                // instead of throwing.
                Dictionary.Clear();
                for (int i = 0; i < List.Count; i++)
                {
                    T gItem = List[i];

                    if (Dictionary.ContainsKey(gItem.ModuleKey)) Dictionary.Remove(gItem.ModuleKey);
                    Dictionary.Add(gItem.ModuleKey, gItem);

                }

                // ListLoaded is the subset of List whose status is Load. FindAll keeps order, so
                // it stays sorted the same way as List.
                ListLoaded = List.FindAll(t => {
                    if (t.ItemStatus == ItemStatusEnum.Load)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                } );
            }
        }

        /// <summary>
        /// リストを配列に変換して返す（スレッドセーフ）
        /// </summary>
        public T[] ItemListArray
        {
            get
            {
                // The copy is made under the lock and callers get a separate array, so enumerating
                // it cannot fail when the list changes afterward.
                lock (this.ItemListHandleSyncRoot)
                {
                    return this.ItemList.ToArray();
                }
            }
        }

        /// <summary>
        /// KEYのリストを取得
        /// </summary>
        public List<string> KeyList
        {
            get
            {
                // Takes a copy of the dictionary keys without locking, and Dictionary does not
                // guarantee key order, so this may not match the order of ItemListArray.
                return new List<string>(this.ItemDictionary.Keys);
            }
        }
    }
}
