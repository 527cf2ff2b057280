// Stand-in for Microsoft.Maui.Networking's Connectivity: the served Microsoft.Maui.Essentials only throws
// NotImplementedInReferenceAssemblyException on net10.0. Reports Internet while this machine has a network
// interface up other than loopback, None otherwise.
using System.Linq;
using System.Net.NetworkInformation;

namespace Microsoft.Maui.Networking
{
	public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

	public static class Connectivity
	{
		public static NetworkAccess NetworkAccess =>
			NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				? NetworkAccess.Internet : NetworkAccess.None;
	}
}
