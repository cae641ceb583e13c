/*
 * Stores and reads anti-theft plug records for the logged-in user's shop and branch, through the
 * SqlSugar client inherited from DbContext. The parameterless constructor creates the table when
 * it is missing, so it should run before the first query on a fresh database; the constructor that
 * takes an entity only stores it in a field. GetAntIpLugInEntity returns the newest record by
 * createtime, or null when none match. The insert and update methods pass one entity straight to
 * SqlSugar and return its affected-row count.
 */
using System.Linq;
using SqlSugar;
using FendaTec.Bizlogic;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao
{
    /// <summary>
    /// 防盗插管理
    /// </summary>
    public class AntIpLugInManager : DbContext<AntIpLugInEntity>
    {
        private AntIpLugInEntity _AntIpLugInEntity;
        public AntIpLugInManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(AntIpLugInEntity).Name))
            {
                Db.CodeFirst.InitTables<AntIpLugInEntity>();
            }
        }

        public AntIpLugInManager(AntIpLugInEntity AntIpLugInEntity)
        {
            this._AntIpLugInEntity = AntIpLugInEntity;
        }
        
        /// <summary>
        /// 获取最新的一条防盗插记录
        /// </summary>
        /// <returns></returns>
        public AntIpLugInEntity GetAntIpLugInEntity()
        {
            // All matching rows are loaded and sorted newest first, and only the first is kept, so
            // no match gives null rather than an empty entity.
            var AntIpLugInEntityList = this.Db.Queryable<AntIpLugInEntity>()
                .Where(it=> it.shopcode == LoginUserManager.Instance.UserEntity.shopcode)
                .Where(it=> it.branchcode == LoginUserManager.Instance.UserEntity.branchcode)
                .OrderBy(p => p.createtime, OrderByType.Desc)
                .ToList();
            if(AntIpLugInEntityList != null && AntIpLugInEntityList.Count > 0)
            { 
                var AntIpLugInEntitItem = AntIpLugInEntityList?.FirstOrDefault();

                if(AntIpLugInEntitItem == null)
                {
                    AntIpLugInEntitItem = new AntIpLugInEntity();
                }
                return AntIpLugInEntitItem;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 插入防盗插记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertAntIpLugInEntity(AntIpLugInEntity account)
        {
            return this.Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// 更新防盗插记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int UpdateAntIpLugInEntity(AntIpLugInEntity account)
        {
            return this.Db.Updateable(account).ExecuteCommand();
        }
    }
}
