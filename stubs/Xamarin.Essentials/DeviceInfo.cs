// Stand-in for Xamarin.Essentials.DeviceInfo. The served Xamarin.Essentials package only throws
// NotImplementedInReferenceAssemblyException for it on net10.0, so the device's model and OS
// version are taken from this machine.
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => RuntimeInformation.OSArchitecture.ToString();

        public static string VersionString => System.Environment.OSVersion.Version.ToString();
    }
}
