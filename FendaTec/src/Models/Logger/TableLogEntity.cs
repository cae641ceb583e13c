/*
 * Stores a simple log entry: a key, its text content and a creation time, with a
 * database-generated identity id.
 */
using SqlSugar;
using System;
using FendaTec.Models.Logger;

namespace FendaTec.Models.Logger
{
    public class TableLogEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { set; get; }

        public DateTime createtime { set; get; }

        public string key { set; get; }

        public string content { set; get; }
    }
}
