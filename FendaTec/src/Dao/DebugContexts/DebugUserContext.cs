/*
 * Stores debug user records through the separate DebugDb connection, creating the DebugUser table
 * when it is missing.
 */
using SqlSugar;
using FendaTec.Services;

namespace FendaTec.Dao.DebugContexts
{
    public class DebugUserContext: DbContext<DebugUser>
    {
        public DebugUserContext():base()
        {
            if (!DebugDb.DbMaintenance.IsAnyTable(typeof(DebugUser).Name, false))
            {
                DebugDb.CodeFirst.InitTables<DebugUser>();
            }
        }
        
        public void Insert(DebugUser entity)
        {
            DebugDb.Saveable(entity).ExecuteCommand();
        }

        public DebugUser Query()
        {
            // Returns the DebugUser with the latest createtime.
            return DebugDb.Queryable<DebugUser>().OrderBy(i => i.createtime, OrderByType.Desc).First();
        }

    }
}
