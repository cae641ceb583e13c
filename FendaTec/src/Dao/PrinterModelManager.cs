/*
 * Looks up printer templates by type and status and saves them; the parameterless constructor
 * creates the PrinterModel table on first use. SearchModel is the shared query, and the init-model
 * methods narrow it to status "1" and take the first match in its sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Utils;
using log4net;
namespace FendaTec.Dao
{
    public class PrinterModelManager : DbContext<PrinterModel>
    {
        private UserEntity _UserEntity;
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public PrinterModelManager()
        {
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(PrinterModel).Name))
            {
                base.Db.CodeFirst.InitTables<PrinterModel>();
            }
        }

        public PrinterModelManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }

        public string GetInitModel(string type)
        {
            PrinterModel model = GetInitModelEntity(type);
            if (model != null)
            {
                // Returns the template text of that entity; null means no template of that type
                // has status "1".
                return model.model;
            }
            return null;
        }

        public PrinterModel GetInitModelEntity(string type) {
            return SearchModel(type,"1").FirstOrDefault();
        }

        public PrinterModel GetModelEntityByGuid(string modelcode) {
            return Db.Queryable<PrinterModel>().Where(i => i.guid == modelcode).First();
        }

        public List<PrinterModel> SearchModel(string type, string status)
        {
            // Type "100" adds an always-true filter and skips the type filter, so it returns every
            // type, as a null or empty type also does. A null or empty status drops the status
            // filter. Results sort by modeltype, then createtime, then uid.
            return Db.Queryable<PrinterModel>()
                .WhereIF("100".Equals(type),d=>d.guid==d.guid)
                .WhereIF(!string.IsNullOrEmpty(type) && !"100".Equals(type), d => d.modeltype == type)
                .WhereIF(!string.IsNullOrEmpty(status), d => d.status == status)
                .OrderBy(i => i.modeltype)
                .OrderBy(i => i.createtime, OrderByType.Asc)
                .OrderBy(i => i.uid, OrderByType.Asc)
                .ToList();
        }

        public int EditModel(PrinterModel p) {
            // Inserts the template, or updates the row with the same primary key.
            return Db.Saveable(p).ExecuteCommand();
        }
    }
}
