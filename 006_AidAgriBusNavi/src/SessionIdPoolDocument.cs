/*
 * Describes a session ID pool entry, with its issuing user and timestamps that only
 * deserialization can set, and converts them into a Firestore field map.
 */
using Aid.AgriBusConnect;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;
using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// セッションID情報プール
    /// </summary>
    [JsonObject("session_id_pool")]
    public class SessionIdPoolDocument : FirestoreDocumentBase, IIdentifiable
    {
        /// <summary>
        /// セッションID発行ユーザーのID
        /// </summary>
        [JsonProperty("username")]
        public string? Username { get; private set; }

        /// <summary>
        /// 最終更新日時
        /// </summary>
        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; private set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// The stored CreatedAt and UpdatedAt are passed through as they are rather than replaced
        /// with the current time, so both keep whatever values were deserialized.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("username", Username);
            map.Put("created_at", FirestoreUtility.GetJavaDate(CreatedAt));
            map.Put("updated_at", FirestoreUtility.GetJavaDate(UpdatedAt));
            return map;
        }
    }
}
