/*
 * Classifies Bluetooth device names by prefix. Each model's prefix extends a shorter one, so a
 * plain prefix test for a base model also matches its longer variants. IsGMini, IsGMiniR_v1v2 and
 * IsG2 therefore exclude the longer prefix explicitly.
 */
namespace Bluetooth
{
    /// <summary>
    /// Tells the AgriBus devices apart by the Bluetooth name they advertise, "AgriBus-" and the
    /// model. A null name is no device of theirs.
    /// </summary>
    public static class BluetoothPrefix
    {
        public const string AgriBus = "AgriBus-";
        public const string GPlus = AgriBus + "GPlus";
        public const string GMini = AgriBus + "GMini";
        public const string GMiniR = AgriBus + "GMiniR";
        public const string GMiniR3 = GMiniR + "3";
        public const string G2 = AgriBus + "G2";
        public const string G2A = G2 + "A";

        /// <summary>
        /// The null-conditional call gives null for a null name, and comparing that with true
        /// yields false.
        /// </summary>
        private static bool Is(string deviceName, string prefix) => deviceName?.StartsWith(prefix) == true;

        public static bool IsAgriBusDevice(string deviceName) => Is(deviceName, AgriBus);

        public static bool IsGPlus(string deviceName) => Is(deviceName, GPlus);

        /// <summary>
        /// A name starting with "AgriBus-GMiniR3" passes IsGMiniRSeries and IsGMiniR_v3, but fails
        /// both this test and IsGMiniR_v1v2.
        /// </summary>
        public static bool IsGMini(string deviceName) => Is(deviceName, GMini) && !IsGMiniRSeries(deviceName);

        public static bool IsGMiniRSeries(string deviceName) => Is(deviceName, GMiniR);

        public static bool IsGMiniR_v1v2(string deviceName) => IsGMiniRSeries(deviceName) && !IsGMiniR_v3(deviceName);

        public static bool IsGMiniR_v3(string deviceName) => Is(deviceName, GMiniR3);

        public static bool IsG2Series(string deviceName) => Is(deviceName, G2);

        /// <summary>
        /// Names starting with "AgriBus-G2A" also start with "AgriBus-G2", so they are excluded
        /// here.
        /// </summary>
        public static bool IsG2(string deviceName) => IsG2Series(deviceName) && !IsG2A(deviceName);

        public static bool IsG2A(string deviceName) => Is(deviceName, G2A);
    }
}
