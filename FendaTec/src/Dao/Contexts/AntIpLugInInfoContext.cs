/*
 * Keeps one antipluginswitch string per shop and branch, keyed by the logged-in user. Save updates
 * the existing row for that pair or inserts a new one. GetAntipluginswitch reads it back, falling
 * back to "0" when nothing can be read. The table is created on construction when missing.
 */
using System;
using System.Data;
using System.Linq;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.Contexts
{
    public class AntIpLugInInfoEntity
    {
        /// <summary>
        /// 自增长ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 人脸识别开关
        /// </summary>
        public string antipluginswitch { get; set; }    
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
        
    }
    public class AntIpLugInInfoContext:DbContext<AntIpLugInInfoEntity>
    {     
        public  AntIpLugInInfoContext ()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(AntIpLugInInfoEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(AntIpLugInInfoEntity));
            }
        }
        /// <summary>
        /// Count decides between update and insert, so repeated saves keep a single row per shop
        /// and branch. The update ignores createtime and id, which keeps the original creation
        /// time, and it matches on shop and branch rather than on id.
        /// </summary>
        public void Save(string antipluginswitch)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            if (Db.Queryable<AntIpLugInInfoEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).Count()>0)
            {
                Db.Updateable<AntIpLugInInfoEntity>(new AntIpLugInInfoEntity() { antipluginswitch = antipluginswitch, shopcode = user.shopcode, branchcode = user.branchcode, updatetime = DateTime.Now }).IgnoreColumns(it => new { it.createtime, it.id }).Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();

            }
            else
            {
                Db.Insertable<AntIpLugInInfoEntity>(new AntIpLugInInfoEntity()
                {
                    antipluginswitch = antipluginswitch,
                    shopcode = user.shopcode,
                    branchcode = user.branchcode,
                    createtime=DateTime.Now,
                    updatetime=DateTime.Now
                }).ExecuteCommand();
            }

        }
        /// <summary>
        /// Reads the first matching row; when none matches or the query fails, the exception is
        /// swallowed and "0" is returned instead.
        /// </summary>
        public string GetAntipluginswitch()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            try
            {
                return Db.Queryable<AntIpLugInInfoEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).First().antipluginswitch;
            }
            catch(Exception e)
            {                
            }
            return "0";
        }
        
    }
}
