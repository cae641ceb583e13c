using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Login
{
    /// <summary>
    /// 保存登录用户及门店配置(离线登录用),并设为当前用户
    /// </summary>
    public class UserInfoService
    {
        /// <param name="userInfo">{ user_info: UserEntity, config: ShopConfigEntity }</param>
        public void SaveOrUpdateUserInfo(dynamic userInfo)
        {
            UserEntity user = userInfo.user_info;
            ShopConfigEntity config = userInfo.config;
            new UserEntityManager().SaveOrUpdateUser(user);
            config.id = int.Parse(user.shopcode) + int.Parse(user.branchcode);
            new ShopConfigEntityManager(user).SaveOrUpdateShopConfig(config);
            LoginUserManager.Instance.UserEntity = user;
            LoginUserManager.Instance.Login = true;
        }
    }
}
