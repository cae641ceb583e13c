/*
 * Runs a SQL query sent in the request against a SQLite database file chosen by name, and returns
 * the first result table as JSON. ExecuteQuery deserializes the request into ExecuteSqlEntity and
 * gets a connection string from GetConnectionString. It then fills a DataSet through
 * SQLiteDataAdapter and hands Tables[0] to DataTableToJson. GetConnectionString is also used by
 * ExecuteSqlService. Failures at each stage are reported through IsSuccess false and a message
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.SqlHelper
{
    [ServiceMapper(Mapper = "executeQuerySql")]
    public class ExecuteQuerySqlService
    {
        [ServiceMethodExecuter]
        public ServiceResult ExecuteQuery(dynamic obj)
        {
            ServiceResult serviceResult=new ServiceResult() { IsSuccess = true};
            try
            {
                LogHelper.Info($"executeQuerySql：{JsonConvert.SerializeObject(obj)}");
                
                // obj.ToString() is expected to yield the request's JSON text, which is parsed
                // into DbName and Sql.
                ExecuteSqlEntity reqData = JsonConvert.DeserializeObject<ExecuteSqlEntity>(obj.ToString());

                var connectionString = GetConnectionString(reqData.DbName);
                if (string.IsNullOrEmpty(connectionString))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "数据库初始化失败";
                    return serviceResult;
                }

                DataSet dsModule = new DataSet();
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = reqData.Sql;
                        SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                        // Fill adds one DataTable per result set, so a statement that returns no
                        // result set leaves Tables empty, which the check below reports as 查询失败.
                        da.Fill(dsModule);
                        conn.Close();
                    }
                }
                if(dsModule.Tables.Count==0)
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "查询失败";
                    return serviceResult;
                }

                // Data.data holds the JSON text produced by DataTableToJson, so the rows arrive as
                // a string inside the response rather than as nested objects; any further result
                // tables are dropped.
                serviceResult.Data = new { data = DataTableToJson(dsModule.Tables[0]) };
                serviceResult.IsSuccess = true;
                serviceResult.ErrorMessge = "查询成功";
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("executeQuerySql err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "查询异常";
                return serviceResult;
            }
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        public static string GetConnectionString(string dbName)
        {
            try
            {
                // For dbName "shop" this gives BaseDirectory/DataBase/shop.db. Any exception is
                // logged and the empty string is returned, which ExecuteQuery treats as a failed
                // initialisation.
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DataBase", dbName + ".db");
                SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
                sb.DataSource = filePath;
                return sb.ToString();
            }
            catch (Exception e)
            {
                LogHelper.Error("GetConnectionString err", e);
            }
            return "";
        }

        /// 将DataTable转换为JSON
        /// <param name="dt">需要转换的DataTable</param>
        public static string DataTableToJson(DataTable dt)
        {
            ArrayList arrayList = new ArrayList();
            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (DataColumn dataColumn in dt.Columns)
                {
                    // Keys are lower-cased column names, so a row with columns Name and Qty
                    // becomes {"name":…,"qty":…}; two columns differing only in case would make
                    // Add throw.
                    dictionary.Add(dataColumn.ColumnName.ToLower(), dataRow[dataColumn.ColumnName]);
                }
                arrayList.Add(dictionary);
            }
            string result = JsonConvert.SerializeObject(arrayList);
            return result;
        }
    }
}
