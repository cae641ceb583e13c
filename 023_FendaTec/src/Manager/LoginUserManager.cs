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
    }
}
