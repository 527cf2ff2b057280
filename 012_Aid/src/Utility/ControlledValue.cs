/*
 * Holds a measured value and a target value of an IComparable type, and keeps the target inside a
 * minimum–maximum range. Each value is written only while its validity flag is true; both flags
 * start false, so writes are ignored until the flags are turned on. The bounds can only widen:
 * lowering the minimum or raising the maximum takes effect, and the opposite is ignored. After a
 * bound change, the target is pulled back into range through its own setter. Only the two bounds
 * carry DataMember, so serialization keeps just the range.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Aid.Utility
{
    /// <summary>
    /// <para>（非推奨）分離したパラメータの計測値と目標値を管理するクラス</para>
    /// <para>値の操作を制御値経由に限定し、値の指定範囲の考慮を保証する。</para>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract]
    public class ControlledValue<T> where T : IComparable<T>
    {
        /// <summary>
        /// Inner Value : (設定値が書き換えられた事を記録する。)
        /// </summary>
        bool _IsModified;

        /// <summary>
        /// Inner Value : 目標値の最小値
        /// </summary>
        [DataMember]
        T _MinTargetValue;
        /// <summary>
        /// Inner Value : 目標値の最大値
        /// </summary>
        [DataMember]
        T _MaxTargetValue;

        /// <summary>
        /// Inner Value : 計測された値
        /// </summary>
        T _MeasuredValue;
        /// <summary>
        /// Inner Value : 目標計測値の有効/無効フラグ
        /// </summary>
        bool _IsMeasuredValueValid;

        /// <summary>
        /// Inner Value : 目標値
        /// </summary>
        T _TargetValue;
        /// <summary>
        /// Inner Value : 目標値の有効/無効フラグ
        /// </summary>
        bool _IsTargetValueValid;

        /// <summary>
        /// Property : 書き換えを示すフラグ
        /// </summary>
        public bool IsModified
        {
            get
            {
                return _IsModified;
            }
        }

        /// <summary>
        /// Property : 目標値の最小値
        /// </summary>
        public T MinTargetValue
        {
            get
            {
                return _MinTargetValue;
            }
            set
            {
                var res = value.CompareTo(_MinTargetValue);
                if (res == 0)
                {
                    // 変化しないため、終了する
                    return;
                }
                // A value above the current minimum keeps the old one, so setting 5 on a minimum
                // of 3 leaves 3; only lower values are stored.
                _MinTargetValue = (res > 0 ? _MinTargetValue : value);
                // The flag is set whenever the value differed from the minimum, whether or not the
                // minimum actually changed.
                _IsModified = true;
                // 設定目標値の強制更新
                TargetValue = Calc.Max<T>(TargetValue, _MinTargetValue);
            }
        }

        /// <summary>
        /// Property : 目標値の最大値
        /// </summary>
        public T MaxTargetValue
        {
            get
            {
                return _MaxTargetValue;
            }
            set
            {
                var res = value.CompareTo(_MaxTargetValue);
                if (res == 0)
                {
                    // 変化しないため、終了する
                    return;
                }
                // Mirrors the minimum: only a larger value replaces the maximum.
                _MaxTargetValue = (res > 0 ? value : _MaxTargetValue);
                _IsModified = true;
                // 設定目標値の強制更新
                TargetValue = Calc.Min<T>(TargetValue, _MaxTargetValue);
            }
        }

        /// <summary>
        /// Property : 計測された値
        /// </summary>
        public T MeasuredValue
        {
            get
            {
                return _MeasuredValue;
            }
            set
            {
                // While the flag is false the assignment is dropped without notice.
                if (_IsMeasuredValueValid)
                {
                    _MeasuredValue = value;
                }
            }
        }

        /// <summary>
        /// Property : 目標計測値の有効/無効フラグ
        /// </summary>
        public bool IsMeasuredValueValid
        {
            get
            {
                return _IsMeasuredValueValid;
            }
            set
            {
                if (value == _IsMeasuredValueValid)
                {
                    // 変化しないため、終了する
                    return;
                }
                _IsMeasuredValueValid = value;
            }
        }

        /// <summary>
        /// Property : 目標値
        /// 最小値と最大値の範囲内に限る。
        /// </summary>
        public T TargetValue
        {
            get
            {
                return _TargetValue;
            }
            set
            {
                if (_IsTargetValueValid)
                {
                    // TrimValue orders the two bounds itself, so clamping still works if the
                    // constructor received min above max. With bounds 0 and 10, an input of 15 is
                    // stored as 10.
                    _TargetValue = Calc.TrimValue<T>(value, _MinTargetValue, _MaxTargetValue);
                }
            }
        }

        /// <summary>
        /// Property : 目標値の有効/無効フラグ
        /// </summary>
        public bool IsTargetValueValid
        {
            get
            {
                return _IsTargetValueValid;
            }
            set
            {
                if (value == _IsTargetValueValid)
                {
                    // 変化しないため、終了する
                    return;
                }
                _IsTargetValueValid = value;
            }
        }

        /// <summary>
        /// Constructor : 初期化
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public ControlledValue(T min, T max)
        {
            // Bounds are stored as given, without ordering and without marking the value as
            // modified; the target and measured values start at default(T).
            _MinTargetValue = min;
            _MaxTargetValue = max;
        }
    }
}
