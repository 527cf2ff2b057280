/*
 * Holds items in a List for order and a Dictionary keyed by item.Key for lookup, and keeps the two
 * in step under ItemListHandleSyncRoot. Add appends and raises Added. Remove marks the item
 * ItemRemoved and raises Removed, but only removes it from storage when forced. Replace overwrites
 * the existing item in place and raises Updated. A FilteredList subscribes to those three events
 * and rebuilds a sorted view that excludes New and ItemRemoved items. Its own events carry
 * positions in that view.
 */
using System;
using System.Collections.Generic;
using Aid.AgriBusNavi.Sync;
using System.Linq;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 項目のリストの基底クラス
    /// </summary>
    /// <typeparam name="T">項目の型</typeparam>
    public class DocumentItemList<T> where T : DocumentItem
    {
        #region SyncRootsスレッドのlock用
        /// <summary>
        /// Adding and removing both take ItemListHandleSyncRoot, so an add and a remove never change
        /// the list and its dictionary at the same time.
        /// </summary>
        public object ItemListRemoveSyncRoot { get; } = new object();
        /// <summary>
        /// Public so code outside this class can lock the same object as the private add and remove
        /// helpers.
        /// </summary>
        public object ItemListHandleSyncRoot { get; } = new object();
        #endregion

        #region カタログリスト本体
        /// <summary>
        /// 項目リスト
        /// </summary>
        List<T> ItemList { get; } = new List<T>();
        /// <summary>
        /// 項目を格納した配列
        /// </summary>
        public T[] ItemListArray
        {
            get
            {
                // Returns a fresh copy, so callers can iterate it while items are added or
                // removed.
                return ItemList.ToArray();
            }
        }
        /// <summary>
        /// 検索用辞書
        /// </summary>
        Dictionary<string, T> ItemDictionary { get; } = new Dictionary<string, T>();
        /// <summary>
        /// 検索辞書のキーのリスト
        /// </summary>
        public List<string> KeyList
        {
            get
            {
                // A copy of the keys; changing it does not affect the dictionary.
                return new List<string>(ItemDictionary.Keys);
            }
        }
        /// <summary>
        /// 項目数
        /// </summary>
        public int ItemCount
        {
            get
            {
                return ItemList.Count;
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// 項目が追加されたときのイベント
        /// </summary>
        public event EventHandler<DocumentItemEventArgs> Added;
        /// <summary>
        /// 項目が削除されたときのイベント
        /// </summary>
        public event EventHandler<DocumentItemEventArgs> Removed;
        /// <summary>
        /// 項目が更新されたときのイベント
        /// </summary>
        public event EventHandler<DocumentItemEventArgs> Updated;
        #endregion

        /// <summary>
        /// 構築子
        /// </summary>
        public DocumentItemList() { }

        /// <summary>
        /// ListIDから項目検索
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetItem(string key)
        {
            // A missing key returns null rather than throwing; a null key makes the dictionary
            // throw ArgumentNullException.
            if (ItemDictionary.ContainsKey(key))
                return ItemDictionary[key];
            return null;
        }
        /// <summary>
        /// キー索引に指定キーが存在するか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKeyInItems(string key)
        {
            return ItemDictionary.ContainsKey(key);
        }
        /// <summary>
        /// リストに項目が存在するか
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ContainsInItems(T item)
        {
            // Uses the default equality comparer of T, not the Key, so a different object with the
            // same Key is reported as absent.
            return ItemList.Contains(item);
        }
        /// <summary>
        /// リストの指定位置に項目を挿入する
        /// </summary>
        /// <param name="index">指定位置</param>
        /// <param name="item">追加する項目</param>
        private void InsertItem(int index, T item)
        {
            // Both checks run before the lock; a duplicate object or Key throws ArgumentException
            // and nothing is stored.
            if (ItemList.Contains(item)) throw new ArgumentException();
            if (ItemDictionary.ContainsKey(item.Key)) throw new ArgumentException(); //追加しようとする項目のKeyが既にリストに存在するかどうか確認

            //ハンドラスレッドとの重複を防ぐためロックする
            lock (ItemListHandleSyncRoot)
            {
                // If index exceeds the count, List.Insert throws before the dictionary is touched,
                // so the two stay consistent.
                ItemList.Insert(index, item);
                ItemDictionary.Add(item.Key, item);
            }
        }
        /// <summary>
        /// リストの最後に項目を追加する
        /// </summary>
        /// <param name="item">追加する項目</param>
        private void AddItem(T item)
        {
            if (ItemList.Contains(item)) throw new ArgumentException();
            if (ItemDictionary.ContainsKey(item.Key)) throw new ArgumentException(); //追加しようとする項目のKeyが既にリストに存在するかどうか確認

            //ハンドラスレッドとの重複を防ぐためロックする
            lock (ItemListHandleSyncRoot)
            {
                // List and dictionary are updated inside the same lock, so a reader holding
                // ItemListHandleSyncRoot never sees one without the other.
                ItemList.Add(item);
                ItemDictionary.Add(item.Key, item);
            }
        }
        /// <summary>
        /// リストから指定キーの項目を削除する
        /// </summary>
        /// <param name="key"></param>
        private void RemoveItem(string key)
        {
            //ハンドラスレッドとの重複を防ぐためロックする
            lock (ItemListHandleSyncRoot)
            {
                // GetItem runs inside the lock; Monitor locks are reentrant, so nothing deadlocks.
                // An unknown key changes nothing.
                var item = GetItem(key);
                if (item != null)
                {
                    ItemList.Remove(item);
                    ItemDictionary.Remove(key);
                }
            }
        }
        /// <summary>
        /// リストから項目を削除する
        /// </summary>
        /// <param name="item"></param>
        private void RemoveItem(T item)
        {
            // Removal is by object from the list and by item.Key from the dictionary.
            if (item == null) throw new ArgumentNullException();

            //ハンドラスレッドとの重複を防ぐためロックする
            lock (ItemListHandleSyncRoot)
            {
                ItemList.Remove(item);
                ItemDictionary.Remove(item.Key);
            }
        }
        /// <summary>
        /// リストの末尾に項目を追加し
        /// 追加イベントを発行する
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            if (item == null) throw new ArgumentNullException();

            //IDまたはLocalIDが既に追加されていたら何もしない
            if (ItemDictionary.ContainsKey(item.Key))
            {
                // A duplicate Key is silently ignored, with no exception and no Added event,
                // unlike AddItem, which would throw.
                return;
            }

            AddItem(item);

            // The index is the item's position after appending. For example, adding a third item
            // reports index 2.
            Added?.Invoke(this, new DocumentItemEventArgs(item, ItemList.IndexOf(item)));
        }
        /// <summary>
        /// リストから項目を削除し
        /// 削除イベントを発行する
        /// </summary>
        /// <param name="item">対象項目</param>
        /// <param name="forceRemovingItem">強制削除か</param>
        public void Remove(T item, bool forceRemovingItem = false)
        {
            if (item == null) throw new ArgumentNullException();
            // Removing twice throws InvalidOperationException, because the first call already set
            // ItemRemoved.
            if (item.ItemStatus == ItemStatusEnum.ItemRemoved) throw new InvalidOperationException(); //削除中なら削除操作は行えない

            // Captured before the status change or any physical removal, so the event reports
            // where the item was.
            int index = ItemList.IndexOf(item);

            // Without forceRemovingItem, the item stays in ItemList and the dictionary with status
            // ItemRemoved. FilteredList.Refresh drops it from views, and a later Add with the same
            // Key is ignored.
            item.ItemStatus = ItemStatusEnum.ItemRemoved;
            if (forceRemovingItem)
                RemoveItem(item);

            Removed?.Invoke(this, new DocumentItemEventArgs(item, index));
        }
        /// <summary>
        /// リストから項目を指定項目で置き換え
        /// 更新イベントを発行する
        /// </summary>
        /// <param name="oldItem">置き換え元項目</param>
        /// <param name="newItem">置き換え項目</param>
        public void Replace(T oldItem, T newItem)
        {
            if (oldItem == null) throw new ArgumentNullException();
            if (newItem == null) throw new ArgumentNullException();
            // oldItem must already be in the list, and newItem must not be, or ArgumentException
            // is thrown.
            if (!ItemList.Contains(oldItem)) throw new ArgumentException(); //管轄外
            if (ItemList.Contains(newItem)) throw new ArgumentException(); //既に登録済み

            int index = ItemList.IndexOf(oldItem);

            // oldItem keeps its place in the list and dictionary and receives newItem's data;
            // newItem itself is never stored.
            oldItem.OverWriteExceptIdWith(newItem);

            Updated?.Invoke(this, new DocumentItemEventArgs(oldItem, index));
        }

        /// <summary>
        /// リストを指定する条件でフィルタリングしたリストを作成する
        /// </summary>
        /// <returns>リストのフィルタリング</returns>
        public FilteredList CreateFilteredList()
        {
            // Each call creates an independent view that subscribes to this list's events.
            return new FilteredList(this);
        }

        /// <summary>
        /// デモ費含まれる項目、デモ場を削除
        /// </summary>
        public void RemoveItemsAndModulesForDemo()
        {
            // Iterates the snapshot from ItemListArray, because forced removal changes ItemList
            // during the loop. The status check keeps Remove from throwing on items already marked
            // removed.
            foreach (var item in ItemListArray)
            {
                if (item.ForDemo && item.ItemStatus != ItemStatusEnum.ItemRemoved)
                    Remove(item, true);
            }
        }

        /// <summary>
        /// リストをフィルタリングしたリスト
        /// </summary>
        public class FilteredList
        {
            /// <summary>
            /// リストのソース
            /// </summary>
            DocumentItemList<T> ListSource { get; set; }
            /// <summary>
            /// フィルタリングしたリスト
            /// </summary>
            public List<T> List { get; private set; }
            /// <summary>
            /// 読み込みが完了した項目のみフィルタリングしたリスト
            /// </summary>
            public List<T> ListLoaded { get; private set; }
            /// <summary>
            /// 検索辞書
            /// </summary>
            public Dictionary<string, T> Dictionary { get; } = new Dictionary<string, T>();
            /// <summary>
            /// ソート項目
            /// </summary>
            public SortByEnum SortBy { get; set; } = SortByEnum.CreatedDate;
            /// <summary>
            /// ソート方法
            /// </summary>
            public SortTypeEnum SortType { get; set; } = SortTypeEnum.Ascendant;

            #region リストイベント
            /// <summary>
            /// リストに項目が追加されたときのイベント
            /// </summary>
            public event EventHandler<DocumentItemEventArgs> Added;
            /// <summary>
            /// リストに項目が削除されたときのイベント
            /// </summary>
            public event EventHandler<DocumentItemEventArgs> Removing;
            /// <summary>
            /// リストに項目が更新されたときのイベント
            /// </summary>
            public event EventHandler<DocumentItemEventArgs> Updated;
            #endregion

            internal FilteredList(DocumentItemList<T> listSource)
            {
                ListSource = listSource;

                // Refresh runs before IndexOf, so the index is the item's position in the new
                // sorted view, or -1 if the item is still New and filtered out.
                ListSource.Added += (sender, e) =>
                {
                    var item = (T)e.Item;
                    Refresh();
                    int index = List.IndexOf(item);
                    Added?.Invoke(this, new DocumentItemEventArgs(item, index));
                };
                // The index is read and Removing raised before Refresh, because the item is
                // already ItemRemoved and Refresh would drop it from List.
                ListSource.Removed += (sender, e) =>
                {
                    var item = (T)e.Item;
                    int index = List.IndexOf(item);
                    Removing?.Invoke(this, new DocumentItemEventArgs(item, index));
                    Refresh();
                };
                // Refresh first, so the reported index reflects the new sort position after the
                // item's data changed.
                ListSource.Updated += (sender, e) =>
                {
                    var item = (T)e.Item;
                    Refresh();
                    int index = List.IndexOf(item);
                    Updated?.Invoke(this, new DocumentItemEventArgs(item, index));
                };
                // Builds the view once at construction, so List and Dictionary are populated
                // before any event arrives.
                Refresh();
            }
            /// <summary>
            /// リストの更新
            /// フィルタリングしたリストを再度作成
            /// </summary>
            public virtual void Refresh()
            {
                //フィルタリング
                List = ListSource.ItemList.FindAll(t => { return t.ItemStatus != ItemStatusEnum.New && t.ItemStatus != ItemStatusEnum.ItemRemoved; });

                //ソート
                List.Sort((t1, t2) =>
                {
                    // A new comparer over the current SortBy and SortType is applied on every
                    // Refresh; changing either property takes effect only on the next Refresh.
                    switch (SortBy)
                    {
                        // With Nothing every pair compares equal. List.Sort is not stable, so the
                        // source order is not guaranteed to survive.
                        case SortByEnum.Nothing:
                            return 0;
                        case SortByEnum.CreatedDate:
                            switch (SortType)
                            {
                                case SortTypeEnum.Ascendant:
                                    return t1.CreatedDateTime.CompareTo(t2.CreatedDateTime);
                                case SortTypeEnum.Descendant:
                                    return t2.CreatedDateTime.CompareTo(t1.CreatedDateTime);
                            }
                            break;
                        case SortByEnum.Name:
                            switch (SortType)
                            {
                                case SortTypeEnum.Ascendant:
                                    // string.Compare is culture-sensitive and sorts a null Name
                                    // before any non-null one.
                                    return string.Compare(t1.Name, t2.Name);
                                case SortTypeEnum.Descendant:
                                    // Negating the result flips the order, so Name descending is
                                    // the exact reverse of ascending.
                                    return -1 * string.Compare(t1.Name, t2.Name);
                            }
                            break;
                        default: return 0;
                    }
                    // Reached only when SortType holds a value outside its two members; those
                    // pairs compare as equal.
                    return 0;
                });

                //辞書の作成
                Dictionary.Clear();
                // The dictionary is rebuilt from the sorted list on every Refresh, so it always
                // matches List.
                for (int i = 0; i < List.Count; i++)
                {
                    T item = List[i];

                    //辞書を作成
                    if (Dictionary.ContainsKey(item.Key))
                        Dictionary.Remove(item.Key);
                    // With the earlier Remove, a later item with the same Key replaces an earlier
                    // one instead of Add throwing.
                    Dictionary.Add(item.Key, item);
                }

                //読み込み済みのカタログのリスト作成
                ListLoaded = List.FindAll(t => { return t.ItemStatus == ItemStatusEnum.Load; });
            }
            /// <summary>
            /// リストのソート方法
            /// </summary>
            public enum SortByEnum
            {
                Nothing, CreatedDate, Name
            }
            /// <summary>
            /// リストの並び順
            /// </summary>
            public enum SortTypeEnum
            {
                Ascendant, Descendant
            }
        }
    }
}
