/*
 * Reads and writes PracticeEntity rows, each carrying a shopcode and branchcode. Reading is
 * limited to the logged-in user's shop and branch. Inserts, saves and deletes act on the given
 * list as it is, matched by the identity primary key uid.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 特定功能
    /// </summary>
    public class PracticeManager : DbContext<PracticeEntity>
    {
        PracticeEntity _PracticeEntity;
        public PracticeManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(PracticeEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<PracticeEntity>();
            }
        }

        public PracticeManager(PracticeEntity practiceEntity)
        {
            _PracticeEntity = practiceEntity;
        }

        public List<PracticeEntity> GetPracticeList()
        {
           // Needs a logged-in user, and the two Where calls combine with AND.
           return this.Db.Queryable<PracticeEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).ToList()?? new List<PracticeEntity>();
        }
        
        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="listModel"></param>
        /// <returns></returns>
        public int InsertPractice(List<PracticeEntity> listModel)
        {
            int k = Db.Insertable<PracticeEntity>(listModel).ExecuteCommand();
            return k;
        }

        public int BulkSaveOrUpdate(List<PracticeEntity> list) {
            // Rows whose uid exists are updated and the others inserted. Returns the affected
            // count.
            return Db.Saveable<PracticeEntity>(list).ExecuteCommand();
        }

        public int DeletePractice(List<PracticeEntity> list) {
            // Deletes by each entity's uid, ignoring shop and branch.
            return Db.Deleteable<PracticeEntity>(list).ExecuteCommand();
        }

    }
}
