/*
 * Abstracts an Android activity that can show an external Dialog and resume its screen settings.
 */
using Android.App;

namespace Aid.AgriBusConnect.DialogController
{
    public interface IExtendedActivity
    {
        void ShowExternalDialog(Dialog dialog);
        void ResumeScreenSettings();
    }
}
