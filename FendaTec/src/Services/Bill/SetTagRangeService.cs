/*
 * Sets the tag-number range for the settagrange call. It parses startnum and endnum and puts them
 * on the shared tag manager, then stores them through the tag range context. Finally it resets the
 * current tag and rebuilds the pool, after the new bounds are in place.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Entity;
using FendaTec.Services.InnerService;
using FendaTec.Utils;
using System.Web.Security;
using System.Net.NetworkInformation;
using System.Management;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "settagrange")]
    public class SetTagRangeService
    {
        TagRangeContext context;
        [ServiceMethodExecuter]
        public ServiceResult Function(dynamic p)
        {
            string s = p?.startnum;
            string e = p?.endnum;

            // int.Parse throws on a missing or non-numeric value. There is no catch here, so the
            // exception leaves this method before any state changes.
            var start =int.Parse(s);
            var end =int.Parse(e);

            LogHelper.Info("set tag range:" + s+ " - " + e);

            var tm =GlobalContext.Instance.Tagno;
            tm.Start = start;
            tm.End = end;

            context.InsertTagRange(start, end);

            tm.ResetCurrent();

            tm.InitTagPool();


            var rt = new ServiceResult
            {
                IsSuccess = true
            };
            return rt;
        }
    }
}
