/*
 * Stores GeoInfoItem subclasses in a SQLite table and reads them back, with every database access
 * serialised on one SyncRoot lock. UpdateDB must supply a connection before writes reach the
 * database; until then, or after ClearDB, writes are skipped and FetchAll returns an empty list.
 * FetchAll builds its SQL from the Table and FetchOrder attributes on T.
 */
using System;
using System.Collections.Generic;

using SQLite;
using Microsoft.AppCenter.Crashes;

using Aid.AgriBusNavi.Sync;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Event data carrying the item that was just inserted.
    /// </summary>
    public class GeoInfoItemInsertedEventArgs<T> where T : GeoInfoItem
    {
        public T GeoInfoItem { get; private set; }
        public GeoInfoItemInsertedEventArgs(T t)
        {
            GeoInfoItem = t;
        }
    }
    public class GeoInfoItemRepository<T> where T : GeoInfoItem
    {
        /// <summary>
        /// Guards DB and every read or write through it; subclasses can lock on it too.
        /// </summary>
        protected object SyncRoot { get; } = new Object();

        private SQLiteConnection DB { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for null, then creates the table for T on the new
        /// connection if needed.
        /// </summary>
        public void UpdateDB(SQLiteConnection db)
        {
            lock (SyncRoot) {
                DB = db ?? throw new ArgumentNullException();
                DB?.CreateTable<T>();
            }
        }
        public void ClearDB()
        {
            lock (SyncRoot) {
                DB = null;
            }
        }
        public event EventHandler<GeoInfoItemInsertedEventArgs<T>> OnGeoInfoItemInserted;
        /// <summary>
        /// Any exception from the insert or from a handler is tracked and not rethrown. The flag
        /// reset and the event happen only when the insert does not throw, and with no connection
        /// set both still happen.
        /// </summary>
        public void Insert(T t)
        {
            lock (SyncRoot) {
                try {
                    DB?.Insert(t);
                    t.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;
                    if (OnGeoInfoItemInserted != null) {
                        GeoInfoItemInsertedEventArgs<T> e = new GeoInfoItemInsertedEventArgs<T>(t);
                        OnGeoInfoItemInserted(this, e);
                    }
                }
                catch (Exception ex) {
                    Crashes.TrackError(ex);
                }
            }
        }
        /// <summary>
        /// Resets BehaviorOnSaveToStorage to None once the delete returns; an exception is tracked,
        /// not rethrown, and leaves the flag unchanged.
        /// </summary>
        public void Delete(T t)
        {
            lock (SyncRoot)
            {
                try
                {
                    DB?.Delete(t);
                    t.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }
        /// <summary>
        /// Same pattern as Delete: the flag is reset to None only after an update that does not
        /// throw.
        /// </summary>
        public void Update(T t)
        {
            lock (SyncRoot) {
                try {
                    DB?.Update(t);
                    t.BehaviorOnSaveToStorage = BehaviorOnSyncEnum.None;
                }
                catch (Exception ex) {
                    Crashes.TrackError(ex);
                }
            }
        }
        /// <summary>
        /// Reads all rows of T's table, with the FetchOrder text inserted as-is after the table
        /// name. For example table "fields" and order "ORDER BY Name" give "SELECT * FROM fields
        /// ORDER BY Name".
        /// </summary>
        public List<T> FetchAll()
        {
            var tableName = GetTableName();
            var fetchOrder = GetFetchOrder();

            string query = string.Format("SELECT * FROM {0} {1}", tableName, fetchOrder);
            List<object> itemObjectList = GetItemObjectList(query);
            return ConvertFromList(itemObjectList);
        }
        private string GetTableName()
        {
            // Throws ApplicationException when T itself has no Table attribute; inherited
            // attributes are not looked at.
            object[] attrs = typeof(T).GetCustomAttributes(typeof(TableAttribute), false);
            if (attrs.Length == 0)
                throw new ApplicationException();

            var tableAttribute = (TableAttribute)attrs[0];

            return tableAttribute.Name;
        }
        private string GetFetchOrder()
        {
            // Likewise, T must carry its own FetchOrder attribute or ApplicationException is
            // thrown.
            object[] attrs = typeof(T).GetCustomAttributes(typeof(FetchOrderAttribute), false);
            if (attrs.Length == 0)
                throw new ApplicationException();

            var fetchOrderAttribute = (FetchOrderAttribute)attrs[0];

            return fetchOrderAttribute.Order;
        }
        private List<object> GetItemObjectList(string query)
        {
            lock (SyncRoot)
            {
                // Returns an empty list when no connection is set.
                return DB?.Query(new TableMapping(typeof(T)), query) ?? new List<object>();
            }
        }
        /// <summary>
        /// Casts each mapped row to T, keeps the query order and clears LockBehavior on every item
        /// before returning.
        /// </summary>
        private List<T> ConvertFromList(List<object> itemObjectList)
        {
            List<T> t = new List<T>(itemObjectList.Count);
            for (int i = 0; i < itemObjectList.Count; i++)
            {
                T item = (T)itemObjectList[i];
                item.LockBehavior = false;
                t.Add(item);
            }
            return t;
        }
    }
}
