/*
 * Carries an item and its position for list events. The position comes from IndexOf, so it is -1
 * when the item is not in the list being reported on, such as a New item added to a filtered list.
 */
namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 項目が新規、削除、変更したときに呼ばれる引数
    /// </summary>
    public class DocumentItemEventArgs : System.EventArgs
    {
        /// <summary>
        /// 項目
        /// </summary>
        public DocumentItem Item { get; private set; }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; private set; }

        public DocumentItemEventArgs(DocumentItem item, int index)
        {
            Item = item;
            Index = index;
        }
    }
}
