/*
 * Firestore helpers for AgriBusNavi: document id generation, finding which field polygon contains
 * a point, Secure Storage wrappers that swallow errors, Java Date conversion and Firebase
 * access-token upkeep. The token expiry lives in Secure Storage under
 * FirebaseAccessTokenExpiredAt. RefreshFirebaseAccessToken writes it, AccessTokenExpirationCheck
 * reads it, and SignOutFirebase removes it so that the next check reports the token as expired.
 * ProcessingSignOutFromFirebase is a shared static flag that sign-out sets.
 */
using Android.Gms.Extensions;
using Android.Graphics;
using Android.Util;
using Aid.GeoInfo;
using Firebase.Auth;
using Firebase.Firestore;
using Java.Util;
using Java.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;

//AgriBusNavi独自のFirestore操作のutility

namespace Aid.AgriBusNavi
{
    public class FirestoreUtility
    {
        /// <summary>
        /// The random part is 20 characters drawn from the 62-character alphabet below; the
        /// timestamp suffix is appended after it.
        /// </summary>
        private static readonly int AUTO_ID_LENGTH = 20;
        private static readonly string AUTO_ID_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        /// <summary>
        /// One SecureRandom serves every call; NextInt(n) returns 0..n-1, so each index stays
        /// inside the alphabet.
        /// </summary>
        private static SecureRandom rand = new SecureRandom();

        //AgriBusNavi独自のFireStoreのドキュメントIDの作成
        //フィールドと引照線のドキュメントで使用
        public static string CreateAgriBusNaviFirestoreId()
        {
            //idに使用する文字列の作成
            StringBuilder id = new StringBuilder();
            int alphabetLength = AUTO_ID_ALPHABET.Length;
            for (int i = 0; i < AUTO_ID_LENGTH; i++)
            {
                id.Append(AUTO_ID_ALPHABET[rand.NextInt(alphabetLength)]);
            }

            //idの作成時刻文字列の作成
            long time = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            //id文字列と時刻文字列と結合
            id.Append("_");
            // Result shape: 20 random characters, an underscore, then the decimal Unix millisecond
            // count, so ids made in the same millisecond still differ by their random part.
            id.Append(time.ToString());

            return id.ToString();
        }

        //指定した座標を内包しているフィールドを取得する
        public static FieldItemGeoDocument GetFieldItemFromPoint(LatLonPoint targetPoint, List<FieldItemGeoDocument> fieldItems)
        {
            // Each field must hold at least one GeoPoint, because Last() is taken as the start of
            // the first edge.
            if (fieldItems.Count == 0) { return null; }

            //座標が内包されているフィールド
            FieldItemGeoDocument result = null;

            //指定した座標とフィールドの座標を比較していく
            for(int i = 0; i < fieldItems.Count; i++)
            {
                // Ray casting: each edge runs from the previous vertex to vertex j, starting from
                // the last vertex so the ring closes. An edge counts when it lies north of the
                // target at the target's longitude, and an odd count means inside.
                FieldItemGeoDocument field = fieldItems[i];

                //フィールドの最終点の座標を取得しておく
                GeoPointForFieldItem lastGeoPoint = field.GeoPoints.Last();

                //指定座標を横切る辺の数の偶奇で内包を判定する
                bool isInside = false;

                //フィールドの座標をX座標の大小関係で分けて，指定座標と比較していく

                for(int j = 0; j < field.GeoPoints.Count; j++)
                {
                    //現在の座標のX座標が直前の座標のX座標より大きい場合
                    PointF point, nextPoint;
                    // Orders the edge ends so that point has the smaller or equal longitude, which
                    // makes the tests independent of the ring's winding.
                    if (field.GeoPoints[j].Lon > lastGeoPoint.Lon)
                    {
                        point = new PointF((float)lastGeoPoint.Lon, (float)lastGeoPoint.Lat);
                        nextPoint = new PointF((float)field.GeoPoints[j].Lon, (float)field.GeoPoints[j].Lat);
                    }
                    //現在の座標のX座標が直前の座標のX座標以下の場合
                    else
                    {
                        point = new PointF((float)field.GeoPoints[j].Lon, (float)field.GeoPoints[j].Lat);
                        nextPoint = new PointF((float)lastGeoPoint.Lon, (float)lastGeoPoint.Lat);
                    }

                    //指定座標のX座標が直前のフィールドの座標と次の（比較する）フィールドの座標の間の中間にあるか判定
                    bool isXCorrect = point.X < targetPoint.Lon == targetPoint.Lon <= nextPoint.X;

                    //指定座標の位置関係の向きでフィールドを横断する向きとなっているか判定
                    bool isDirectionCorrect = (targetPoint.Lat - point.Y) * (nextPoint.X - point.X) < (nextPoint.Y - point.Y) * (targetPoint.Lon - point.X);

                    //指定座標を横切っていれば内包判定を反転する
                    if (isXCorrect && isDirectionCorrect)
                    {
                        // The longitude test holds only for point.X < target <= nextPoint.X, so
                        // vertical edges never count and a shared vertex counts once. With
                        // nextPoint.X > point.X, the second test holds when the target lies below
                        // the edge's line.
                        isInside = !isInside;
                    }

                    //次の辺のために直前の座標を更新する
                    lastGeoPoint = field.GeoPoints[j];
                }

                // Example with the square (0,0),(1,0),(1,1),(0,1) as (lon,lat) and target
                // (0.5,0.5): both vertical edges fail the longitude test, the bottom edge gives
                // 0.5 < 0, which is false, and the top edge gives -0.5 < 0, which is true. One
                // flip leaves the point inside.
                if (isInside)
                {
                    // Every containing field overwrites result, so when fields overlap the last
                    // one in the list wins.
                    result = field;
                }
            }

            return result;
        }

