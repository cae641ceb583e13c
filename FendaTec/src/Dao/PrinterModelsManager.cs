/*
 * Manages printer templates scoped to one rangecode fixed at construction: searching, counting,
 * inserting, editing and deleting them. Unlike PrinterModelManager, it never creates the table and
 * has no "100" all-types code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Utils;


namespace FendaTec.Dao
{
    public class PrinterModelsManager : DbContext<PrinterModel>
    {
        private string _Rangecode;
        public PrinterModelsManager(string rangecode)
        {
            _Rangecode = rangecode;
        }

        public PrinterModel GetInitModelEntity(string type)
        {
            // Gives the first status "1" template of that type within the range, in SearchModel's
            // order, or null when there is none.
            return SearchModel(type, "1").FirstOrDefault();
        }

        public List<PrinterModel> SearchModel(string type, string status)
        {
            return Db.Queryable<PrinterModel>()
                .Where(i => i.rangecode == _Rangecode)
                .WhereIF(!string.IsNullOrEmpty(type), i => i.modeltype == type)
                .WhereIF(!string.IsNullOrEmpty(status), i => i.status == status)
                .OrderBy(i => i.modeltype)
                .OrderBy(i => i.createtime, OrderByType.Asc)
                .OrderBy(i => i.uid, OrderByType.Asc)
                .ToList();
        }

        public PrinterModel GetModelEntityByGuid(string guid)
        {
            // This lookup is by guid alone and does not filter on _Rangecode.
            return Db.Queryable<PrinterModel>().Where(i => i.guid == guid).First();
        }

        public List<PrinterModel> SearchModel(string[] type, string[] status)
        {
            // An empty array drops its filter, while a non-empty one matches any listed value.
            // Neither array may be null, because Length is read.
            return Db.Queryable<PrinterModel>()
                .Where(i => i.rangecode == _Rangecode)
                .WhereIF(type.Length > 0, i => type.Contains(i.modeltype))
                .WhereIF(status.Length > 0, i => status.Contains(i.status))
                .OrderBy(i => i.modeltype)
                .OrderBy(i => i.createtime, OrderByType.Asc)
                .OrderBy(i => i.uid, OrderByType.Asc)
                .ToList();
        }

        public int GetModelNum(string type)
        {
            // A null or empty type counts every template in the range.
            return Db.Queryable<PrinterModel>().Where(d=>d.rangecode==_Rangecode)
                .WhereIF(!string.IsNullOrEmpty(type), d => d.modeltype == type)
                .Count(); ;
        }

        public int EditModel(PrinterModel p)
        {
            return Db.Saveable(p).ExecuteCommand();
        }

        public int InsertModel(PrinterModel p)
        {
            return Db.Insertable(p).ExecuteCommand();
        }

        public int DeleteModel(PrinterModel p)
        {
            // Deletes by the entity's primary key, whatever its rangecode.
            return Db.Deleteable(p).ExecuteCommand();
        }
    }
}
