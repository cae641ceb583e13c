/*
 * Creates the SPUEntity table when missing and defines CommodityData, one page of SPUEntity
 * results with its total, page index, page size and search keyword.
 */
using System.Collections.Generic;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.Contexts
{
    public class SPUContext : DbContext<SPUEntity>
    {
        public SPUContext()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(SPUEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(SPUEntity));
            }
        }
        public class CommodityData
        {
            /// <summary>
            /// Starts as an empty list, so a new page has no items rather than null.
            /// </summary>
            public List<SPUEntity> Lst { get; set; } = new List<SPUEntity>();
            public int Total { get; set; }
            public int PageIndex { get; set; }
            public int PageSize { get; set; }
            public string Keyword { get; set; }
        }

    }

   

}
