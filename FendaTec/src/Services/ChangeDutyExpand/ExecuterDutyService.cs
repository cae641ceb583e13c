/*
 * Forwards the received code to OrderSummaryService through the inherited Call helper and adds no
 * logic of its own.
 */
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Actions;

namespace FendaTec.Services.ChangeDutyExpand
{
    public class ExecuterDutyService : ServiceSupplyLogic
    {
          [ServiceMethodExecuter]
          public void Func(string code)
          {
              Call<OrderSummaryService>(code);
          }
    }
}
