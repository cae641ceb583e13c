/*
 * Keeps one rectangle, stored as string coordinates, in the database reached through ConfigDb
 * rather than Db, and creates its table when missing. Save replaces the stored rectangle, and
 * Query reads it back or falls back to defaults built in code.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;
using FendaTec.Manager;

namespace FendaTec.Dao.ConfigDbContexts
{
    public class RectContext : DbContext<RectEntity>
    {
        public RectContext()
        {
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(RectEntity).Name, false))
                ConfigDb.CodeFirst.InitTables<RectEntity>();
        }


        /// <summary>
        /// When any row exists, the row with uid 1 is deleted first, so the new rect, whose uid
        /// defaults to 1, is then inserted fresh; rows with other uids are left in place.
        /// </summary>
        public void Save(RectEntity rect)
        {
            if (ConfigDb.Queryable<RectEntity>().Count() > 0)
            {
                ConfigDb.Deleteable<RectEntity>().Where(i => i.uid == 1).ExecuteCommand();
                ConfigDb.Saveable<RectEntity>(rect).ExecuteCommand();
                return;
            }

            ConfigDb.Saveable<RectEntity>(rect).ExecuteCommand();
        }

        public RectEntity Query()
        {
            if (ConfigDb.Queryable<RectEntity>().Count() > 0)
            {
                return ConfigDb.Queryable<RectEntity>().First();
            }
            else
            {
              // The defaults are returned but not saved, so Query keeps returning them until Save
              // is called.
              return new RectEntity()
                {
                    x = "1",
                    y = "1",
                    w = "639",
                    h = "479"
                };
            }
        }
    }

    public class RectEntity
    {
        public string x { get; set; }
        public string y { get; set; }
        public string w { get; set; }
        public string h { get; set; }

        /// <summary>
        /// A key that is not an identity column and defaults to 1, so every rect saved without
        /// changing uid targets the same row.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = false)]
        public int uid { get; set; } = 1;
    }
}
