using System;
using System.Threading.Tasks;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Services.Bill;
using FendaTec.Update;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 旧版页面方法类:版本更新、未同步账单上传、过期订单清理
    /// </summary>
    public class NativeMethod : BasicModule
    {
        /// <summary>
        /// 检查程序更新
        /// </summary>
        public void VersionUpdate()
        {
            UpdateUtils.Instance.UpdateCheck();
        }

        /// <summary>
        /// 上传未同步(cached、failed)的账单
        /// </summary>
        public void CheckLocalBill()
        {
            Task.Factory.StartNew(() => Call<UploadData>());
        }

        /// <summary>
        /// 删除90天前已上传的订单
        /// </summary>
        public void DeleteSaleBill()
        {
            new BillEntityManager(LoginUserManager.Instance.UserEntity).DeleteBillsByParams(DateUtils.ConvertDataTimeToLong(DateTime.Now.AddDays(-90)), "updated");
        }
    }
}
