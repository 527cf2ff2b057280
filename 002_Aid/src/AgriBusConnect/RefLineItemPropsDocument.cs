/*
 * Describes a reference line's property document in Firestore, in the same pattern as the field
 * document: Newtonsoft field names, a path under its session, and a Java map of the same values
 * for the SDK. Along with name and length it carries the line's direction and its trims, start and
 * end indexes, a link to the field's props document and UTM bounding corners. The points
 * themselves are in the document named by GeoReference.
 */
using System;
using Aid.AgriBusNavi;
using Aid.Geometry;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// 参照線のプロパティドキュメント（点列はGeoReferenceのジオ情報ドキュメント）
    /// </summary>
    [JsonObject("ref_line_item_props")]
    public class RefLineItemPropsDocument : FirestoreDocumentBase, IIdentifiable
    {
        /// <summary>
        /// 参照線の種類（RefLineItem.RefLineTypeEnumと同じ番号）
        /// </summary>
        public enum RefLineTypeEnum
        {
            /// <summary>
            /// The map stores this enum as its integer, so reordering or inserting members changes
            /// what stored values mean; Straight is fixed at 0 and each later member counts up by
            /// one.
            /// </summary>
            Straight = 0,
            Curved,
            Robot,
            Direction,
            Guidance,
            FrontMarker
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("ref_line_type")]
        public RefLineTypeEnum RefLineType { get; set; }

        [JsonProperty("length")]
        public double Length { get; set; }

        [JsonProperty("guidance_interval")]
        public double GuidanceInterval { get; set; }

        [JsonProperty("ref_direction")]
        public double RefDirection { get; set; }

        [JsonProperty("ref_direction_trim")]
        public double RefDirectionTrim { get; set; }

        [JsonProperty("ref_point_trim_x")]
        public double RefPointTrimX { get; set; }

        [JsonProperty("ref_point_trim_y")]
        public double RefPointTrimY { get; set; }

        [JsonProperty("ref_point_trim_z")]
        public double RefPointTrimZ { get; set; }

        [JsonProperty("ref_line_start_index")]
        public int RefLineStartIndex { get; set; }

        [JsonProperty("ref_line_end_index")]
        public int RefLineEndIndex { get; set; }

        [JsonProperty("geo_ref")]
        public string GeoReference { get; set; }

        [JsonProperty("field_item_props_ref")]
        public string FieldItemPropsRef { get; set; }

        [JsonProperty("old_geo_info_key")]
        public string OldGeoInfoKey { get; set; }

        [JsonProperty("shape_min_utm_point")]
        public ShapeUtmPoint ShapeMinUtmPoint { get; set; }

        [JsonProperty("shape_max_utm_point")]
        public ShapeUtmPoint ShapeMaxUtmPoint { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Built from the three stored trim components on each read and not serialized, since the
        /// components are already stored.
        /// </summary>
        [JsonIgnore]
        public Vector3 RefPointTrim
        {
            get { return new Vector3(RefPointTrimX, RefPointTrimY, RefPointTrimZ); }
        }

        /// <summary>
        /// The stored direction plus its trim, for example 90 and -1.5 give 88.5; not serialized,
        /// so only the two parts are kept.
        /// </summary>
        [JsonIgnore]
        public double TrimmedRefDirection
        {
            get { return RefDirection + RefDirectionTrim; }
        }

        /// <summary>
        /// geo_items_ref_line/{version}/sessions/{SessionId}/ref_line_item_props/{Id}
        /// </summary>
        public DocumentReference GetDocumentReference(string version = "v1")
        {
            // The path is built from SessionId and Id, so both must be set before the reference is
            // taken.
            return FirebaseFirestore.Instance.Collection("geo_items_ref_line").Document(version).Collection("sessions")
                .Document(SessionId).Collection("ref_line_item_props").Document(Id);
        }

        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("id", Id);
            map.Put("session_id", SessionId);
            map.Put("name", Name);
            map.Put("caption", Caption);
            // Written as its integer value, matching the enum numbering above.
            map.Put("ref_line_type", (int)RefLineType);
            map.Put("length", Length);
            map.Put("guidance_interval", GuidanceInterval);
            map.Put("ref_direction", RefDirection);
            map.Put("ref_direction_trim", RefDirectionTrim);
            map.Put("ref_point_trim_x", RefPointTrimX);
            map.Put("ref_point_trim_y", RefPointTrimY);
            map.Put("ref_point_trim_z", RefPointTrimZ);
            map.Put("ref_line_start_index", RefLineStartIndex);
            map.Put("ref_line_end_index", RefLineEndIndex);
            map.Put("geo_ref", GeoReference);
            map.Put("field_item_props_ref", FieldItemPropsRef);
            map.Put("old_geo_info_key", OldGeoInfoKey);
            // A missing corner is written as a null value rather than a nested map.
            map.Put("shape_min_utm_point", ShapeMinUtmPoint?.ConvertToHashMap());
            map.Put("shape_max_utm_point", ShapeMaxUtmPoint?.ConvertToHashMap());
            // Both timestamps go through FirestoreUtility so that the map holds Java dates.
            map.Put("created_at", FirestoreUtility.GetJavaDate(CreatedAt));
            map.Put("updated_at", FirestoreUtility.GetJavaDate(UpdatedAt));
            return map;
        }
    }
}
