/*
 * On a successful Firebase task, fetches the signed-in user's ID token in the background, stores
 * its expiry on FirestoreService, then raises the Firestore-ready event; failed tasks do nothing.
 */
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.Runtime;
using Android.Util;
using Firebase.Auth;
using Java.Lang;

namespace Aid.AgriBusNavi
{
    public class FirebaseAuthCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        public void OnComplete(Task task)
        {
            if (task.IsSuccessful) 
            {
                _= System.Threading.Tasks.Task.Run(async () =>
                {
                    // Passing false lets Firebase return a cached token without forcing a refresh.
                    var tokenResult = await FirebaseAuth.Instance.CurrentUser.GetIdToken(false);
                    FirestoreService.FirebaseAccessTokenExpiredAt = ((GetTokenResult)tokenResult).ExpirationTimestamp;
                    Log.Debug("____", "Firebase Access Token Stored");
                    // Raised after the expiry is stored, so handlers can rely on it being set.
                    AgriBusNaviApplication.Instance.NaviService.FirestoreService.ExecReadyToAccessFirestoreEventHandler();
                });
            }
        }
    }
}
