using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Aid.Geometry
{
    /// <summary>
    /// 2次ベクトル構造体
    /// </summary>
    [DataContract]
    public struct Vector2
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
        /// Constructor : 初期化
        /// </summary>
        /// <param name="x">X部</param>
        /// <param name="y">Y部</param>
        public Vector2(double x, double y)
        {
            this._X = x;
            this._Y = y;
        }
        
        /// <summary>
        /// Property : ゼロベクトル
        /// </summary>
        public static Vector2 Zero
        {
            get
            {
                return new Vector2(0.0, 0.0);
            }
        }

        /// <summary>
        /// Property : X単位ベクトル
        /// </summary>
        public static Vector2 IdentityX
        {
            get
            {
                return new Vector2(1.0, 0.0);
            }
        }

        /// <summary>
        /// Property : Y単位ベクトル
        /// </summary>
        public static Vector2 IdentityY
        {
            get
            {
                return new Vector2(0.0, 1.0);
            }
        }

        /// <summary>
        /// Method : 文字列からベクトルへの変換
        /// </summary>
        /// <param name="text">変換対象文字列</param>
        /// <returns>変換結果のベクトル</returns>
        public static Vector2 FromString(string text)
        {
            // The text must hold exactly two tab-separated fields, which is the form ToString()
            // writes; any other count throws ArgumentException.
            var terms = text.Split('\t');
            if (terms.Length != 2)
            {
                throw new ArgumentException();
            }
            double x, y;
            try
            {
                // A field that cannot be parsed throws ArgumentException, so "abc\t2" is rejected.
                if (!double.TryParse(terms[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                {
                    throw new ArgumentException();
                }
                if (!double.TryParse(terms[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return new Vector2(x, y);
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
        /// Property : ベクトル長
        /// </summary>
        public double L
        {
            get
            {
                // This is the Euclidean length: (3, 4) gives 5.
                return Math.Sqrt(this._X * this._X + this._Y * this._Y);
            }
        }

        /// <summary>
        /// Method : 正規化
        /// </summary>
        /// <returns></returns>
        public Vector2 Normalize()
        {
            var l = this.L;
            // The zero vector has no direction, so it normalizes to Zero instead of dividing 0/0
            // into NaN.
            if (l == 0)
            {
                return Vector2.Zero;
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
            // The invariant culture always writes '.' as the decimal mark, so the output can be
            // read back by FromString.
            return string.Format(CultureInfo.InvariantCulture, "{0}\t{1}", this._X, this._Y);
        }

        /// <summary>
        /// Method : 文字列化
        /// </summary>
        /// <param name="numericFormat"></param>
        /// <returns></returns>
        public string ToString(string numericFormat)
        {
            // No culture is passed here, so the current culture decides the decimal mark and the
            // result may not round-trip through FromString.
            return string.Format("{0:" + numericFormat + "}\t{1:" + numericFormat + "}", this._X, this._Y);
        }

        /// <summary>
        /// Method : 比較
        /// </summary>
        /// <param name="obj">比較対象オブジェクト</param>
        /// <returns>真：同一値である</returns>
        public override bool Equals(object obj)
        {
            if (obj is Vector2)
            {
                var v = (Vector2)obj;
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
            return (this._X.GetHashCode() ^ this._Y.GetHashCode());
        }

        /// <summary>
        /// Method : 内積
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static double InnerProduct(Vector2 v1, Vector2 v2)
        {
            return (v1._X * v2._X + v1._Y * v2._Y);
        }

        /// <summary>
        /// Method : 外積
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static double OuterProduct(Vector2 v1, Vector2 v2)
        {
            // This returns the scalar Z component of the 3D cross product: (1, 0) x (0, 1) = 1,
            // and the sign gives the turn direction.
            return (v1._X * v2._Y - v1._Y * v2._X);
        }

        /// <summary>
        /// Method : 足し算
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static Vector2 Add(Vector2 v1, Vector2 v2)
        {
            return new Vector2(v1._X + v2._X, v1._Y + v2._Y);
        }

        /// <summary>
        /// Method : 引き算
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static Vector2 Subtract(Vector2 v1, Vector2 v2)
        {
            return new Vector2(v1._X - v2._X, v1._Y - v2._Y);
        }

        /// <summary>
        /// Method : 掛け算
        /// </summary>
        /// <param name="v">ベクトル</param>
        /// <param name="a">スカラー</param>
        /// <returns></returns>
        public static Vector2 Multiply(Vector2 v, double a)
        {
            return new Vector2(v._X * a, v._Y * a);
        }

        /// <summary>
        /// Method : 割り算
        /// </summary>
        /// <param name="v"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public static Vector2 Divide(Vector2 v, double a)
        {
            return new Vector2(v._X / a, v._Y / a);
        }

        /// <summary>
        /// Method : 余り
        /// </summary>
        /// <param name="v">ベクトル</param>
        /// <param name="a">スカラ</param>
        /// <returns></returns>
        public static Vector2 Residue(Vector2 v, double a)
        {
            // C# % keeps the sign of the dividend: (-7, 7) % 3 gives (-1, 1).
            return new Vector2(v._X % a, v._Y % a);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator ==(Vector2 v1, Vector2 v2)
        {
            return (v1._X == v2._X && v1._Y == v2._Y);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator !=(Vector2 v1, Vector2 v2)
        {
            return (v1._X != v2._X || v1._Y != v2._Y);
        }

        /// <summary>
        /// Operator : キャスト（明示的）
        /// </summary>
        public static explicit operator Vector3(Vector2 v)
        {
            // The vector is lifted to homogeneous coordinates with Z = 1, so it behaves as a point
            // in a 2D affine transform.
            return new Vector3(v.X, v.Y, 1.0);
        }

        /// <summary>
        /// Operator : 足し算演算子
        /// </summary>
        public static Vector2 operator +(Vector2 v1, Vector2 v2)
        {
            return Add(v1, v2);
        }

        /// <summary>
        /// Operator : 引き算演算子
        /// </summary>
        public static Vector2 operator -(Vector2 v1, Vector2 v2)
        {
            return Subtract(v1, v2);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Vector2 operator *(Vector2 v, double a)
        {
            return Multiply(v, a);
        }

        /// <summary>
        /// Operator : 掛け算演算子
        /// </summary>
        public static Vector2 operator *(double a, Vector2 v)
        {
            return Multiply(v, a);
        }

        /// <summary>
        /// Operator : 割り算演算子
        /// </summary>
        public static Vector2 operator /(Vector2 v, double a)
        {
            return Divide(v, a);
        }

        /// <summary>
        /// Operator : 余り演算子
        /// </summary>
        public static Vector2 operator %(Vector2 v, double a)
        {
            return Residue(v, a);
        }
    }
}
