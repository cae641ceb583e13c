/*
 * Stores network line choices per terminal in the main database. NetworkManager creates its table
 * when missing and saves a record by update or insert depending on its id. It reads the record
 * whose equipmentid equals the value returned by RegHelper.GetKey2().
 */
using System;
using System.Linq;
using FendaTec.Bizlogic;
using SqlSugar;

namespace FendaTec.Dao.Contexts
{
    public class NetworkEntity
    {       
        /// <summary>
        /// 自增长ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 网络线路
        /// </summary>
        public int lineid { get; set; }
        /// <summary>
        /// 终端设备号
        /// </summary>
        public string equipmentid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updatetime { get; set; }
    }
    public class NetworkManager : DbContext<NetworkEntity>
    {
        public NetworkManager()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(NetworkEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(NetworkEntity));
            }
        }

        /// <summary>
        /// An id above zero selects an update; unlike ActivationCodeManager.Save, updatetime is not
        /// set here, so the timestamps are whatever the caller put on the model.
        /// </summary>
        public void Save(NetworkEntity model)
        {
            if (model.id > 0)
            {
                Db.Updateable<NetworkEntity>(model).ExecuteCommand();
            }
            else
            {
                Db.Insertable<NetworkEntity>(model).ExecuteCommand();
            }
        }

        /// <summary>
        /// Returns null when no row matches, or when reading the key or running the query throws.
        /// </summary>
        public NetworkEntity GetNetworkEntity()
        {
            try
            {
                string deviceUniqueCode = RegHelper.GetKey2();
                return Db.Queryable<NetworkEntity>().Where(i => i.equipmentid == deviceUniqueCode)?.First();
            }
            catch(Exception e)
            {
            }
            return null;
        }
        
    }
}
