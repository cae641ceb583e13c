/*
 * Reads and writes restaurant table configuration rows in the main database (Db), and creates the
 * table on first use. Methods that look up or change tables by number, ticket code or join code
 * scope their query to the logged-in user's shop and branch, read from LoginUserManager at call
 * time. Add, UpdateEntity and SaveOrUpdate write entities as given. The targeted updates use
 * SetColumns, so only the listed columns change and all other columns on the matched rows keep
 * their values. They return the affected row count, where 0 means nothing matched.
 */
using log4net;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Dao.Restaurant
{
    /// <summary>
    /// 餐桌配置
    /// </summary>
    public class RestaurantTableConfigManager : DbContext<RestaurantTableConfigEntity>
    {

        public RestaurantTableConfigManager()
        {
            // The check uses the entity type's name as the table name, so the table is created
            // only when it does not exist yet and existing data is left alone.
            if (!this.Db.DbMaintenance.IsAnyTable(typeof(RestaurantTableConfigEntity).Name))
            {
                this.Db.CodeFirst.InitTables<RestaurantTableConfigEntity>();
            }
        }

        #region 删除菜桌

        /// <summary>
        /// 删除桌位
        /// 根据门店号，餐桌号
        /// </summary>
        /// <param name="tableNoList"></param>
        public void DelTableList(List<string> tableNoList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Only tables of the current shop and branch whose number is in tableNoList are
            // deleted, and numbers that are not found are ignored.
            this.Db.Deleteable<RestaurantTableConfigEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && tableNoList.Contains(i.tableno)).ExecuteCommand();
        }

        #endregion

        #region 查询

        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<RestaurantTableConfigEntity> GetDataList(QueryRestaurantTableConfigRequest request, out int totalAll)
        {
            // An out parameter must be assigned before it can be passed by ref, and ToPageList
            // then overwrites it with the count of all matching rows before paging.
            totalAll = 0;

            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Each WhereIF adds its filter only when its condition holds. isjoin filters only for
            // "1", so "0" or empty returns joined and unjoined tables alike, and appointmentstatus
            // "0" likewise means no status filter. The keyword matches a substring of either the
            // table number or the name. For example, isjoin "1", keyword "A" and page 2 of size 10
            // return rows 11 to 20 of the joined tables whose number or name contains "A".
            return this.Db.Queryable<RestaurantTableConfigEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).
                WhereIF(!String.IsNullOrEmpty(request.isjoin) && request.isjoin == "1", (t => t.isjoin == request.isjoin)).
                WhereIF(!String.IsNullOrEmpty(request.keyword), (t => t.tableno.Contains(request.keyword) || t.tablename.Contains(request.keyword))).
                WhereIF(!String.IsNullOrEmpty(request.areaid), (t => t.tablearea == request.areaid)).
                WhereIF(!String.IsNullOrEmpty(request.categorycode), (t => t.categorycode == request.categorycode)).
                WhereIF(!String.IsNullOrEmpty(request.appointmentstatus) && request.appointmentstatus != "0", (t => t.appointmentStatus == request.appointmentstatus)).
               ToPageList(request.page, request.pageSize, ref totalAll);
        }

        public RestaurantTableConfigEntity GetTableConfigInfo(string tableno)
        {

            UserEntity user = LoginUserManager.Instance.UserEntity;
            // First returns null when no table with this number exists in the shop and branch, and
            // the caller receives that null.
            var entity = this.Db.Queryable<RestaurantTableConfigEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno).First();

            return entity;
        }



        public List<RestaurantTableConfigEntity> GetTableList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Returns every table of the shop and branch, unpaged and in any status.
            return this.Db.Queryable<RestaurantTableConfigEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).ToList();
        }

        /// <summary>
        /// 开台桌位
        /// </summary>
        /// <returns></returns>
        public List<RestaurantTableConfigEntity> GetOpenTableList()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Status "1" is the open state, so only opened tables are returned.
            return this.Db.Queryable<RestaurantTableConfigEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.appointmentStatus == "1").ToList();
        }

        public List<RestaurantTableConfigEntity> GetOpenTableList(List<string> ticketcodeList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Narrows the open tables further to those whose ticket code is in ticketcodeList, so
            // a table with an empty ticket code matches only if the list holds an empty string.
            return this.Db.Queryable<RestaurantTableConfigEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.appointmentStatus == "1" && ticketcodeList.Contains(it.tableTicketcode)).ToList();
        }

        public RestaurantTableConfigEntity GetTableDetailInfo(string tableno)
        {

            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Runs the same lookup as GetTableConfigInfo and returns null when the table number is
            // not found.
            var entity = this.Db.Queryable<RestaurantTableConfigEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno).First();

            return entity;
        }


        /// <summary>
        /// 根据单据编码获取桌位信息
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public RestaurantTableConfigEntity GetTableDetailInfoByTicketcode(string ticketcode)
        {

            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Matches on the table's ticket code, and if several tables share that code, First
            // returns only one of them.
            var entity = this.Db.Queryable<RestaurantTableConfigEntity>().
                Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableTicketcode == ticketcode).First();

            return entity;
        }

        #endregion


        #region 新增修改

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Add(RestaurantTableConfigEntity entity)
        {
            // Inserts the entity as given, shop and branch included, and returns the inserted row
            // count.
            return this.Db.Insertable<RestaurantTableConfigEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int Add(List<RestaurantTableConfigEntity> list)
        {
            // Inserts the whole list in one call, and the result is the number of rows inserted.
            return this.Db.Insertable<RestaurantTableConfigEntity>(list).ExecuteCommand();
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int UpdateEntity(RestaurantTableConfigEntity entity)
        {
            // Updates every column of the row found by the entity's primary key, so fields left
            // unset on the entity overwrite the stored values.
            return this.Db.Updateable<RestaurantTableConfigEntity>(entity).ExecuteCommand();
        }

        public int UpdateEntity(List<RestaurantTableConfigEntity> list)
        {
            // The list version updates each row by its own primary key.
            return this.Db.Updateable<RestaurantTableConfigEntity>(list).ExecuteCommand();
        }

        public int SaveOrUpdate(List<RestaurantTableConfigEntity> list)
        {
            // Saveable inserts rows whose primary key is not found and updates the rest, so the
            // list may mix new and existing tables.
            return this.Db.Saveable<RestaurantTableConfigEntity>(list).ExecuteCommand();
        }

        /// <summary>
        /// 更新桌位状态  //   (餐桌状态 0空闲 1开台 2预定 3其他)
        /// </summary>
        /// <param name="tableno">餐桌编码</param>
        /// <param name="appointmentStatus"></param>
        /// <returns></returns>
        public int UpdateTableStatus(string tableno, string appointmentStatus)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Only the status and diningTime change, while the ticket code, guest count and other
            // flags keep their values, so setting a table idle this way does not reset them.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    diningTime = "",  //  用餐时间
                    appointmentStatus = appointmentStatus  //  餐桌状态 0空闲 1开台 2预定 3其他
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno)
                .ExecuteCommand();
        }

        /// <summary>
        /// 转台后清除原桌数据
        /// </summary>
        /// <param name="tableno"></param>
        /// <param name="appointmentStatus"></param>
        /// <returns></returns>
        public int UpdateTurnTableOriginal(string tableno, string appointmentStatus)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // The time is stored as text in the yyyy-MM-dd HH:mm:ss pattern, not as a DateTime.
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Clears the source table after a move but leaves ispaying, isjoin, joincode, joinno,
            // orderPrice and the pause and pre-settlement fields untouched, unlike
            // UpdateTableStatusFor2or3, which resets those too.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    updateTime = time,   //  更新时间
                    appointmentStatus = appointmentStatus,  //  餐桌状态 0空闲 1开台 2预定 3其他
                    tableTicketcode = "",       //  单据编码 用作区分是否上单
                    ismeal = "0",  //  是否点餐0未未点餐 1已点餐
                    eatnum = "0",  //  用餐人数
                    isturntable = "0", //  判断是否转台 0未转台 1已转台
                    ismerge = "0",  //  是否并单 0未并单 1已并单
                    diningTime = "",  //  用餐时间
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno)
                .ExecuteCommand();
        }

        /// <summary>
        /// 转台后新桌的数据
        /// </summary>
        /// <param name="tableno"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int UpdateTurnTableNew(string tableno, RestaurantTableConfigEntity entity)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Status and isturntable are both forced to "1" whatever entity holds. The ticket
            // code, dining time, meal flag, guest count and order price are copied from entity
            // onto the row found by tableno.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    updateTime = time,   //  更新时间
                    appointmentStatus = "1",  //  餐桌状态 0空闲 1开台 2预定 3其他
                    tableTicketcode = entity.tableTicketcode,       //  单据编码 用作区分是否上单
                    diningTime = entity.diningTime,  //  用餐时间
                    ismeal = entity.ismeal,  //  是否点餐0未未点餐 1已点餐
                    eatnum = entity.eatnum,  //  用餐人数
                    isturntable = "1", //  判断是否转台 0未转台 1已转台
                    ismerge = "0",  //  是否并单 0未并单 1已并单
                    orderPrice = entity.orderPrice //订单金额
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno)
                .ExecuteCommand();
        }

        /// <summary>
        /// 修改桌位正在结账状态
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public int UpdateTableIsPaying(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // Flags every table of the shop and branch that carries this ticket code, and an
            // unknown code updates nothing and returns 0.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                 .SetColumns(it => new RestaurantTableConfigEntity()
                 {
                     ispaying = "1",
                 })
                 .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableTicketcode == ticketcode)
                 .ExecuteCommand();
        }



        /// <summary>
        /// 多桌位状态更新
        /// </summary>
        /// <param name="tablenoList"></param>
        /// <param name="appointmentStatus"></param>
        /// <returns></returns>
        public int UpdateTableStatusFor2or3(List<string> tablenoList, string appointmentStatus)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Fully resets each listed table: the status takes the given value, and the ticket,
            // meal, guest, payment, merge, join, price, pause and pre-settlement fields go back to
            // their empty or "0" values.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    updateTime = time,   //  更新时间
                    appointmentStatus = appointmentStatus,  //  餐桌状态 0空闲 1开台 2预定 3其他
                    tableTicketcode = "",       //  单据编码 用作区分是否上单
                    ismeal = "0",  //  是否点餐0未未点餐 1已点餐
                    eatnum = "0",  //  用餐人数
                    isturntable = "0", //  判断是否转台 0未转台 1已转台
                    ispaying = "0",  //  桌位是否正在结账
                    ismerge = "0",  //  是否并单 0未并单 1已并单
                    diningTime = "",  //  用餐时间
                    isjoin = "0",
                    joincode = "",
                    orderPrice = "0",  //  价格
                    pausestatus = "0",  //  停台状态
                    pausestimes = "",  //  停台倒计时时间
                    presettletime = "", //  预结账时间
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && tablenoList.Contains(it.tableno))
                .ExecuteCommand();
        }

        /// <summary>
        /// 多桌位状态并桌更新
        /// </summary>
        /// <param name="joincode"></param>
        /// <param name="joinno"></param>
        /// <param name="tablenolist"></param>
        /// <returns></returns>
        public int UpdateJoinTableStatus(string joincode, string joinno, List<string> tablenolist)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Writes the join code and parent table onto each listed table but does not set
            // isjoin, so only updateTime, joincode and joinno change.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    updateTime = time,   //  更新时间
                    joincode = joincode,  //  并桌编码
                    joinno = joinno  //  父桌位
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && tablenolist.Contains(it.tableno))
                .ExecuteCommand();
        }

        /// <summary>
        /// 取消并桌
        /// </summary>
        /// <param name="joincode"></param>
        /// <returns></returns>
        public int CancelJoinTable(string joincode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Releases all tables that share joincode together, and an empty joincode matches
            // every table whose join code is already empty.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    updateTime = time,   //  更新时间
                    joincode = "",  //  并桌编码
                    joinno = "",   //  父桌位
                    isjoin = "0",  // 是否并桌 0-否
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.joincode == joincode)
                .ExecuteCommand();
        }


        /// <summary>
        /// 解除桌位失效状态
        /// </summary>
        /// <param name="ticketcodeList"></param>
        /// <returns></returns>
        public int UpdateTablePausesExpireTimeStatus(List<string> ticketcodeList)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:dd");

            // Matches by ticket code rather than table number, so each table tied to one of the
            // listed tickets has both pause fields set back to "0".
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    pausestime = "0",   //  是否停台时间到
                    pausestatus = "0",   //  停台状态
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && ticketcodeList.Contains(it.tableTicketcode))
                .ExecuteCommand();
        }


        public int UpdateTableIsmeal(List<string> tablenoList, string ismeal)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:dd");

            // Sets the meal flag on each listed table number to the given value and leaves the
            // other columns unchanged.
            return this.Db.Updateable<RestaurantTableConfigEntity>()
                .SetColumns(it => new RestaurantTableConfigEntity()
                {
                    ismeal = ismeal,   //  是否点餐0未未点餐 1已点餐
                })
                .Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && tablenoList.Contains(it.tableno))
                .ExecuteCommand();
        }




        #endregion
    }
}
