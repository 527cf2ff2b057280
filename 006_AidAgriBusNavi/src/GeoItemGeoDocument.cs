/*
 * Maps geographic item documents for Firestore. The generic base holds a list of points stored as
 * one compressed JSON blob. It builds the document path from the two collection names each
 * subclass passes, and it converts itself to a Java HashMap for the Firestore SDK. Three
 * subclasses fix the point type and collection names for fields, reference lines and task records.
 * TaskGroupDocument turns its stored path strings into document references when it is mapped.
 */
using System;
using System.Collections.Generic;
using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 地物のジオ情報ドキュメント：座標列は圧縮したJSONのBlob(geo_points)として保存される
    /// </summary>
    public abstract class GeoItemGeoDocument<TPoint> : FirestoreDocumentBase, IIdentifiable
    {
        /// <summary>
        /// Set once by each subclass constructor and used only to build the document path.
        /// </summary>
        private readonly string RootCollectionKey;
        private readonly string GeoCollectionKey;

        protected GeoItemGeoDocument(string rootCollectionKey, string geoCollectionKey)
        {
            RootCollectionKey = rootCollectionKey;
            GeoCollectionKey = geoCollectionKey;
        }

        [JsonIgnore]
        public List<TPoint> GeoPoints { get; set; }

        /// <summary>
        /// The getter serializes and compresses GeoPoints on every read, so edits to the list show
        /// up in the next read. The setter replaces the list with a freshly deserialized one. Null
        /// passes through in both directions.
        /// </summary>
        [JsonProperty("geo_points")]
        public byte[] GeoPointsBytes
        {
            get => GeoPoints == null ? null : DataOperationUtility.CompressFromString(JsonConvert.SerializeObject(GeoPoints, Formatting.None));
            set => GeoPoints = value == null ? null : JsonConvert.DeserializeObject<List<TPoint>>(DataOperationUtility.DecompressToString(value));
        }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// {root}/{version}/sessions/{SessionId}/{geo}/{Id}
        /// </summary>
        public DocumentReference GetDocumentReference(string version = "v1")
        {
            // For a field item with version "v1", this gives
            // geo_items_field/v1/sessions/{SessionId}/field_item_geo/{Id}.
            return FirebaseFirestore.Instance.Collection(RootCollectionKey).Document(version).Collection("sessions")
                .Document(SessionId).Collection(GeoCollectionKey).Document(Id);
        }

        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("session_id", SessionId);
            // Reads GeoPointsBytes, so the points are serialized and compressed at this point.
            map.Put("geo_points", Blob.FromBytes(GeoPointsBytes));
            map.Put("created_at", FirestoreUtility.GetJavaDate(CreatedAt));
            map.Put("updated_at", FirestoreUtility.GetJavaDate(UpdatedAt));
            return map;
        }
    }

    [JsonObject("field_item_geo")]
    public class FieldItemGeoDocument : GeoItemGeoDocument<GeoPointForFieldItem>
    {
        public FieldItemGeoDocument() : base("geo_items_field", "field_item_geo") { }
    }

    [JsonObject("ref_line_item_geo")]
    public class RefLineItemGeoDocument : GeoItemGeoDocument<GeoPointForRefLineItem>
    {
        public RefLineItemGeoDocument() : base("geo_items_ref_line", "ref_line_item_geo") { }
    }

    /// <summary>
    /// 長い作業記録は複数のドキュメントに分かれ、next_geo_refで次のドキュメントを指す
    /// </summary>
    [JsonObject("task_record_item_geo")]
    public class TaskRecordItemGeoDocument : GeoItemGeoDocument<GeoPointForTaskRecordItem>
    {
        public TaskRecordItemGeoDocument() : base("geo_items_task_record", "task_record_item_geo") { }

        [JsonProperty("next_geo_ref")]
        public string NextGeoRef { get; set; }
    }

    /// <summary>
    /// 作業記録のまとまり（root_tasks）：同じ作業の props ドキュメントのパス
    /// </summary>
    [JsonObject("root_tasks")]
    public class TaskGroupDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("started_at")]
        public DateTime StartDatetime { get; set; }

        [JsonProperty("props_document_refs")]
        public List<string> PropsDocumentRefs { get; set; } = new List<string>();

        public HashMap ConvertToHashMap()
        {
            var refs = new ArrayList();
            // Turns each stored path string into a DocumentReference, in order, so Firestore
            // stores references rather than strings.
            PropsDocumentRefs.ForEach(path => refs.Add(FirebaseFirestore.Instance.Document(path)));
            var map = new HashMap();
            map.Put("session_id", SessionId);
            map.Put("started_at", FirestoreUtility.GetJavaDate(StartDatetime));
            map.Put("props_document_refs", refs);
            return map;
        }
    }
}
