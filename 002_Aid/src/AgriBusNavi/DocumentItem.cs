/*
 * Base row for stored items, which SQLite maps to a table. A new item gets its timestamps and two
 * behaviors. After that, a name or caption change stamps MetaDataUpdatedAt and flags a local
 * update, while SetModified stamps LastModifiedDateTime and flags both the local save and the
 * cloud sync. LockBehavior turns off the metadata path while values are loaded or copied.
 * OverWriteExceptIdWith copies the shared public properties, other than Id, from another item.
 */
using System;
using Aid.AgriBusNavi.Sync;
using Aid.Utility.Common;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 情報項目の基底クラス
    /// The public read-write properties are the table's columns.
    /// </summary>
    public abstract class DocumentItem
    {
        private string _Name;
        private string _Caption;

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// 項目のキー
        /// </summary>
        [Indexed]
        public string Key { get; set; }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnMetaDataChanged(); }
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; OnMetaDataChanged(); }
        }

        public DateTime CreatedDateTime { get; set; }

        public DateTime LastModifiedDateTime { get; set; }

        /// <summary>
        /// 名前などのメタデータの更新日時
        /// </summary>
        public DateTime MetaDataUpdatedAt { get; set; }

        public ItemStatusEnum ItemStatus { get; set; }

        public bool ForDemo { get; set; }

        /// <summary>
        /// 端末の保存で行う処理
        /// </summary>
        public BehaviorOnSyncEnum BehaviorOnSaveToStorage { get; set; }

        /// <summary>
        /// クラウドとの同期で行う処理
        /// </summary>
        [Column("SyncStatus")]
        public BehaviorOnSyncEnum BehaviorOnSyncConnect { get; set; }

        /// <summary>
        /// While true, changing the metadata does not mark the item as edited. Rows read from the
        /// database start locked, since their setters run while loading.
        /// </summary>
        [Ignore]
        public bool LockBehavior { get; set; } = true;

        protected DocumentItem()
        {
        }

        /// <summary>
        /// 新規項目の構築子
        /// </summary>
        protected DocumentItem(string key, BehaviorOnSyncEnum behaviorOnSaveToStorage, BehaviorOnSyncEnum behaviorOnSyncConnect, bool forDemo)
        {
            Key = key;
            // All three stamps share one reading of DateTimeProxy.Now, so a new item's times start
            // equal.
            CreatedDateTime = LastModifiedDateTime = MetaDataUpdatedAt = DateTimeProxy.Now;
            ItemStatus = ItemStatusEnum.Load;
            BehaviorOnSaveToStorage = behaviorOnSaveToStorage;
            BehaviorOnSyncConnect = behaviorOnSyncConnect;
            ForDemo = forDemo;
            // Only new items are unlocked, so later name or caption edits count as changes; rows
            // built by the parameterless constructor stay locked.
            LockBehavior = false;
        }

        private void OnMetaDataChanged()
        {
            if (LockBehavior)
                return;

            MetaDataUpdatedAt = DateTimeProxy.Now;
            // Only None is raised to Update, so a pending Insert or other behavior is kept.
            // Metadata changes touch the local-save behavior only, not the cloud sync one.
            if (BehaviorOnSaveToStorage == BehaviorOnSyncEnum.None)
                BehaviorOnSaveToStorage = BehaviorOnSyncEnum.Update;
        }

        /// <summary>
        /// 内容が変更されたことを設定し、保存と同期の対象にする
        /// </summary>
        public virtual void SetModified()
        {
            LastModifiedDateTime = DateTimeProxy.Now;
            if (BehaviorOnSaveToStorage == BehaviorOnSyncEnum.None)
                BehaviorOnSaveToStorage = BehaviorOnSyncEnum.Update;
            // As with the save behavior, a pending non-None sync behavior is left unchanged.
            if (BehaviorOnSyncConnect == BehaviorOnSyncEnum.None)
                BehaviorOnSyncConnect = BehaviorOnSyncEnum.Update;
        }

        /// <summary>
        /// 保存の前に内容から導かれる値を更新する
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// 読み込んだ値を検証する
        /// </summary>
        public virtual void Validate()
        {
        }

        /// <summary>
        /// Id以外の列の値を指定項目からコピーする
        /// </summary>
        public virtual void OverWriteExceptIdWith(DocumentItem item)
        {
            // The lock is saved and then restored, so copied names do not stamp metadata or flag a
            // save, and the caller's lock state survives the copy.
            bool lockBehavior = LockBehavior;
            LockBehavior = true;
            foreach (var property in GetType().GetProperties())
            {
                // Skips Id, properties without a public getter or setter (GetSetMethod returns
                // only public setters, so Module is skipped), properties that item's type lacks,
                // and indexers.
                if (property.Name == nameof(Id) || property.GetSetMethod() == null || property.GetGetMethod() == null
                    || !property.DeclaringType.IsInstanceOfType(item) || property.GetIndexParameters().Length > 0)
                    continue;
                property.SetValue(this, property.GetValue(item));
            }
            // LockBehavior itself has a public getter and setter, so the loop copies it too; the
            // saved value is put back here.
            LockBehavior = lockBehavior;
        }
    }
}
