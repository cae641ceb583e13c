/*
 * Defines the ActivationCodeEntity row and a manager that creates its table when missing. The
 * manager saves a row by inserting or updating it according to its id, and reads the row that
 * matches the current user's shop and branch and this device.
 */
using System;
using SqlSugar;
using FendaTec.Core;
using FendaTec.Manager;

namespace FendaTec.Dao.ConfigDbContexts
{
    public class ActivationCodeEntity
    {
        /// <summary>
        /// Identity key assigned by the database; Save treats 0 as a row not yet stored.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        public string equipmentid { get; set; }
        public string aiactivationcode { get; set; }
        public string aichannelname { get; set; }
        public string aichannelcode { get; set; }

        public string servercode { get; set; }

        public string servertel { get; set; }
        public string servername { get; set; }
        public int isopen { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public DateTime createtime { get; set; }
        public DateTime updatetime { get; set; }


        public int issync { get; set; }

        public int channelconfig { get; set; }

        public string poscode { get; set; }

        public string rectjson { get; set; } = "";

    }


    public class ActivationCodeManager : DbContext<ActivationCodeEntity>
    {
        public ActivationCodeManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(ActivationCodeEntity).Name, false))
                Db.CodeFirst.InitTables(typeof(ActivationCodeEntity));
        }


        /// <summary>
        /// An id above zero is taken to mean the row already exists, so updatetime is set to now
        /// and the row is updated by key. Otherwise the row is inserted with createtime and
        /// updatetime as the caller set them.
        /// </summary>
        public void Save(ActivationCodeEntity model)
        {
            if (model.id > 0)//修改
            {
                model.updatetime = DateTime.Now;
                Db.Updateable<ActivationCodeEntity>(model).ExecuteCommand();
            }
            else
            {
                Db.Insertable(model).ExecuteCommand();
            }
        }

        /// <summary>
        /// Matches the logged-in user's shop and branch and the device code from EnvironmentCache,
        /// plus the channel code only when one is given. A query with no match and a query that
        /// throws both return null, so callers cannot tell them apart.
        /// </summary>
        public ActivationCodeEntity GetActivationCodeEntity(string aichannelcode="")
        {
            var user = LoginUserManager.Instance.UserEntity;
            try
            {
                return Db.Queryable<ActivationCodeEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode &&i.equipmentid==
                    EnvironmentCache.Instance.DeviceUniqueCode).
                    WhereIF(!String.IsNullOrEmpty(aichannelcode),q=> q.aichannelcode == aichannelcode)?.First();
            }
            catch (Exception)
            {
              
            }

            return null;
        }
    }
}
