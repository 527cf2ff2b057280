using Aid.Utility;

namespace Aid.Geometry
{
    /// <summary>
    /// Aid 姿勢構造体
    /// X部はピッチ（X軸周り）、Y部はロール（Y軸周り）、Z部はヨー（Z軸周り）の角度で、単位は度です。
    /// </summary>
    public struct Attitude
    {
        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="x">ピッチ、度</param>
        /// <param name="y">ロール、度</param>
        /// <param name="z">ヨー、度</param>
        public Attitude(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Property : ゼロ姿勢
        /// </summary>
        public static Attitude Zero
        {
            get
            {
                return new Attitude(0.0, 0.0, 0.0);
            }
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Property : 回転行列 Rz(Z) * Ry(Y) * Rx(X)
        /// X軸、Y軸、Z軸の順に回した姿勢を表します。
        /// </summary>
        public Matrix3 MatrixZyx
        {
            get
            {
                return Matrix3.RotateAroundAxisZ(Z * Calc.DegreeToRadian) * Matrix3.RotateAroundAxisY(Y * Calc.DegreeToRadian) * Matrix3.RotateAroundAxisX(X * Calc.DegreeToRadian);
            }
        }

        /// <summary>
        /// Operator : 足し算演算子
        /// </summary>
        public static Attitude operator +(Attitude a1, Attitude a2)
        {
            return new Attitude(a1.X + a2.X, a1.Y + a2.Y, a1.Z + a2.Z);
        }

        /// <summary>
        /// Operator : 引き算演算子
        /// </summary>
        public static Attitude operator -(Attitude a1, Attitude a2)
        {
            return new Attitude(a1.X - a2.X, a1.Y - a2.Y, a1.Z - a2.Z);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Attitude operator *(double a, Attitude v)
        {
            return new Attitude(a * v.X, a * v.Y, a * v.Z);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Attitude operator *(Attitude v, double a)
        {
            return new Attitude(a * v.X, a * v.Y, a * v.Z);
        }

        /// <summary>
        /// Operator : 割り算演算子
        /// </summary>
        public static Attitude operator /(Attitude v, double a)
        {
            return new Attitude(v.X / a, v.Y / a, v.Z / a);
        }
    }
}
