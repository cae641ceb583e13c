/*
 * Sets the bill's changedutycode from a new ChangeDutyManager's InitChangeDutyConfig result,
 * replacing whatever value the bill held before.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Models;

namespace FendaTec.Services.Bill
{
    public class CoverChangeDutyCodeService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void CoverChangeDutyCode(BillEntity _bill)
        {
            var manager = new Manager.ChangeDutyManager();
            string changdutycode = manager.InitChangeDutyConfig();
            _bill.changedutycode = changdutycode;
        }
    }
}
