/*
 * Runs a one-time upgrade step: when the upgrade table holds no rows, it inserts one and triggers
 * a full reload of sale activities. Errors are logged and swallowed.
 */
using System;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Services.BasicCommodityData;
using FendaTec.Services.Hardware;
using FendaTec.Utils;
using FendaTec.Dao.ChangeDuty;
using Newtonsoft.Json;

namespace FendaTec.Services.ChangeDutyExpand
{
    public  class UpgradeService
    {
        UpgradeManager upgrade = new UpgradeManager();
        QueryModelsAndCover _queryModels = new QueryModelsAndCover();
        OrderPayEntityManager orderPayEntityManager = new OrderPayEntityManager();
        public void GetUpgrade()
        {
            try
            {
                var result = new ServiceResult();
                // The inserted row makes later calls skip this block, so the reload runs once
                // while the table is empty.
                if (upgrade.QueryCount() <= 0)
                {
                    upgrade.Insert();
                    LoadingSaleActivity _LoadingSaleActivity = new LoadingSaleActivity();
                    _LoadingSaleActivity.Func(new { msg = "", full = true });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpgradeService：", ex);
            }
        }

    }
}
