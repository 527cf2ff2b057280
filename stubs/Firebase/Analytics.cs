// Stand-in for Firebase core and Analytics (Firebase, Firebase.Analytics): nothing is sent; events and user properties
// are only written to the log.
using Android.Content;
using Android.OS;

namespace Firebase
{
	public class FirebaseApp : Java.Lang.Object
	{
		public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
	}
}

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics : Java.Lang.Object
	{
		private bool Enabled = true;

		public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();

		public void SetAnalyticsCollectionEnabled(bool enabled) => Enabled = enabled;

		public void SetUserId(string id) => Log($"user id {id}");

		public void SetUserProperty(string name, string value) => Log($"user property {name}={value}");

		public void LogEvent(string name, Bundle parameters) => Log($"event {name}");

		private void Log(string message)
		{
			if (Enabled) Android.Util.Log.Debug("FirebaseAnalytics", message);
		}
	}
}
