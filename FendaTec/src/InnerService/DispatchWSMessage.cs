/*
 * Routes WebSocket message text to browser callbacks and to services. DispatchWSMessage.func
 * parses the JSON once, then tests bits of the target to call the main callback, the second one,
 * or both, and returns the id it was given. DispatchWSMessage4Inner fills its handler fields in
 * Init, and its constructor then stores four of them in Mapping, keyed by
 * DispatchTargetConfiguration, for callers to look up.
 */
using FendaTec.Bizlogic;
using FendaTec.InnerService;
using Newtonsoft.Json;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Services;
using System;
using System.Collections.Generic;
using FendaTec.Services.Network;
using FendaTec.Common;
using FendaTec.Utils;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Services.BasicCommodityData;
using FendaTec.Services.Bill;
using System.Linq.Expressions;
using FendaTec.Services.SellingGoods;
using FendaTec.Services.Common;
using FendaTec.Models;
using FendaTec.Actions;

namespace FendaTec.InnerService
{
    public class DispatchWSMessage
    {
        //1:main 2:slave 3:all            &
        private const int TargetMainMask = 0b0001;

        private const int TargetSlaveMask = 0b0010;

        public Func<string, DisPatchTarget, int, int> func = (msg, target, id) =>
        {
            int targetVal = (int)target;
            // Parsing comes before the bit tests, so malformed JSON throws here even when neither
            // callback would run.
            object callBackObj = JsonConvert.DeserializeObject(msg);
            // Target 3 gives 3 & 1 = 1 and 3 & 2 = 2, so both callbacks run; target 2 runs only
            // Callback2.
            if ((targetVal & TargetMainMask) > 0)
            {
                CefCoreServices.Engine.Callback("msgCallback", "", callBackObj);
            }
            if ((targetVal & TargetSlaveMask) > 0)
            {
                CefCoreServices.Engine.Callback2("msgCallback", callBackObj);
            }
            return id;
        };

    }

    public class DispatchWSMessage4Inner : RootFac
    {
        public Action<string> LoadCommodityFunc;
        public Action<string> UploadLogFunc;
        public Action<string> ChangeDutyDataFunc;
        public Action<string> UpdaatePushStockFunc;
        public Action<string> PushActivityFunc;

        public Dictionary<DispatchTargetConfiguration, Action<string>> Mapping = new Dictionary<DispatchTargetConfiguration, Action<string>>();

        public DispatchWSMessage4Inner()
        {
            // Init must come first: each Add stores the delegate a field holds at that moment, and
            // delegates are immutable, so a later += on a field never reaches Mapping.
            Init();


            Mapping.Add(DispatchTargetConfiguration.LoadCommodity, LoadCommodityFunc);
            Mapping.Add(DispatchTargetConfiguration.UploadLog, UploadLogFunc);
            Mapping.Add(DispatchTargetConfiguration.ChangeDutyData, ChangeDutyDataFunc);
            Mapping.Add(DispatchTargetConfiguration.UpdaatePushStock, UpdaatePushStockFunc);
        }

        private void Init()
        {
            LoadCommodityFunc += (msg) =>
            {
                Call<CommodityService>(new { isAll = 0, isLoadUserInfo = "1", msg, isWS = false });
            };
            UploadLogFunc += (msg) =>
            {
                Call<UploadLogsAndDBService>(msg);
            };
            ChangeDutyDataFunc += (msg) =>
            {
                // This handler ignores msg.
                Call<ChangeDutyDataCallBackService>();
            };
            UpdaatePushStockFunc += (msg) =>
            {
                Call<UpdatePushStockService>(msg);
            };
            PushActivityFunc += (msg) =>
            {
                Call<LoadingSaleActivity>(new { msg, full = false });
            };
        }

    }



}
