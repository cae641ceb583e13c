/*
 * Reads and writes AIElectronicScaleEntity rows looked up by skuuid through the inherited Db
 * connection. The parameterless constructor creates the table if it is absent. The constructor
 * taking an entity only stores it and skips that check, so instances built with it rely on the
 * table already existing.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class AIElectronicScaleManager : DbContext<AIElectronicScaleEntity>
    {
        AIElectronicScaleEntity _AIElectronicScaleEntity;
        public AIElectronicScaleManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(AIElectronicScaleEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<AIElectronicScaleEntity>();
            }
        }

        public AIElectronicScaleManager(AIElectronicScaleEntity AIElectronicScaleEntity)
        {
            _AIElectronicScaleEntity = AIElectronicScaleEntity;
        }

        /// <summary>
        /// 秤打印
        /// </summary>
        public AIElectronicScaleEntity GetAIElectronicScale(string skuuid) {

            // Loads every row for the skuuid and returns the first one. An empty result returns
            // null rather than an empty entity, so callers must check for null.
            List<AIElectronicScaleEntity> lst = Db.Queryable<AIElectronicScaleEntity>().Where(it => it.skuuid == skuuid).ToList();
            if (lst != null && lst.Count > 0)
            {
                AIElectronicScaleEntity entity = lst?.FirstOrDefault();
                if (entity == null) entity = new AIElectronicScaleEntity();
                 return entity;
            }
            else return null;
        }

        /// <summary>
        /// 添加关联信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertAIElectronicScaleEntity(AIElectronicScaleEntity account)
        {
            // Saveable inserts when no row has the entity's primary key and updates otherwise. It
            // returns the affected row count.
            int k = Db.Saveable<AIElectronicScaleEntity>(account).ExecuteCommand();
            return k;
        }

    }
}
