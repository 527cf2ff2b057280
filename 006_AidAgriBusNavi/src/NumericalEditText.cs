using System;
using System.Globalization;

using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Edit box of a number. A click opens the NumberPickerDialog with the value, its limits, its
    /// digits after the point and its unit; OK writes the picked value back as the text.
    /// </summary>
    public class NumericalEditText : ExtendedEditText, NumberPickerDialog.INumberPickerDialogListener
    {
        public const string KEY_VALUE = "Value";
        public const string KEY_MINVALUE = "MinValue";
        public const string KEY_MAXVALUE = "MaxValue";
        public const string KEY_UNIT = "Unit";
        public const string KEY_SHOWUNIT = "ShowUnit";
        public const string KEY_NUMBEROFDIGITSAFTERPOINT = "NumberOfDigitsAfterPoint";
        public const string KEY_MINUS_SIGN = "MinusSign";
        public const string KEY_PLUS_SIGN = "PlusSign";
        public const string KEY_SHOW_ADD_90_BUTTON = "ShowAdd90Button";

        /// <summary>The value shown; text that is no number reads as 0.</summary>
        public float Value
        {
            get => float.TryParse(this.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out float value) ? value : 0f;
            set
            {
                this.ValueSet = value;
                this.Text = this.Format(value);
            }
        }

        /// <summary>The value last set, shown while the text is still its formatting.</summary>
        private float ValueSet { get; set; }

        private string Format(float value) => value.ToString("F" + this.NumberOfDigitsAfterPoint, CultureInfo.CurrentCulture);

        public float MinValue { get; set; }

        public float MaxValue { get; set; } = 10f;

        public string Unit { get; set; } = "";

        /// <summary>A change formats the value shown again, so a value set before the digits keeps its decimals.</summary>
        public int NumberOfDigitsAfterPoint
        {
            get => this._NumberOfDigitsAfterPoint;
            set
            {
                bool shown = this.Text == this.Format(this.ValueSet);
                this._NumberOfDigitsAfterPoint = value;
                if (shown)
                {
                    this.Text = this.Format(this.ValueSet);
                }
            }
        }

        private int _NumberOfDigitsAfterPoint;

        /// <summary>Whether the picker offers the +90 and -90 buttons (for headings).</summary>
        public bool ShowAdd90Button { get; set; }

        /// <summary>Raised when a value is taken from the picker.</summary>
        public event EventHandler OnValueChanged;

        /// <summary>Raised after the text changed; its handlers take plain event arguments.</summary>
        public new event EventHandler<EventArgs> AfterTextChanged;

        public NumericalEditText(Context context) : base(context)
        {
            this.Initialize();
        }

        public NumericalEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(attrs);
        }

        public NumericalEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(attrs);
        }

        /// <summary>The layout may give the digits after the point (app:numberOfDigitsAfterPoint).</summary>
        private void Initialize(IAttributeSet attrs = null)
        {
            this.NumberOfDigitsAfterPoint = int.TryParse(attrs?.GetAttributeValue(null, "numberOfDigitsAfterPoint"), out int digits) ? digits : 0;
            this.Focusable = false;
            base.AfterTextChanged += (sender, e) => this.AfterTextChanged?.Invoke(this, e);
            this.Click += (sender, e) => this.ShowNumberPickerDialog();
        }

        private void ShowNumberPickerDialog()
        {
            Bundle arguments = new Bundle();
            arguments.PutFloat(KEY_VALUE, this.Value);
            arguments.PutFloat(KEY_MINVALUE, this.MinValue);
            arguments.PutFloat(KEY_MAXVALUE, this.MaxValue);
            arguments.PutString(KEY_UNIT, this.Unit);
            arguments.PutBoolean(KEY_SHOWUNIT, !string.IsNullOrEmpty(this.Unit));
            arguments.PutInt(KEY_NUMBEROFDIGITSAFTERPOINT, this.NumberOfDigitsAfterPoint);
            arguments.PutBoolean(KEY_SHOW_ADD_90_BUTTON, this.ShowAdd90Button);

            NumberPickerDialog dialog = new NumberPickerDialog();
            dialog.Arguments = arguments;
            dialog.Listener = this;
            dialog.Show(((FragmentActivity)this.Context).SupportFragmentManager, nameof(NumberPickerDialog));
        }

        public void OnDialogPositiveClick(NumberPickerDialog dialog)
        {
            this.Value = dialog.GetValue();
            this.OnValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnDialogNegativeClick(NumberPickerDialog dialog)
        {
        }
    }
}
