/*
 * Maps an elapsed time in milliseconds to a value from a chain of AnimationElement<T> objects laid
 * end to end. Any change to the element list, and any TimeChanged event from a member element,
 * reruns ResetAnimationElements. That method stamps each element's CumlativeStartTime and totals
 * SequenceLong. GetValue folds the elapsed time into one pass of the sequence according to
 * RepeatTime, finds the element whose span holds that time, and lets that element interpolate. The
 * index of the last element used becomes the starting point of the next search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aid.Utility
{
    /// <summary>
    /// 数値アニメーションクラス
    /// 数値をその値に持つ<see cref="AnimationElement{T}"/>の並びによって構成される。
    /// <see cref="AnimationElement{T}"/>はそれぞれ時間の情報を持ち、その数値が生存する時間を保持する。
    /// Animationクラスの数値取得メソッドは与えられた経過時間から数値を求める。
    /// </summary>
    /// <typeparam name="T">数値型</typeparam>
    public class Animation<T>
    {
        /// <summary>
        /// Property : シーケンスの長さ（ms）
        /// </summary>
        public int SequenceLong { get; private set; }

        /// <summary>
        /// Property : リピートリピート回数（0未満の負値を指定することで、無制限のリピートを表現できる）
        /// </summary>
        public int RepeatTime { get; set; }

        /// <summary>
        /// Property : 基準となるタイマーカウント
        /// </summary>
        public ulong RefTimerCount { get; set; }

        /// <summary>
        /// アニメーション要素のリスト
        /// </summary>
        List<AnimationElement<T>> _AnimationElements = new List<AnimationElement<T>>();

        /// <summary>
        /// Constructor
        /// </summary>
        public Animation()
        {
            // With the default of 0 the sequence plays once and then holds the last element's end
            // value.
            RepeatTime = DefaultRepeatTime;
        }

        /// <summary>
        /// Method : 基準経過時間カウントを最新の<see cref="TimerCountUtility.TimerCount"/>で更新する。
        /// </summary>
        public void ResetRefTimerCount()
        {
            RefTimerCount = TimerCountUtility.TimerCount;
        }

        /// <summary>
        /// Method : 基準経過時間カウントからの経過時間によってアニメーションを取得する。
        /// </summary>
        /// <returns></returns>
        public T GetValue()
        {
            // Elapsed time counts from RefTimerCount, so the first call after ResetRefTimerCount
            // sees roughly zero.
            return this.GetValue((int)(TimerCountUtility.TimerCount - RefTimerCount));
        }

        /// <summary>
        /// Method : 経過時間によってアニメーションを取得する。
        /// </summary>
        public T GetValue(int elapsedTime)
        {
            // The empty check has to come first: an empty list also leaves SequenceLong at 0, and
            // the divisions below would throw.
            if (_AnimationElements.Count == 0)
            {
                throw new InvalidOperationException("There is no AnimationElement in the list.");
            }
            // Repeat count is the number of whole passes, clamped to RepeatTime. With SequenceLong
            // 1000 and RepeatTime 2, an elapsed time of 3500 gives 3, which is trimmed to 2. That
            // makes time 1500, past the end, so the last element is chosen and shows its end
            // value.
            var currentRepeat = Calc.TrimValue<int>(elapsedTime / SequenceLong, 0, RepeatTime);
            // Clamped only after the repeat count is taken, so a negative elapsed time maps to the
            // start of the first element.
            elapsedTime = Math.Max(elapsedTime, 0);
            int time;
            if (RepeatTime >= 0)
            {
                // リピート回数が有限の時
                time = elapsedTime - SequenceLong * currentRepeat;
            }
            else
            {
                // リピート回数が無限の時（負値を指定した場合）
                time = elapsedTime % SequenceLong;
            }
            T retVal = default(T);
            int elementsCount = _AnimationElements.Count;
            if (elementsCount > 0)
            {
                int elementIndex = 0;
                int elementElapsedTime = 0;
                if (time < 0)
                {
                    elementIndex = 0;
                }
                else if (SequenceLong <= time)
                {
                    // In the finite case, a time at or past SequenceLong occurs once the allowed
                    // repeats are used up; the last element then caps its own progress at 1.
                    elementIndex = elementsCount - 1;
                }
                else
                {
                    // 属する要素検索
                    for (int seachIndex = 0; seachIndex < elementsCount; seachIndex++)
                    {
                        // The scan starts at the previously used element and wraps around, so
                        // steady playback usually matches within one or two steps. The spans are
                        // contiguous, so any time in [0, SequenceLong) matches exactly one
                        // element.
                        elementIndex = (seachIndex + _LastTriggeredElementIndex) % elementsCount;
                        var elementCandidate = _AnimationElements[elementIndex];
                        int startTime = elementCandidate.CumlativeStartTime;
                        int endTime = startTime + elementCandidate.Time;
                        if (startTime <= time && time < endTime)
                        {
                            break;
                        }
                    }
                }
                var element = _AnimationElements[elementIndex];
                // Offset into the chosen element; the element itself caps this offset at its Time.
                elementElapsedTime = Math.Max(time - element.CumlativeStartTime, 0);
                // アニメーション値算出
                retVal = element.GetValue(elementElapsedTime);
                // 最後に取得したアニメーション要素として記録する
                _LastTriggeredElementIndex = elementIndex;
            }
            return retVal;
        }

        public const int DefaultRepeatTime = 0;
        /// <summary>
        /// Search hint for GetValue; reset to 0 whenever the layout is rebuilt, so it never points
        /// past the end of the list.
        /// </summary>
        int _LastTriggeredElementIndex;

        /// <summary>
        /// アニメーションの要素を取得する
        /// </summary>
        public AnimationElement<T> this[int index]
        {
            get
            {
                return _AnimationElements[index];
            }
        }

        /// <summary>
        /// アニメーション要素を加える
        /// </summary>
        /// <param name="element">アニメーション要素</param>
        public void Add(AnimationElement<T> element)
        {
            // Subscribing lets a later change to this element's Time recompute start times and
            // SequenceLong.
            element.TimeChanged += AnimationElement_TimeChanged;
            _AnimationElements.Add(element);
            ResetAnimationElements();
        }

        /// <summary>
        /// アニメーション要素をインデックスに挿入する
        /// </summary>
        /// <param name="index">挿入位置のインデックス</param>
        /// <param name="element">アニメーション要素</param>
        public void Insert(int index, AnimationElement<T> element)
        {
            element.TimeChanged += AnimationElement_TimeChanged;
            _AnimationElements.Insert(index, element);
            ResetAnimationElements();
        }

        /// <summary>
        /// アニメーション要素をすべて削除する
        /// </summary>
        public void Clear()
        {
            // Handlers are detached before the list is emptied, so removed elements stop
            // triggering recomputation here.
            foreach (var item in _AnimationElements)
            {
                item.TimeChanged -= AnimationElement_TimeChanged;
            }
            _AnimationElements.Clear();
            ResetAnimationElements();
        }

        /// <summary>
        /// アニメーション要素を削除する
        /// </summary>
        /// <param name="element">アニメーション要素</param>
        public void Remove(AnimationElement<T> element)
        {
            element.TimeChanged -= AnimationElement_TimeChanged;
            _AnimationElements.Remove(element);
            ResetAnimationElements();
        }

        /// <summary>
        /// インデックスに指定したアニメーション要素を削除する
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveAt(int index)
        {
            // Goes through Remove so the TimeChanged handler is detached too.
            this.Remove(_AnimationElements[index]);
        }

        private void AnimationElement_TimeChanged(object sender, EventArgs e)
        {
            ResetAnimationElements();
        }

        /// <summary>
        /// アニメーション要素をリセットする
        /// </summary>
        private void ResetAnimationElements()
        {
            var cumlativeTime = 0;
            foreach (var item in _AnimationElements)
            {
                item.CumlativeStartTime = cumlativeTime;
                cumlativeTime += item.Time;
                // A negative running total means the int sum overflowed; elements before that
                // point are already restamped when the exception is thrown.
                if (cumlativeTime < 0)
                {
                    throw new InvalidOperationException("SequenceLong error.");
                }
            }
            SequenceLong = cumlativeTime;
            _LastTriggeredElementIndex = 0;
        }
    }
}
