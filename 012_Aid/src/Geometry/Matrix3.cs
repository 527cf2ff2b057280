/*
 * A 3×3 double matrix, stored as nine settable properties in row-major order, with factories for
 * the identity, an XY projection and right-handed rotations about each axis. It also gives the
 * determinant, the inverse, and products with a matrix, a scalar and a column vector. Each
 * operation builds and returns a new matrix and leaves its operands unchanged. Matrix4 uses this
 * type as its rotation part.
 */
using System;

namespace Aid.Geometry
{
    /// <summary>
    /// Aid 3次正方行列構造体
    /// 要素は行・列の順に M11 ... M33 と呼び、ベクトルには左から掛けます。
    /// </summary>
    public struct Matrix3
    {
        /// <summary>
        /// Constructor : 行ごとの要素の指定による初期化
        /// </summary>
        public Matrix3(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33)
        {
            // The arguments are taken row by row, so new Matrix3(1, 2, 3, 4, 5, 6, 7, 8, 9) has 1,
            // 2, 3 as its first row and 1, 4, 7 as its first column.
            M11 = m11; M12 = m12; M13 = m13;
            M21 = m21; M22 = m22; M23 = m23;
            M31 = m31; M32 = m32; M33 = m33;
        }

        /// <summary>
        /// Property : 要素
        /// </summary>
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M13 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double M23 { get; set; }
        public double M31 { get; set; }
        public double M32 { get; set; }
        public double M33 { get; set; }

        /// <summary>
        /// Property : 単位行列
        /// </summary>
        public static Matrix3 Identity
        {
            get
            {
                return new Matrix3(1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0);
            }
        }

        /// <summary>
        /// Property : XY平面への投影行列（Z部を0にする）
        /// </summary>
        public static Matrix3 ProjectionXY
        {
            get
            {
                // With M33 set to 0, (x, y, z) maps to (x, y, 0). The determinant is 0, so this
                // matrix has no usable Inverse.
                return new Matrix3(1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Method : X軸周りの回転行列（右手系、ラジアン）
        /// </summary>
        public static Matrix3 RotateAroundAxisX(double radian)
        {
            double c = Math.Cos(radian), s = Math.Sin(radian);
            // For radian = π/2, c = 0 and s = 1, so (0, 1, 0) maps to (0, 0, 1), turning Y toward
            // Z.
            return new Matrix3(1.0, 0.0, 0.0, 0.0, c, -s, 0.0, s, c);
        }

        /// <summary>
        /// Method : Y軸周りの回転行列（右手系、ラジアン）
        /// </summary>
        public static Matrix3 RotateAroundAxisY(double radian)
        {
            double c = Math.Cos(radian), s = Math.Sin(radian);
            // The minus sign sits in the third row, unlike the X and Z rotations. For π/2 this
            // maps (0, 0, 1) to (1, 0, 0), turning Z toward X as a right-handed system requires.
            return new Matrix3(c, 0.0, s, 0.0, 1.0, 0.0, -s, 0.0, c);
        }

        /// <summary>
        /// Method : Z軸周りの回転行列（右手系、ラジアン）
        /// 正の角度はXからYへ、反時計回りに回します。
        /// </summary>
        public static Matrix3 RotateAroundAxisZ(double radian)
        {
            double c = Math.Cos(radian), s = Math.Sin(radian);
            // For π/2, (1, 0, 0) maps to (c, s, 0) = (0, 1, 0).
            return new Matrix3(c, -s, 0.0, s, c, 0.0, 0.0, 0.0, 1.0);
        }

        /// <summary>
        /// Property : 行列式
        /// </summary>
        public double Determinant
        {
            get
            {
                // Cofactor expansion along the first row. Identity gives 1, and ProjectionXY gives
                // 0.
                return M11 * (M22 * M33 - M23 * M32) - M12 * (M21 * M33 - M23 * M31) + M13 * (M21 * M32 - M22 * M31);
            }
        }

        /// <summary>
        /// Property : 逆行列（余因子行列を行列式で割る。行列式が0の行列には無いので、先に Determinant を確かめる）
        /// </summary>
        public Matrix3 Inverse
        {
            get
            {
                // There is no check for zero. A zero d makes every double division return
                // ±Infinity or NaN rather than throw.
                double d = Determinant;
                // Each element is a cofactor taken from the transposed position (the adjugate)
                // divided by d. For RotateAroundAxisZ(θ), d is 1, and the result is its transpose,
                // which equals RotateAroundAxisZ(−θ).
                return new Matrix3(
                    (M22 * M33 - M23 * M32) / d, (M13 * M32 - M12 * M33) / d, (M12 * M23 - M13 * M22) / d,
                    (M23 * M31 - M21 * M33) / d, (M11 * M33 - M13 * M31) / d, (M13 * M21 - M11 * M23) / d,
                    (M21 * M32 - M22 * M31) / d, (M12 * M31 - M11 * M32) / d, (M11 * M22 - M12 * M21) / d);
            }
        }

        /// <summary>
        /// Operator : 行列の積
        /// </summary>
        public static Matrix3 operator *(Matrix3 a, Matrix3 b)
        {
            // Element (i, j) is row i of a dotted with column j of b. Because of this, (a * b) * v
            // equals a * (b * v), so b acts first.
            return new Matrix3(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32, a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32, a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32, a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33);
        }

        /// <summary>
        /// Operator : スカラーと行列の積
        /// </summary>
        public static Matrix3 operator *(double s, Matrix3 m)
        {
            // Only the scalar-on-the-left form is defined here, so 2.0 * m compiles but m * 2.0
            // does not.
            return new Matrix3(
                s * m.M11, s * m.M12, s * m.M13,
                s * m.M21, s * m.M22, s * m.M23,
                s * m.M31, s * m.M32, s * m.M33);
        }

        /// <summary>
        /// Operator : 行列とベクトルの積
        /// </summary>
        public static Vector3 operator *(Matrix3 m, Vector3 v)
        {
            // Each result component is one row of m dotted with (X, Y, Z), which treats v as a
            // column vector.
            return new Vector3(
                m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Z,
                m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Z,
                m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Z);
        }
    }
}
