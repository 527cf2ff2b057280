using System;
using System.Runtime.Serialization;

namespace Aid.Geometry
{
    /// <summary>
    /// Aid 4次ベクトル構造体
    /// 通常の3次元ベクトルを拡張し、X, Y, Z要素に加えW要素を含めた4次元結合のベクトルです。
    /// 回転などの座標変換演算を、乗算一行で行えるように設計されています。
    /// </summary>
    [DataContract]
    public struct Vector4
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
        /// Inner Value : W部
        /// </summary>
        [DataMember]
        double _W;

        /// <summary>
        /// Constructor ; 要素の指定による初期化
        /// </summary>
        /// <param name="x">X部</param>
        /// <param name="y">Y部</param>
        /// <param name="z">Z部</param>
        /// <param name="w">W部</param>
        public Vector4(double x, double y, double z, double w)
        {
            // Components are stored as given, with no normalization by W.
            _X = x;
            _Y = y;
            _Z = z;
            _W = w;
        }

        /// <summary>
        /// Constructor ; ベクトルとW要素の指定による初期化
        /// </summary>
        /// <param name="v">ベクトル値</param>
        /// <param name="w">W部</param>
        public Vector4(Vector3 v, double w)
        {
            _X = v.X;
            _Y = v.Y;
            _Z = v.Z;
            _W = w;
        }

        /// <summary>
        /// Constructor ; コピー作成
        /// w要素は1.0である
        /// </summary>
        /// <param name="v">ベクトル値</param>
        public Vector4(Vector3 v)
        {
            _X = v.X;
            _Y = v.Y;
            _Z = v.Z;
            // W defaults to 1, which treats the copied vector as a homogeneous point, the same as
            // the explicit cast from Vector3.
            _W = 1.0;
        }

        /// <summary>
        /// Property : X部
        /// </summary>
        public double X
        {
            get
            {
                return _X;
            }
            set
            {
                _X = value;
            }
        }

        /// <summary>
        /// Property : Y部
        /// </summary>
        public double Y
        {
            get
            {
                return _Y;
            }
            set
            {
                _Y = value;
            }
        }

        /// <summary>
        /// Property : Z部
        /// </summary>
        public double Z
        {
            get
            {
                return _Z;
            }
            set
            {
                _Z = value;
            }
        }

        /// <summary>
        /// Property : W部
        /// </summary>
        public double W
        {
            get
            {
                return _W;
            }
            set
            {
                _W = value;
            }
        }

        /// <summary>
        /// Method : 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}", _X, _Y, _Z, _W);
        }

        /// <summary>
        /// Method : 比較（Object）
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>真：同一値である</returns>
        public override bool Equals(object obj)
        {
            if (obj is Vector4)
            {
                var v = (Vector4)obj;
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
            return (_X.GetHashCode() ^ _Y.GetHashCode() ^ _Z.GetHashCode() ^ _W.GetHashCode());
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator ==(Vector4 v1, Vector4 v2)
        {
            // All four components, including W, must match exactly; (1, 2, 3, 1) and (2, 4, 6, 2)
            // are unequal even though they are the same homogeneous point.
            return (v1._X == v2._X && v1._Y == v2._Y && v1._Z == v2._Z && v1.W == v2.W);
        }

        /// <summary>
        /// Operator : 比較演算子
        /// </summary>
        public static bool operator !=(Vector4 v1, Vector4 v2)
        {
            return (v1._X != v2._X || v1._Y != v2._Y || v1._Z != v2._Z || v1.W != v2.W);
        }

        /// <summary>
        /// Operator : キャスト（明示的）
        /// </summary>
        public static explicit operator Vector3(Vector4 v)
        {
            // W is dropped without dividing X, Y and Z by it, so the result matches the
            // homogeneous point only when W = 1.
            return new Vector3(v._X, v._Y, v._Z);
        }
    }
}
