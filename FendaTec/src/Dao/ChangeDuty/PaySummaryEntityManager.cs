using FendaTec.Models.ChangeDuty;

namespace FendaTec.Dao.ChangeDuty
{
    /// <summary>
    /// Payment totals of a shift. The parameterless constructor creates the table when it is
    /// missing.
    /// </summary>
    public class PaySummaryEntityManager : DbContext<PaySummaryEntity>
    {
        public PaySummaryEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PaySummaryEntity).Name, false))
                Db.CodeFirst.InitTables<PaySummaryEntity>();
        }
    }
}
