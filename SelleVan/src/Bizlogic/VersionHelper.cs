/*
 * Compares a local and an online System.Version to decide which kind of update applies. Both
 * methods branch on updatetype. With "1", Major.Minor is compared first and then the full version;
 * any other type compares only the full version.
 */
using System;

namespace SelleVan.Bizlogic
{
    class VersionHelper
    {
        internal static int VersionJudge(string updatetype, Version oldVersion, Version onlineVersion)
        {
            int ret;
            if ("1".Equals(updatetype))     //小版本增量式
            {
                Version oldVersionMaster = new Version(oldVersion.Major, oldVersion.Minor);
                Version onlineVersionMaster = new Version(onlineVersion.Major, onlineVersion.Minor);

                if (oldVersionMaster < onlineVersionMaster)        //首先判断大版本
                {
                    ret = 1;                                 //大版本不相同
                }
                else
                {
                    if (oldVersion < onlineVersion)   //然后才判断编译版本之前是否大于
                    {
                        ret = 2;                        //在线版本比旧版本新
                    }
                    else
                    {
                        ret = 3;       //在线版本比旧版本旧
                    }
                }
            }
            else   //命中下载模式
            {
                if (oldVersion < onlineVersion)
                {
                    ret = 2;                        //在线版本比旧版本新
                }
                else
                {
                    ret = 3;       //在线版本比旧版本旧
                }

            }
            return ret;
        }

        internal static bool InVersionJudge(string updatetype, Version oldVersion, Version onlineVersion)
        {
            bool canUpdateIncrementally = false;
            if ("1".Equals(updatetype))     //小版本增量式
            {
                Version oldVersionMaster = new Version(oldVersion.Major, oldVersion.Minor);
                Version onlineVersionMaster = new Version(onlineVersion.Major, onlineVersion.Minor);

                if (oldVersionMaster < onlineVersionMaster)        //首先判断大版本
                {
                    canUpdateIncrementally = false;                                 //大版本不相同
                }
                else
                {
                    if (oldVersion < onlineVersion)   //然后才判断编译版本之前是否大于
                    {
                        canUpdateIncrementally = true;                       
                    }
                    else
                    {
                        canUpdateIncrementally = false;       //在线版本比旧版本旧
                    }
                }
            }
            else
            {
                canUpdateIncrementally = false;
            }
            return canUpdateIncrementally;
        }
    }
}
