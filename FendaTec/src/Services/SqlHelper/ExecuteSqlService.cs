/*
 * Executes a non-query SQL statement sent in the request against the same named SQLite database
 * files that ExecuteQuerySqlService resolves, and returns the affected row count. The request is
 * parsed into ExecuteSqlEntity, and the connection string comes from
 * ExecuteQuerySqlService.GetConnectionString. Exceptions are logged and reported as 执行异常.
 */
using System;
using System.Data.SQLite;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SqlHelper
{
    [ServiceMapper(Mapper = "executeSql")]
    public class ExecuteSqlService
    {
        [ServiceMethodExecuter]
        public ServiceResult Execute(dynamic obj)
        {
            ServiceResult serviceResult = new ServiceResult() { IsSuccess = true };
            try
            {
                LogHelper.Info($"executeSql：{JsonConvert.SerializeObject(obj)}");
                
                ExecuteSqlEntity reqData = JsonConvert.DeserializeObject<ExecuteSqlEntity>(obj.ToString());

                var connectionString = ExecuteQuerySqlService.GetConnectionString(reqData.DbName);
                if (string.IsNullOrEmpty(connectionString))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "数据库初始化失败";
                    return serviceResult;
                }

                int affactedRows=0;
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = reqData.Sql;
                        // ExecuteNonQuery returns the number of rows changed by the statement.
                        affactedRows = cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }

                serviceResult.Data = new { rows = affactedRows.ToString() };
                // Success depends on the count: a statement that changes no rows returns IsSuccess
                // false, and the count is sent back as a string in Data.rows.
                serviceResult.IsSuccess = affactedRows > 0;
                serviceResult.ErrorMessge = "执行成功";
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("executeSql err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "执行异常";
                return serviceResult;
            }
        }
    }
}
