/*
 * Builds an orientation matrix from an accelerometer vector used as the z axis. It chooses a
 * perpendicular b or _c vector by comparing components and completes the set with
 * Vector3.OuterProduct.
 */
using Aid.Geometry;

namespace Aid.AgriBusNavi
{
    public static class ImuUtilities
    {
        public enum ReferenceAxis { XAxis = 0, YAxis = 1, ZAxis = 2 }

        public static ReferenceAxis GetReferenceAxisFromAccel(Vector3 zaxis)
        {
            if (zaxis.L == 0) throw new System.ArgumentException();
			zaxis = zaxis.Normalize();
			var zx = zaxis.X;
			var zy = zaxis.Y;
			var zz = zaxis.Z;
            // For a unit vector, y² < x² makes ygx < zxx and selects YAxis. For example, (1,0,0)
            // gives YAxis and (0,0,1) gives XAxis.
            var zxx = (zx * zx) + (zz * zz);
            var ygx = (zy * zy) + (zz * zz);
            if (ygx < zxx)
                return ReferenceAxis.YAxis;
            else
                return ReferenceAxis.XAxis;
        }
        /// <summary>
        /// (a,b,c) (d,e,f) (x,y,z)<br></br>
        /// (a,b,c) (x,y,z)<br></br>
        /// (d,e,f) (x,y,z)<br></br>
        /// axz+bxz+cxz=0 dxz+exz+fxz=0<br></br>
        /// </summary>
        /// <returns></returns>
        public static Matrix3 GetMatrixFromAccelZAxis(Vector3 zaxis, ReferenceAxis refAxis)
        {
            if (zaxis.L == 0) throw new System.ArgumentException();
			zaxis = zaxis.Normalize();
			var zx = zaxis.X;
			var zy = zaxis.Y;
			var zz = zaxis.Z;
            var zxx = (zx * zx) + (zz * zz);
            var ygx = (zy * zy) + (zz * zz);
            if (ygx < zxx)
            {
                // Since zxx + ygx = 1 + z², the larger sum is at least 0.5, so the division is
                // safe.
                double _bx = zz / System.Math.Sqrt(zxx);
                double _by = 0;
                double _bz = -zx / System.Math.Sqrt(zxx);
                Vector3 _b = new Vector3(_bx, _by, _bz);
                Vector3 _c = Vector3.OuterProduct(zaxis, _b);
				return new Matrix3(_bx, _c.X, zx, _by, _c.Y, zy, _bz, _c.Z, zz);
            }
            else
            {
                double _cy = 0;
                double _cz = zz / System.Math.Sqrt(ygx);
                double _cx = -zy / System.Math.Sqrt(ygx);
                // (0, z, -y) scaled to unit length; for (0,0,1) this is (0,1,0).
                Vector3 _c = new Vector3(_cy, _cz, _cx);
				Vector3 _b = Vector3.OuterProduct(_c, zaxis);
				return new Matrix3(_b.X, _cy, zx, _b.Y, _cz, zy, _b.Z, _cx, zz);
			}

        }
    }
}
