/*
 * Holds a list of session ids with creation and update times. ConvertToHashMap turns the list into
 * an array and both times into Java dates for Firestore.
 */
using System;
using System.Collections.Generic;
using Aid.AgriBusConnect;
using Newtonsoft.Json;
using Java.Util;

namespace Aid.AgriBusNavi
{
    [JsonObject("session_id_relations")]
    public class NaviSessionIdRelationsDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("session_ids")]
        public List<string> SessionIds { get; private set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; private set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; private set; }

        public HashMap ConvertToHashMap()
        {
            var data = new HashMap();
            // ToArray is called directly, so SessionIds must not be null when this runs.
            data.Put("session_ids", SessionIds.ToArray());
            data.Put("created_at", FirestoreUtility.GetJavaDate(CreatedAt));
            data.Put("updated_at", FirestoreUtility.GetJavaDate(UpdatedAt));
            return data;
        }
    }
}
