using System;
using System.Data.SQLite;
using System.IO;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /// <summary>
    /// 基础数据加载前备份主库到 DataBase\&lt;主库名&gt;.bk,加载失败或取消时还原,结束后删除备份
    /// </summary>
    public class BaseDataHelper
    {
        public static BaseDataHelper Instance { get; } = new BaseDataHelper();

        private BaseDataHelper()
        { }

        private static string BackupPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "DataBase\\" + FendaTec.Bizlogic.AppContext.Instance.CurrentDbNameV5 + ".bk"; }
        }

        /// <summary>
        /// 备份主库(SQLite在线备份,其它连接可继续读写)
        /// </summary>
        public void BackupData()
        {
            try
            {
                Copy(SugarDao.ConnectionString, "Data Source=" + BackupPath + ";");
            }
            catch (Exception ex)
            {
                LogHelper.Error("BackupData err", ex);
            }
        }

        /// <summary>
        /// 用备份覆盖主库;没有备份时不做任何事
        /// </summary>
        public void RestoreData()
        {
            if (!File.Exists(BackupPath))
            {
                return;
            }
            try
            {
                Copy("Data Source=" + BackupPath + ";", SugarDao.ConnectionString);
            }
            catch (Exception ex)
            {
                LogHelper.Error("RestoreData err", ex);
            }
        }

        public void DeleteBackupData()
        {
            if (File.Exists(BackupPath))
            {
                File.Delete(BackupPath);
            }
        }

        private static void Copy(string from, string to)
        {
            using (var source = new SQLiteConnection(from))
            using (var target = new SQLiteConnection(to))
            {
                source.Open();
                target.Open();
                source.BackupDatabase(target, "main", "main", -1, null, 0);
            }
        }
    }
}
