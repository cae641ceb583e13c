/*
 * Stores one activation-code record per shop and branch in the main database, creating its table
 * on first use. ActivationCodeManager writes a record by update or insert depending on its id. It
 * reads back the record matching the logged-in user's shop and branch, giving null when none can
 * be read.
 */
using System;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using SqlSugar;

namespace FendaTec.Dao.Contexts
{
    public class ActivationCodeEntity
    {
        /// <summary>
        /// 自增长ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 终端设备号
        /// </summary>
        public string equipmentid { get; set; }
        /// <summary>
        /// 激活码
        /// </summary>
        public string aiactivationcode { get; set; }      
        /// 渠道名称
        public string aichannelname { get; set; }
        /// 渠道编号
        public string aichannelcode { get; set; }
        /// 服务商编码
        public string servercode { get; set; }
        /// 服务商电话
        public string servertel { get; set; }
        /// 服务商名称
        public string servername { get; set; }
        /// 1开启，0关闭
        public int isopen { get; set; }
        /// 0学习码，1人脸识别激活码
        public int isstudy { get; set; }

        /// <summary>
        /// 商家编号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updatetime { get; set; }
        public int channelconfig { get; set; }
        public string rectjson { get; set; } = "";
    }
    public class ActivationCodeManager: DbContext<ActivationCodeEntity>
    {     
        /// <summary>
        /// Creates the table named after the entity type when it is missing; passing false asks
        /// SqlSugar for a fresh check instead of a cached one.
        /// </summary>
        public ActivationCodeManager()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(ActivationCodeEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(ActivationCodeEntity));
            }
        }

        /// <summary>
        /// An id above zero means the row already exists, so it is updated with updatetime set to
        /// now; otherwise it is inserted, and both timestamps keep whatever the caller set.
        /// </summary>
        public void Save(ActivationCodeEntity model)
        {
            if (model.id > 0)
            {
                model.updatetime = DateTime.Now;
                Db.Updateable<ActivationCodeEntity>(model).ExecuteCommand();
            }
            else
            {
                Db.Insertable<ActivationCodeEntity>(model).ExecuteCommand();
            }
        }

        /// <summary>
        /// Returns null when no row matches or the query throws; with several matches only the
        /// first is returned.
        /// </summary>
        public ActivationCodeEntity GetActivationCodeEntity()
        {
            UserEntity u = LoginUserManager.Instance.UserEntity;
            try
            {
                return Db.Queryable<ActivationCodeEntity>().Where(i => i.shopcode == u.shopcode && i.branchcode == u.branchcode)?.First();
            }
            catch(Exception e)
            {
            }
            return null;
        }

    }


}
