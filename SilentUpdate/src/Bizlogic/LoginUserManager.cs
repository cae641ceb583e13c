/*
 * Keeps one shared login flag for the process in a lazily created instance; the flag starts false
 * until it is set.
 */
using System;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 用户单例类
    /// </summary>
    class LoginUserManager
    {
        private static LoginUserManager loginUserManager = null;
        private static readonly object obj = new Object();
        private bool login;
        private LoginUserManager() { }
        public static LoginUserManager Instance
        {
            get
            {
                // The lock covers both the null check and the creation, so concurrent first
                // callers get the same object. The Login property itself is not locked.
                lock (obj)
                {
                    if (loginUserManager == null)
                    {
                        loginUserManager = new LoginUserManager();
                    }
                    return loginUserManager;
                }
            }
        }
        public bool Login
        {
            get { return login; }
            set { login = value; }
        }
    }
}
