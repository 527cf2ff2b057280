/*
 * Shows a titleless dialog whose layout holds a message line and a close button. Call SetMessage
 * before the dialog's view is built, because OnCreateView reads the message only once; a null or
 * empty message hides the text view.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
    public class CustomProgressDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public const string TagName = "CustomProgressDialogFragment";

        /// <summary>
        /// Message text.
        /// </summary>
        private TextView MessageTextView { get; set; }

        /// <summary>
        /// Close button.
        /// </summary>
        private Button CloseButton { get; set; }

        /// <summary>
        /// This value is kept only in this property and is not written to the saved state bundle
        /// here.
        /// </summary>
        private string Message { get; set; }

        public CustomProgressDialogFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // SetStyle must run in OnCreate, before the dialog is created, for the no-title style
            // to apply.
            SetStyle(DialogFragment.StyleNoTitle, Resource.Style.AppCompat_Light_Dialog_MinWidth);
        }

        public override Android.Views.View OnCreateView(
           LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialog_frame_progress, container, false);

            MessageTextView = view.FindViewById<TextView>(Resource.Id.TextView_Message);

            if (string.IsNullOrEmpty(Message))
            {
                MessageTextView.Text = string.Empty;
                // Gone, not just empty text, so the blank line takes no space in the layout.
                MessageTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                MessageTextView.Text = Message;
                MessageTextView.Visibility = ViewStates.Visible;
            }

            CloseButton = view.FindViewById<Button>(Resource.Id.Button_ProgressClose);
            CloseButton.Click += (sender, e) =>
            {
                Dismiss();
            };

            return view;
        }

        public void SetMessage(string message)
        {
            // Calling this after the view exists does not update the text shown.
            Message = message;
        }
    }
}
