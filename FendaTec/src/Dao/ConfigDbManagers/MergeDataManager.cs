/*
 * Records whether a data merge has already run by keeping rows in the merge_data table.
 * IsFirstMerge reports true while the table is missing or empty. InsertMergeCount creates the
 * table if needed and appends one row stamped with the current time, so calling it after a merge
 * makes later IsFirstMerge calls return false.
 */
using System;
using System.Linq;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    [SugarTable("merge_data")]
    public class MergeData
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public String merge_data { get; set; }


        [SugarColumn(IsNullable = true)]
        public String merge_val { get; set; }
    }
    public class MergeDataManager : DbContext<MergeData>
    {
        /// <summary>
        /// 是否第一次合并
        /// </summary>
        /// <returns></returns>
        public Boolean IsFirstMerge()
        {
            //v4.6.4增加其他库版本生成时需要新增

            if (!ConfigDb.DbMaintenance.IsAnyTable("merge_data"))
            {
                return true;
            }
            // Loads every row only to count them; any row at all means a merge was recorded.
            if (ConfigDb.Queryable<MergeData>().ToList().Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void InsertMergeCount()
        {
            //v4.6.4增加其他库版本生成时需要新增

            if (!ConfigDb.DbMaintenance.IsAnyTable("merge_data"))
            {
                ConfigDb.CodeFirst.InitTables<MergeData>();
            }

            ConfigDb.Insertable<MergeData>(new MergeData { merge_data = DateTime.Now.ToString(), merge_val = "default" }).ExecuteCommand();
        }
    }
}
