/*
 * Extends VectorizedShape with PointInfo, which holds each point's distance from the start
 * measured along the line. The shape-based constructors fill PointInfo through
 * RefreshPointInfoList once the base has built the points. The constructors without points leave
 * it empty. PointInfo reflects the points only as of the last refresh. The polygon test delegates
 * to VectorizedPolygon.Intersects.
 */
using System.Collections.Generic;
using Aid.Geometry;

namespace Aid.GeoInfo
{
    /// <summary>
    /// ベクトル化した折れ線。点ごとの始点からの距離（PointInfo）を持つ。
    /// </summary>
    public class VectorizedPolyline : VectorizedShape
    {
        /// <summary>
        /// 点ごとの情報、RefreshPointInfoList で作り直す
        /// </summary>
        public List<VectorizedPolylinePointInfo> PointInfo { get; private set; } = new List<VectorizedPolylinePointInfo>();

        /// <summary>
        /// 点のない折れ線、参照点は UtmPoint.Zero
        /// </summary>
        public VectorizedPolyline()
            : this(UtmPoint.Zero)
        {
        }

        /// <summary>
        /// 点のない折れ線
        /// </summary>
        public VectorizedPolyline(UtmPoint refUtmPoint)
            : base(null, refUtmPoint, false)
        {
        }

        public VectorizedPolyline(Shape shape, UtmPoint refUtmPoint, Matrix3 transformingMatrix)
            : this(shape, refUtmPoint, transformingMatrix, false)
        {
        }

        public VectorizedPolyline(Shape shape, UtmPoint refUtmPoint, Matrix3 transformingMatrix, bool allowOverlappedPoints)
            : base(shape, refUtmPoint, transformingMatrix, allowOverlappedPoints)
        {
            RefreshPointInfoList();
        }

        /// <summary>
        /// 点ごとの情報を作り直す
        /// </summary>
        public void RefreshPointInfoList()
        {
            // Cumulative distances: point 0 gets 0, and each later point adds the length L of the
            // step from its predecessor. For (0,0), (3,4), (3,10) the distances are 0, 5 and 11.
            var list = new List<VectorizedPolylinePointInfo>(Count);
            double distance = 0.0;
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    distance += (this[i] - this[i - 1]).L;
                }
                list.Add(new VectorizedPolylinePointInfo(distance));
            }
            // The new list is assigned only once it is complete, so readers never see a partly
            // built list.
            PointInfo = list;
        }

        /// <summary>
        /// 多角形の辺と交わるか
        /// </summary>
        public bool Intersects(VectorizedPolygon polygon)
        {
            // A null list makes the polygon return at the first crossing instead of collecting
            // every one.
            return polygon.Intersects(this, null);
        }
    }

    /// <summary>
    /// ベクトル化した折れ線の点の情報
    /// </summary>
    public class VectorizedPolylinePointInfo
    {
        public VectorizedPolylinePointInfo(double distanceFromStartPoint)
        {
            DistanceFromStartPoint = distanceFromStartPoint;
        }

        /// <summary>
        /// 始点から折れ線に沿った距離
        /// </summary>
        public double DistanceFromStartPoint { get; private set; }
    }
}
