/*
 * Saves member records in bulk, inserting or updating each by primary key and returning the
 * affected row count. The parameterless constructor first creates the member table if it is
 * missing.
 */
using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class MemberEntityManager : DbContext<MemberEntity>
    {
        private UserEntity _UserEntity;

        public MemberEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(MemberEntity).Name, false))
            {
                Db.CodeFirst.InitTables<MemberEntity>();
            }
        }

        public MemberEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public int BulkSaveOrUpdate(List<MemberEntity> list)
        {
            return Db.Saveable(list).ExecuteCommand();
        }
    }
}
