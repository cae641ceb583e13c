/*
 * Keeps charge settings per shop and branch, keyed by chargesCode and searchable by name. Reads
 * and the bulk delete take the scope from the logged-in user when called, and the list overloads
 * of Add and UpdateEntity handle many settings in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class PosChargesSetManager : DbContext<PosChargesSetEntity>
    {
        public PosChargesSetManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("PosChargesSetEntity", false))
            {
                Db.CodeFirst.InitTables<PosChargesSetEntity>();
            }
        }
        /// <summary>
        /// Removes every setting of the current shop and branch without reporting how many rows
        /// went.
        /// </summary>
        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<PosChargesSetEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
        public List<PosChargesSetEntity> GetDataList()
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<PosChargesSetEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).ToList();
        }

        /// <summary>
        /// Returns the setting with that code, or null when none exists in this shop and branch.
        /// </summary>
        public PosChargesSetEntity GetEntity(string chargesCode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<PosChargesSetEntity>().First(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.chargesCode == chargesCode);
        }

        /// <summary>
        /// An empty chargesCodeList adds no code filter, so every code passes rather than none, and
        /// keyword matches as a substring of chargesName: an empty list with keyword "tea" returns
        /// all settings whose name contains "tea". The list must not be null, since Count is read
        /// before the query runs.
        /// </summary>
        public List<PosChargesSetEntity> GetPosChargesList(List<string> chargesCodeList, string keyword)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<PosChargesSetEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode)
                .WhereIF(!string.IsNullOrEmpty(keyword), t => t.chargesName.Contains(keyword))
                .WhereIF(chargesCodeList.Count>0, t => chargesCodeList.Contains(t.chargesCode)).ToList();
        }

        public int Add(PosChargesSetEntity entity)
        {
            return Db.Insertable<PosChargesSetEntity>(entity).ExecuteCommand();
        }

        public int Add(List<PosChargesSetEntity> list)
        {
            return Db.Insertable<PosChargesSetEntity>(list).ExecuteCommand();
        }

        public int UpdateEntity(PosChargesSetEntity entity)
        {
            return Db.Updateable<PosChargesSetEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Updates each listed setting by its primary key and returns the total affected rows.
        /// </summary>
        public int UpdateEntity(List<PosChargesSetEntity> list)
        {
            return Db.Updateable<PosChargesSetEntity>(list).ExecuteCommand();
        }
    }
}
