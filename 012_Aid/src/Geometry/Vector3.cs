using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Aid.Geometry
{
    /// <summary>
    /// Aid 3次ベクトル構造体
    /// </summary>
    [DataContract]
    public struct Vector3
    {
        /// <summary>
        /// Inner Value : X部
        /// </summary>
        [DataMember]
        double _X;

        /// <summary>
        /// Inner Value : Y部
        /// </summary>
        [DataMember]
        double _Y;

        /// <summary>
        /// Inner Value : Z部
        /// </summary>
        [DataMember]
        double _Z;

        /// <summary>
        /// Constructor ; 初期化
        /// </summary>
        /// <param name="x">X部</param>
        /// <param name="y">Y部</param>
        /// <param name="z">Z部</param>
        public Vector3(double x, double y, double z = 0.0)
        {
            this._X = x;
            this._Y = y;
            this._Z = z;
        }

        /// <summary>
        /// Property : ゼロベクトル
        /// </summary>
        public static Vector3 Zero
        {
            get
            {
                return new Vector3(0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Property : X単位ベクトル
        /// </summary>
        public static Vector3 IdentityX
        {
            get
            {
                return new Vector3(1.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Property : Y単位ベクトル
        /// </summary>
        public static Vector3 IdentityY
        {
            get
            {
                return new Vector3(0.0, 1.0, 0.0);
            }
        }

        /// <summary>
        /// Property : Z単位ベクトル
        /// </summary>
        public static Vector3 IdentityZ
        {
            get
            {
                return new Vector3(0.0, 0.0, 1.0);
            }
        }

        /// <summary>
        /// Method : 文字列からベクトルへの変換
        /// </summary>
        /// <param name="text">変換対象文字列</param>
        /// <returns>変換結果のベクトル</returns>
        public static Vector3 FromString(string text)
        {
            // The text must hold exactly three tab-separated fields as written by ToString(); any
            // other count throws ArgumentException.
            var terms = text.Split('\t');
            if (terms.Length != 3)
            {
                throw new ArgumentException();
            }
            double x, y, z;
            try
            {
                // A field that cannot be parsed throws ArgumentException, so "abc\t2\t3" is rejected.
                if (!double.TryParse(terms[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(terms[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    || !double.TryParse(terms[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Property : X部の値
        /// </summary>
        public double X
        {
            get
            {
                return this._X;
            }
            set
            {
                this._X = value;
            }
        }

        /// <summary>
        /// Property : Y部の値
        /// </summary>
        public double Y
        {
            get
            {
                return this._Y;
            }
            set
            {
                this._Y = value;
            }
        }

        /// <summary>
        /// Property : Z部の値
        /// </summary>
        public double Z
        {
            get
            {
                return this._Z;
            }
            set
            {
                this._Z = value;
            }
        }

        /// <summary>
        /// Property : ベクトル長
        /// </summary>
        public double L
        {
            get
            {
                // This is the Euclidean length: (1, 2, 2) gives 3.
                return Math.Sqrt(this._X * this._X + this._Y * this._Y + this._Z * this._Z);
            }
        }

        /// <summary>
        /// Method : 正規化
        /// </summary>
        /// <returns></returns>
        public Vector3 Normalize()
        {
            var l = this.L;
            // The zero vector has no direction and returns Zero, which RotationalQuaternion guards
            // against separately.
            if (l == 0)
            {
                return Vector3.Zero;
            }
            else
            {
                return this / l;
            }
        }

        /// <summary>
        /// Method : 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The invariant culture keeps '.' as the decimal mark so that FromString can read the
            // text back.
            return string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}", this._X, this._Y, this._Z);
        }

        /// <summary>
        /// Method : 文字列化
        /// </summary>
        /// <param name="numericFormat"></param>
        /// <returns></returns>
        public string ToString(string numericFormat)
        {
            // This overload uses the current culture, so the output may use ',' as the decimal
            // mark and may not round-trip through FromString.
            return string.Format("{0:" + numericFormat + "}\t{1:" + numericFormat + "}\t{2:" + numericFormat + "}", this._X, this._Y, this._Z);
        }

        /// <summary>
        /// Method : 比較
        /// </summary>
        /// <param name="obj">比較対象オブジェクト</param>
        /// <returns>真：同一値である</returns>
        public override bool Equals(object obj)
        {
            if (obj is Vector3)
            {
                var v = (Vector3)obj;
                return this == v;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Method : ハッシュコードの取得
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            return (this._X.GetHashCode() ^ this._Y.GetHashCode() ^ this._Z.GetHashCode());
        }

        /// <summary>
        /// Method : 内積
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static double InnerProduct(Vector3 v1, Vector3 v2)
        {
            return (v1._X * v2._X + v1._Y * v2._Y + v1._Z * v2._Z);
        }
        
        /// <summary>
        /// Method : 内積
        /// Z部を無視
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static double InnerProductXY(Vector3 v1, Vector3 v2)
        {
            // Z is ignored, so (1, 2, 9) and (3, 4, -5) give 1*3 + 2*4 = 11.
            return (v1._X * v2._X + v1._Y * v2._Y);
        }
        
        /// <summary>
        /// Method : 外積
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static Vector3 OuterProduct(Vector3 v1, Vector3 v2)
        {
            // The result follows the right-hand rule: X cross Y = Z, and swapping the operands
            // negates it.
            return new Vector3(v1._Y * v2._Z - v1._Z * v2._Y, v1._Z * v2._X - v1._X * v2._Z, v1._X * v2._Y - v1._Y * v2._X);
        }
        
        /// <summary>
        /// Method : 外積
        /// Z部を無視
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static Vector3 OuterProductXY(Vector3 v1, Vector3 v2)
        {
            // Only the Z component can be nonzero, and it equals the 2D cross product of the XY
            // parts.
            return new Vector3(0.0, 0.0, v1._X * v2._Y - v1._Y * v2._X);
        }

        /// <summary>
        /// Method : 足し算
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static Vector3 Add(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1._X + v2._X, v1._Y + v2._Y, v1._Z + v2._Z);
        }

        /// <summary>
        /// Method : 引き算
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static Vector3 Subtract(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1._X - v2._X, v1._Y - v2._Y, v1._Z - v2._Z);
        }

        /// <summary>
        /// Method : 掛け算
        /// </summary>
        /// <param name="v">ベクトル</param>
        /// <param name="a">スカラー</param>
        /// <returns></returns>
        public static Vector3 Multiply(Vector3 v, double a)
        {
            return new Vector3(v._X * a, v._Y * a, v._Z * a);
        }

        /// <summary>
        /// Method : 割り算
        /// </summary>
        /// <param name="v"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public static Vector3 Divide(Vector3 v, double a)
        {
            return new Vector3(v._X / a, v._Y / a, v._Z / a);
        }

        /// <summary>
        /// Method : 余り
        /// </summary>
        /// <param name="v">ベクトル</param>
        /// <param name="a">スカラ</param>
        /// <returns></returns>
        public static Vector3 Residue(Vector3 v, double a)
        {
            // C# % keeps the sign of each component: (-5, 5, 7) % 4 gives (-1, 1, 3).
            return new Vector3(v._X % a, v._Y % a, v._Z % a);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator ==(Vector3 v1, Vector3 v2)
        {
            // Components are compared exactly as doubles, with no tolerance.
            return (v1._X == v2._X && v1._Y == v2._Y && v1._Z == v2._Z);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator !=(Vector3 v1, Vector3 v2)
        {
            return (v1._X != v2._X || v1._Y != v2._Y || v1._Z != v2._Z);
        }

        /// <summary>
        /// Operator : キャスト（明示的）
        /// </summary>
        public static explicit operator Vector4(Vector3 v)
        {
            // W = 1 marks the vector as a point, so a translation in a 4x4 transform applies to
            // it.
            return new Vector4(v, 1.0);
        }

        /// <summary>
        /// Operator : 足し算演算子
        /// </summary>
        public static Vector3 operator +(Vector3 v1, Vector3 v2)
        {
            return Add(v1, v2);
        }

        /// <summary>
        /// Operator : 引き算演算子
        /// </summary>
        public static Vector3 operator -(Vector3 v1, Vector3 v2)
        {
            return Subtract(v1, v2);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Vector3 operator *(Vector3 v, double a)
        {
            return Multiply(v, a);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Vector3 operator *(double a, Vector3 v)
        {
            return Multiply(v, a);
        }

        /// <summary>
        /// Operator : 割り算演算子
        /// </summary>
        public static Vector3 operator /(Vector3 v, double a)
        {
            return Divide(v, a);
        }

        /// <summary>
        /// Operator : 余り演算子
        /// </summary>
        public static Vector3 operator %(Vector3 v, double a)
        {
            return Residue(v, a);
        }
    }
}
