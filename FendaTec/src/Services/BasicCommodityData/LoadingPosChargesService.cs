/*
 * Refreshes the local copy of POS charge standards from the remote service, but only for product
 * codes "7" and "8". The fetched JSON payload is first stored whole as one PosChargesEntity. Its
 * list is then split into top-level charge sets and their nested round entries, and each goes into
 * its own table. Every table is emptied before it is refilled, and all set and round rows get the
 * logged-in user's branch code. Errors are logged and never rethrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Manager;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using FendaTec.Models;
using FendaTec.Dao.DbManagers;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Models.Restaurant;
using FendaTec.Dao.Restaurant;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingPosChargesService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                // Any other product code exits without touching the tables.
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }

                EvderiaManager evderia = new EvderiaManager();
                // Blocks on the async call through Result, and the response is read as dynamic
                // JSON, so a missing member raises a runtime binder exception that the catch below
                // handles.
                dynamic dyData = JsonConvert.DeserializeObject(evderia.GetPosChargesList().Result);
                // A failed flag only logs errorMsg; whether anything is stored depends on the data
                // check that follows.
                if (!"1".Equals(dyData.success.ToString()))
                {
                    LogHelper.Error(string.Format("LoadingPosChargesService： {0} ", dyData.errorMsg.ToString()), "【查询计费标准列表】");
                }
                //返回data为空  需要把这个过滤一下
                if (dyData != null && dyData.data != null)
                {
                    PosChargesManager posChargesManager = new PosChargesManager();
                    // Cleared first so the single saved snapshot replaces the previous one rather
                    // than adding to it.
                    posChargesManager.DelAllInfo();
                    PosChargesEntity entity = new PosChargesEntity()
                    {
                        shopcode = LoginUserManager.Instance.UserEntity.shopcode,
                        branchcode = LoginUserManager.Instance.UserEntity.branchcode,
                        poschargesjson = (string)dyData.data.ToString(),
                        createtime = DateTime.Now,
                        updatetime = DateTime.Now
                    };
                    posChargesManager.Save(entity);
                    List<GetPosChargesSetResponse> response = JsonConvert.DeserializeObject<List<GetPosChargesSetResponse>>(dyData.data.list.ToString());
                    // Serializing and then deserializing maps the response objects onto entities
                    // by matching JSON property names.
                    List<PosChargesSetEntity> chargeSetList = JsonConvert.DeserializeObject<List<PosChargesSetEntity>>(JsonConvert.SerializeObject(response));
                    var userEntity = LoginUserManager.Instance.UserEntity;
                    chargeSetList.ForEach(x =>
                    {
                        x.branchcode = userEntity.branchcode;
                    });
                    //插入最顶上所有的点位集合数据
                    PosChargesSetManager manager = new PosChargesSetManager();
                    manager.DelAllInfo();
                    manager.Add(chargeSetList);
                    //计费标准集合细节

                    List<PosChargesSetRoundEntity> posChargesSetRoundEntityList = new List<PosChargesSetRoundEntity>();
                    // Flattens every set's nested rounds into one list, so two sets with 3 and 2
                    // rounds give 5 rows.
                    foreach (var charge in response)
                    {
                        posChargesSetRoundEntityList.AddRange(charge.chargeSetList);
                    }


                    posChargesSetRoundEntityList.ForEach(x =>
                    {
                        x.branchcode = userEntity.branchcode;
                    });
                    PosChargesSetRoundManager posChargesSetRoundManager = new PosChargesSetRoundManager();
                    posChargesSetRoundManager.DelAllInfo();
                    posChargesSetRoundManager.Add(posChargesSetRoundEntityList);
                }
                // Logged whenever no exception occurred, including when data was null.
                LogHelper.Info("查询计费标准列表成功", "");

            }
            catch (Exception ex)
            {
                // Tables already deleted before a failing step stay as they were left at that
                // point.
                LogHelper.Error("查询计费标准列表异常", ex, "");
            }
        }
    }
}
