/*
 * Base for the connection dialogs. The constructor captures the activity and session, derives
 * language flags from the device locale, prepares a spinner dialog, then calls the subclass layout
 * and builder hooks and creates the AlertDialog. Because those hooks run inside this constructor,
 * subclass overrides execute before the subclass's own constructor body and can rely only on base
 * state. Show, ShowProgressDialog and Dismiss route display through IExtendedActivity when the
 * activity implements it, and each dismissal restores its screen settings.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
    public abstract class ConnectDialogController : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        public event EventHandler<EventArgs> OnShowing;
        protected Activity Activity { get; private set; }

        protected IExtendedActivity ExtendedActivity { get { return Activity as IExtendedActivity; } }
        protected ConnectSession ConnectSession { get; private set; }
        protected AlertDialog.Builder DialogBuilder { get; set; }
        public AlertDialog Dialog { get; private set; }
        protected View Layout { get; set; }
        protected string LogTag { get; private set; }
        protected ProgressDialog ProgressDialog { get; set; }
        public bool isJapanese { get; set; }
        public bool isPortuguese { get; set; }
        public bool isPolski { get; set; }
        public bool isDeutsch { get; set; }
        public bool isEspanol { get; set; }
        public bool isRussian { get; set; }
        protected ConnectDialogController(Activity activity, ConnectSession connectSession)
        {
            LogTag = GetType().Name;

            // Both arguments are required; a null throws before any view work starts.
            this.Activity = activity ?? throw new ArgumentNullException();
            this.ConnectSession = connectSession ?? throw new ArgumentNullException();
            string language = string.Empty;
            // API 24 and later expose a locale list whose first entry is the primary language,
            // while older versions offer only the single Locale property.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                language = Activity.Resources.Configuration.Locales.Get(0).Language;
            }
            else
            {
                language = Activity.Resources.Configuration.Locale.Language;
            }
            // At most one flag ends up true. A language such as "fr" leaves all six false, which
            // AboutConnectDialogController maps to its English asset.
            isJapanese = "ja".Equals(language.ToLower());
            isPortuguese = "pt".Equals(language.ToLower());
            isPolski = "pl".Equals(language.ToLower());
            isDeutsch = "de".Equals(language.ToLower());
            isEspanol = "es".Equals(language.ToLower());
            isRussian = "ru".Equals(language.ToLower());

            ProgressDialog = new ProgressDialog(activity);
            ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The spinner and the main dialog both call ResumeScreenSettings on dismissal, so
            // settings are restored whichever one closes.
            ProgressDialog.DismissEvent += delegate
            {
                ExtendedActivity?.ResumeScreenSettings();
            };

            // Order matters here: SetUpDialogBuilder uses the Layout that SetUpLayout inflates,
            // and Create needs the builder that SetUpDialogBuilder assigns.
            SetUpLayout();
            SetUpDialogBuilder();
            Dialog = DialogBuilder.Create();

            Dialog.DismissEvent += delegate
            {
                ExtendedActivity?.ResumeScreenSettings();
            };
        }

        protected abstract void SetUpLayout();
        protected abstract void SetUpDialogBuilder();

        public void OnClick(IDialogInterface dialog, int which)
        {
            if (0 > which)
            {
                return;
            }
        }

        public virtual void Show()
        {
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            // Raised before the dialog is displayed, so listeners can prepare state first.
            OnShowing?.Invoke(this, new EventArgs());
            if (ExtendedActivity != null)
            {
                ExtendedActivity?.ShowExternalDialog(Dialog);
            }
            else
            {
                Dialog.Show();
            }
        }

        public void ShowProgressDialog()
        {
            // Adjusts the soft input mode of the main dialog window, not the spinner's window.
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            if (ExtendedActivity != null)
            {
                ExtendedActivity?.ShowExternalDialog(ProgressDialog);
            }
            else
            {
                ProgressDialog.Show();
            }
        }

        public void Dismiss()
        {
            // Closes the spinner first, then the main dialog. Each one fires its own DismissEvent.
            ProgressDialog?.Dismiss();
            Dialog.Dismiss();
        }
    }
}
