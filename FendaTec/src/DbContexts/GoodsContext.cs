/*
 * Entity Framework 6 context for the SQLite goods database named by
 * AppContext.Instance.CurrentDbNameV5, with sets for SPU and SKU goods. Each read of Instance
 * builds a new connection and a new context that owns it, so callers should dispose the context
 * they get. OnModelCreating installs the SQLite.CodeFirst initializer, which creates the database
 * when it does not exist.
 */
using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.Common;
using SQLite.CodeFirst;
using FendaTec.Models;

namespace FendaTec.DbContexts
{
    /// <summary>
    /// 商品数据库
    /// </summary>
    public class GoodsContext : DbContext
    {
        /// <summary>
        /// Built once, when the class is first used, so a later change to CurrentDbNameV5 does not
        /// reach new contexts. BaseDirectory already ends with a separator, so the path holds a
        /// doubled backslash, which Windows accepts.
        /// </summary>
        private static string dbPath = @"Data Source=" + AppDomain.CurrentDomain.BaseDirectory + @"\DataBase\"+ Bizlogic.AppContext.Instance.CurrentDbNameV5;
        public static GoodsContext Instance
        {
            get
            {
                var factory = SQLiteProviderFactory.Instance;
                var connection = factory.CreateConnection();
                connection.ConnectionString = dbPath;

                return new GoodsContext(connection);
            }
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        public DbSet<SPUEntity> SpuGoods { get; set; }

        /// <summary>
        /// 规格信息
        /// </summary>
        public DbSet<SKUEntity> SkuGoods { get; set; }

        /// <summary>
        /// Passing true to the base constructor makes the context dispose the connection together
        /// with itself.
        /// </summary>
        private GoodsContext(DbConnection con)
            : base(con, true)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            var sqliteConnectionInitializer = new SqliteCreateDatabaseIfNotExists<GoodsContext>(modelBuilder);
            Database.SetInitializer(sqliteConnectionInitializer);
        }
    }
}
