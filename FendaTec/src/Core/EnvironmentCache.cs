/*
 * Process-wide singleton for runtime environment values: a device code, network-check flags, the
 * OS version and an HTTP URL template.
 */
using FendaTec.Common;

namespace FendaTec.Core
{
    public class EnvironmentCache
    {
        public static EnvironmentCache Instance { get; } = new EnvironmentCache();
        private EnvironmentCache() { }


        public string DeviceUniqueCode { get; set; }
        public string EnvUrlHead
        {
            get
            {
                return "http://" + RuntimeContext.Instance.CurrentNetworkLine + "/{0}";
            }
        }
        public bool _NetworkChecking { get; set; }
        public bool _NetworkStatus { get; set; }
        public string OSVer { get; set; }
    }
}
