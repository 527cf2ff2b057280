/*
 * Tracks one moving body: each DoTasks copies the parent's MobileStatus when a parent is set, then
 * UpdateDistance adds the horizontal step since the last fix, skipping zone changes and jumps of
 * 100 m or more. Subclasses call AppendTrackPoint, which records the position into a ring buffer
 * of the latest 10000 points spaced at least 1 m apart, with the current TrackPointAttribute
 * values. Attributes are registered before CreateAndSetNewTrack because the shape is created with
 * that dictionary.
 */
using System;
using System.Collections.Generic;

using Aid.GeoInfo;
using Aid.Navigation;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 自動運転サービス。誘導のモジュールはこの型で受け取ります。
    /// </summary>
    public interface IAgriBusNaviService
    {
    }

    /// <summary>
    /// 作業記録に軌跡点が加わったことを受け取る機能です。
    /// </summary>
    public interface ITrackPointHandler
    {
        void OnAppendTrackPoint(object sender, TrackPointAddedEventArgs e);
    }

    public class TrackPointAddedEventArgs : EventArgs
    {
        public GeoPoint Point { get; private set; }

        public NumericAttributeElement AttributeElements { get; private set; }

        public TrackPointAddedEventArgs(GeoPoint point, NumericAttributeElement attributeElements)
        {
            this.Point = point;
            this.AttributeElements = attributeElements;
        }
    }

    /// <summary>
    /// 移動体（トラクター、作業機、自動運転、作業記録）のモジュールの基本です。
    /// 親のモジュールがあれば、その状態を毎回写して使います。
    /// </summary>
    public class MobileModule
    {
        /// <summary>
        /// 軌跡点を記録する間隔 [m]
        /// </summary>
        public const double TrackPointInterval = 1.0;

        /// <summary>
        /// 一回の更新でこれより大きく動いた場合は測位の飛びとみなし、距離に数えません [m]
        /// </summary>
        public const double MaxMoveDistance = 100.0;

        /// <summary>
        /// When set, its status overwrites this module's at the start of every DoTasks, replacing
        /// values set directly on MobileStatus.
        /// </summary>
        public MobileModule ParentMobileModule { get; set; }

        public MobileStatus MobileStatus { get; } = new MobileStatus();

        /// <summary>
        /// 走行距離 [m]
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// 前回の更新から動いた距離 [m]
        /// </summary>
        protected double MovedDistance { get; private set; }

        /// <summary>
        /// 軌跡の記録先（記録しないときは null）
        /// </summary>
        public GeoInfoModule TrackModule { get; protected set; }

        /// <summary>
        /// 軌跡点に記録する数値属性（名前で引きます）
        /// </summary>
        public Dictionary<string, NumericAttributeInfo> TrackPointAttributeInfo { get; } = new Dictionary<string, NumericAttributeInfo>();

        /// <summary>
        /// 次の軌跡点に記録する数値属性の値
        /// </summary>
        public Dictionary<NumericAttributeInfo, float> TrackPointAttribute { get; } = new Dictionary<NumericAttributeInfo, float>();

        /// <summary>
        /// Position at the last update with a fix; it moves on even after a rejected jump.
        /// </summary>
        private UtmPoint? LastPosition { get; set; }

        /// <summary>
        /// Reset by CreateAndSetNewTrack so a new track's first point is recorded at once.
        /// </summary>
        private UtmPoint? LastTrackPointPosition { get; set; }

        protected void AddTrackPointAttributeInfo(NumericAttributeInfo info)
        {
            // A repeated name replaces the earlier info; the value starts at 0 until a subclass
            // writes it.
            this.TrackPointAttributeInfo[info.Name] = info;
            this.TrackPointAttribute[info] = 0;
        }

        /// <summary>
        /// 軌跡に残す点の数（古い点から捨てます）
        /// </summary>
        public const int TrackPointBufferSize = 10000;

        /// <summary>
        /// 軌跡の形状。直近 TrackPointBufferSize 点のリングバッファです。
        /// </summary>
        protected virtual Shape CreateTrackShape()
        {
            return new RingBufferedPoints(this.TrackPointAttributeInfo, TrackPointBufferSize);
        }

        /// <summary>
        /// 新しい軌跡を作って記録先にします。
        /// </summary>
        public GeoInfoModule CreateAndSetNewTrack()
        {
            this.TrackModule = new GeoInfoModule(this.CreateTrackShape());
            this.LastTrackPointPosition = null;
            return this.TrackModule;
        }

        /// <summary>
        /// 状態を更新します。
        /// </summary>
        /// <param name="elapsedTime">前回の更新からの経過時間 [ms]</param>
        /// <param name="handler">位置・姿勢の推定機能</param>
        public virtual void DoTasks(int elapsedTime, IPositionAndAttitudeHandler handler)
        {
            if (this.ParentMobileModule != null)
            {
                this.MobileStatus.OverwriteWith(this.ParentMobileModule.MobileStatus);
            }
            this.UpdateDistance();
        }

        /// <summary>
        /// 前回の位置から動いた距離を走行距離に加えます。
        /// </summary>
        protected void UpdateDistance()
        {
            this.MovedDistance = 0;
            var position = this.MobileStatus.Position;
            if (!this.MobileStatus.IsActive)
            {
                return;
            }
            // Points in different UTM zones are not subtracted, so the step after a zone change
            // adds no distance.
            if (this.LastPosition.HasValue && this.LastPosition.Value.Zone == position.Zone)
            {
                var diff = position - this.LastPosition.Value;
                diff.Z = 0;
                // From (100, 200) to (103, 204) adds 5 m; a 150 m jump adds nothing, but the next
                // step measures from the new position.
                if (diff.L < MaxMoveDistance)
                {
                    this.MovedDistance = diff.L;
                    this.Distance += diff.L;
                }
            }
            this.LastPosition = position;
        }

        /// <summary>
        /// 前の軌跡点から TrackPointInterval 以上動いていれば、現在位置と属性値を軌跡点として記録します。
        /// </summary>
        /// <returns>記録した軌跡点（記録しなかったときは null）</returns>
        protected GeoPoint AppendTrackPoint()
        {
            var shape = this.TrackModule?.Shape;
            if (shape == null || !this.MobileStatus.IsActive)
            {
                return null;
            }
            var position = this.MobileStatus.Position;
            if (this.LastTrackPointPosition.HasValue && this.LastTrackPointPosition.Value.Zone == position.Zone)
            {
                var diff = position - this.LastTrackPointPosition.Value;
                diff.Z = 0;
                // Closer than TrackPointInterval (1 m) to the last recorded point, so nothing is
                // stored.
                if (diff.L < TrackPointInterval)
                {
                    return null;
                }
            }
            this.LastTrackPointPosition = position;
            var point = shape.CreateNewPoint();
            point.UtmPoint = position;
            shape.Add(point);
            // Values are written after the point is added, taking whatever the subclass last
            // stored.
            foreach (var pair in this.TrackPointAttribute)
            {
                shape.SetNumericAttributeValue(point, pair.Key.Name, pair.Value);
            }
            return point;
        }
    }
}
