/*
 * Keeps one running counter per shop and branch in the order database, and creates its table on
 * first use. GetCurrent and SaveCurrent both treat the row with the latest createtime for the
 * logged-in user's shop and branch as the current one. GetCurrent returns its value, or -1 when
 * none exists. SaveCurrent overwrites that row or creates the first one. Saveable is a plain
 * insert-or-update for callers that build the entity themselves.
 */
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;
using System.Linq;
using FendaTec.Models.Order;
using FendaTec.Utils;
using System;

namespace FendaTec.Dao.OrderDbContexts
{
    public class TagnoCurrentContext : DbContext<TagnoCurrentEntity>
    {
        public TagnoCurrentContext()
        {
            if (!this.OrderDb.DbMaintenance.IsAnyTable(typeof(TagnoCurrentEntity).Name))
            {
                this.OrderDb.CodeFirst.InitTables<TagnoCurrentEntity>();
            }
        }

        public void Saveable(TagnoCurrentEntity entity)
        {
            this.OrderDb.Saveable<TagnoCurrentEntity>(entity).ExecuteCommand();
        }

        public int GetCurrent()
        {
            UserEntity userinfo = LoginUserManager.Instance.UserEntity;
            var entity = this.OrderDb.Queryable<TagnoCurrentEntity>().Where(i=>i.shopcode== userinfo.shopcode && i.branchcode==userinfo.branchcode).OrderBy(i=>i.createtime,OrderByType.Desc).First();
            if (entity == null)
            {
                // -1 means no counter has been saved yet for this shop and branch, so callers can
                // tell it apart from a stored 0.
                return -1;
            }


            return entity.current;
        }

        public void SaveCurrent(int cur)
        {
            LogHelper.Info(string.Format("cur:{0}", cur),"getorderbrand");

            UserEntity userinfo = LoginUserManager.Instance.UserEntity;
            var entity = this.OrderDb.Queryable<TagnoCurrentEntity>().Where(i => i.shopcode == userinfo.shopcode && i.branchcode == userinfo.branchcode).OrderBy(i => i.createtime, OrderByType.Desc).First();
            if (entity != null)
            {
                entity.current = cur;
                // The existing row keeps its createtime, so it stays the latest and later reads
                // find it again.
                this.OrderDb.Saveable<TagnoCurrentEntity>(entity).ExecuteCommand();
            }
            else
            {
                TagnoCurrentEntity ent = new TagnoCurrentEntity()
                {
                    current = cur,

                    shopcode = userinfo.shopcode,
                    branchcode = userinfo.branchcode,
                    createtime = DateTime.Now

                };
                this.OrderDb.Saveable<TagnoCurrentEntity>(ent).ExecuteCommand();
            }
        }
    }
}
