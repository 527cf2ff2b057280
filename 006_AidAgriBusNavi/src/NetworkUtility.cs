/*
 * Reports the internet as usable only when the platform reports full internet access and the HTTP
 * client has not flagged the server as unreachable.
 */
using Microsoft.Maui.Networking;
using Aid.AgriBusConnect;

namespace Aid.AgriBusNavi
{
	public static class NetworkUtility
	{
		public static bool CheckInternetIsAvailable()
		{
			var networkAccess = Connectivity.NetworkAccess;

			switch (networkAccess)
			{
				case NetworkAccess.ConstrainedInternet:
				case NetworkAccess.Local:
				case NetworkAccess.None:
				case NetworkAccess.Unknown:
					return false;

				case NetworkAccess.Internet:
					return !AgriBusNaviHttpClient.CanNotAccessToServer;

				default:
					return false;
			}
		}
	}
}
