namespace Aid.Geometry
{
    /// <summary>
    /// Aid 4次正方行列構造体（同次座標による回転と移動）
    /// 回転部 R と移動部 T からなり、点 v を R * v + T に写します。
    /// </summary>
    public struct Matrix4
    {
        /// <summary>
        /// Constructor : 回転部と移動部の指定による初期化
        /// </summary>
        /// <param name="rotation">回転部（3次正方行列）</param>
        /// <param name="translation">移動部</param>
        public Matrix4(Matrix3 rotation, Vector3 translation)
        {
            Rotation = rotation;
            Translation = translation;
        }

        /// <summary>
        /// Property : 回転部
        /// </summary>
        public Matrix3 Rotation { get; }

        /// <summary>
        /// Property : 移動部
        /// </summary>
        public Vector3 Translation { get; }

        /// <summary>
        /// Operator : 行列の積（右の行列を先に作用させる）
        /// </summary>
        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            return new Matrix4(a.Rotation * b.Rotation, a.Rotation * b.Translation + a.Translation);
        }

        /// <summary>
        /// Operator : 点（W = 1）への作用
        /// </summary>
        public static Vector3 operator *(Matrix4 m, Vector3 v)
        {
            return m.Rotation * v + m.Translation;
        }
    }
}
