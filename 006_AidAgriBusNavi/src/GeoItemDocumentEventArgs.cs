/*
 * Carries a geo item document and its position to edit-event handlers; both values are set once in
 * the constructor and are read-only to callers.
 */
using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// GeoItemの編集イベントに渡す引数
    /// </summary>
    public class GeoItemDocumentEventArgs : EventArgs
    {

        #region プロパティ

        /// <summary>
        /// アイテム
        /// </summary>
        public IGeoItemDocuments Item { get; private set; }

        /// <summary>
        /// アイテムの位置
        /// </summary>
        public int Index { get; private set; }

        #endregion プロパティ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GeoItemDocumentEventArgs(IGeoItemDocuments item, int index)
        {
            // The item is stored as passed, without a null check.
            Item = item;
            // The index is not range-checked here, so any int, including a negative one, is kept.
            Index = index;
        }
    }

}
