/*
 * Shows a modal dialog for picking a signed decimal number within a minimum and maximum taken from
 * the fragment arguments. OnCreateDialog inflates the layout and wires OK and Cancel to the
 * listener. OnStart then finds the views, reads the arguments, sets the range, attaches change
 * handlers and loads the starting value. The number exists only in the pickers: UpdatePickerValue
 * splits a float into sign, integer and digit pickers, and GetPickerValue joins them back, both
 * using the current culture's decimal separator. Integer or digit changes clamp the value to the
 * range, and a sign change recomputes the integer picker's bounds.
 */
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Aid.AgriBusNavi
{
    public class NumberPickerDialog : DialogFragment
    {
        private float _MinValue = 0f;
        private float _MaxValue = 0f;
        private string _MinusSign;
        private string _PlusSign;
        /// <summary>
        /// Set once click handlers are on the ±90 buttons; OnStart can run more than once for the
        /// same dialog, and this keeps a click from running its handler twice. OnCreateDialog
        /// clears it because a new dialog has new buttons.
        /// </summary>
        private bool _ButtonHandlersAttached = false;

        //interface

        public interface INumberPickerDialogListener
        {
            /// <summary>
            /// Called from the OK button; the receiver can read the chosen number with GetValue.
            /// </summary>
            void OnDialogPositiveClick(NumberPickerDialog dialog);
            void OnDialogNegativeClick(NumberPickerDialog dialog);
        }

        //Widget

        NumberPicker SignPicker { get; set; }
        NumberPicker IntPicker { get; set; }
        /// <summary>
        /// Fractional digit pickers in order after the point; only the first
        /// NumberOfDigitsAfterPoint are shown and read.
        /// </summary>
        List<NumberPicker> FloatPickers { get; set; }
        TextView PointView { get; set; }
        TextView UnitView { get; set; }
        Button Add90Button { get; set; }
        Button Sub90Button { get; set; }

        //実態
        private float MinValue
        {
            get { return _MinValue; }
            set
            {
                _MinValue = value;

                if (SignPicker != null)
                {
                    // The sign picker is shown only when the range allows negative numbers.
                    SignPicker.Visibility = _MinValue < 0 ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        private float MaxValue
        {
            get { return _MaxValue; }
            set
            {
                _MaxValue = value;

                if (SignPicker != null)
                {
                    if (_MaxValue <= 0)
                    {
                        // The labels are cleared before the range changes so the old label array
                        // never has to fit the new range, then reset from GetSigns once the range
                        // is final.
                        SignPicker.DisplayedValues = null;
                        // 負数のみの場合 マイナスのみ選択可とする
                        SignPicker.MinValue = 0;
                        SignPicker.MaxValue = 0;
                    }
                    else
                    {
                        // 正数のみ／正数と負数両方の場合 マイナスとプラスが選択可とする
                        SignPicker.DisplayedValues = null;
                        SignPicker.MinValue = 0;
                        SignPicker.MaxValue = 1;
                    }
                    SignPicker.DisplayedValues = GetSigns();
                }
            }
        }
        private string MinusSign 
        { 
            get { return _MinusSign; } 
            set { _MinusSign = value; } 
        }
        private string PlusSign 
        { 
            get { return _PlusSign; } 
            set { _PlusSign = value; } 
        }
        /// <summary>
        /// Decimal separator of the current culture; formatting, splitting and parsing all use it
        /// so they agree.
        /// </summary>
        private string Point { get; set; }
        private int NumberOfDigitsAfterPoint { get; set; }

        //符号値
        private static readonly string[] StrSign = { "-", "+" };
        private static readonly string[] StrMinusSign = { "-" };

        /// <summary>
        /// May be null; the buttons then only close the dialog.
        /// </summary>
        public INumberPickerDialogListener Listener { get; set; }

        /// <summary>
        /// 数値入力 小数点付き
        /// </summary>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            //ビルダー
            var Builder = new AlertDialog.Builder(this.Activity);
            var inflater = LayoutInflater.From(this.Activity);
            Builder.SetView(inflater.Inflate(Resource.Layout.number_picker_dialog, null));

            //Listener
            Builder.SetPositiveButton(Android.Resource.String.Ok, ((sender, e) =>
            {
                this.Listener?.OnDialogPositiveClick(this);
            }));
            Builder.SetNegativeButton(Android.Resource.String.Cancel, ((sender, e) =>
            {
                this.Listener?.OnDialogNegativeClick(this);
            }));

            //ダイアログ作成
            var Dialog = Builder.Create();// Create Dialog
            _ButtonHandlersAttached = false;
            Dialog.SetCanceledOnTouchOutside(false);//外部タッチ無効
            return Dialog;
        }

        /// <summary>
        /// 表示時
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            //UIを捕捉
            SignPicker = Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Sign);//符号バー
            IntPicker = Dialog.FindViewById<NumberPicker>(Resource.Id.numberPicker_Int);
            PointView = Dialog.FindViewById<TextView>(Resource.Id.textView_Keta_Point);
            UnitView = Dialog.FindViewById<TextView>(Resource.Id.textView_Unit);
            Add90Button = Dialog.FindViewById<Button>(Resource.Id.Add90Button);
            Sub90Button = Dialog.FindViewById<Button>(Resource.Id.Sub90Button);

            //パラメータを捕捉
            MinusSign = Arguments.GetString(NumericalEditText.KEY_MINUS_SIGN) ?? @"-";
            PlusSign = Arguments.GetString(NumericalEditText.KEY_PLUS_SIGN) ?? @"+";
            // Defaults when a key is missing: value 0, no fractional digits, range 0 to 10.
            var Value = Arguments.GetFloat(NumericalEditText.KEY_VALUE, 0f);
            NumberOfDigitsAfterPoint = Arguments.GetInt(NumericalEditText.KEY_NUMBEROFDIGITSAFTERPOINT, 0);
            bool IsShowUnit = Arguments.GetBoolean(NumericalEditText.KEY_SHOWUNIT, false);
            var Unit = Arguments.GetString(NumericalEditText.KEY_UNIT, @"");
            // Set after SignPicker is found so the setters can update its visibility and sign
            // choices.
            MinValue = Arguments.GetFloat(NumericalEditText.KEY_MINVALUE, 0f);
            MaxValue = Arguments.GetFloat(NumericalEditText.KEY_MAXVALUE, 10f);
            bool ShowAdd90Button = Arguments.GetBoolean(NumericalEditText.KEY_SHOW_ADD_90_BUTTON, false);

            //符号
            SignPicker.DisplayedValues = null;
            // 0がマイナス、1がプラス
            SignPicker.Value = Value < 0 ? 0 : 1;

            SignPicker.DisplayedValues = GetSigns();


            //数値
            FloatPickers = new List<NumberPicker>();
            // Four digit pickers are available; their order is the order of digits after the
            // point.
            foreach (var id in new int[] { Resource.Id.numberPicker_Float_1, Resource.Id.numberPicker_Float_2, Resource.Id.numberPicker_Float_3, Resource.Id.numberPicker_Float_4 })
            {
                FloatPickers.Add(Dialog.FindViewById<NumberPicker>(id));
            }
            Point = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            PointView.Text = Point;

            //単位
            UnitView.Text = Unit;
            if (!IsShowUnit)
            {
                UnitView.Visibility = ViewStates.Gone;
            }

            //表示更新        
            for (int i = 0; i < NumberOfDigitsAfterPoint; i++)
            {
                //表示数値変更
                FloatPickers[i].Visibility = ViewStates.Visible;
                FloatPickers[i].MinValue = 0;
                FloatPickers[i].MaxValue = 9;

                //更新直後のリスナ作成
                FloatPickers[i].ValueChanged += ((sender, e) => { CheckValue(); });
            }
            if (NumberOfDigitsAfterPoint == 0)
            {
                // With no fractional digits the separator label is hidden too.
                PointView.Visibility = ViewStates.Gone;
            }

            //整数部にリスナを設定
            //更新直後  //インスタンス生成時にイベント発生するのでリスナ作成後に値変更をする
            IntPicker.ValueChanged += ((sender, e) => { CheckValue(); });

            //符号値にリスナを設定
            SignPicker.ValueChanged += ((sender, e) => { UpdatePickerRange(); });

            if (!_ButtonHandlersAttached)
            {
                _ButtonHandlersAttached = true;

                // Adds 90 and wraps the result into the range with fitValue instead of clamping
                // it.
                Add90Button.Click += ((sender, e) =>
                {
                    float addValue = GetPickerValue();
                    addValue = fitValue(addValue + 90f);
                    UpdatePickerValue(addValue);
                });

                Sub90Button.Click += ((sender, e) =>
                {
                    float subValue = GetPickerValue();
                    subValue = fitValue(subValue - 90f);
                    UpdatePickerValue(subValue);
                });
            }
            // Both buttons follow the one argument.
            Add90Button.Visibility = ShowAdd90Button ? ViewStates.Visible : ViewStates.Gone;
            Sub90Button.Visibility = ShowAdd90Button ? ViewStates.Visible : ViewStates.Gone;

            // The range is set first so the integer picker can hold the starting value's integer
            // part.
            UpdatePickerRange();
            UpdatePickerValue(Value);
        }

        /// <summary>
        /// Wraps a value into MinValue to MaxValue by shifting it by whole range widths. For
        /// example with -180 to 180, 170 + 90 = 260 is above 180 and becomes 260 - 360 = -100.
        /// </summary>
        private float fitValue(float value)
        {
            while (value < MinValue)
            {
                value += MaxValue - MinValue;
            }
            while (value > MaxValue)
            {
                value -= MaxValue - MinValue;
            }

            return value;
        }

        /// <summary>
        /// Runs after an integer or digit change and clamps to the nearest bound; with range 0 to
        /// 10 and two digits, 10 followed by digit 5 gives 10.50, which is reset to 10.00.
        /// </summary>
        private void CheckValue()
        {
            float Value = GetPickerValue();
            if (Value < MinValue)
            {
                UpdatePickerValue(MinValue);
            }
            else if (Value > MaxValue)
            {
                UpdatePickerValue(MaxValue);
            }
        }

        /// <summary>
        /// 符号バーのクリック時には下限上限を更新する
        /// </summary>
        private void UpdatePickerRange()
        {
            // Sets the integer picker's bounds from the magnitudes of the range on the chosen
            // sign's side; the int casts drop any fraction. With -5.5 to 10, minus gives 0 to 5
            // and plus gives 0 to 10.
            switch (SignPicker.Value)
            {
                case 0:
                    //0-AbsMin
                    IntPicker.MinValue = MaxValue < 0 ? (int)(-MaxValue) : 0;
                    IntPicker.MaxValue = (int)(-MinValue);
                    break;
                case 1:
                    //負数のみの範囲で+（プラス）が選ばれた場合は-（マイナス）に補正
                    if (MaxValue < 0)
                    {
                        // Same bounds as the minus case, and the sign is moved back to minus.
                        IntPicker.MinValue = MaxValue < 0 ? (int)(-MaxValue) : 0;
                        IntPicker.MaxValue = (int)(-MinValue);
                        SignPicker.Value = 0;
                    }
                    else
                    {
                        // For an all-positive range the lower bound is MinValue's integer part, so
                        // 2.5 to 7 gives 2 to 7.
                        IntPicker.MinValue = MinValue > 0 ? (int)(MinValue) : 0;
                        IntPicker.MaxValue = (int)Math.Abs(MaxValue);
                    }
                    break;
            }
        }

        /// <summary>
        /// 表示の値を変更する
        /// </summary>
        /// <param name="value"></param>
        private void UpdatePickerValue(float value)
        {
            try
            {
                // Builds "{0}" or "{0:Fn}" so the value is rounded to the shown digit count;
                // -3.256 with two digits formats as -3.26.
                string StrValue = @"{0";
                if (NumberOfDigitsAfterPoint > 0)
                {
                    StrValue = StrValue + $":F{NumberOfDigitsAfterPoint}";
                }
                StrValue = StrValue + @"}";

                // Splits on the culture separator into integer text and digit text, so -3.26 gives
                // "-3" and "26"; with no digits only the first part is read, so 3.7 shows as 3.
                string[] strs = string.Format(StrValue, value).Split(Point, StringSplitOptions.None);
                int intValue = int.Parse(strs[0]);
                // Only the magnitude goes into the integer picker.
                IntPicker.Value = Math.Abs(intValue);

                // The sign comes from value, not the parsed integer, because -0.5 has integer part
                // "-0", which parses to 0 and would lose the minus.
                if (value < 0)
                {
                    SignPicker.Value = 0;
                }
                else if (MinValue < 0 && MaxValue > 0)
                {
                    SignPicker.Value = 1;
                }

                for (int i = 0; i < NumberOfDigitsAfterPoint; i++)
                {
                    // Each digit picker takes one character of the fractional text, the first
                    // digit after the point first.
                    FloatPickers[i].Value = int.Parse(strs[1].Substring(i, 1));
                }
            }
            catch (Exception ex)
            {
                // Parse or index errors are reported with the value, and the pickers stay as far
                // as they got.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "UpdatePickerValue : ", value.ToString() } });
            }
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <returns></returns>
        private float GetPickerValue()
        {
            //整数部
            string value = StrSign[SignPicker.Value] + IntPicker.Value.ToString();

            //小数部
            if (NumberOfDigitsAfterPoint > 0)
            {
                // The text joins the fixed - or + from StrSign, the integer and the digits, not
                // the display labels, so it parses as a number whatever labels are shown.
                value = value + Point;
                for (int i = 0; i < NumberOfDigitsAfterPoint; i++)
                {
                    value = value + FloatPickers[i].Value.ToString();
                }
            }

            // Convert.ToSingle reads the text with the current culture, matching the separator
            // added above; minus, 3 and digits 2 and 6 give -3.26.
            return Convert.ToSingle(value);
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <returns></returns>
        public float GetValue()
        {
            // Public read of the current picker value for the listener to call.
            return GetPickerValue();
        }

        /// <summary>
        /// Minus is always offered and plus only when MaxValue is above zero, matching the 0..0 or
        /// 0..1 range set in the MaxValue setter; index 0 is minus and 1 is plus, as in StrSign.
        /// </summary>
        private string[] GetSigns()
        {
            List<string> signs = new List<string>();
            signs.Add(MinusSign);
            if(MaxValue > 0)
            {
                signs.Add(PlusSign);
            }
            return signs.ToArray();
        }
    }
}
