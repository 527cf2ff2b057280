// Stand-in for Google Play services' availability check (Android.Gms.Common), not served: Play
// services are not installed on this host, so the check answers that the service is missing.
using Android.Content;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
	}
}
