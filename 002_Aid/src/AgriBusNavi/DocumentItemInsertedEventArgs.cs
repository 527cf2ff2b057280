/*
 * Wraps the item passed to DocumentItemRepository.Insert, so OnDocumentItemInserted handlers
 * receive it typed as T, not as the base DocumentItem.
 */
namespace Aid.AgriBusNavi
{
    /// <summary>
    /// DocumentItemRepositoryを使って項目が新規保存されたときに呼ばれる引数
    /// </summary>
    /// <typeparam name="T">リポジトリする型</typeparam>
    public class DocumentItemInsertedEventArgs<T> where T : DocumentItem
    {
        /// <summary>
        /// 新規保存された項目
        /// </summary>
        public T DocumentItem { get; private set; }

        public DocumentItemInsertedEventArgs(T t)
        {
            DocumentItem = t;
        }
    }
}
