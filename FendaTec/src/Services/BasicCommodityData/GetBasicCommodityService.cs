/*
 * Answers the "getBasicCommodity" service call with a page of local commodity search results. The
 * request JSON is parsed into GetBasicCommodityRequest, and its searchtype picks one of several
 * query paths. SPU-level, SKU-level (barcode), fuzzy and exact queries go through SPUManager;
 * simple and precise lookups go through SPUIndexManager. For the last four paths, MatchPrefixRule
 * passes a flag saying whether the keyword reads as a number from 0 to 100. The elapsed time is
 * logged whether the call succeeds or fails.
 */
using System;
using System.Text.RegularExpressions;
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using Newtonsoft.Json;
using System.Diagnostics;

namespace FendaTec.Services.BasicCommodityData
{
     /// <summary>
     /// 从POS端本地数据库获取商品数据
     /// </summary>
    [ServiceMapper(Mapper = "getBasicCommodity")]
    public class GetBasicCommodityService : ServiceSupplyLogic
    {
        /// <summary>
        /// 判断 key 是否匹配前缀规则：0.00-100.00
        /// </summary>
        /// <param name="key">待匹配的字符串</param>
        /// <returns>是否匹配</returns>
        private bool MatchPrefixRule(string key)
        {
            // Accepts one or two digits with an optional one- or two-digit fraction, or exactly
            // 100. So "7", "99.5" and "100" match, while "100.0", "101" and ".5" do not. The
            // anchors stop partial matches inside longer keywords.
            return Regex.IsMatch(key, @"^(\d{1,2}(\.\d{1,2})?|100)$");
        }
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic obj)
        {

            Stopwatch sw = new Stopwatch();
            sw.Start();
            LogHelper.Info("GetBasicCommodity:" + JsonConvert.SerializeObject(obj));
            ServiceResult result = new ServiceResult();
            try
            {
                // The dynamic argument is turned back into text and read into the typed request.
                // Fields missing from the JSON keep their property initializers.
                var paramData= JsonConvert.DeserializeObject<GetBasicCommodityRequest>(obj.ToString());
                string searchType = paramData.searchtype;
                int pageIndex = paramData.pageindex;
                int pageSize = paramData.pagesize;
                string keyword = paramData.keyword;
                int level = paramData.level;
                string categorycode = paramData.categorycode;
                string model = paramData.model;
                // paramData is already dereferenced above, so these operators only cover null
                // fields. groupcode and pricing have no initializer and fall back to "" here.
                // transmaingoods and sorttype become "0" even when the JSON sets them to null.
                string groupcode = paramData?.groupcode ?? "";
                string pricing = paramData?.pricing ?? "";
                string iscommodityname = paramData?.iscommodityname;
                string codetype = paramData?.codetype;
                string transmaingoods = paramData?.transmaingoods ??"0";
                string sorttype = paramData?.sorttype ??"0";
                var sPUManager = new SPUManager(LoginUserManager.Instance.UserEntity);
                var index = new SPUIndexManager();
                // A searchtype that matches no case leaves Data unset, yet IsSuccess is still set
                // to true below.
                switch (searchType)
                {
                    case "":
                    case "spucode":
                    case "commodityname":
                    case "mnemonic":
                    case "saleprice":
                        result.Data = sPUManager.GetBasicCommodity(pageIndex, pageSize, keyword, searchType, level, categorycode, model, "", groupcode , paramData.ismodifyprice);
                        break;
                    case "barcode":
                    case "all":
                    case "accuratebarcode":
                        // Barcode searches use the SKU-level query, which also receives
                        // transmaingoods; the SPU-level call above does not.
                        result.Data = sPUManager.GetBasicCommoditySKU(pageIndex, pageSize, keyword, searchType, level, categorycode, model, "", groupcode,paramData.ismodifyprice, transmaingoods);
                        break;
                    case "fuzzymatching":
                        result.Data = sPUManager.GetBasicCommodityFuzzyMatching(pageIndex, pageSize, keyword, level, categorycode, "", groupcode,pricing,MatchPrefixRule(keyword), paramData.ismodifyprice, iscommodityname, codetype, transmaingoods);
                        break;
                    case "exactmatching":
                        result.Data = sPUManager.GetBasicCommodityExactMatching (pageIndex, pageSize, keyword, level, categorycode, "", groupcode,pricing, MatchPrefixRule(keyword), iscommodityname, codetype, transmaingoods);
                        break;
                    case "simple":
                        result.Data = index.GetBasicCommodityByIndex(pageIndex,pageSize,keyword,pricing, MatchPrefixRule(keyword), paramData.ismodifyprice, codetype, transmaingoods, sorttype);
                        break;
                    case "precise":
                        result.Data = index.GetExactBasicCommodityByIndex(pageIndex, pageSize, keyword, pricing, MatchPrefixRule(keyword), paramData.ismodifyprice, codetype, transmaingoods, sorttype);
                        break;
                }
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Enum GetHashCode yields the underlying SysError number, sent as text. IsSuccess
                // is not set on this path.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("GetBasicCommodity err", ex);
            }

            sw.Stop();
            var sec = sw.ElapsedMilliseconds;
            LogHelper.Info($"getBasicCommodity耗时：{sec}");
            return result;
        }
    }
    /// <summary>
    /// Deserialization target for getBasicCommodity. The int fields become 0 when absent, and the
    /// five flag strings default to "0".
    /// </summary>
    public class GetBasicCommodityRequest
    {
        public string searchtype { get; set; }
        public int pageindex { get; set; }
        public int pagesize { get; set; }
        public string keyword { get; set; }
        public int level { get; set; }
        public string categorycode { get; set; }
        public string model { get; set; }
        public string groupcode { get; set; }

        public string pricing { get; set; }
        public string ismodifyprice { get; set; } = "0";
        public string iscommodityname { get; set; } = "0";
        public string codetype { get; set; } = "0";
        public string transmaingoods { get; set; } = "0";
        public string sorttype { get; set; } = "0";
    }
}
