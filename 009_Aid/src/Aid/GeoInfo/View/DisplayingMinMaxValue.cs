using System;
using System.Linq;

namespace Aid.GeoInfo.View
{
    /// <summary>
    /// Min,Max の値を表示・計算に使用する際に、どのように値を扱うか設定する
    /// </summary>
    public class DisplayingMinMaxValue
    {
        /// <summary>
        /// 計算 または 表示用の値取得方法
        /// </summary>
        public DisplayingMinMaxValueType ValueType { get; private set; }
        /// <summary>
        /// ValueTypeがFixedの場合、または、ValueTypeがAverageAndFixedの場合のValue
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// 標準コンストラクタ
        /// </summary>
        public DisplayingMinMaxValue()
            : this(DisplayingMinMaxValueType.MinMax, 0f)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="val"></param>
        public DisplayingMinMaxValue(double val)
            : this(DisplayingMinMaxValueType.Fixed, val)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="valueType">表示値取得方法</param>
        public DisplayingMinMaxValue(DisplayingMinMaxValueType valueType)
            : this(valueType, 0f)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="valueType">表示値取得方法</param>
        /// <param name="val">値</param>
        public DisplayingMinMaxValue(DisplayingMinMaxValueType valueType, double val)
        {
            ValueType = valueType;
            // For AverageAndFixed, the value is an offset from the average and is forced to be
            // zero or negative. For example, 3 becomes 0 and -2 stays -2.
            if (ValueType == DisplayingMinMaxValueType.AverageAndFixed)
                Value = System.Math.Min(val, 0); //増減値を表示する場合はマイナス値
            else
                Value = val;
        }
    }
}
