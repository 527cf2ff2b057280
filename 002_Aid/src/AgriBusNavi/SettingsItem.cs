/*
 * Serves as the shared base of the settings items, each stored in its own table. The forDemo
 * constructor creates a new item and the empty one is for loading. Subclasses override
 * OnVersionChanged to adapt older saved values and RestoreFactorySettings to reset their fields
 * before calling this base.
 */
using System;
using Aid.AgriBusNavi.Sync;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定項目の基底クラス
    /// </summary>
    public abstract class SettingsItem : DocumentItem
    {
        /// <summary>
        /// 項目を保存したアプリのバージョンコード
        /// </summary>
        public int VersionCode { get; set; }

        protected SettingsItem()
        {
        }

        /// <summary>
        /// A new item gets a fresh GUID string and Insert for both the save and the sync behavior.
        /// </summary>
        protected SettingsItem(bool forDemo)
            : base(Guid.NewGuid().ToString(), BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, forDemo)
        {
        }

        /// <summary>
        /// 古いバージョンで保存された設定を現在のバージョンに合わせる
        /// </summary>
        public virtual void OnVersionChanged(int currentVersionCode)
        {
        }

        /// <summary>
        /// 工場出荷時の設定に戻す
        /// </summary>
        public virtual void RestoreFactorySettings()
        {
            // Marks the item modified, so overrides should reset their fields first and then call
            // this.
            SetModified();
        }
    }
}
