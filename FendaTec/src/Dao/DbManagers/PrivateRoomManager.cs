/*
 * Manages PrivateRoomEntity rows scoped to the logged-in user's shop and branch. It follows the
 * same save, read-first and delete-scope pattern as the pack-fee and POS-charges managers.
 */
using Newtonsoft.Json;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;
using FendaTec.Dao;

namespace FendaTec.Dao.DbManagers
{
    class PrivateRoomManager : DbContext<PrivateRoomEntity>
    {
        public PrivateRoomManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PrivateRoomEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PrivateRoomEntity>();
            }
        }

        public void Save(PrivateRoomEntity obj)
        {
            Db.Saveable(obj).ExecuteCommand();
        }

        public PrivateRoomEntity QueryPrivateRoom()
        {
            // The current user is read at call time, so results follow whoever is logged in at
            // that moment.
            var user = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<PrivateRoomEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
            if (list != null)
            {
                // A missing row yields a new, empty PrivateRoomEntity rather than null, so callers
                // can read its fields without a null check.
                return list.FirstOrDefault() ?? new PrivateRoomEntity();
            }
            return new PrivateRoomEntity();
        }

        public void DelAllPrivateRoom()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<PrivateRoomEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
