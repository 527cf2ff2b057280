/*
 * Describes a field's property document in Firestore. Newtonsoft maps it by its JSON names,
 * GetDocumentReference finds it under its session, and ConvertToHashMap builds a Java map of the
 * same fields for the Firestore SDK. The outline itself is in the document named by GeoReference;
 * this one keeps only the name, caption, area, UTM bounding corners and creation time.
 */
using System;
using Aid.AgriBusNavi;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// 圃場のプロパティドキュメント（形状はGeoReferenceのジオ情報ドキュメント）
    /// </summary>
    [JsonObject("field_item_props")]
    public class FieldItemPropsDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// 面積（m2）
        /// </summary>
        [JsonProperty("area")]
        public double Area { get; set; }

        [JsonProperty("geo_ref")]
        public string GeoReference { get; set; }

        [JsonProperty("shape_min_utm_point")]
        public ShapeUtmPoint ShapeMinUtmPoint { get; set; }

        [JsonProperty("shape_max_utm_point")]
        public ShapeUtmPoint ShapeMaxUtmPoint { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// geo_items_field/{version}/sessions/{SessionId}/field_item_props/{Id}
        /// </summary>
        public DocumentReference GetDocumentReference(string version = "v1")
        {
            // The path is built from SessionId and Id, so both must be set before the reference is
            // taken.
            return FirebaseFirestore.Instance.Collection("geo_items_field").Document(version).Collection("sessions")
                .Document(SessionId).Collection("field_item_props").Document(Id);
        }

        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("id", Id);
            map.Put("session_id", SessionId);
            map.Put("name", Name);
            map.Put("caption", Caption);
            map.Put("area", Area);
            map.Put("geo_ref", GeoReference);
            // A missing corner is written as a null value, not as a nested map.
            map.Put("shape_min_utm_point", ShapeMinUtmPoint?.ConvertToHashMap());
            map.Put("shape_max_utm_point", ShapeMaxUtmPoint?.ConvertToHashMap());
            // CreatedAt is turned into a Java date through FirestoreUtility, because the map is
            // handed to the Java SDK.
            map.Put("created_at", FirestoreUtility.GetJavaDate(CreatedAt));
            return map;
        }
    }
}
