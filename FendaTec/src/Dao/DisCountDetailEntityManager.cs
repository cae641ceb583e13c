/*
 * Reads and writes DisCountDetailEntity rows through the Db client inherited from DbContext. The
 * parameterless constructor creates the table when it is missing, and the UserEntity constructor
 * only stores the user without that check. The delete methods scope rows by the shop and branch of
 * LoginUserManager.Instance.UserEntity, not by the stored field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Manager;

namespace FendaTec.Dao
{
    public class DisCountDetailEntityManager : DbContext<DisCountDetailEntity>
    {
        UserEntity _UserEntity;
        public DisCountDetailEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(DisCountDetailEntity).Name))
            {
                Db.CodeFirst.InitTables<DisCountDetailEntity>();
            }
        }
        public DisCountDetailEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 插入方法
        /// </summary>
        public int InsertDisCountDetail(DisCountDetailEntity d)
        {
            return Db.Insertable(d).ExecuteCommand();
        }

        /// <summary>
        /// Saveable inserts the row when its primary key is not stored yet, and otherwise updates
        /// it.
        /// </summary>
        public int SaveOrUpdateDisCountDetail(DisCountDetailEntity d)
        {
            return Db.Saveable(d).ExecuteCommand();
        }
        public int SaveOrUpdateDisCountDetail(List<DisCountDetailEntity> list)
        {
            return Db.Saveable(list).ExecuteCommand();
        }

        /// <summary>
        /// 根据单号删除数据
        /// </summary>
        /// <param name="ticketCode"></param>
        /// <returns></returns>
        public int DeleteDisCountByTicketCode(string ticketCode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deletes only the rows of this ticket that belong to the logged-in user's shop and
            // branch.
            return Db.Deleteable<DisCountDetailEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && i.ticketcode == ticketCode).ExecuteCommand();
        }
        /// <summary>
        /// 根据多个单号删除数据
        /// </summary>
        /// <param name="ticketCodeList"></param>
        /// <returns></returns>
        public int DeleteDisCountByTicketCode(List<string> ticketCodeList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deletes, within the user's shop and branch, rows whose ticketcode is in the list,
            // using one IN condition rather than one call per ticket.
            return Db.Deleteable<DisCountDetailEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && ticketCodeList.Contains(i.ticketcode)).ExecuteCommand();
        }


    }
}
