/*
 * Stores the device's network record. Save picks update or insert from the id. GetNetworkEntity
 * looks up the row for the current device, using the key returned by RegHelper.GetKey2 as
 * equipmentid.
 */
using System;
using System.Linq;
using FendaTec.Bizlogic;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 设备网络记录表
    /// </summary>
    public class NetworkManager : DbContext<NetworkEntity>
    {
        public NetworkManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(NetworkEntity).Name, false))
            {
                Db.CodeFirst.InitTables(typeof(NetworkEntity));
            }
        }

        /// <summary>
        ///增加或修改
        /// </summary>
        /// <returns></returns>
        public void Save(NetworkEntity model)
        {
            // An id above zero is treated as an existing row to update. Zero or a negative id
            // inserts a new row.
            if( model.id > 0)
            {
                Db.Updateable(model).ExecuteCommand();
            }
            else
            {
                Db.Insertable(model).ExecuteCommand();
            }
        }
        /// <summary>
        ///查询网络
        /// </summary>
        /// <returns></returns>
        public NetworkEntity GetNetworkEntity()
        {
            // Any failure, including one while reading the device key, is swallowed and reported
            // as a null result.
            try
            {
                string deviceUniqueCode = RegHelper.GetKey2(false);
                return Db.Queryable<NetworkEntity>().Where(i => i.equipmentid == deviceUniqueCode)?.First();
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
