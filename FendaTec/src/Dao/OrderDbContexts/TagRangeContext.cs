/*
 * Keeps numeric ranges in the order database, each with a start, an end and an expiration time,
 * per shop and branch. QueryRange returns the range with the latest expiration. InsertTagRange
 * stores a new range stamped with the current time. UpdateTagRange writes changes to an existing
 * range back and returns the affected row count.
 */
using SqlSugar;
using System;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Order;

namespace FendaTec.Dao.OrderDbContexts
{
    public class TagRangeContext : DbContext<TagRangeEntity>
    {
        public TagRangeContext() : base()
        {
            if (!OrderDb.DbMaintenance.IsAnyTable(typeof(TagRangeEntity).Name, false))
            {
                OrderDb.CodeFirst.InitTables<TagRangeEntity>();
            }
        }

        public TagRangeEntity QueryRange()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Picks, among the user's shop and branch rows, the one whose expiration is latest.
            return OrderDb.Queryable<TagRangeEntity>()
                          .Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode)
                          .OrderBy(i => i.expiration, OrderByType.Desc)
                          .First();
        }

        public TagRangeEntity InsertTagRange(int start, int end)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // expiration starts equal to the creation time, so a new range comes first in
            // QueryRange unless another range has a later expiration.
            var tagRange = new TagRangeEntity
            {
                start = start,
                end = end,
                expiration = DateTime.Now,
                createtime = DateTime.Now,
                shopcode = user.shopcode,
                branchcode = user.branchcode,              
            };
            // ExecuteReturnEntity returns the saved entity rather than a row count.
            return OrderDb.Saveable<TagRangeEntity>(tagRange).ExecuteReturnEntity();
        }

        public int UpdateTagRange(TagRangeEntity entity)
        {
            return OrderDb.Updateable<TagRangeEntity>(entity).ExecuteCommand();
        }
    }
}
