using System;
using System.Runtime.Serialization;

namespace Aid.Utility
{
    /// <summary>
    /// 分離したパラメータの計測値と目標値、書き換えの有無を管理するクラス
    /// 値の操作を制御値経由に限定し、値の指定範囲の考慮を保証する。
    /// <typeparamref name="T"/> : プリミティブ値型指定
    /// </summary>
    [DataContract]
    public class ControllingValue<T> : IModifiedDistinguishable where T : struct, IComparable<T>
    {
        #region Fields

        /// <summary>
        /// (設定値が書き換えられた事を記録する。)
        /// </summary>
        bool m_IsModified;

        /// <summary>
        /// 目標値の最小値
        /// </summary>
        T m_MinTargetValue;
        /// <summary>
        /// 目標値の最大値
        /// </summary>
        T m_MaxTargetValue;
        
        /// <summary>
        /// 計測された値
        /// </summary>
        T? m_MeasuredValue;
        
        /// <summary>
        /// 目標値
        /// 最小値と最大値の範囲内に限る。
        /// </summary>
        T? m_TargetValue;

        #endregion
        #region Properties

        /// <summary>
        /// Property : 書き換えを示すフラグ
        /// </summary>
        public bool IsModified
        {
            get
            {
                return m_IsModified;
            }
        }

        /// <summary>
        /// Property : 目標値の最小値
        /// </summary>
        public T MinTargetValue
        {
            get
            {
                return m_MinTargetValue;
            }
            set
            {
                if (value.CompareTo(m_MinTargetValue) == 0)
                {
                    // 変化しないため、終了する
                    return;
                }
                // リバート検出
                if (value.CompareTo(m_MaxTargetValue) <= 0)
                {
                    m_MinTargetValue = value;
                }
                else
                {
                    m_MinTargetValue = m_MaxTargetValue;    // value より小さいはず
                    m_MaxTargetValue = value;
                }
                // An unchanged value returns before this line, so only real changes mark the
                // object as modified.
                m_IsModified = true;
                // 設定target値 再設定
                if (TargetValue.HasValue == true)
                {
                    // The existing target is clamped into the new range: with range 0 to 10 and
                    // target 8, setting min to 12 makes the range 10 to 12 and the target 10.
                    TargetValue = Calc.TrimValue(TargetValue.Value, m_MinTargetValue, m_MaxTargetValue);
                }
            }
        }

        /// <summary>
        /// Property : 目標値の最大値
        /// </summary>
        public T MaxTargetValue
        {
            get
            {
                return m_MaxTargetValue;
            }
            set
            {
                var res = value.CompareTo(m_MaxTargetValue);
                if (res == 0)
                {
                    // 変化しないため、終了する
                    return;
                }
                // リバート検出
                res = value.CompareTo(m_MinTargetValue);
                // A new maximum below the current minimum makes the old minimum the maximum: with
                // range 5 to 10, setting max to 3 gives range 3 to 5.
                if (res >= 0)
                {
                    m_MaxTargetValue = value;
                }
                else
                {
                    m_MaxTargetValue = m_MinTargetValue;    // value より大きいはず
                    m_MinTargetValue = value;
                }
                m_IsModified = true;
                // 設定目標値 再設定
                if (TargetValue.HasValue == true)
                {
                    TargetValue = Calc.TrimValue<T>(TargetValue.Value, m_MinTargetValue, m_MaxTargetValue);
                }
            }
        }

        /// <summary>
        /// Property : 計測値
        /// </summary>
        public T? MeasuredValue
        {
            get
            {
                return m_MeasuredValue;
            }
            set
            {
                // The measured value is stored without clamping, so readings outside the target
                // range are kept as they are.
                m_MeasuredValue = value;
            }
        }

        /// <summary>
        /// Property : 目標値
        /// 最小値と最大値の範囲内に限る。
        /// </summary>
        public T? TargetValue
        {
            get
            {
                return m_TargetValue;
            }
            set
            {
                // Null clears the target; any other value is clamped, so setting 20 with range 0
                // to 10 stores 10.
                if (value.HasValue == true)
                {
                    m_TargetValue = Calc.TrimValue<T>(value.Value, m_MinTargetValue, m_MaxTargetValue);
                }
                else
                {
                    m_TargetValue = null;
                }
            }
        }

        #endregion
        #region Factory
        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public ControllingValue(T min, T max)
        {
            // The bounds are stored in the order given and are not swapped here, unlike the
            // setters.
            m_MinTargetValue = min;
            m_MaxTargetValue = max;
        }
        #endregion
        #region Methods
        /// <summary>
        /// 同値を与える
        /// </summary>
        /// <param name="source"></param>
        public void OverwriteWith(ControllingValue<T> source)
        {
            // Each bound goes through its own setter, which can swap the bounds while the other
            // still holds its old value, so the minimum is set again once the maximum is in place.
            this.MinTargetValue = source.MinTargetValue;
            this.MaxTargetValue = source.MaxTargetValue;
            this.MinTargetValue = source.MinTargetValue;
            this.MeasuredValue = source.MeasuredValue;
            // The target is copied after both bounds, so it is clamped to the new range rather
            // than the old one.
            this.TargetValue = source.TargetValue;
        }
        #endregion
    }
}
