/*
 * Reads and saves the printer configuration held in the PrinterConfigEntity table, which the
 * parameterless constructor creates when it is absent.
 */
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /// <summary>
    /// 打印配置数据库访问管理类
    /// </summary>
    public class PrinterConfigEntityManager : DbContext<PrinterConfigEntity>
    {
        private UserEntity _UserEntity;
        public PrinterConfigEntityManager()
        {
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(PrinterConfigEntity).Name))
            {
                base.Db.CodeFirst.InitTables<PrinterConfigEntity>();
            }
        }

        public PrinterConfigEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public PrinterConfigEntity GetPrinterConfigEntity() {
            // Takes the first row, with no filter or order, as the configuration.
            return Db.Queryable<PrinterConfigEntity>().First();
        }

        public int EditPrinterConfig(PrinterConfigEntity c)
        {
            // Inserts the configuration, or updates the row with the same primary key.
            return Db.Saveable(c).ExecuteCommand();
        }
    }
}
