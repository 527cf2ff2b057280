/*
 * Receives OAuth redirects with the oauth scheme through the MAUI WebAuthenticator callback, and
 * records itself on the application object while it exists.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Microsoft.Maui.Authentication;

namespace Aid.AgriBusNavi.OAuth
{
    [Activity(NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "oauth")]
    public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var app = (AgriBusNaviApplication)Application;
            app.OAuthActivity = this;


        }
        protected override void OnDestroy()
        {
            var app = (AgriBusNaviApplication)Application;
            // The reference is cleared before the base teardown so the application never keeps a
            // destroyed activity.
            app.OAuthActivity = null;
            base.OnDestroy();
            

        }
    }
}
