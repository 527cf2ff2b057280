/*
 * Persists items of type T in a SQLite table through a replaceable SQLiteConnection, with every
 * database access serialized on SyncRoot. UpdateDB must be called before writes take effect. While
 * DB is null, Insert, Delete and Update skip the database but still reset each item's
 * BehaviorOnSaveToStorage, and FetchAll returns null. Write errors are reported to App Center
 * Crashes and swallowed. FetchAll builds its query from the Table and FetchOrder attributes on T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AppCenter.Crashes;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// リポジトリ
    /// </summary>
    /// <typeparam name="T">リポジトリする型</typeparam>
    public class DocumentItemRepository<T> where T : DocumentItem
    {
        #region Properies
        protected object SyncRoot { get; } = new object();
        /// <summary>
        /// DBオブジェクト
        /// </summary>
        SQLiteConnection DB { get; set; }

        /// <summary>
        /// オブジェクトが追加されたときに使うイベント
        /// </summary>
        public event EventHandler<DocumentItemInsertedEventArgs<T>> OnDocumentItemInserted;
        #endregion

        #region Methods
        /// <summary>
        /// データベースの更新
        /// </summary>
        /// <param name="db">DBオブジェクト</param>
        public void UpdateDB(SQLiteConnection db)
        {
            lock (SyncRoot)
            {
                // A null argument throws before assignment, so the previous connection is kept.
                // CreateTable prepares the table for T on the new connection.
                DB = db ?? throw new ArgumentNullException();
                DB?.CreateTable<T>();
            }
        }
        /// <summary>
        /// データベースの削除
        /// </summary>
        public void ClearDB()
        {
            lock (SyncRoot)
            {
                // After this, writes no longer touch a database and FetchAll returns null until
                // UpdateDB is called again.
                DB = null;
            }
        }
        /// <summary>
        /// 項目の新規作成
        /// </summary>
        /// <param name="t">新規項目</param>
        public void Insert(T t)
        {
            lock (SyncRoot)
            {
                try
                {
                    // If the insert throws, the flag is not reset and the event is not raised.
                    // With no DB, both still happen without storing anything.
                    DB?.Insert(t);
                    t.BehaviorOnSaveToStorage = Sync.BehaviorOnSyncEnum.None; //作成時は同期を動かさない
                    if (OnDocumentItemInserted != null)
                    {
                        var args = new DocumentItemInsertedEventArgs<T>(t);
                        OnDocumentItemInserted(this, args);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the insert or from event handlers are reported and not
                    // rethrown, so callers cannot tell a failed insert from a successful one.
                    Crashes.TrackError(e);
                }
            }
        }
        /// <summary>
        /// 項目の削除
        /// </summary>
        /// <param name="t">削除する項目</param>
        public void Delete(T t)
        {
            lock (SyncRoot)
            {
                try
                {
                    DB?.Delete(t);
                    t.BehaviorOnSaveToStorage = Sync.BehaviorOnSyncEnum.None; //削除時は同期を動かさない
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }
        /// <summary>
        /// 項目の更新
        /// </summary>
        /// <param name="t">更新した項目</param>
        public void Update(T t)
        {
            lock (SyncRoot)
            {
                try
                {
                    DB?.Update(t);
                    // The flag is reset only when the update does not throw; a failure leaves it
                    // as it was.
                    t.BehaviorOnSaveToStorage = Sync.BehaviorOnSyncEnum.None; //更新時は同期を動かさない
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }
        /// <summary>
        /// テーブルから全ての項目を返す
        /// </summary>
        /// <returns>テーブルのリスト</returns>
        public List<T> FetchAll()
        {
            //テーブル名を取得
            var attributesTable = (TableAttribute[])typeof(T).GetCustomAttributes(typeof(TableAttribute), false);
            // A missing Table or FetchOrder attribute on T throws ApplicationException, outside
            // the lock and even when DB is null.
            if (attributesTable.Length == 0) throw new ApplicationException();
            string tableName = attributesTable[0].Name;
            //表示順属性を取得
            var attributesFetchOrder = (FetchOrderAttribute[])typeof(T).GetCustomAttributes(typeof(FetchOrderAttribute), false);
            if (attributesFetchOrder.Length == 0) throw new ApplicationException();
            // The order text is appended verbatim. For example, a table named Items with order
            // ORDER BY Name gives SELECT * FROM Items ORDER BY Name.
            string order = attributesFetchOrder[0].Order;
            //クエリ文を発行
            string query = string.Format("SELECT * FROM {0} {1}", tableName, order);

            lock (SyncRoot)
            {
                // Returns null, not an empty list, when no connection is set; a table with no rows
                // gives an empty list instead.
                if (DB == null) return null;

                // Query errors are not caught here, unlike the write methods, so they reach the
                // caller.
                var list = DB?.Query(new TableMapping(typeof(T)), query);
                var itemList = new List<T>(list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    var item = (T)list[i];
                    // Every fetched item is returned with LockBehavior set to false.
                    item.LockBehavior = false;
                    itemList.Add(item);
                }
                return itemList;
            }
        }
        #endregion
    }
}
