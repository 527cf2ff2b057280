/*
 * Exported service that the Android account framework finds through the AccountAuthenticator
 * intent filter and the authenticator XML metadata. OnCreate builds the AidAuthenticator before
 * the base call, and OnBind hands out that authenticator's binder, which relies on Android running
 * OnCreate before any OnBind.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Net;
using System;

namespace Aid.AgriBusNavi
{
    [Service(Exported =true)]
    [IntentFilter(new String[] { "android.accounts.AccountAuthenticator" })]
    [MetaData("android.accounts.AccountAuthenticator", Resource = "@xml/authenticator")]
    public class GenericAccountService : Service
    {
        AidAuthenticator Authenticator { get; set; }
        public GenericAccountService()
        {
        }
        public override void OnCreate()
        {
            Authenticator = new AidAuthenticator(this);
            base.OnCreate();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override IBinder OnBind(Intent intent)
        {
            return Authenticator.IBinder;
        }
    }
}
