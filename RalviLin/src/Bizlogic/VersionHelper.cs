using System;

namespace RalviLin.Bizlogic
{
    class VersionHelper
    {
        /// <summary>
        /// 1 整包(增量式下大版本 Major.Minor 已变),2 在线版本较新,3 不需要更新
        /// </summary>
        internal static int VersionJudge(string updatetype, Version oldVersion, Version onlineVersion)
        {
            if ("1".Equals(updatetype) && new Version(oldVersion.Major, oldVersion.Minor) < new Version(onlineVersion.Major, onlineVersion.Minor))
            {
                return 1;
            }
            return oldVersion < onlineVersion ? 2 : 3;
        }

        /// <summary>
        /// 增量式且大版本相同、在线版本较新
        /// </summary>
        internal static bool InVersionJudge(string updatetype, Version oldVersion, Version onlineVersion)
        {
            return "1".Equals(updatetype) && VersionJudge(updatetype, oldVersion, onlineVersion) == 2;
        }
    }
}
