/*
 * Estimates a numeric attribute at a UTM point. When the shape is GridPoints, it interpolates
 * bilinearly over the four surrounding grid nodes. For any other shape, it falls back to the
 * nearest-neighbour result of the base class.
 */
using System;
using System.Runtime.Serialization;

using Aid.Geometry;

namespace Aid.GeoInfo
{
    [DataContract]
    public class BilinearInterpolator : NearestNeighborInterpolator
    {
        public override Double Interpolate(Shape shape, UtmPoint point, NumericAttributeInfo numericAttributeInfo)
        {
            if (shape == null) { throw new ArgumentNullException("shape"); }
            if (numericAttributeInfo == null) { throw new ArgumentNullException("numericAttributeInfo"); }

            var returnValue = default(Double);

            shape.GetType();
            var gp = shape as GridPoints;
            if (gp == null)
            {
                returnValue = base.Interpolate(shape, point, numericAttributeInfo);
            }
            else // 格子点の場合
            {
                // Example: a grid index of (2.75, 1.5) becomes (2.25, 1.0), so the point lies a
                // quarter of the way from column 2 toward column 3 on row 1.
                var gridIndex = gp.GetGridIndex(point) - new Vector3(0.5, 0.5, 0.0); // 格子点の中心を原点(0,0)に

                var c1 = (Int32)Math.Floor(gridIndex.X);
                var r1 = (Int32)Math.Floor(gridIndex.Y);
                var c2 = c1 + 1;
                var r2 = r1 + 1;

                // Indices are clamped into the grid, so past an edge both columns (or rows)
                // collapse onto the same node. The paired corner values are then equal, and the
                // result stays flat there instead of reading outside the grid.
                c1 = Math.Max(c1, 0);
                c1 = Math.Min(c1, gp.ColumnSize - 1);
                c2 = Math.Max(c2, 0);
                c2 = Math.Min(c2, gp.ColumnSize - 1);
                r1 = Math.Max(r1, 0);
                r1 = Math.Min(r1, gp.RowSize - 1);
                r2 = Math.Max(r2, 0);
                r2 = Math.Min(r2, gp.RowSize - 1);

                // g11 ------ g21
                //  |          |
                //  |          |
                // g12 ------ g22

                var g11 = gp[c1, r1];
                var g12 = gp[c1, r2];
                var g21 = gp[c2, r1];
                var g22 = gp[c2, r2];
                var z11 = shape.GetNumericAttributeValue(g11, numericAttributeInfo);
                var z12 = shape.GetNumericAttributeValue(g12, numericAttributeInfo);
                var z21 = shape.GetNumericAttributeValue(g21, numericAttributeInfo);
                var z22 = shape.GetNumericAttributeValue(g22, numericAttributeInfo);

                // The fractional parts weight the corners; with tx = 0.25 and ty = 0 the top edge
                // gives z11 + 0.25 * (z21 - z11), and that becomes the result.
                var tx = gridIndex.X % 1.0;
                var ty = gridIndex.Y % 1.0;

                var zt = z11 + (z21 - z11) * tx;
                var zb = z12 + (z22 - z12) * tx;

                returnValue = zt + (zb - zt) * ty;
            }

            return returnValue;
        }
    }
}
