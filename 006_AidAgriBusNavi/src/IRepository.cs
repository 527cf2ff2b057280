using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aid.AgriBusConnect;
using Firebase.Firestore;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Reads Firestore documents and converts them to T. When fromCache is true, the call reads
    /// from the local cache instead of the server.
    /// </summary>
    public interface IRepository<T> where T : IIdentifiable
    {
        /// <summary>
        /// 指定ドキュメントを取得
        /// </summary>
        /// <param name="documentPath">ドキュメントパス</param>
        /// <param name="fromCache">サーバから取得するときはfalse、キャッシュから取得するときはtrue</param>
        Task<T> Get(string documentPath, bool fromCache);

        /// <summary>
        /// クエリを指定してドキュメント一覧を取得
        /// </summary>
        /// <param name="query">クエリ</param>
        /// <param name="fromCache">サーバから取得するときはfalse、キャッシュから取得するときはtrue</param>
        Task<IList<T>> GetByQuery(Query query, bool fromCache);

        /// <summary>
        /// すべてのドキュメント一覧を取得
        /// </summary>
        /// <param name="collectionRef"> コレクションリファレンス </param>
        /// <param name="fromCache">サーバから取得するときはfalse、キャッシュから取得するときはtrue</param>
        Task<IList<T>> GetByCollectionReference(CollectionReference collectionRef, bool fromCache);

        /// <summary>
        /// ドキュメントID配列を指定してドキュメント一覧を取得
        /// </summary>
        /// <param name="collectionRef"> コレクションリファレンス </param>
        /// <param name="documentIds"> ドキュメントidリスト </param>
        /// <param name="fromCache"> サーバから取得するときはfalse、キャッシュから取得するときはtrue </param>
        Task<IList<T>> GetByDocumentIds(CollectionReference collectionRef, IList<Java.Lang.Object> documentIds, bool fromCache);


    }
}
