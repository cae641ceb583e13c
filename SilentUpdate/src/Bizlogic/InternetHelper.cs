using System.Net.NetworkInformation;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 网络连接检查
    /// </summary>
    class InternetHelper
    {
        public static bool IsConnectInternetXP()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static bool IsConnectInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
