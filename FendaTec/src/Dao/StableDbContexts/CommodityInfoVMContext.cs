/*
 * Creates the CommodityInfoVM table on first use and returns the last stored row for the logged-in
 * user's shop and branch.
 */
using AutoMapper;
using FendaTec.Models;
using FendaTec.Manager;
using System.Linq;

namespace FendaTec.Dao.StableDbContexts
{
    public class CommodityInfoVMContext : DbContext<CommodityInfoVM>
    {
        public CommodityInfoVMContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CommodityInfoVM).Name, false))
            {
                Db.CodeFirst.InitTables<CommodityInfoVM>();
            }

            
        }
        public CommodityInfoVM GetLastRequestTime()
        {
            UserEntity it_User = LoginUserManager.Instance.UserEntity;
            string shopcode = it_User.shopcode;
            string branchcode = it_User.branchcode;
            // The query has no ORDER BY, so "last" means the last row in the order the database
            // returns them.
            var list = Db.Queryable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
            if (list != null && list.Count > 0)
            {
                CommodityInfoVM version = list[list.Count - 1];
                if (version != null)
                {
                    return version;
                }
            }


            // Returns a new, empty object instead of null when there is no match, so callers get
            // default field values.
            return new CommodityInfoVM();
        }

       
    }
}
