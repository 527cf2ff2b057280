/*
 * Reads Firestore documents and query results into objects of type T, choosing a read source for
 * each call: the local cache when the caller asks for it or UseCache finds no internet, and
 * otherwise the default source. Each read bridges the Android task callback to a .NET task. It
 * does this by handing a TaskCompletionSource to a listener and awaiting that source's task, so
 * the result arrives only once the listener completes it.
 */
using Aid.AgriBusConnect;
using Android.Gms.Tasks;
using Firebase.Firestore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// FirestoreドキュメントT対象に、CRUD処理を行うクラス.
    /// </summary>
    public class FirestoreRepository<T> : IRepository<T> where T : Aid.AgriBusConnect.IIdentifiable
    {
        public FirestoreRepository()
        {
        }

        public async Task<T> Get(string documentPath, bool fromCache = false)
        {
            // Awaits UseCache, including any token refresh, before the read
            // starts.
            var source = fromCache || await UseCache() ?
                Firebase.Firestore.Source.Cache : Firebase.Firestore.Source.Default;

            // The listener receives this completion source and the document path, and the awaited
            // task below finishes only when the listener completes it.
            var tcs = new TaskCompletionSource<T>();

            Firebase.Firestore.FirebaseFirestore.Instance.Document(documentPath)
                    .Get(source)
                    .AddOnCompleteListener(new OnDocumentCompleteListener<T>(tcs, documentPath));

            return await tcs.Task;
        }

        public async Task<IList<T>> GetByQuery(Firebase.Firestore.Query query, bool fromCache = false)
        {
            // Because || short-circuits, passing fromCache as true skips UseCache entirely, so no
            // connectivity check or token refresh runs before a cache read.
            var source = fromCache || await UseCache() ?
                Firebase.Firestore.Source.Cache : Firebase.Firestore.Source.Default;

            // A fixed label is passed to the completion listener, where the other reads pass a
            // collection path.
            var tag = "GetByQuery";

            var tcs = new TaskCompletionSource<IList<T>>();

            // Failure and cancel listeners are attached as well, but only the completion listener
            // holds the completion source.
            query.Get(source)
                .AddOnFailureListener(new OnCollectionFailureListener<T>())
                .AddOnCanceledListener(new OnCollectionCanceledListener<T>())
                .AddOnCompleteListener(new OnCollectionCompleteListener<T>(tcs, tag));

            return await tcs.Task;
        }

        public async Task<IList<T>> GetByCollectionReference(CollectionReference collectionRef, bool fromCache = false)
        {
            var source = fromCache || await UseCache() ?
                Firebase.Firestore.Source.Cache : Firebase.Firestore.Source.Default;

            var tcs = new TaskCompletionSource<IList<T>>();

            collectionRef.Get(source)
                .AddOnCompleteListener(new OnCollectionCompleteListener<T>(tcs, collectionRef.Path));

            return await tcs.Task;
        }

        /// <summary>
        /// Not async and never calls UseCache, so no connectivity check or token refresh happens
        /// first; it always asks the server and returns the completion source's task directly.
        /// </summary>
        public Task<IList<T>> GetByCollectionReferenceFromServer(CollectionReference collectionRef)
        {
            var source = Firebase.Firestore.Source.Server;

            var tcs = new TaskCompletionSource<IList<T>>();

            collectionRef.Get(source)
                .AddOnCompleteListener(new OnCollectionCompleteListener<T>(tcs, collectionRef.Path));

            return tcs.Task;
        }

        public async Task<IList<T>> GetByDocumentIds(CollectionReference collectionRef, IList<Java.Lang.Object> documentIds, bool fromCache = false)
        {
            var source = fromCache || await UseCache() ?
                Firebase.Firestore.Source.Cache : Firebase.Firestore.Source.Default;

            var tcs = new TaskCompletionSource<IList<T>>();

            // Filters the collection to the documents whose ID is among documentIds.
            collectionRef.WhereIn(FieldPath.DocumentId(), documentIds)
                .Get(source)
                .AddOnCompleteListener(new OnCollectionCompleteListener<T>(tcs, collectionRef.Path));

            return await tcs.Task;
        }

        /// <summary>
        /// Returns true only when the device has no internet. When online with a signed-in user, it
        /// first awaits a token refresh, so the read that follows starts after that refresh.
        /// </summary>
        private async Task<bool> UseCache()
        {
            var internetIsAvailable = NetworkUtility.CheckInternetIsAvailable();
            if (internetIsAvailable)
            {
                //firebase auth
                if (Firebase.Auth.FirebaseAuth.Instance.CurrentUser is not null)
                {
                    await AgriBusNaviFirestoreUtility.RefreshFirebaseAccessTokenIfNeed();
                }
            }
            return !internetIsAvailable; //キャッシュ使用するか(インターネット使用不可のときフラグ立て)
        }
    }
}
