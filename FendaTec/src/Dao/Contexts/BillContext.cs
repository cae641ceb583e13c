/*
 * Accesses bill rows in the main database. The constructor creates the BillEntity table when
 * missing and logs rather than throws on failure. DelBill marks a bill as deleted by status, and
 * QueryTicketcodes lists ticket codes inserted since a given time.
 */
using FendaTec.Models;
using FendaTec.Utils;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Dao.Contexts
{
    public class BillContext : DbContext<BillEntity>
    {
        private ILog logger;
        public BillContext(ILog logger)
        {
            this.logger = logger;
            try
            {
                if (!(Db.DbMaintenance.IsAnyTable(typeof(BillEntity).Name, false)))
                {
                    Db.CodeFirst.InitTables(typeof(BillEntity));
                }
            }
            catch (Exception e)
            {
                logger.Error(typeof(BillContext).Name + "ctor error," + e.Message + "," + e.StackTrace);
            }
        }

        /// <summary>
        /// Soft delete: the row stays and its ticketstatue becomes "del"; an unknown ticketcode
        /// does nothing.
        /// </summary>
        public void DelBill(string ticketcode)
        {
            if (Db.Queryable<BillEntity>().Where(it => it.ticketcode == ticketcode).Any(i => i.ticketcode == ticketcode))
            {
                BillEntity bill = Db.Queryable<BillEntity>().Where(it => it.ticketcode == ticketcode).First();
                bill.ticketstatue = "del";
                Db.Updateable<BillEntity>(bill).ExecuteCommand();
            }

        }
        /// <summary>
        /// dt is converted by DateUtils and compared with insertTime; ticket codes of rows at or
        /// above the converted value are returned.
        /// </summary>
        public List<string> QueryTicketcodes(DateTime dt)
        {
            long startDateTime = DateUtils.ConvertDataTimeToLong(dt);
            return Db.Queryable<BillEntity>().Where(i => i.insertTime >= startDateTime).Select(i => i.ticketcode).ToList() ;
        }
    }
}
