/*
 * Shared base for Firestore document models: Id and SessionId map to JSON "id" and "session_id",
 * while DocumentPath is never serialized.
 */
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    //Firestoreのドキュメントの基底クラス
    public abstract class FirestoreDocumentBase
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonIgnore]
        public string DocumentPath { get; set; }

        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
