using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// RemoteTaskRecordItem
    /// </summary>
    [DataContract]
    public partial class RemoteTaskRecordItem
    {
        /// <summary>
        /// Defines OperationType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum OperationTypeEnum
        {
            [EnumMember(Value = "CrownShift")]
            CrownShift,
            [EnumMember(Value = "Seeding")]
            Seeding,
            [EnumMember(Value = "SprayChemicals")]
            SprayChemicals,
            [EnumMember(Value = "Harvest")]
            Harvest,
            [EnumMember(Value = "Fertilize")]
            Fertilize,
            [EnumMember(Value = "Irrigation")]
            Irrigation,
            [EnumMember(Value = "Other")]
            Other,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteTaskRecordItem" /> class.
        /// </summary>
        public RemoteTaskRecordItem(string caption = default(string), bool? complete = default(bool?), string createdDateTime = default(string), bool? deleted = default(bool?), string description = default(string), string deviceId = default(string), double? distanceOnEnded = default(double?), double? distanceOnStarted = default(double?), string endTime = default(string), string facebookUid = default(string), double? fieldArea = default(double?), string fieldItemKey = default(string), string fieldName = default(string), bool? forDemo = default(bool?), string geoInfoKey = default(string), GeoInfoUrl geoInfoUrl = default(GeoInfoUrl), string gnssSource = default(string), string googleUid = default(string), string groupId = default(string), string lastModifiedDateTime = default(string), string metaDataUpdatedAt = default(string), string name = default(string), double? outOfFieldAreaOnEnded = default(double?), double? outOfFieldAreaOnStarted = default(double?), double? overlappedAreaOnEnded = default(double?), double? overlappedAreaOnStarted = default(double?), string startTime = default(string), string status = default(string), string username = default(string), double? workedAreaOnEnded = default(double?), double? workedAreaOnStarted = default(double?), double? workWidthOnEnded = default(double?), double? workWidthOnStarted = default(double?))
        {
            this.Caption = caption;
            this.Complete = complete;
            this.CreatedDateTime = createdDateTime;
            this.Deleted = deleted;
            this.Description = description;
            this.DeviceId = deviceId;
            this.DistanceOnEnded = distanceOnEnded;
            this.DistanceOnStarted = distanceOnStarted;
            this.EndTime = endTime;
            this.FacebookUid = facebookUid;
            this.FieldArea = fieldArea;
            this.FieldItemKey = fieldItemKey;
            this.FieldName = fieldName;
            this.ForDemo = forDemo;
            this.GeoInfoKey = geoInfoKey;
            this.GeoInfoUrl = geoInfoUrl;
            this.GnssSource = gnssSource;
            this.GoogleUid = googleUid;
            this.GroupId = groupId;
            this.LastModifiedDateTime = lastModifiedDateTime;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            this.Name = name;
            this.OutOfFieldAreaOnEnded = outOfFieldAreaOnEnded;
            this.OutOfFieldAreaOnStarted = outOfFieldAreaOnStarted;
            this.OverlappedAreaOnEnded = overlappedAreaOnEnded;
            this.OverlappedAreaOnStarted = overlappedAreaOnStarted;
            this.StartTime = startTime;
            this.Status = status;
            this.Username = username;
            this.WorkedAreaOnEnded = workedAreaOnEnded;
            this.WorkedAreaOnStarted = workedAreaOnStarted;
            this.WorkWidthOnEnded = workWidthOnEnded;
            this.WorkWidthOnStarted = workWidthOnStarted;
        }

        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        [DataMember(Name="complete", EmitDefaultValue=false)]
        public bool? Complete { get; set; }

        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        [DataMember(Name="deleted", EmitDefaultValue=false)]
        public bool? Deleted { get; set; }

        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        [DataMember(Name="deviceId", EmitDefaultValue=false)]
        public string DeviceId { get; set; }

        [DataMember(Name="distanceOnEnded", EmitDefaultValue=false)]
        public double? DistanceOnEnded { get; set; }

        [DataMember(Name="distanceOnStarted", EmitDefaultValue=false)]
        public double? DistanceOnStarted { get; set; }

        [DataMember(Name="endTime", EmitDefaultValue=false)]
        public string EndTime { get; set; }

        [DataMember(Name="facebookUid", EmitDefaultValue=false)]
        public string FacebookUid { get; set; }

        [DataMember(Name="fieldArea", EmitDefaultValue=false)]
        public double? FieldArea { get; set; }

        [DataMember(Name="fieldItemKey", EmitDefaultValue=false)]
        public string FieldItemKey { get; set; }

        [DataMember(Name="fieldName", EmitDefaultValue=false)]
        public string FieldName { get; set; }

        [DataMember(Name="forDemo", EmitDefaultValue=false)]
        public bool? ForDemo { get; set; }

        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        [DataMember(Name="geoInfoUrl", EmitDefaultValue=false)]
        public GeoInfoUrl GeoInfoUrl { get; set; }

        [DataMember(Name="gnssSource", EmitDefaultValue=false)]
        public string GnssSource { get; set; }

        [DataMember(Name="googleUid", EmitDefaultValue=false)]
        public string GoogleUid { get; set; }

        [DataMember(Name="groupId", EmitDefaultValue=false)]
        public string GroupId { get; set; }

        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        [DataMember(Name="outOfFieldAreaOnEnded", EmitDefaultValue=false)]
        public double? OutOfFieldAreaOnEnded { get; set; }

        [DataMember(Name="outOfFieldAreaOnStarted", EmitDefaultValue=false)]
        public double? OutOfFieldAreaOnStarted { get; set; }

        [DataMember(Name="overlappedAreaOnEnded", EmitDefaultValue=false)]
        public double? OverlappedAreaOnEnded { get; set; }

        [DataMember(Name="overlappedAreaOnStarted", EmitDefaultValue=false)]
        public double? OverlappedAreaOnStarted { get; set; }

        [DataMember(Name="startTime", EmitDefaultValue=false)]
        public string StartTime { get; set; }

        [DataMember(Name="status", EmitDefaultValue=false)]
        public string Status { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }

        [DataMember(Name="workedAreaOnEnded", EmitDefaultValue=false)]
        public double? WorkedAreaOnEnded { get; set; }

        [DataMember(Name="workedAreaOnStarted", EmitDefaultValue=false)]
        public double? WorkedAreaOnStarted { get; set; }

        [DataMember(Name="workWidthOnEnded", EmitDefaultValue=false)]
        public double? WorkWidthOnEnded { get; set; }

        [DataMember(Name="workWidthOnStarted", EmitDefaultValue=false)]
        public double? WorkWidthOnStarted { get; set; }
    }
}
