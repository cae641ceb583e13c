/*
 * Downloads a commodity database and merges its SPU and SKU tables into the local database. The
 * file is saved as temp.db, or as temp.zip that is then extracted to temp.db, in a DataBase folder
 * under the startup directory. Column lists come from entity properties whose SugarColumn
 * attribute is not IsIgnore. A failed download is logged and the method returns quietly; a failed
 * merge is logged and rethrown.
 */
using System;
using System.Linq;
using System.Reflection;
using SqlSugar;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;
using System.Windows.Forms;
using System.IO;

namespace FendaTec.Services.BasicCommodityData
{
   public class LoadComodityByFile
    {
        [MicroMethod]
        public void LoadComodity(string url,string filetype="0")
        {

            string path = Application.StartupPath;
            string tempPath = string.Empty;
            string fileTy = filetype == "0" ? "db" : "zip";
            
            tempPath =path+ @"\DataBase\" + "temp."+ fileTy;

            if (!Directory.Exists(path + @"\DataBase"))
            {
                Directory.CreateDirectory(path + @"\DataBase");
            }
            string dictDb = path + @"\DataBase";

            if (!File.Exists(tempPath))
            {
                // An empty target file is created first; Close releases the handle that
                // File.Create opens.
                File.Create(tempPath).Close();
            }
            if (!FileHelper.HttpDownload(url, tempPath))
            {
                LogHelper.Error(url+"下载异常", new Exception(url + "下载异常"));
                return;
            }
            if (filetype == "1")
            {
                 FileHelper.NewUnZip(tempPath, dictDb,true, "temp.db");
                // After extraction, the attach path points at the extracted temp.db in the same
                // folder.
                tempPath = path + @"\DataBase\" +"temp.db";
            }
         
            //属性解析出来表字段
            var SKUProperties = typeof(SKUEntity).GetProperties().Where(i => i.GetCustomAttributes(typeof(SugarColumn), false) is SugarColumn[] && (i.GetCustomAttributes(typeof(SugarColumn), false) as SugarColumn[]).Any(x => !x.IsIgnore));

            var SPUProperties = typeof(SPUEntity).GetProperties().Where(i => i.GetCustomAttributes(typeof(SugarColumn), false) is SugarColumn[] && (i.GetCustomAttributes(typeof(SugarColumn), false) as SugarColumn[]).Any(x => !x.IsIgnore));
            // These names serve as both the INSERT and the SELECT column lists, so the downloaded
            // tables must hold every mapped column.
            string SkuItemProperties = string.Join(",", SKUProperties.Select(i => i.Name));
            string SpuItemProperties = string.Join(",", SPUProperties.Select(i => i.Name));
            // Single quotes are doubled so that the path stays inside the SQLite string literal.
            // SQLite opens the path itself, so it gets the system's separator (MONO_IOMAP does not reach it).
            string escapedTempPath = tempPath.Replace('\\', Path.DirectorySeparatorChar).Replace("'", "''");
            using (var db = SugarDao.Instance)
            {
                // Deleting before inserting makes re-sent uids replace local rows rather than
                // duplicate them. Local rows whose uids are absent from the file stay untouched.
                string sql = $@"ATTACH DATABASE '{escapedTempPath}' AS 'temp_db';
                                DELETE from SPUEntity where uid in (SELECT DISTINCT uid from temp_db.SPUEntity ) ;
                                INSERT INTO SPUEntity ({SpuItemProperties}) SELECT {SpuItemProperties} from temp_db.SPUEntity;
                                DELETE from SKUEntity where uid in (SELECT DISTINCT uid from temp_db.SKUEntity ) ;
                                INSERT INTO SKUEntity ({SkuItemProperties}) SELECT {SkuItemProperties} from temp_db.SKUEntity;
                                DETACH DATABASE 'temp_db'; ";
                try
                {
                    db.Ado.ExecuteCommand(sql);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("数据操作异常", ex);
                    db.Ado.Close();
                    throw ex;
                }

            }
        }


    }
}
