// Stand-in for iOS SystemConfiguration: the current Wi-Fi network is the one the host sets.
using Foundation;

namespace SystemConfiguration
{
    public enum StatusCode
    {
        OK = 0,
        NoKey = 1004,
    }

    public static class CaptiveNetwork
    {
        /// <summary>Host's part: the SSID of the Wi-Fi network the phone is on; null for none.</summary>
        public static string SSID { get; set; }

        public static NSString NetworkInfoKeySSID { get; } = new NSString("SSID");

        /// <summary>Host's part: the Wi-Fi interfaces; null where they cannot be queried (a simulator, no permission).</summary>
        public static string[] SupportedInterfaces { get; set; } = { "en0" };

        public static StatusCode TryGetSupportedInterfaces(out string[] supportedInterfaces)
        {
            supportedInterfaces = SupportedInterfaces;
            return supportedInterfaces == null ? StatusCode.NoKey : StatusCode.OK;
        }

        public static StatusCode TryCopyCurrentNetworkInfo(string interfaceName, out NSDictionary currentNetworkDictionary)
        {
            var ssid = SSID;
            currentNetworkDictionary = ssid == null ? null : NSDictionary.FromObjectAndKey(new NSString(ssid), NetworkInfoKeySSID);
            return ssid == null ? StatusCode.NoKey : StatusCode.OK;
        }
    }
}
