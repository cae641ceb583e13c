/*
 * Data access for PrinterModel rows in the configuration database, with the lookups scoped to one
 * shop through rangecode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    internal class PrintModelManager : DbContext<PrinterModel>
    {
        public PrintModelManager() { }

        /// <summary>
        /// Picks the first model with status "1" for the shop and type, using SearchModel's
        /// ordering; FirstOrDefault gives null when none match.
        /// </summary>
        public PrinterModel GetInitModelEntity(string shopcode, string type)
        {
            return SearchModel(shopcode, type, "1").FirstOrDefault();
        }

        /// <summary>
        /// The type and status filters apply only when non-empty, so passing null or "" for both
        /// returns every model of the shop. Results are ordered using modeltype, createtime and
        /// uid.
        /// </summary>
        public List<PrinterModel> SearchModel(string shopcode, string type, string status)
        {
            return ConfigDb.Queryable<PrinterModel>().Where(i => i.rangecode == shopcode)
                .WhereIF(!string.IsNullOrEmpty(type), i => i.modeltype == type)
                .WhereIF(!string.IsNullOrEmpty(status), i => i.status == status)
                .OrderBy(i => i.modeltype).OrderBy(i => i.createtime).OrderBy(i => i.uid).ToList();
        }

        public PrinterModel GetModelEntityByGuid(string guid)
        {
            return ConfigDb.Queryable<PrinterModel>().Where(i=>i.guid== guid).First();
        }

        /// <summary>
        /// In this array overload, an empty array skips that filter; otherwise a row matches when
        /// its value equals any element of the array.
        /// </summary>
        public List<PrinterModel> SearchModel(string shopcode, string[] type, string[] status)
        {
            return ConfigDb.Queryable<PrinterModel>().Where(i => i.rangecode == shopcode)
                .WhereIF(type.Length > 0, i => type.Contains(i.modeltype))
                .WhereIF(status.Length > 0, i => status.Contains( i.status))
                .OrderBy(i => i.modeltype).OrderBy(i => i.createtime).OrderBy(i => i.uid).ToList();
        }

        /// <summary>
        /// A null type becomes "", so this counts only models whose type equals the empty string
        /// rather than ignoring the type.
        /// </summary>
        public int GetModelNum(string type, string shopcode)
        {
            type = type ?? "";
            return ConfigDb.Queryable<PrinterModel>().Where(d => 
            d.rangecode == shopcode && d.modeltype == type).Count();
        }

        /// <summary>
        /// Save, insert and delete each return the int from ExecuteCommand.
        /// </summary>
        public int EditModel(PrinterModel p)
        {
            return ConfigDb.Saveable<PrinterModel>(p).ExecuteCommand();
        }

        public int InsertModel(PrinterModel p)
        {
            return ConfigDb.Insertable<PrinterModel>(p).ExecuteCommand();
        }

        public int DeleteModel(PrinterModel p)
        {
            return ConfigDb.Deleteable<PrinterModel>(p).ExecuteCommand();
        }
    }
}
