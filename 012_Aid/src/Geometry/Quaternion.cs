using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Aid.Geometry
{
    /// <summary>
    /// Aid 四元数構造体
    /// </summary>
    [DataContract]
    public struct Quaternion
    {
        /// <summary>
        /// Inner Value : W部
        /// </summary>
        [DataMember]
        double _W;

        /// <summary>
        /// Inner Value : V部
        /// </summary>
        [DataMember]
        Vector3 _V;

        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="v">V部を指定する3次ベクトル</param>
        public Quaternion(Vector3 v)
            : this(0.0, v)
        {
        }

        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="w">W部の値</param>
        /// <param name="v">V部を指定する3次ベクトル</param>
        public Quaternion(double w, Vector3 v)
        {
            // Field order is W then V, so ToString and the four-argument constructor list
            // components as W, X, Y, Z; keep that order when parsing text produced here.
            this._W = w;
            this._V = v;
        }

        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="w">W部の値</param>
        /// <param name="x">X部の値</param>
        /// <param name="y">Y部の値</param>
        /// <param name="z">Z部の値</param>
        public Quaternion(double w, double x, double y, double z)
        {
            this._W = w;
            this._V = new Vector3(x, y, z);
        }

        /// <summary>
        /// Property : ゼロ四元数（全ての要素が0の四元数）
        /// </summary>
        public static Quaternion Zero
        {
            get
            {
                return new Quaternion(0.0, 0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Property : 単位四元数（W部が1、他の要素が0の四元数）
        /// </summary>
        public static Quaternion Identity
        {
            get
            {
                return new Quaternion(1.0, 0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Convert : 指定したベクトルで、指定した角度の回転を表す四元数を取得する。
        /// </summary>
        /// <param name="v">回転軸を表す3次元ベクトル</param>
        /// <param name="radian">回転角度</param>
        /// <returns>回転四元数</returns>
        public static Quaternion RotationalQuaternion(Vector3 v, double radian)
        {
            // A zero axis has no direction to rotate about, so it is rejected rather than silently
            // normalized to the zero vector, which would give the quaternion (cos, 0, 0, 0).
            if (v.L == 0.0)
            {
                throw new ArgumentException("Zero vector shall not be the parameter.", "v");
            }
            // Rotation quaternions use the half angle: rotating 180 degrees (pi) about Z gives W =
            // cos(pi/2) = 0 and V = (0, 0, 1).
            radian *= 0.5;
            var s = Math.Sin(radian);
            return new Quaternion(Math.Cos(radian), s * v.Normalize());
        }

        /// <summary>
        /// Propety : W部
        /// </summary>
        public double W
        {
            get
            {
                return this._W;
            }
            set
            {
                this._W = value;
            }
        }

        /// <summary>
        /// Propety : V部
        /// </summary>
        public Vector3 V
        {
            get
            {
                return this._V;
            }
            set
            {
                this._V = value;
            }
        }

        /// <summary>
        /// Propety : X部
        /// </summary>
        public double X
        {
            get
            {
                return this._V.X;
            }
            set
            {
                // This works only because _V is a field; assigning through the V property would
                // change a copy of the struct instead.
                this._V.X = value;
            }
        }

        /// <summary>
        /// Propety : Y部
        /// </summary>
        public double Y
        {
            get
            {
                return this._V.Y;
            }
            set
            {
                this._V.Y = value;
            }
        }

        /// <summary>
        /// Propety : Z部
        /// </summary>
        public double Z
        {
            get
            {
                return this._V.Z;
            }
            set
            {
                this._V.Z = value;
            }
        }

        /// <summary>
        /// Propety : 共役四元数
        /// </summary>
        public Quaternion Conjugate
        {
            get
            {
                // For a unit quaternion the conjugate is also the inverse rotation.
                return new Quaternion(this._W, -1.0 * this._V);
            }
        }

        /// <summary>
        /// Propety : 絶対値の二乗
        /// </summary>
        public double Abs
        {
            get
            {
                // This is the squared norm with no square root, so it equals 1 for a unit
                // quaternion and Reciprocal can divide by it directly.
                return (this.W * this.W + this.X * this.X + this.Y * this.Y + this.Z * this.Z);
            }
        }

        /// <summary>
        /// Propety : 逆数
        /// </summary>
        public Quaternion Reciprocal
        {
            get
            {
                // Dividing by the squared norm inverts any nonzero quaternion; for Zero every
                // component becomes NaN, because 0/0 is NaN for double, and no exception is
                // thrown.
                return this.Conjugate / this.Abs;
            }
        }

        /// <summary>
        /// Method : 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}", this.W, this.X, this.Y, this.Z);
        }

        /// <summary>
        /// Method : 比較（Object）
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>真：同一値である</returns>
        public override bool Equals(object obj)
        {
            if (obj is Quaternion)
            {
                var q = (Quaternion)obj;
                // Equality is exact double comparison, so values that differ only by rounding are
                // unequal, and NaN components are never equal even to themselves.
                return this == q;
            }
            return false;
        }

        /// <summary>
        /// Method : ハッシュコードの取得
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            return (this._V.GetHashCode() ^ this._W.GetHashCode());
        }

        /// <summary>
        /// Method : 足し算
        /// </summary>
        /// <param name="q1">値１</param>
        /// <param name="q2">値２</param>
        /// <returns>合計値</returns>
        public static Quaternion Add(Quaternion q1, Quaternion q2)
        {
            return new Quaternion(q1._W + q2._W, q1._V + q2._V);
        }

        /// <summary>
        /// Method : 引き算
        /// </summary>
        /// <param name="q1">値１</param>
        /// <param name="q2">値２</param>
        /// <returns>差分値</returns>
        public static Quaternion Subtract(Quaternion q1, Quaternion q2)
        {
            return new Quaternion(q1._W - q2._W, q1._V - q2._V);
        }

        /// <summary>
        /// Method : 掛け算
        /// </summary>
        /// <param name="q">四元数</param>
        /// <param name="a">乗数</param>
        /// <returns>積</returns>
        public static Quaternion Multiply(Quaternion q, double a)
        {
            return new Quaternion(q._W * a, q._V * a);
        }

        /// <summary>
        /// Method : 掛け算
        /// </summary>
        /// <param name="q1">被乗数</param>
        /// <param name="q2">乗数</param>
        /// <returns>積</returns>
        public static Quaternion Multiply(Quaternion q1, Quaternion q2)
        {
            // This is the Hamilton product and is not commutative: q1 * q2 differs from q2 * q1
            // whenever the cross product of the vector parts is nonzero.
            return new Quaternion(
                q1._W * q2._W - Vector3.InnerProduct(q1._V, q2._V),
                q1._W * q2._V + q2._W * q1._V + Vector3.OuterProduct(q1._V, q2._V)
                );
        }

        /// <summary>
        /// Method : 割り算
        /// </summary>
        /// <param name="q">被除数</param>
        /// <param name="a">除数</param>
        /// <returns>商</returns>
        public static Quaternion Divide(Quaternion q, double a)
        {
            return new Quaternion(q._W / a, q._V / a);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator ==(Quaternion q1, Quaternion q2)
        {
            return (q1._V == q2._V && q1._W == q2._W);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator !=(Quaternion q1, Quaternion q2)
        {
            return (q1._V != q2._V || q1._W != q2._W);
        }

        /// <summary>
        /// Operator : キャスト（明示的）
        /// </summary>
        public static explicit operator Quaternion(Vector3 v)
        {
            // A pure quaternion with W = 0 is the form a point takes when it is rotated as q * p *
            // q.Conjugate.
            return new Quaternion(0.0, v);
        }

        /// <summary>
        /// Operator : 足し算演算子
        /// </summary>
        public static Quaternion operator +(Quaternion q1, Quaternion q2)
        {
            return Add(q1, q2);
        }

        /// <summary>
        /// Operator : 引き算演算子
        /// </summary>
        public static Quaternion operator -(Quaternion q1, Quaternion q2)
        {
            return Subtract(q1, q2);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Quaternion operator *(Quaternion q, double a)
        {
            return Multiply(q, a);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Quaternion operator *(double a, Quaternion q)
        {
            return Multiply(q, a);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            return Multiply(q1, q2);
        }

        /// <summary>
        /// Operator : 割り算演算子
        /// </summary>
        public static Quaternion operator /(Quaternion q, double a)
        {
            return Divide(q, a);
        }
    }
}
