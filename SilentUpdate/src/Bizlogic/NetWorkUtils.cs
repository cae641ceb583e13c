/*
 * Checks internet connectivity, using the XP variant when the OS version is 5.1 and the general
 * InternetHelper check on every other version.
 */
using System;

namespace SilentUpdate.Bizlogic
{
    class NetWorkUtils
    {
        public static bool NetWorkCheck(){
            Version systemVersion = Environment.OSVersion.Version;
            String osType = systemVersion.Major + "." + systemVersion.Minor;
            if ("5.1".Equals(osType)){
                return InternetHelper.IsConnectInternetXP();
            }
            else{
                return InternetHelper.IsConnectInternet();
            }
        }
    }
}
