namespace Aid.GeoInfo {
	using System.Runtime.Serialization;

    /// <summary>
    /// 離散点集合格納クラス
    /// </summary>
    [DataContract]
    public class Points : Shape {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Points() : this(null) {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">点属性数値値情報辞書</param>
        public Points(System.Collections.Generic.Dictionary<string, NumericAttributeInfo> numericAttributeInfo) : base(numericAttributeInfo) {
        }
        #endregion
    }
}
