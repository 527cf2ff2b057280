using System;

namespace Aid.Utility
{
    /// <summary>
    /// 計算関連スタティック定数・メソッドクラス
    /// </summary>
    public static class Calc
    {
        /// <summary>
        /// 角度単位変換（degree -> radian）
        /// </summary>
        public const double DegreeToRadian = Math.PI / 180.0;

        /// <summary>
        /// 角度単位変換（radian -> degree）
        /// </summary>
        public const double RadianToDegree = 180.0 / Math.PI;

        /// <summary>
        /// 最小値を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static T Min<T>(T val1, T val2) where T : IComparable<T>
        {
            // On a tie the first argument is returned.
            return (val1.CompareTo(val2) <= 0 ? val1 : val2);
        }

        /// <summary>
        /// 最大値を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static T Max<T>(T val1, T val2) where T : IComparable<T>
        {
            return (val1.CompareTo(val2) <= 0 ? val2 : val1);
        }

        /// <summary>
        /// 値を指定範囲内に丸める
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static T TrimValue<T>(T value, T start, T end) where T : IComparable<T>
        {
            // The bounds may come in either order: TrimValue(5, 10, 0) gives 5, and TrimValue(15,
            // 10, 0) gives 10.
            return Min<T>(Max<T>(value, Min<T>(start, end)), Max<T>(start, end));
        }

        /// <summary>
        /// 重みつき値を返す
        /// ２つの段階にわかれた特性の関数を返す
        /// 原点から直線距離が近いほど、中心の値に近づく。
        /// 段階的な特性を持ち、中心付近と端付近でほぼ値が変化せず、中心と端の距離の中ほどで値が階期的に変化する関数を得ることが出来る。
        /// 中心近傍・端近傍では単調増加、変化閾では、幅を切って-Inf.～+Inf.でつなぐなどの工夫が必要。
        /// </summary>
        /// <param name="pos">値を求めたい位置</param>
        /// <param name="pos_center">中心の位置</param>
        /// <param name="range_center">中心値を持つ範囲の位置</param>
        /// <param name="range_outer">外部値を持つ範囲の位置</param>
        /// <param name="value_center">中心の値</param>
        /// <param name="value_outer">外部地の値</param>
        /// <returns>値</returns>
        public static double CenterWeightedValue(double pos, double pos_center, double range_center, double range_outer, double value_center, double value_outer)
        {
            // Only the raw arguments are checked here; the comparisons below use their absolute
            // values.
            if (range_outer < range_center)
            {
                // 要素異常
                throw new ArgumentException();
            }

            double value;

            var len = Math.Abs(pos - pos_center);

            var ref1 = Math.Abs(range_center);
            var ref2 = Math.Abs(range_outer);
            // With center range 1, outer range 3, center value 0, outer value 10, a distance of 2
            // gives 0 + 5 * (2 - 1) = 5.
            if (len <= ref1)
            {
                // 範囲内
                value = value_center;
            }
            else if (ref2 <= len)
            {
                // 範囲外
                value = value_outer;
            }
            else
            {
                // 途中
                var a = (value_outer - value_center) / (ref2 - ref1);
                value = (value_center + a * (len - ref1));
            }
            

            return value;
        }

        /// <summary>
        /// Method : 度から度分への変換
        /// 度から「分」単位が比例関係にある度分量への変換を行います。
        /// ex) 35.6916666 -> 3541.2999595 = 35度41.2999595分
        /// </summary>
        /// <param name="deg">度</param>
        /// <returns>度分</returns>
        public static double ToDegreeMinutes(double deg)
        {
            int sign = Math.Sign(deg);
            double deg_abs = Math.Abs(deg);
            // 35.5 degrees gives 35 * 100 + 0.5 * 60 = 3530, meaning 35 degrees 30 minutes; the
            // sign is applied after working on the magnitude.
            return sign * ((int)deg_abs * 100 + (deg_abs - (int)deg_abs) * 60);
        }

        /// <summary>
        /// Method : 度分から度への変換
        /// 度分量から「分」単位が比例関係にある値への変換を行います。
        /// ex) 3541.2999595 -> 35.6916666 = 35度41.2999595分
        /// </summary>
        /// <param name="degMin">度分</param>
        /// <returns>度</returns>
        public static double ToDegree(double degMin)
        {
            int sign = Math.Sign(degMin);
            degMin = Math.Abs(degMin);
            // The integer part of degMin / 100 is the degrees: 3530 gives 35 and 30 minutes, which
            // is 35.5.
            int deg = (int)(degMin / 100.0);
            double min = degMin - (deg * 100);
            return sign * (deg + min / 60);
        }
    }
}
