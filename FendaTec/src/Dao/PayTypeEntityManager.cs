/*
 * Saves pay types in bulk, inserting or updating each by primary key and returning the affected
 * row count. The parameterless constructor first creates the pay type table if it is missing.
 */
using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class PayTypeEntityManager : DbContext<PayTypeEntity>
    {
        private UserEntity _UserEntity;

        public PayTypeEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PayTypeEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PayTypeEntity>();
            }
        }

        public PayTypeEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public int BulkSaveOrUpdate(List<PayTypeEntity> list)
        {
            return Db.Saveable(list).ExecuteCommand();
        }
    }
}
