/*
 * Stores a guidance reference line as a map item whose endpoints are two indices into its module's
 * Shape points. Direction and start point each carry a separate trim that the Trimmed properties
 * add on. Update recomputes Length by walking the points between the two indices. The Vector3 trim
 * is kept as three plain columns so the SQLite table can store it.
 */
using System;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Aid.Geometry;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 参照線
    /// The line runs along the module's points from RefLineStartIndex to RefLineEndIndex; the
    /// trims shift it without changing the recorded points.
    /// </summary>
    [Table("RefLineItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class RefLineItem : GeoInfoItem
    {
        /// <summary>
        /// 参照線の種類（RefLineItemPropsDocument.RefLineTypeEnumと同じ番号）
        /// </summary>
        public enum RefLineTypeEnum
        {
            Straight = 0,
            Curved,
            Robot,
            Direction
        }

        public RefLineTypeEnum RefLineType { get; set; }

        public string Description { get; set; }
        public string FieldItemKey { get; set; }
        public string FieldItemPropsPath { get; set; }
        public string FieldName { get; set; }

        /// <summary>
        /// 誘導間隔（m）
        /// </summary>
        public float GuidanceInterval { get; set; }
        public float ImplementLeftWorkWidth { get; set; }
        public float ImplementRightWorkWidth { get; set; }

        /// <summary>
        /// 参照線の長さ（m）
        /// </summary>
        public double Length { get; set; }
        public double MinSideOffset { get; set; }
        public double MaxSideOffset { get; set; }

        /// <summary>
        /// 参照線の方位（度）
        /// </summary>
        public float RefDirection { get; set; }
        /// <summary>
        /// Added to RefDirection in TrimmedRefDirection; for example, 90.0 plus a trim of -1.5
        /// gives 88.5 degrees.
        /// </summary>
        public float RefDirectionTrim { get; set; }

        /// <summary>
        /// Both indices are needed for RefLineExists, and either may be the larger one, because
        /// Update walks from the lower index to the higher.
        /// </summary>
        public int? RefLineStartIndex { get; set; }
        public int? RefLineEndIndex { get; set; }

        /// <summary>
        /// The columns behind RefPointTrim; the property rebuilds and splits the vector from these
        /// three values.
        /// </summary>
        public double RefPointTrimX { get; set; }
        public double RefPointTrimY { get; set; }
        public double RefPointTrimZ { get; set; }

        public double SightPointOffsetX { get; set; }
        public double SightPointOffsetY { get; set; }
        public double SightPointOffsetZ { get; set; }

        /// <summary>
        /// Kept out of the table by Ignore, since the X, Y and Z columns already hold its value.
        /// </summary>
        [Ignore]
        public Vector3 RefPointTrim
        {
            get { return new Vector3(RefPointTrimX, RefPointTrimY, RefPointTrimZ); }
            set
            {
                RefPointTrimX = value.X;
                RefPointTrimY = value.Y;
                RefPointTrimZ = value.Z;
            }
        }

        /// <summary>
        /// 始点と終点が設定されているか
        /// </summary>
        public bool RefLineExists
        {
            get { return RefLineStartIndex != null && RefLineEndIndex != null; }
        }

        /// <summary>
        /// 始点（未設定の場合はnull）
        /// </summary>
        public UtmPoint? RefLineStart
        {
            get { return RefLineStartIndex == null ? (UtmPoint?)null : Module.Shape[RefLineStartIndex.Value].UtmPoint; }
        }

        /// <summary>
        /// 終点（未設定の場合はnull）
        /// </summary>
        public UtmPoint? RefLineEnd
        {
            get { return RefLineEndIndex == null ? (UtmPoint?)null : Module.Shape[RefLineEndIndex.Value].UtmPoint; }
        }

        public UtmPoint? TrimmedRefPoint
        {
            // Adding to a nullable start gives null when RefLineStartIndex is unset, so the trim
            // applies only to an existing start.
            get { return RefLineStart + RefPointTrim; }
        }

        public float TrimmedRefDirection
        {
            get { return RefDirection + RefDirectionTrim; }
        }

        /// <summary>
        /// Gives the SQLite library a way to create items when it reads rows.
        /// </summary>
        public RefLineItem()
        {
        }

        /// <summary>
        /// Uses the same base as the full constructor, but with null session and props ids, no sync
        /// behavior (None) and not demo; GuidanceInterval stays 0.
        /// </summary>
        public RefLineItem(GeoInfoModule module, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage)
            : base(module, connectUsername, null, null, behaviorOnSaveToStorage, BehaviorOnSyncEnum.None, false)
        {
        }

        /// <summary>
        /// Chains with null session and props document ids.
        /// </summary>
        public RefLineItem(GeoInfoModule module, string connectUsername, float guidanceInterval, bool forDemo)
            : this(module, connectUsername, null, null, guidanceInterval, forDemo)
        {
        }

        /// <summary>
        /// Both the save and the sync behavior are Insert.
        /// </summary>
        public RefLineItem(GeoInfoModule module, string connectUsername, string sessionId, string propsDocumentId, float guidanceInterval, bool forDemo)
            : base(module, connectUsername, sessionId, propsDocumentId, BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, forDemo)
        {
            GuidanceInterval = guidanceInterval;
        }

        /// <summary>
        /// 始点から終点までの点をたどった長さを更新する
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Returns without a shape or without both endpoints, so Length keeps its last value.
            if (Module?.Shape == null || !RefLineExists)
                return;

            double length = 0.0;
            // Walks each consecutive pair once in index order. Start 5 and end 2 give i = 2, 3, 4,
            // which sums the segments 2–3, 3–4 and 4–5. Equal indices run no step, so Length
            // becomes 0.
            for (int i = Math.Min(RefLineStartIndex.Value, RefLineEndIndex.Value); i < Math.Max(RefLineStartIndex.Value, RefLineEndIndex.Value); i++)
            {
                Vector3 segment = Module.Shape[i + 1].UtmPoint - Module.Shape[i].UtmPoint;
                // Z is set to zero before the length is taken, so only horizontal distance is
                // added.
                length += new Vector3(segment.X, segment.Y, 0.0).L;
            }
            Length = length;
        }
    }
}
