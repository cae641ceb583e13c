using FendaTec.Models;

namespace FendaTec.Manager
{
    /// <summary>
    /// 当前登录用户
    /// </summary>
    public class LoginUserManager
    {
        public static LoginUserManager Instance { get; } = new LoginUserManager();

        private LoginUserManager() { }

        public UserEntity UserEntity { get; set; }

        public bool Login { get; set; }

        /// <summary>
        /// 旧版登录用户
        /// </summary>
        public UserEntity UserEntityOld { get; set; }

        /// <summary>
        /// 上次请求时间(增量下载用)
        /// </summary>
        public string requesttime { get; set; }
    }
}
