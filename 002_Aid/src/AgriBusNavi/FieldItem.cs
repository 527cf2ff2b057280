/*
 * A stored field item whose area and perimeter are recalculated from its map shape on each Update.
 * The constructors chain down to GeoInfoItem and fill in any missing session, behaviors or demo
 * flag.
 */
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 圃場
    /// </summary>
    [Table("FieldItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class FieldItem : GeoInfoItem
    {
        /// <summary>
        /// 面積（m2）
        /// </summary>
        public double Area { get; set; }

        /// <summary>
        /// 周囲長（m）
        /// </summary>
        public double Length { get; set; }

        public FieldItem()
        {
        }

        /// <summary>
        /// A new field in a session: marked for insert both locally and in the cloud, and not a
        /// demo.
        /// </summary>
        public FieldItem(GeoInfoModule module, string connectUsername, string sessionId)
            : this(module, connectUsername, sessionId, BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false)
        {
        }

        /// <summary>
        /// Without a session, SessionId stays null.
        /// </summary>
        public FieldItem(GeoInfoModule module, string connectUsername, BehaviorOnSyncEnum behaviorOnSaveToStorage, BehaviorOnSyncEnum behaviorOnSyncConnect, bool forDemo)
            : this(module, connectUsername, null, behaviorOnSaveToStorage, behaviorOnSyncConnect, forDemo)
        {
        }

        /// <summary>
        /// PropsDocumentId is passed as null, so a new field starts without a props document key.
        /// </summary>
        public FieldItem(GeoInfoModule module, string connectUsername, string sessionId, BehaviorOnSyncEnum behaviorOnSaveToStorage, BehaviorOnSyncEnum behaviorOnSyncConnect, bool forDemo)
            : base(module, connectUsername, sessionId, null, behaviorOnSaveToStorage, behaviorOnSyncConnect, forDemo)
        {
        }

        public override void Update()
        {
            base.Update();
            // With no module, or a shape that is not a Polyline, both values stay as they were; a
            // Polyline that is not a Polygon updates only Length.
            if (Module?.Shape is Polyline polyline)
            {
                Length = polyline.LengthXY;
                if (polyline is Polygon polygon)
                    Area = polygon.AreaXY;
            }
        }
    }
}
