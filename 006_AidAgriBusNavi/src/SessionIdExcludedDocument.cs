/*
 * Holds a list of session IDs and turns it into a Firestore field map; a null list is stored as a
 * null session_ids value and an empty list as an empty array.
 */
using Aid.AgriBusConnect;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
    ///<summary>
    ///不可引き継ぐセッションID情報
    ///</summary>
    [JsonObject("session_id_excluded")]
    public class SessionIdExcludedDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("session_ids")]
        public List<string>? SessionIds { get; set; }

        public HashMap ConvertToHashMap()
        {
            var data = new HashMap();
            data.Put("session_ids", SessionIds?.ToArray());
            return data;
        }
    }
}
