using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Members used to identify and sort map items.
    /// </summary>
    public interface IGeoItemDocuments
    {
        /// <summary>
        /// ドキュメントＩＤ
        /// </summary>
        string PropsDocumentId { get; }

        /// <summary>
        /// タイムスタンプ
        /// </summary>
        DateTime DateTimeForSorting { get; }
    }
}
