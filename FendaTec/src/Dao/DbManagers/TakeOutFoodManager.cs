/*
 * Reads and writes TakeOutFoodEntity rows by their int id, with no shop or branch scope. The
 * parameterless constructor creates the table if it is absent. The other constructor only stores
 * the entity it is given.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class TakeOutFoodManager : DbContext<TakeOutFoodEntity>
    {
        TakeOutFoodEntity _TakeOutFoodEntity;
        public TakeOutFoodManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(TakeOutFoodEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<TakeOutFoodEntity>();
            }
        }

        public TakeOutFoodManager(TakeOutFoodEntity TakeOutFoodEntity)
        {
            _TakeOutFoodEntity = TakeOutFoodEntity;
        }

        /// <summary>
        /// 根据条件拿数据
        /// </summary>
        /// <returns></returns>
        public TakeOutFoodEntity GetTakeOutFoodEntityBySkuCode(int id)
        {

            // Despite the method name, this matches on id. No row returns null; otherwise the
            // first match is returned.
            List<TakeOutFoodEntity> lst = Db.Queryable<TakeOutFoodEntity>().Where(it => it.id == id).ToList();
            if (lst != null && lst.Count > 0)
            {
                TakeOutFoodEntity entity = lst?.FirstOrDefault();
                if (entity == null) entity = new TakeOutFoodEntity();
                return entity;
            }
            else return null;
        }

        /// <summary>
        /// 取出全部
        /// </summary>
        /// <returns></returns>
        public List<TakeOutFoodEntity> GetTakeOutFoodEntityList()
        {
            // Returns every row in the table, unfiltered.
            return Db.Queryable<TakeOutFoodEntity>().ToList();
        }



        /// <summary>
        /// 添加关联信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertTakeOutFoodEntity(TakeOutFoodEntity account)
        {
            // Saveable updates the row if its primary key exists and inserts it otherwise. Returns
            // the affected rows.
            int k = Db.Saveable<TakeOutFoodEntity>(account).ExecuteCommand();
            return k;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteTakeOutFoodEntity(int id)
        {
            // SqlSugar builds the filter from the primary key of the passed entity, on which only
            // id is set. Returns the rows deleted, or 0 if none match.
            int k = Db.Deleteable<TakeOutFoodEntity>().Where(new TakeOutFoodEntity() { id = id }).ExecuteCommand();
            return k;
        }


    }
}
