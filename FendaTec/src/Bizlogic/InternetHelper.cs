using System;
using System.Net;
using System.Net.NetworkInformation;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 网络连接检查
    /// </summary>
    public static class InternetHelper
    {
        /// <summary>
        /// 本机是否有可用的网络连接
        /// </summary>
        public static bool InternetGetConnectedState(int description, int reservedValue)
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 本机是否连网
        /// </summary>
        public static bool IsConnectInternet()
        {
            return InternetGetConnectedState(0, 0);
        }

        /// <summary>
        /// 本机是否有可用的网络连接(旧网络层 NetworkWrapper 的写法)
        /// </summary>
        public static bool IsConnected => InternetGetConnectedState(0, 0);

        /// <summary>
        /// 地址能否访问(服务器有应答即可)
        /// </summary>
        public static bool PingTxt(string url)
        {
            try
            {
                var request = WebRequest.Create(url);
                request.Timeout = 3000;
                using (request.GetResponse())
                    return true;
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
