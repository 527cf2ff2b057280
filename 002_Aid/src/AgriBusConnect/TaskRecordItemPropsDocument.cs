/*
 * Describes a task record's property document in Firestore. It holds the work's time span,
 * distance, worked and overlapped areas, operation type, links to the track's geo document and to
 * the field's props document, and the UTM bounding corners. As with the other props documents,
 * Newtonsoft names map the JSON, GetDocumentReference builds its path under the session, and
 * ConvertToHashMap writes the same fields as a Java map for the SDK. This document carries
 * updated_at but no created_at.
 */
using System;
using Aid.AgriBusNavi;
using Connect.Navi.Client.Model;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// 作業記録のプロパティドキュメント（軌跡はGeoRefのジオ情報ドキュメント）
    /// </summary>
    [JsonObject("task_record_item_props")]
    public class TaskRecordItemPropsDocument : FirestoreDocumentBase, IIdentifiable
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("start_datetime")]
        public DateTime StartDatetime { get; set; }

        [JsonProperty("end_datetime")]
        public DateTime EndDatetime { get; set; }

        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("worked_area")]
        public double WorkedArea { get; set; }

        [JsonProperty("worked_area_on_started")]
        public double WorkedAreaOnStarted { get; set; }

        [JsonProperty("worked_area_on_ended")]
        public double WorkedAreaOnEnded { get; set; }

        [JsonProperty("overlapped_area")]
        public double OverlappedArea { get; set; }

        /// <summary>
        /// 作業の種類
        /// </summary>
        [JsonProperty("operation_type")]
        public RemoteTaskRecordItem.OperationTypeEnum OperationType { get; set; }

        [JsonProperty("geo_ref")]
        public string GeoRef { get; set; }

        [JsonProperty("field_item_props_ref")]
        public string FieldItemPropsRef { get; set; }

        [JsonProperty("shape_min_utm_point")]
        public ShapeUtmPoint ShapeMinUtmPoint { get; set; }

        [JsonProperty("shape_max_utm_point")]
        public ShapeUtmPoint ShapeMaxUtmPoint { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// geo_items_task_record/{version}/sessions/{SessionId}/task_record_item_props/{Id}
        /// </summary>
        public DocumentReference GetDocumentReference(string version = "v1")
        {
            // The path is built from SessionId and Id, so both must be set before the reference is
            // taken.
            return FirebaseFirestore.Instance.Collection("geo_items_task_record").Document(version).Collection("sessions")
                .Document(SessionId).Collection("task_record_item_props").Document(Id);
        }

        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("id", Id);
            map.Put("session_id", SessionId);
            map.Put("name", Name);
            map.Put("caption", Caption);
            // All three DateTime values go through FirestoreUtility.GetJavaDate so that the map
            // holds Java dates.
            map.Put("start_datetime", FirestoreUtility.GetJavaDate(StartDatetime));
            map.Put("end_datetime", FirestoreUtility.GetJavaDate(EndDatetime));
            map.Put("distance", Distance);
            map.Put("worked_area", WorkedArea);
            map.Put("worked_area_on_started", WorkedAreaOnStarted);
            map.Put("worked_area_on_ended", WorkedAreaOnEnded);
            map.Put("overlapped_area", OverlappedArea);
            // Stored as its integer, so the enum's numbering is the value kept in Firestore.
            map.Put("operation_type", (int)OperationType);
            map.Put("geo_ref", GeoRef);
            map.Put("field_item_props_ref", FieldItemPropsRef);
            // A missing corner is written as a null value, not as a nested map.
            map.Put("shape_min_utm_point", ShapeMinUtmPoint?.ConvertToHashMap());
            map.Put("shape_max_utm_point", ShapeMaxUtmPoint?.ConvertToHashMap());
            map.Put("updated_at", FirestoreUtility.GetJavaDate(UpdatedAt));
            return map;
        }
    }
}