        //secure storageに値を保存
        public static async void SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey key, string value)
        {
            try
            {
                // Because this is async void, callers cannot await it; the write may still be
                // running after return, and any exception is discarded.
                await SecureStorage.SetAsync(key.ToString(), value);
            }
            catch(Exception) { }
        }

        //secure storageから値を取得
        public static async Task<string> GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey key)
        {
            try
            {
                // Any exception becomes null, so a missing key and a read failure look the same to
                // callers.
                return await SecureStorage.GetAsync(key.ToString());
            }
            catch(Exception) { return null; }
        }

        //secure storageから指定キーの値を削除
        public static void RemoveSecureStorageKey(FirestoreService.FirestoreSecureStorageKey key)
        {
            try
            {
                SecureStorage.Remove(key.ToString());
            }
            catch(Exception) { }
        }

        //firestoreのタイムスタンプに入力する用のJavaDate型へ変換
        public static Date GetJavaDate(DateTime dateTime)
        {
            // DateTimeOffset uses the local offset unless dateTime.Kind is Utc, so the
            // milliseconds below are Unix time for the instant meant.
            var c1 = new DateTimeOffset(dateTime);
            var c2 = c1.ToUnixTimeMilliseconds();

            return new Date(c2);
        }

        //session_id_relationsのドキュメントパスを取得
        public static string GetSessionIdRelationsDocumentPath(string connectUserName)
        {
            return "session_id_relations/" + connectUserName;
        }

        //トークンの有効期限確認⇒期限切れならリフレッシュ
        public static async Task RefreshFirebaseAccessTokenIfNeed()
        {
            // The awaited expiry check runs first; the network is checked only when the token is
            // missing or expired.
            if(await AccessTokenExpirationCheck() && NetworkUtility.CheckInternetIsAvailable())
            {
                await RefreshFirebaseAccessToken();
            }
        }

        //firebase認証のサインアウト処理（トークンの削除を含む）
        public static void SignOutFirebase()
        {
            //サインアウト処理後，トークンを削除
            FirebaseAuth.Instance.SignOut();
            // Without a stored expiry, AccessTokenExpirationCheck reports the token as expired on
            // its next call.
            RemoveSecureStorageKey(FirestoreService.FirestoreSecureStorageKey.FirebaseAccessTokenExpiredAt);
            ProcessingSignOutFromFirebase = true;
        }

        #region privateメソッド
        //firebase認証のアクセストークンが期限切れかチェックする（期限切れかどうかの判定は厳しめ）
        private static async Task<bool> AccessTokenExpirationCheck()
        {
            string accessTokenExpiredAt = await GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.FirebaseAccessTokenExpiredAt);
            //存在していなかったら，有効期限切れ判定
            if(String.IsNullOrEmpty(accessTokenExpiredAt))
            {
                return true;
            }

            //保存していたtokenの有効期限を取得し，有効期限を過ぎていると判定
            DateTime accessTokenExpiredAtDateTime = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(accessTokenExpiredAt)).LocalDateTime;
            // Parsed as decimal Unix seconds, the form RefreshFirebaseAccessToken stores, and
            // compared in local time; at the exact expiry instant the token still counts as valid.
            if(DateTime.Now > accessTokenExpiredAtDateTime)
            {
                return true;
            }

            return false;
        }

        //firebase認証のアクセストークンをリフレッシュし，有効期限を保存する
        private static async Task RefreshFirebaseAccessToken()
        {
            // With no signed-in user, nothing is saved, so the next check still reports the token
            // as expired.
            if (FirebaseAuth.Instance.CurrentUser != null)
            {
                // Passing true forces Firebase to issue a new token even if the cached one is
                // still valid.
                var tokenResult = (GetTokenResult)await FirebaseAuth.Instance.CurrentUser.GetIdToken(true);
                // This call is not awaited, so the expiry may reach storage after this task
                // completes.
                SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey.FirebaseAccessTokenExpiredAt, tokenResult.ExpirationTimestamp.ToString());
            }
        }
        #endregion

        //サインアウトしているかフラグで判定　再サインインした時にFalseにする
        public static bool ProcessingSignOutFromFirebase = false;
    }
}
