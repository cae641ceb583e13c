/*
 * Maps a unit record for SqlSugar in which every column, including the id primary key, is nullable
 * text, so the create and update times and the required flag are stored as strings rather than
 * typed values.
 */
using System;

namespace FendaTec.ModelsOld
{
   public class UnitEntity
    {
        [SqlSugar.SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public String id { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String shopcode { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String unitname { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String unitcode { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String createuser { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public  String createtime { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String updateuser { get; set; }
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String updatetime { get; set; }
        /// <summary>
        /// Kept as a string rather than a bool; its values are not interpreted here.
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public String required { get; set; }
    }
}
