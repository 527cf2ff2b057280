/*
 * Shows a numeric edit field preset from this dialog's public properties and reports whether OK or
 * Cancel was pressed. Callers set Value, Unit, the limits and the digit count before the view is
 * created, because OnCreateView copies them into the field only once. OK copies the edited number
 * back into Value before raising OnPositiveButtonClick, so a handler reads the new value from the
 * dialog itself. Cancel leaves Value as it was. Both buttons dismiss the dialog after their
 * handler has run.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;

namespace Aid.AgriBusNavi
{
    public class AdjustOverwrapBalanceDialog : DialogFragment
    {
        public float MinValue { get; set; } = -99;
        public float MaxValue { get; set; } = 99;

        public double Value { get; set; }
        public int NumberOfDigitsAfterPoint { get; set; }
        public string Unit { get; set; }

        public EventHandler<EventArgs> OnPositiveButtonClick { get; set; }
        public EventHandler<EventArgs> OnNegativeButtonClick { get; set; }
        public NumericalEditText AdjustOverwrapBalanceEditText;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.adjust_overwrap_balance_dialog_content, container, false);

            AdjustOverwrapBalanceEditText = view.FindViewById<NumericalEditText>(Resource.Id.adjustOverwrapBalanceEditText);
            // The field holds a float, so the double Value is narrowed here and may lose
            // precision.
            AdjustOverwrapBalanceEditText.Value = (float)Value;
            AdjustOverwrapBalanceEditText.Unit = Unit;
            AdjustOverwrapBalanceEditText.MinValue = MinValue;
            AdjustOverwrapBalanceEditText.MaxValue = MaxValue;
            AdjustOverwrapBalanceEditText.NumberOfDigitsAfterPoint = NumberOfDigitsAfterPoint;

            view.FindViewById<Button>(Resource.Id.dialogOkButton).Click += delegate
            {
                // This copy happens before the handler is invoked so that the handler sees the
                // edited number rather than the starting one.
                this.Value = AdjustOverwrapBalanceEditText.Value;

                OnPositiveButtonClick?.Invoke(this, new EventArgs());
                Dismiss();
            };

            view.FindViewById<Button>(Resource.Id.dialogCancelButton).Click += delegate
            {
                OnNegativeButtonClick?.Invoke(this, new EventArgs());
                Dismiss();
            };
            return view;
        }
    }
}
