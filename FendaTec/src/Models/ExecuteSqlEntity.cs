using Newtonsoft.Json;

namespace FendaTec.Models
{
    /// <summary>
    /// 执行sql实体类
    /// </summary>
    public class ExecuteSqlEntity
    {
        /// <summary>
        /// 备份数据库名
        /// </summary>
        [JsonProperty("dbName")]
        public string DbName { get; set; }

        /// <summary>
        /// sql语句：insert into xxx...;
        /// </summary>
        [JsonProperty("sql")]
        public string Sql { get; set; }
    }
}
