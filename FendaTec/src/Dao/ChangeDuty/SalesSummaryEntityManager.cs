using System;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Dao.ChangeDuty
{
    /// <summary>
    /// Sales totals of a shift per order type. The parameterless constructor creates the table
    /// when it is missing.
    /// </summary>
    public class SalesSummaryEntityManager : DbContext<SalesSummaryEntity>
    {
        public SalesSummaryEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SalesSummaryEntity).Name, false))
                Db.CodeFirst.InitTables<SalesSummaryEntity>();
        }

        /// <summary>
        /// The row of the shift and order type, or null. An empty shop or branch means the
        /// logged-in user's; an empty billsource adds no filter.
        /// </summary>
        public SalesSummaryEntity GetSalesSummaryEntity(string changedutycode, string ordertype, string shopcode, string branchcode, string billsource)
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }

            if (string.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }

            return Db.Queryable<SalesSummaryEntity>()
                .Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode && it.ordertype == ordertype)
                .WhereIF(!String.IsNullOrEmpty(billsource), it => it.billsource == billsource)
                .First();
        }
    }
}
