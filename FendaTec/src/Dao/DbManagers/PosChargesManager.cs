/*
 * Manages PosChargesEntity rows for the logged-in user's shop and branch. The constructor creates
 * the table if it is missing. Save writes a row, GetInfo reads one, and DelAllInfo deletes that
 * scope.
 */
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;

namespace FendaTec.Dao.DbManagers
{
    public class PosChargesManager : DbContext<PosChargesEntity>
    {
        public PosChargesManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PosChargesEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PosChargesEntity>();
            }
        }

        public void Save(PosChargesEntity obj)
        {
            Db.Saveable(obj).ExecuteCommand();
        }

        public PosChargesEntity GetInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<PosChargesEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
            if (list != null)
            {
                // GetInfo never returns null. No matching row yields a fresh PosChargesEntity, and
                // with several matches the first is taken.
                return list.FirstOrDefault() ?? new PosChargesEntity();
            }
            return new PosChargesEntity();
        }

        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Only rows for the current shop and branch are deleted; rows of other branches
            // remain.
            Db.Deleteable<PosChargesEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
