/*
 * Stores one work session as a map item together with its totals. Each total is saved twice, as
 * the implement's running value at the start and at the end, and the Distance and area properties
 * return the difference. The section widths and implement offset are Ignore properties, each
 * backed by a JSON text column that the SQLite table stores. SetModified also moves EndTime
 * forward, so the session's end follows its last change.
 */
using System;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Geometry;
using Newtonsoft.Json;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 作業記録（軌跡の地図情報と作業の集計値）
    /// The totals are kept as the implement's running totals at the start and at the end; the
    /// record's own values are their differences.
    /// </summary>
    [Table("TaskRecords"), FetchOrder("ORDER BY StartTime")]
    public class TaskRecordItem : GeoInfoItem
    {
        /// <summary>
        /// 区画の幅を持てる数
        /// </summary>
        public const int MaxNumOfSections = 64;

        public bool Complete { get; set; }
        public string Description { get; set; }
        public string DeviceId { get; set; }
        public string FacebookUid { get; set; }
        public string GoogleUid { get; set; }
        public string GroupId { get; set; }
        public string Status { get; set; }
        public GnssSourceEnum? GnssSource { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public string FieldItemKey { get; set; }
        public string FieldItemPropsPath { get; set; }
        public string FieldName { get; set; }
        public double FieldArea { get; set; }

        /// <summary>
        /// 途中再開などで合わせる作業グループの最初のプロパティドキュメントのキー
        /// </summary>
        public string RootTaskItemPropsIdToBeMerged { get; set; }

        /// <summary>
        /// These are running totals, not session values. WorkWidth and OutOfFieldArea have no
        /// difference property here.
        /// </summary>
        public double DistanceOnStarted { get; set; }
        public double DistanceOnEnded { get; set; }
        public double WorkWidthOnStarted { get; set; }
        public double WorkWidthOnEnded { get; set; }
        public double WorkedAreaOnStarted { get; set; }
        public double WorkedAreaOnEnded { get; set; }
        public double OverlappedAreaOnStarted { get; set; }
        public double OverlappedAreaOnEnded { get; set; }
        public double OutOfFieldAreaOnStarted { get; set; }
        public double OutOfFieldAreaOnEnded { get; set; }

        /// <summary>
        /// For example, a start of 120.5 and an end of 180.0 give a distance of 59.5.
        /// </summary>
        public double Distance
        {
            get { return DistanceOnEnded - DistanceOnStarted; }
        }

        public double WorkedArea
        {
            get { return WorkedAreaOnEnded - WorkedAreaOnStarted; }
        }

        public double OverlappedArea
        {
            get { return OverlappedAreaOnEnded - OverlappedAreaOnStarted; }
        }

        public bool UseSectionControl { get; set; }
        public int NumOfSections { get; set; }

        /// <summary>
        /// 区画ごとの幅（m）
        /// </summary>
        [Ignore]
        public double[] SectionWidthList { get; set; } = new double[MaxNumOfSections];

        /// <summary>
        /// The stored column for the widths: the getter serializes the whole array, and null or
        /// empty text restores 64 zeros.
        /// </summary>
        public string SectionWidthListJson
        {
            get { return JsonConvert.SerializeObject(SectionWidthList); }
            set { SectionWidthList = string.IsNullOrEmpty(value) ? new double[MaxNumOfSections] : JsonConvert.DeserializeObject<double[]>(value); }
        }

        /// <summary>
        /// 作業機のオフセット
        /// </summary>
        [Ignore]
        public Vector3 ImplmentOffset { get; set; }

        /// <summary>
        /// The stored column for the offset, as a three-number JSON array in X, Y, Z order.
        /// </summary>
        public string ImplmentOffsetJson
        {
            get { return JsonConvert.SerializeObject(new[] { ImplmentOffset.X, ImplmentOffset.Y, ImplmentOffset.Z }); }
            set
            {
                // Null or empty text gives zeros, so the offset becomes the origin.
                var xyz = string.IsNullOrEmpty(value) ? new double[3] : JsonConvert.DeserializeObject<double[]>(value);
                // Reads the first three numbers, so an array shorter than three throws here.
                ImplmentOffset = new Vector3(xyz[0], xyz[1], xyz[2]);
            }
        }

        /// <summary>
        /// Gives the SQLite library a way to create records when it reads rows.
        /// </summary>
        public TaskRecordItem()
        {
        }

        /// <summary>
        /// Chains with null session and props ids, no sync behavior (None) and not demo.
        /// </summary>
        public TaskRecordItem(GeoInfoModule module, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage)
            : this(module, connectUsername, null, null, behaviorOnSaveToStorage, BehaviorOnSyncEnum.None, false)
        {
        }

        public TaskRecordItem(GeoInfoModule module, string connectUsername, string sessionId, string propsDocumentId,
            BehaviorOnSyncEnum behaviorOnSaveToStorage, BehaviorOnSyncEnum behaviorOnSyncConnect, bool forDemo)
            : base(module, connectUsername, sessionId, propsDocumentId, behaviorOnSaveToStorage, behaviorOnSyncConnect, forDemo)
        {
            // Starts the record with zero length in time, using CreatedDateTime as it stands after
            // the base constructor.
            StartTime = EndTime = CreatedDateTime;
        }

        /// <summary>
        /// 変更を設定し、終了時刻を更新する
        /// </summary>
        public override void SetModified()
        {
            base.SetModified();
            // Read after base.SetModified, so EndTime takes the value that call leaves in
            // LastModifiedDateTime.
            EndTime = LastModifiedDateTime;
        }
    }
}
