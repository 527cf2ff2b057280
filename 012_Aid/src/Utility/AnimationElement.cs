using System;
using System.Linq;

namespace Aid.Utility
{
    /// <summary>
    /// アニメーション要素の生成用メソッドを持つスタティッククラス。
    /// </summary>
    public static class AnimationElement
    {
        /// <summary>
        /// 倍精度実数線形アニメーションの要素を生成する
        /// </summary>
        /// <param name="startValue">変化開始値</param>
        /// <param name="endValue">変化終了値</param>
        /// <param name="time">アニメーション時間</param>
        public static AnimationElement<double> GetLinearAnimationDouble(double startValue, double endValue, int time)
        {
            return new AnimationElement<double>(startValue, endValue, time, (timeRatio, start, end) =>
            {
                // Linear interpolation: start 10, end 20 at ratio 0.25 gives 12.5.
                return ((end - start) * timeRatio + start);
            });
        }

        /// <summary>
        /// 単精度実数線形アニメーションの要素を生成する
        /// </summary>
        /// <param name="startValue">変化開始値</param>
        /// <param name="endValue">変化終了値</param>
        /// <param name="time">アニメーション時間</param>
        public static AnimationElement<float> GetLinearAnimationFloat(float startValue, float endValue, int time)
        {
            return new AnimationElement<float>(startValue, endValue, time, (timeRatio, start, end) =>
            {
                return ((end - start) * (float)timeRatio + start);
            });
        }
    }

    /// <summary>
    /// アニメーション要素を表すクラス
    /// <see cref="Animation{T}"/>は複数の<see cref="AnimationElement{T}"/>から構成され、
    /// それぞれの<see cref="AnimationElement{T}"/>は数値（<see cref="StartValue"/> ～ <see cref="EndValue"/>）とそれを維持する時間（<see cref="Time"/>）を持つ。
    /// </summary>
    /// <typeparam name="T">数値型</typeparam>
    public class AnimationElement<T>
    {
        /// <summary>
        /// 時間設定変更イベント
        /// </summary>
        internal event EventHandler<EventArgs> TimeChanged;

        /// <summary>
        /// DO-NOT-USE : offered only for Animation. インメモリ : このアニメーション要素含む先行するアニメーション要素の直列時間の長さ
        /// </summary>
        int _CumlativeStartTime;

        /// <summary>
        /// Inner Value : 時間
        /// </summary>
        int _Time;

        /// <summary>
        /// 変化形状関数
        /// </summary>
        AnimationElementHandler<T> _Handler;

        internal int CumlativeStartTime
        {
            get
            {
                return _CumlativeStartTime;
            }
            set
            {
                _CumlativeStartTime = value;
            }
        }

        /// <summary>
        /// Property : 変化開始値
        /// </summary>
        public T StartValue { get; set; }

        /// <summary>
        /// Property : 変化終了値
        /// </summary>
        public T EndValue { get; set; }

        /// <summary>
        /// Property : 所持時間長（最小値 = 1）
        /// </summary>
        public int Time
        {
            get
            {
                return _Time;
            }
            set
            {
                // Time is kept at 1 or more, which keeps GetValue from dividing by zero and keeps
                // the total sequence length from being zero.
                _Time = Math.Max(value, 1);
                if (TimeChanged != null)
                {
                    // The owning Animation recomputes start times and SequenceLong on this event.
                    TimeChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// 変化要素のコンストラクタ
        /// </summary>
        /// <param name="startValue">変化開始値</param>
        /// <param name="endValue">変化終了値</param>
        /// <param name="time">変化過程の時間長さ（ミリ秒単位）</param>
        /// <param name="elementHandler">アニメーション要素で計算を行うメソッド　- 引数（進捗率, 開始値, 終了値），返値（進捗率と終了値に追従した現在値）</param>
        public AnimationElement(T startValue, T endValue, int time, AnimationElementHandler<T> elementHandler)
        {
            // The constructor rejects zero or negative times, while the setter clamps them to 1.
            if (time <= 0)
            {
                throw new ArgumentException("Time should not be under 0.", "time");
            }
            if (elementHandler == null)
            {
                throw new ArgumentNullException("elementHandler");
            }
            this.StartValue = startValue;
            this.EndValue = endValue;
            _Handler = elementHandler;
            // Time is assigned last; no Animation has subscribed yet, so the event does not fire.
            this.Time = time;
        }

        internal T GetValue(int elapsedTime)
        {
            // The ratio is clamped to the range 0 to 1: with Time 200, elapsed 50 gives 0.25 and
            // elapsed 300 gives 1.
            double timeRatio = (double)(Calc.TrimValue<int>(elapsedTime, 0, this._Time)) / (double)(_Time);
            return _Handler(timeRatio, StartValue, EndValue);
        }
    }
}
