/*
 * Reads and saves the customer display configuration, held as the first row of its table; the
 * parameterless constructor creates the table if missing.
 */
using SqlSugar;
using FendaTec.Models;
using System.Linq;

namespace FendaTec.Dao
{
    public class CustomerShowConfigEntityManager : DbContext<CustomerShowConfigEntity>
    {
        private UserEntity _UserEntity = null;

        public CustomerShowConfigEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CustomerShowConfigEntity).Name, false))
                Db.CodeFirst.InitTables<CustomerShowConfigEntity>();
        }

        public CustomerShowConfigEntityManager(UserEntity userEntity)
        {
            this._UserEntity = userEntity;
        }

        public CustomerShowConfigEntity GetCustomerShowConfigEntity()
        {
            // Returns null on an empty table; any rows after the first are ignored.
            return Db.Queryable<CustomerShowConfigEntity>().First();
        }

        public int EditCustomerShowConfig(CustomerShowConfigEntity c)
        {
            // Saveable inserts the config when its key is new and updates it otherwise, returning
            // the affected row count.
            return Db.Saveable(c).ExecuteCommand();
        }

    }
}
