/*
 * Adds area-based operations to a closed ring of points. Containment and area both build a
 * VectorizedPolygon from the points relative to the reference point under a caller-given
 * transform, and Contains moves the tested point into that same frame before asking it.
 * SetRefDirectionFromLongestLine scans every edge, including the closing one, and turns the
 * longest into a reference direction, while the text output gains a length and XY area line.
 */
namespace Aid.GeoInfo {
    using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Text;
    using Aid.Geometry;
    using Aid.Utility;

    /// <summary>
    /// ポリゴン格納クラス
    /// </summary>
    [DataContract]
    public class Polygon : Polyline {
        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Polygon() : this(null) {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">点属性数値値情報辞書</param>
        public Polygon(Dictionary<string, NumericAttributeInfo> numericAttributeInfo) : base(numericAttributeInfo) {
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// 指定した座標を含むか確認
        /// </summary>
        /// <param name="utmPoint">UTM座標</param>
        /// <returns>指定した座標を含む場合はtrue、含まない場合はfalse</returns>
        public virtual bool Contains(UtmPoint utmPoint) {
            return Contains(utmPoint, Matrix3.Identity);
        }

        /// <summary>
        /// 指定した座標を含むか確認
        /// </summary>
        /// <param name="utmPoint">UTM座標</param>
        /// <param name="transformingMatrix">3次元空間変換行列</param>
        /// <returns>指定した座標を含む場合はtrue、含まない場合はfalse</returns>
        public virtual bool Contains(UtmPoint utmPoint, Matrix3 transformingMatrix) {
            // An empty polygon contains nothing.
            if (Count == 0) {
                return false;
            }

            UtmPoint utmPointOnPolygon = RefPoint.UtmPoint;

            // ベクトル化したポリゴン
            VectorizedPolygon vp = new VectorizedPolygon(this, RefPoint.UtmPoint, transformingMatrix);

            // 座標差ベクトル
            Vector3 vec = transformingMatrix * (utmPoint - utmPointOnPolygon);

            // The tested point is made relative to the same reference point and put through the
            // same transform as the vertices, so both are compared in one frame.
            return vp.Contains(vec);
        }

        /// <summary>
        /// 投影面積（XY平面）を取得
        /// </summary>
        /// <returns>投影面積（XY平面）</returns>
        public double AreaXY {
            get {
                return GetAreaXY();
            }
        }

        public double GetAreaXY() {
            // Passes Matrix3.ProjectionXY as the transform, so the area is measured on the points
            // after that transform.
            return GetArea(Matrix3.ProjectionXY);
        }

        /// <summary>
        /// 面積を取得
        /// </summary>
        /// <param name="transformingMatrix">3次元空間行列</param>
        /// <returns>面積</returns>
        public virtual double GetArea(Matrix3 transformingMatrix) {
            double area = 0.0;

            // An empty polygon has area 0.
            if (Count == 0) {
                return area;
            }

            VectorizedPolygon vp = new VectorizedPolygon(this, RefPoint.UtmPoint, transformingMatrix);

            return vp.Area;
        }

        /// <summary>
        /// 指定した参照方位をポリゴン内最長距離の方位に設定
        /// </summary>
        public void SetRefDirectionFromLongestLine() {
            // 点がない場合、点が1個しかない場合は何もしない
            if (Count < 2) {
                return;
            }

            // インデックス0から連続させる場合
            int ind = 0;
            GeoPoint maxPoint = null;
            Vector3 maxLengthVector = Vector3.Zero;
            lock (GeoPointRemovingSyncRoot) {
                do {
                    GeoPoint gp1 = this[ind];
                    // (ind + 1) % Count wraps the last index back to 0, so the closing edge from
                    // the last point to the first is compared too.
                    GeoPoint gp2 = this[(ind + 1) % Count];
                    Vector3 edge = gp2.UtmPoint - gp1.UtmPoint;
                    // The strict comparison keeps the first of several equally long edges.
                    if (edge.L > maxLengthVector.L) {
                        Vector3 dist1 = gp1.UtmPoint - RefPoint.UtmPoint;   // 参照点から点1までのベクトル
                        maxPoint = gp2;
                        maxLengthVector = edge;
                        Vector3 dist2 = maxPoint.UtmPoint - RefPoint.UtmPoint;  // 参照点から点2までのベクトル
                        // The edge is flipped when its start lies farther from the reference point
                        // than its end, so the chosen vector ends at the farther of its two
                        // points, or at the second point on a tie.
                        if (dist1.L > dist2.L) {
                            maxLengthVector *= -1.0;          // 反転
                        }
                    }

                    ind++;
                } while (ind < Count);
            }

            // A zero-length result, as when all points coincide, leaves RefDirection unchanged.
            if (maxLengthVector.L > 0.0) {
                var refDir = Math.Atan2(maxLengthVector.Y, maxLengthVector.X) * Calc.RadianToDegree;     // 標準座標系方位角
                // Atan2 gives degrees counterclockwise from the X axis; subtracting 90 and
                // wrapping into 0 to 360 gives 0 for a vector along +Y and 270 for one along +X,
                // since C# % keeps the sign of -90 and the next line adds 360.
                refDir = (refDir - 90.0) % 360.0;
                refDir = (refDir < 0) ? (refDir + 360.0) : refDir;
                RefDirection = refDir;
            }
        }
        #endregion

        #region オーバーライド
        /// <summary>
        /// 追加情報文字列を追加
        /// </summary>
        /// <param name="header">ヘッダー文字列</param>
        /// <param name="strb">文字列ビルダー</param>
        protected override void AppendAddtionalInfo(string header, StringBuilder strb) {
            strb.Append(header + "\tAdditionalInfo\r\n");
            strb.Append(header + "\t\tLength\tArea\r\n");
            strb.Append(header + "\t\t" + GetLengthXY().ToString() + "\t" + GetAreaXY().ToString() + Shape.CrlfString);
        }
        #endregion
    }
}
