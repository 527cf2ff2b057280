/*
 * Holds a list of session IDs and turns it into a Firestore field map, storing a null list as a
 * null session_ids value.
 */
using Aid.AgriBusConnect;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
    [JsonObject("session_id_relations")]
    public class SessionIdRelationsDocument : FirestoreDocumentBase, IIdentifiable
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
