/*
 * Wraps each cloud endpoint the POS calls in one method. Each method fills a string dictionary (or
 * takes a prebuilt string), passes it with a URL to a HttpHelper call, and returns that call's
 * response unchanged. URLs come from formatting EnvironmentCache.Instance.EnvUrlHead with an
 * endpoint path. Most methods also copy access_code, account_id and branchcode from
 * LoginUserManager.Instance.UserEntity, add the fixed appcode, and fill mt_shop_id from
 * access_code. The login and shop/branch selection methods take their ids from request models
 * instead, so they can run before a session user exists. Apart from GetPreConguration, which
 * deserializes its reply, no method reads the response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using FendaTec.Utils;
using FendaTec.Core;
using FendaTec.Models;
using System.Reflection;
using FendaTec.Entity;
using FendaTec.Bizlogic;

using YamlDotNet.Serialization;
using FendaTec.Services.LoginExpand;
using FendaTec.Services.Hardware;
using FendaTec.Services.Restaurant.Request;
using Newtonsoft.Json.Linq;

namespace FendaTec.Manager
{
    /// <summary>
    /// 云平台接口
    /// </summary>
    public class EvderiaManager
    {
        /// <summary>
        /// 校验登录
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public CommonHttpResponse VerifyLoginInfo(string json)
        {
            // Parses the caller's JSON with no schema. A field missing from it reads as null, and
            // the ToString call on that null then fails with a run-time binder error. The JSON
            // must therefore carry account, shopcode, deviceuniquecode and access_code before any
            // request is built.
            dynamic dd = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("account", dd.account.ToString());
            dic.Add("shopcode", dd.shopcode.ToString());
            // Two device identifiers end up in the body: deviceuniquecode from the caller's JSON
            // and deviceId from the environment cache. Nothing here makes them match, so a JSON
            // value naming another device is sent unchanged next to this machine's code.
            dic.Add("deviceuniquecode", dd.deviceuniquecode.ToString());
            dic.Add("access_code",dd.access_code.ToString());
            dic.Add("deviceId", EnvironmentCache.Instance.DeviceUniqueCode);
            // account_id comes from the logged-in user rather than from the JSON. This method
            // therefore needs LoginUserManager.Instance.UserEntity to be set, and throws a
            // NullReferenceException here, before any request, when it is not.
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            // EnvUrlHead is used as a composite format string, and the endpoint path is inserted
            // at its {0} placeholder. A null head makes string.Format throw ArgumentNullException.
            // A head with no placeholder drops the path, and the URL is the head alone.
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.urms.getdeviceserve.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <param name="dyc"></param>
        /// <returns></returns>
        public CommonHttpResponse GetUserData(dynamic dyc)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // access_code is read from the dynamic argument twice: once as access_code and once as
            // mt_shop_id. This matches how the session-based methods below fill mt_shop_id from
            // the user's access_code.
            dic.Add("access_code", dyc.access_code.ToString());
            // The device code always comes from the environment cache, never from the argument,
            // even when the argument carries one.
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("mt_shop_id", dyc.access_code.ToString());
            // When the argument has no account_id or holds null, the session user's account_id is
            // used instead. A dynamic JObject also reads a missing property as null, so both cases
            // take the fallback. The ternary is dynamic, so dic.Add is bound at run time.
            dic.Add("account_id", dyc.account_id == null ? LoginUserManager.Instance.UserEntity.account_id : dyc.account_id.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            var url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.cash.getuserdata.v5/1.0.0/action");
            return HttpHelper.Get(url, dic);
        }
        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetUserDataInfo()
        {
            // Builds the same keys as GetUserData and calls the same endpoint, but takes every
            // value from the session user entity. It therefore needs no argument and throws when
            // no user is logged in.
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("account_id", userEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            var url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.cash.getuserdata.v5/1.0.0/action");
            return HttpHelper.Get(url, dic);
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="dyc"></param>
        /// <returns></returns>
        public CommonHttpResponse Savemiletconfig(dynamic dyc)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // access_code comes from the dynamic argument and fills both access_code and
            // mt_shop_id. A missing field makes the ToString call fail at run time.
            dic.Add("access_code", dyc.access_code.ToString());
            // Unlike the other methods, this passes the cached device code through ToString. A
            // null code therefore throws here instead of being sent as a null value.
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode.ToString());
            // The MAC address is read from the local machine on every call and sent next to the
            // cached device code. It is not cached between calls.
            dic.Add("devicemac", SystemInfo.GetMacAddress());
            dic.Add("mt_shop_id", dyc.access_code.ToString());
            // account_id alone comes from the session user, so this still needs a logged-in user
            // even though the access code is supplied by the caller.
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            var url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.pays.miletconfig.savemiletconfig.v5/1.0.0/action");
            return HttpHelper.Get(url, dic);
        }

        /// <summary>
        /// 获取数据标识
        /// </summary>
        /// <param name="lastrequesttime"></param>
        /// <returns></returns>
        public CommonHttpResponse Getuids(string lastrequesttime)
        {
            // Sends the caller's lastrequesttime with the session's branch code and name, so the
            // server can scope the id list to this branch and time window. The value is forwarded
            // as given, with no format check.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("lastrequesttime", lastrequesttime);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("branchname", userEntity.branchname);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            // breaksize is fixed at "1000", as it is in GetuidsOnlyPackageGroup. Like every number
            // in these dictionaries it is sent as text.
            dic.Add("breaksize", "1000");
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getuids.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取套餐组数据标识
        /// </summary>
        /// <param name="lastrequesttime"></param>
        /// <returns></returns>
        public CommonHttpResponse GetuidsOnlyPackageGroup(string lastrequesttime)
        {
            // Builds the same parameters as Getuids, key for key, and differs only in the endpoint
            // path. The two lists are separate copies, so editing one does not change the other.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("lastrequesttime", lastrequesttime);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("branchname", userEntity.branchname);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("breaksize", "1000");
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.pos.data.getpackageuids.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取系统配置
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetDeviceConfig()
        {
            // Sends only the session ids, device code and appcode. No branch or time filter is
            // included, so the server decides scope from these alone.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.posms.config.getposrelateddeviceconfigs.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 上报配置
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse UploadConfigCenter(string json)
        {
            // Posts the caller's configuration JSON under the configlist key, alongside the
            // session ids and device code.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            // The JSON string is inserted as one form value without being parsed or validated
            // here. Malformed input is only detected by the server, if at all.
            dic.Add("configlist", json);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // This method uses Post while the nearby lookups use Get; the request body carries the
            // whole configuration list.
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.posms.config.upload.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询上页交班数据
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse QueryChangeDutyData(string changedutycode, string shopcode, string branchcode, string userid)
        {
            // Looks up a shift-handover record using the caller's shop, branch, cashier and
            // handover codes, combined with the session's access and account ids.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("shopcode", shopcode);
            // The single shopcode argument fills both shopcode and changedutyshopcode, so the two
            // keys can never differ in this request.
            dic.Add("changedutyshopcode", shopcode);
            dic.Add("branchcode", branchcode);
            // The userid argument is sent under the cashierid key. Callers pass the cashier's id
            // here, not the session's account id.
            dic.Add("cashierid", userid);
            dic.Add("changedutycode", changedutycode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.changeduty.querychangedutydata.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 加载会员数据
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetLoadingMemberlevelsData(string shopflag, string publicmember, string companycode)
        {
            // The arguments are renamed on the way out: shopflag becomes loginshopflag and
            // publicmember becomes mtspublicmember. companycode is sent unchanged.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("loginshopflag", shopflag);
            dic.Add("mtspublicmember", publicmember);
            dic.Add("companycode", companycode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.mbms.member.getLoadingMemberlevelsData.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 同步储值消费类型
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse QueryMemberPayList(string branchcode)
        {
            // branchcode comes from the argument rather than the session, so a caller can query
            // another branch's stored-value payment types.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("branchcode", branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.stablepos.paymemberlevel.queryMemberPayList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询应用到期时间
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse Queryapplicationexpirestime()
        {
            // The session ids and device code are sent with a fixed application list.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            // The application list is a fixed comma-separated string of two codes. Querying any
            // other application needs a change on this line.
            dic.Add("applications", "ZZ000001,ZZ000054");
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.user.queryapplicationexpirestime.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取付款方式
        /// </summary>
        /// <param name="requesttime"></param>
        /// <returns></returns>
        public CommonHttpResponse Getpaysdatas(string requesttime)
        {
            // Fetches payment methods changed since the given request time. This endpoint receives
            // no device code or branch code.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Productcode is compared with the text "13", which is what 13.ToString() yields. Any
            // other value, including null, skips the flag.
            if (AppContext.Instance.Productcode == 13.ToString())
            {
                // selfcashregister is added only on that branch. For other products the key is
                // absent rather than sent as zero.
                dic.Add("selfcashregister", "1");
            }
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("lastrequesttime", requesttime);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.stablepos.data.getpaysdatas.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询服务电话
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse Queryservicetel(string servercode, string isOem, string oemcode, string appCode)
        {
            // Reads no session state, so it can run before login. All four values come from the
            // caller, and appcode is the only fixed key.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("servercode", servercode);
            dic.Add("isoem", isOem);
            dic.Add("oemcode", oemcode);
            dic.Add("applicationcode", appCode);
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.srv.queryservicetel.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取数据类型
        ///0 实体雪糕店
        ///1 便利超市
        ///2 服装
        ///3 餐饮      4 KTV
        ///5 小吃外卖
        ///6 美容美发
        ///7无人售货机 9 团购
        ///11 烘培蛋糕 12 去骨刀削面
        ///13自助收银 14 扫码探店(新扫码探店)
        /// </summary>
        /// <param name="modetypes"></param>
        /// <param name="lastrequesttime"></param>
        /// <returns></returns>
        public CommonHttpResponse QueryByModeltyp(string[] modetypes,string lastrequesttime)
        {
            // Joins the type codes with commas, so {"3","5"} becomes "3,5". An empty array gives
            // an empty string, and a null array makes string.Join throw ArgumentNullException.
            var mts = string.Join(",",modetypes);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            // branchcode comes from the session, so the downloaded models are scoped to the
            // logged-in user's branch.
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("lastrequesttime", lastrequesttime);
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // modeltype is added last but, being a dictionary key, its position in the request is
            // not something this code controls.
            dic.Add("modeltype", mts);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urmsv5.datadownload.modellist.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取数据类型
        ///0 实体雪糕店
        ///1 便利超市
        ///2 服装
        ///3 餐饮      4 KTV
        ///5 小吃外卖
        ///6 美容美发
        ///7无人售货机 
        /// </summary>
        /// <param name="modetypes"></param>
        /// <param name="lastrequesttime"></param>
        /// <returns></returns>
        public CommonHttpResponse QueryByModeltyp(List<int> modetypes,string lastrequesttime)
        {
            // Converts each int with ToString and delegates to the string-array overload, so both
            // overloads reach the same endpoint with the same keys. For example, [0, 3] becomes
            // "0,3". A null list throws NullReferenceException at ConvertAll.
            var modetlist = modetypes.ConvertAll((i) => i.ToString());
            return QueryByModeltyp(modetlist.ToArray(),lastrequesttime);
        }

        /// <summary>
        /// 订单上报
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        public CommonHttpResponse SalebillUpload(List<BillEntity> bills)
        {
            CommonHttpResponse response = new CommonHttpResponse();
            // 用来测量执行时间
            Stopwatch stopwatch = new Stopwatch();
            // The stopwatch starts before the dictionary is built. The logged time therefore
            // covers parameter building, JSON serialization, Base64 encoding and the post.
            stopwatch.Start();

            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // The bills are serialized to JSON, encoded as UTF-8 bytes and then as Base64, so the
            // form value holds only Base64 characters. A null list serializes to the JSON text
            // null and is still encoded and sent.
            dic.Add("salebills", Convert.ToBase64String(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(bills))));
            // The ?? "" guard turns a null URL head into an empty format string. Because "" has no
            // placeholder, the path is dropped and the URL is empty instead of string.Format
            // throwing.
            CommonHttpResponse result = HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.zl.pos.salebill.save.v5/1.0.0/action"), dic);
            // 停止测量
            stopwatch.Stop();
            // The elapsed milliseconds are logged only after Post returns. If Post throws, the
            // stopwatch is left running and nothing is logged.
            LogHelper.Info($" -------------订单上传南京总耗时： {stopwatch.ElapsedMilliseconds} 毫秒");
            return result;
        }

        /// <summary>
        /// 获取机型属性
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetPropertys()
        {
            // Builds the URL first, then sends the session's access, branch and account ids with
            // the device code.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getpropertys.v5/1.0.0/action");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(url, dic);
        }

        /// <summary>
        /// 获取机型属性
        /// </summary>
        /// <returns></returns>
        public IActionResult GetPropertysGroup()
        {
            // Uses the same URL and parameters as GetPropertys. The result is returned as
            // IActionResult, which compiles because the CommonHttpResponse from HttpHelper.Get is
            // assignable to that type.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getpropertys.v5/1.0.0/action");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            return HttpHelper.Get(url, dic);
        }
        /// <summary>
        /// 获取商品sku字典
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetSkus(string inCreaseSkuuids)
        {
            // Requests SKU records for the given ids through Post, together with the session's
            // branch and account ids and the device code.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.yxlpos.data.getskus.v5/1.0.0/action");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            // The id list is passed through as one string; it is not split, trimmed or checked for
            // duplicates here.
            dic.Add("skuuids", inCreaseSkuuids);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            // An empty or null id string is only logged. The request still goes out with that
            // value, so the server's reply decides the outcome.
            if (string.IsNullOrEmpty(inCreaseSkuuids))
            {
                LogHelper.Info("inCreaseSkuuids is null");
            }
            return HttpHelper.Post(url, dic);
        }


        /// <summary>
        /// 获取商品spu字典
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetSpus(string inCreaseSpuuids)
        {
            // Mirrors GetSkus key for key, with spuuids in place of skuuids, a different endpoint,
            // and the same empty-input logging.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.yxlpos.data.getspus.v5/1.0.0/action");
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("spuuids", inCreaseSpuuids);
            dic.Add("deviceuniquecode", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            // As in GetSkus, an empty or null id list is only logged, and the post still happens.
            if (string.IsNullOrEmpty(inCreaseSpuuids))
            {
                LogHelper.Info("inCreaseSpuuids is null");
            }
            return HttpHelper.Post(url, dic);
        }


        /// <summary>
        /// 获取门店促销信息
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse Getmbstmssalemsdatas()
        {
            // Fetches the store's promotion data for the session branch, sending a request time
            // from the login manager rather than from a parameter.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getmbstmssalemsdatas.v5/1.0.0/action");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            LoginUserManager loginuser = LoginUserManager.Instance;
            dic.Add("access_code", loginuser.UserEntity.access_code);
            // lastrequesttime is the login manager's requesttime field, not an argument. Whatever
            // code last wrote that field decides the window sent here; a null field is sent as a
            // null value.
            dic.Add("lastrequesttime", loginuser.requesttime);
            dic.Add("branchcode", loginuser.UserEntity.branchcode);
            // billsource is fixed at "1" for every call.
            dic.Add("billsource", "1");
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            return HttpHelper.Get(url, dic);
        }

        /// <summary>
        /// 获取分发令牌
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetDistributetoken()
        {
            // Posts only the session's access and account ids with appcode.
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            // A null URL head becomes an empty URL through the ?? "" guard, as in SalebillUpload,
            // instead of string.Format throwing.
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.pos.file.distributetoken.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// Posts a shift-handover record. The duty's JSON goes under saleorders and its shop code
        /// under changedutyshopcode, and the session supplies the ids. A null duty throws
        /// NullReferenceException before any request.
        /// </summary>
        public CommonHttpResponse PostSavechangedutynew(DutyEntity duty)
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("saleorders", duty.dutyjson);
            dic.Add("changedutyshopcode", duty.changedutyshopcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.zl.pos.bill.savechangedutynew.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 检测门店品牌商品信息更新
        /// </summary>
        /// <param name="lastRequestTime"></param>
        /// <returns></returns>
        public IActionResult CheckCommodity(string lastRequestTime)
        {
            // Sends the session's branch and the caller's lastRequestTime. The response comes back
            // typed as IActionResult, like GetPropertysGroup.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.checkcommodity.change.v5/1.0.0/action");
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("lastrequesttime", lastRequestTime);
            return HttpHelper.Get(url, dic);
        }

        /// <summary>
        /// 查询所以售罄
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse QueryAllSku()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // These sell-out calls send branchcode and mt_shop_id but no access_code key of their
            // own.
            dic.Add("branchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            // access_code.ToString() throws NullReferenceException when access_code is null.
            // Methods that pass access_code directly would send a null value instead.
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode","stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stms.storagesellout.queryall.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 新增售罄
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse CreateStock(string sellclearstorage, string commodityStr)
        {
            // Both sell-out values come from the caller as strings and are posted unchanged. Only
            // the account and shop ids come from the session.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("sellclearstorage", sellclearstorage);
            dic.Add("commodity", commodityStr);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stms.storagesellout.create.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 更新售罄
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse UpdateStock(string oldselloutstorage, string newselloutstorage, string branchcode, string skucode)
        {
            // branchcode and skucode come from the arguments rather than the session, so this can
            // update another branch's sell-out entry. The old and new values are sent together.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("oldselloutstorage", oldselloutstorage);
            dic.Add("newselloutstorage", newselloutstorage);
            dic.Add("branchcode", branchcode);
            dic.Add("skucode", skucode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stms.storagesellout.update.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 删除售罄
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse DeleteAllStock(string branchcode, string operate)
        {
            // Clears all sell-out entries for the given branch. operate is passed through
            // unchanged.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("branchcode", branchcode);
            dic.Add("operate", operate);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stms.storagesellout.deleteall.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 删除单个售罄
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse DeleteOneStock(string branchcode, string skucode, string operate)
        {
            // Removes one SKU's sell-out entry. It takes the same branch and operate arguments as
            // DeleteAllStock, plus the SKU code.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("branchcode", branchcode);
            dic.Add("skucode", skucode);
            dic.Add("operate", operate);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stms.storagesellout.delete.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 获取套餐组
        /// </summary> 
        /// <returns></returns>
        public IActionResult GetPackageGroups()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // branchcode is read from the cached user entity, while account_id and mt_shop_id are
            // read through the singleton again. All three therefore come from the same session.
            dic.Add("branchcode",userEntity.branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.mt.dcms.package.group.list.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取套餐组详细
        /// </summary> 
        /// <returns></returns>
        public IActionResult GetPackageGroupDetails()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Uses the same keys as GetPackageGroups against the detail endpoint. The session
            // branch scopes the result.
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.mt.dcms.package.group.detail.list.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询配方绑定
        /// </summary> 
        /// <returns></returns>
        public IActionResult QueryRecipe()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Only the account and shop ids plus appcode are sent. No branch or device code is
            // included, so the server scopes the recipe bindings by shop alone.
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.recipe.queryrecipe.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取配方列表
        /// </summary> 
        /// <returns></returns>
        public IActionResult GetRecipes()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Same three keys as QueryRecipe, sent to the recipe-list endpoint.
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getrecipes.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取配方关系列表
        /// </summary> 
        /// <returns></returns>
        public IActionResult GetRecipeRelations()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Same three keys again, sent to the recipe-relation endpoint. GetRecipeRelationsV2
            // calls a different path with more keys.
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getreciperelations.v5/1.0.0/action"), dic);

        }
        /// <summary>
        /// 获取配方关系列表
        /// </summary> 
        /// <returns></returns>
        public IActionResult GetRecipeRelationsV2()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // This version scopes by shopcode rather than branchcode and also sends access_code.
            dic.Add("shopcode", userEntity.shopcode);
            // lastrequesttime is fixed to an empty string here instead of coming from a parameter.
            dic.Add("lastrequesttime", "");
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.stablepos.data.getreciperelations.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取预配置数据
        /// </summary> 
        /// <returns></returns>
        public BaseResponse<ActivationCodeResponse> GetPreConguration()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", userEntity.access_code);
            dic.Add("shopcode", userEntity.shopcode);
            // The cached device code is sent under the equipmentid key rather than
            // deviceuniquecode.
            dic.Add("equipmentid", EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            var result = HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.equipmentai.detail.v5/1.0.0/action"), dic);
            // Logs the request dictionary and the whole response as JSON under a category tag
            // before deserializing. The raw reply is therefore in the log even when the next line
            // throws.
            LogHelper.Info("请求：" + Newtonsoft.Json.JsonConvert.SerializeObject(dic) + "  响应: " + Newtonsoft.Json.JsonConvert.SerializeObject(result) + " ", "【AI激活码】查询");
            // Only the response's Result string is parsed into the typed response. A null Result
            // makes DeserializeObject throw ArgumentNullException, and malformed JSON throws a
            // JSON exception to the caller.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BaseResponse<ActivationCodeResponse>>(result.Result);
        }

        /// <summary>
        /// 获取AI配置
        /// </summary> 
        public IActionResult GetAiConfig()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // tag is a fresh non-negative random integer on every call, so successive requests
            // never carry identical parameters.
            dic.Add("tag", new Random().Next().ToString());
            // string.Format with no arguments returns a text without braces unchanged. This URL is
            // therefore fixed and, unlike every other method here, ignores the environment URL
            // head.
            return HttpHelper.Get(string.Format("http://ai-config.example/windows/ai/aidownloadconfig.json"), dic);
        }


        /// <summary>
        /// 手机登录.
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse PhoneLogin(PhoneLoginModel model)
        {
            // Reads nothing from the session, because it runs before a user is logged in. Every
            // value except appcode comes from the model.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("identitykey", model.identitykey);
            dic.Add("certificate", model.certificate);
            dic.Add("identitytype", model.identitytype);
            dic.Add("reqyzm", model.reqyzm);
            dic.Add("platfromcode", model.platfromcode);
            dic.Add("yztype", model.yztype);
            // The three cashier keys are added only when non-empty, so the key is absent rather
            // than blank. The same three checks recur in each login and selection method below.
            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.unite.user.doLogin.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 门店登录
        /// </summary>
        /// <returns></returns>
        public IActionResult ShopLogin(ScanLoginModel model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Reads the entry assembly's file version and parses it into a Version. This throws
            // when the entry assembly is null, when FileVersion is null, or when FileVersion is
            // not two to four numeric parts.
            Version version_ = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileVersion);
            // systemversion is "windows&v" followed by Version.ToString(), which prints as many
            // parts as were parsed.
            string systemversion_ = $"windows&v{version_}";
            // mtsshopflag inverts the product check. Productcode "1" gives "2", and any other
            // value, including null, gives "1".
            string productcode = AppContext.Instance.Productcode == "1" ? "2" : "1";
            // The industry code is derived from the same Productcode through IndustryVersion, so
            // the two flags always come from one setting.
            string industryversion = IndustryVersion();

            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("shopcode", model.shopcode);
            dic.Add("username", model.username);
            // The credentials are placed in the dictionary as received from the model, without
            // hashing or trimming.
            dic.Add("password", model.password);
            dic.Add("devicetype", model.devicetype);
            dic.Add("deviceuniquecode", model.deviceuniquecode);
            dic.Add("systemversion", systemversion_);
            dic.Add("mtsshopflag", productcode);
            dic.Add("industryversion", industryversion);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urms.yxlpos.username.login.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取门店列表
        /// </summary>
        /// <returns></returns>
        public IActionResult GetShopList(GetShopModel model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // mtsshopflag and industryversion are derived exactly as in ShopLogin, so the shop
            // list matches the product the login used.
            string productcode = AppContext.Instance.Productcode == "1" ? "2" : "1";
            string industryversion = IndustryVersion();

            // All ids and paging values come from the model, which lets this run before a session
            // user exists. Null model fields are added as null values.
            dic.Add("account_id", model.account_id);
            dic.Add("mt_shop_id", model.mt_shop_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("uid", model.uid);
            // pageSize and page are strings on the model and are forwarded without parsing or
            // range checks.
            dic.Add("pageSize", model.pageSize);
            dic.Add("page", model.page);
            dic.Add("mtsshopflag", productcode);
            dic.Add("industryversion", industryversion);
            dic.Add("shopkeyword", model.shopkeyword);
            dic.Add("queryshopcode", model.queryshopcode);
            dic.Add("queryshopname", model.queryshopname);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urms.yxlpos.getshoplist.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 选择门店
        /// </summary>
        /// <returns></returns>
        public IActionResult SelectShop(SelectShopModel model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Uses the same product and industry derivation as ShopLogin and GetShopList.
            string productcode = AppContext.Instance.Productcode == "1" ? "2" : "1";
            string industryversion = IndustryVersion();

            // The target shop comes from toshopcode; the account id comes from the model, not the
            // session.
            dic.Add("account_id", model.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("toshopcode", model.toshopcode);
            dic.Add("deviceuniquecode", model.deviceuniquecode);
            dic.Add("devicetype", model.devicetype);
            dic.Add("mtsshopflag", productcode);
            dic.Add("industryversion", industryversion);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "zl.bs.pos.urms.yxl.judgesinglebranch.login.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取门店下机构列表
        /// </summary>
        /// <returns></returns>
        public IActionResult GetBranchList(BranchModel model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Every value comes from the model, including the access code and device id. No
            // session or environment state is read apart from the URL head.
            dic.Add("account_id", model.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("uid", model.uid);
            dic.Add("toshopcode", model.toshopcode);
            dic.Add("pageSize", model.pageSize);
            dic.Add("page", model.page);
            dic.Add("username", model.username);
            dic.Add("mt_shop_id", model.mt_shop_id);
            dic.Add("access_code", model.access_code);
            dic.Add("deviceid", model.deviceid);
            dic.Add("branchkeyword", model.branchkeyword);
            dic.Add("querybranchname", model.querybranchname);
            dic.Add("querybranchcode", model.querybranchcode);
            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "zl.bs.pos.urms.yxlpos.getbranchlist.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 选择机构
        /// </summary>
        /// <returns></returns>
        public IActionResult SelectBranch(SelectBranchModel model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Recomputes the same "windows&v" version string as ShopLogin on every call. It can
            // throw for the same reasons when the file version is missing or unparseable.
            Version version_ = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileVersion);
            string systemversion_ = $"windows&v{version_}";
            string productcode = AppContext.Instance.Productcode == "1" ? "2" : "1";
            string industryversion = IndustryVersion();

            // Combines the chosen shop and branch with the model's access code and device ids,
            // along with the derived product and industry flags.
            dic.Add("account_id", model.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("toshopcode", model.toshopcode);
            dic.Add("branchcode", model.branchcode);
            dic.Add("deviceuniquecode", model.deviceuniquecode);
            dic.Add("devicetype", model.devicetype);
            dic.Add("uid", model.uid);
            dic.Add("mt_shop_id", model.mt_shop_id);
            dic.Add("access_code", model.access_code);
            dic.Add("deviceid", model.deviceid);
            dic.Add("systemversion", systemversion_);
            dic.Add("mtsshopflag", productcode);
            dic.Add("industryversion", industryversion);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "zl.bs.pos.urms.yxlpos.selectbranch.login.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 判断商品是否已下载
        /// </summary>
        /// <returns></returns>
        public IActionResult CheckIsDownload()
        {
            // Asks whether the session branch's goods have already been downloaded. Only branch,
            // account, shop and appcode are sent.
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.commodity.checkIsdownload.v5/1.0.0/action");

            Dictionary<string, string> dic = new Dictionary<string, string>();

            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("appcode", "stableposv5_h5-1");

            return HttpHelper.Get(url, dic);
        }


        /// <summary>
        /// 美团获取enc
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CommonHttpResponse GenerateqrCode(GenerateqrCodeRequest model)
        {
            // Requests a login QR code using only the model's ids and platform. No session state
            // is needed, because this runs before login completes.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("account_id", model.account_id);
            dic.Add("mt_shop_id", model.mt_shop_id);
            dic.Add("deviceid", model.mt_shop_id);
            dic.Add("access_code", model.access_code);
            dic.Add("platform", model.platform);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urms.yxlpos.generateqrcode.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 美团检查是否扫码成功
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CommonHttpResponse CheckLogin(CheckLoginRequest model)
        {
            // Polls the scan result using the uuid from the model; every other key also comes from
            // the model.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("uuid", model.uuid);
            dic.Add("deviceid", model.mt_shop_id);
            dic.Add("access_code", model.access_code);
            dic.Add("account_id", model.account_id);
            dic.Add("mt_shop_id", model.mt_shop_id);
            dic.Add("platform", model.platform);

            if (!String.IsNullOrEmpty(model.cashierrole))
            {
                dic.Add("cashierrole", model.cashierrole);
            }
            if (!String.IsNullOrEmpty(model.maincashierflag))
            {
                dic.Add("maincashierflag", model.maincashierflag);
            }
            if (!String.IsNullOrEmpty(model.maincashierip))
            {
                dic.Add("maincashierip", model.maincashierip);
            }

            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urms.yxlpos.checklogin.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 获取模板信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CommonHttpResponse QueryTemplate(QueryTemplateRequest model)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // modelcode and source come from the caller; the rest are session ids.
            dic.Add("modelcode", model.modelcode);
            dic.Add("source", model.source);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.mt.model.modelinfo.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 获取蚂蚁新插件信息
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse QueryAntIpLugInInfo(string branchcode)
        {
            // The branch is taken from the argument, and account and shop come from the session.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("branchcode", branchcode);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.pays.download.queryantiplugininfo.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询收费信息
        /// </summary>
        /// <returns></returns>
        public IActionResult QueryPackFeemanage()
        {
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Only fixed filter values and session ids are sent; there is no branch or device key.
            dic.Add("effectivechannel", "0"); // 有效渠道（0POS系统， 1微信， 2美团， 3诺慧，5生活号）
            dic.Add("status", "1");          //  状态(1有效，0无效) 
 
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code.ToString());
            dic.Add("appcode", "stableposv5_h5-1");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.common.packfeemanage.query.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取活动增量
        /// </summary>
        /// <param name="lastreqtime"></param>
        /// <returns></returns>
        public CommonHttpResponse GetSaleActivityIds(string lastreqtime)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            LoginUserManager loginuser = LoginUserManager.Instance;
            // lastreqtime is forwarded unchanged.
            dic.Add("lastreqtime", lastreqtime);
            dic.Add("infplatform", "2");//信息平台（1美团2窗口）
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.salems.increment.getLoadingSaleActivityIds.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取有效促销数据
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse GetLoadingSaleActivityData(string actids)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            LoginUserManager loginuser = LoginUserManager.Instance;
            // actids is sent as one string through Post; it is not split or validated here.
            dic.Add("actids", actids);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.salems.increment.getLoadingSaleActivityData.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取营销黑名单总控单列表
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse GetBlackList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            LoginUserManager loginuser = LoginUserManager.Instance;
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            // pageSize is fixed at "1000" and no page key is sent, so a single request is all this
            // method makes.
            dic.Add("pageSize", "1000");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.posmsv5.config.querySoftwareBlackList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询oem信息
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse GetOemInfo(string oemcode, string domainname, string applicationcode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Sends no appcode and no session ids, only the three arguments. It can therefore run
            // before login.
            dic.Add("oemcode", oemcode);
            dic.Add("domainname", domainname);
            dic.Add("applicationcode", applicationcode);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.yxl.queryOemStatus.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 查询上线信息
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse OnlineCheck(string branchcode,string mt_shop_id)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string productcode = AppContext.Instance.Productcode == "1" ? "2" : "1";
            // account_id is sent empty and mt_shop_id comes from the argument, so this check needs
            // no session user. devicetype is fixed at "1".
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", mt_shop_id);
            dic.Add("deviceuniquecode",EnvironmentCache.Instance.DeviceUniqueCode);
            dic.Add("devicetype","1");
            dic.Add("branchcode",branchcode);
            // The mtsshopflag value uses the same inversion as the login methods: Productcode "1"
            // gives "2", anything else gives "1".
            dic.Add("mtsshopflag", productcode);
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.urmsv5.device.onlinecheck.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 钉钉发送信息
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse SendDingDing(string messagetitle,string messageecontent)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The channel, message, passway and receiver values are all fixed. Only the title and
            // content vary between calls.
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("channelcode", "CHANNEL-006");
            dic.Add("messageservicecode", "MSGCODE-0451");
            dic.Add("messagetitle", messagetitle);
            dic.Add("messageecontent", messageecontent);
            dic.Add("passwaytype", "PASSTYPE-010");
            dic.Add("receivertype", "04");
            dic.Add("receivervalue", "<RECEIVER_VALUE>");
            return HttpHelper.Get(string.Format(EnvironmentCache.Instance.EnvUrlHead, "zl.bs.pos.mcms.channel.senddingmessage.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询中心参数列表
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse QueryConfigList(string configcode, string devicecode = "")
        {
            // An omitted, null or empty devicecode is replaced with this machine's cached code.
            // QueryConfigList("X") and QueryConfigList("X", "") therefore both query this device.
            if (string.IsNullOrEmpty(devicecode))
            {
                devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // account_id is sent as an empty string, while the shop and branch come from the
            // session and the server code comes from the application context.
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            dic.Add("configcode", configcode);
            dic.Add("branchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("servercode", FendaTec.Bizlogic.AppContext.Instance.Servercode);
            dic.Add("devicecode", devicecode);
            dic.Add("rangetype", "4");// 作用范围(4.POS)
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.configcloud.queryConfigList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 保存中心参数列表
        /// </summary> 
        /// <returns></returns>
        public CommonHttpResponse SaveConfigList(string configList)
        {
            // Saves the caller's configuration list for this device, branch and server code
            // through PostInfo.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);
            // The list is sent as one value under configList. Note the capital L, unlike
            // configlist in UploadConfigCenter.
            dic.Add("configList", configList);
            dic.Add("rangetype", "4");// 作用范围(4.POS)
            dic.Add("branchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("servercode", FendaTec.Bizlogic.AppContext.Instance.Servercode);
            dic.Add("devicecode", EnvironmentCache.Instance.DeviceUniqueCode);
            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.configcloud.saveconfigList.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 产品类型
        /// </summary>
        public string IndustryVersion()
        {
            string industryversion = "";
            // Maps Productcode to the industry code the login endpoints expect. For example, "6"
            // gives "4" and "8" gives "6", while "1", "13" or a null code fall to the default "1".
            switch (FendaTec.Bizlogic.AppContext.Instance.Productcode)
            {
                case "4":     //教育
                    industryversion = "2";
                    break;
                case "6":   //烘焙
                    industryversion = "4";
                    break;
                case "7":     //KTV
                    industryversion = "5";
                    break;
                case "8":      //烧烤BBQ
                    industryversion = "6";
                    break;
                default:    //默认为商超
                    industryversion = "1";
                    break;
            }
            return industryversion;
        }

        /// <summary>
        /// 0580包间费
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse PrivateRoom()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Only appcode, an empty account_id and the session's shop id are sent, through
            // PostInfo.
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.privateroom.fee.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 餐具费
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse CutleryCommodityFee()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Sends the same three keys as PrivateRoom to the tableware-fee endpoint.
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.cutlerycommodity.fee.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取小二
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetAssistantList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //小二类型
            dic.Add("roletype", "001");
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.mbms.assistant.getassistantlistforapp.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 获取费项
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetPosChargesList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Requests page 1 with a page size of 10000 and status "1". Rows beyond the first
            // 10000 are not fetched by this method.
            dic.Add("page", "1"); 
            dic.Add("pageSize", "10000"); 
            dic.Add("status", "1");
            dic.Add("account_id", ""); 
            dic.Add("appcode", "stableposv5_h5-1");
            // The branch goes under selectBranchcode, a key name used only here.
            dic.Add("selectBranchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.com.queryPosChargesSetPage.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取商品列表根据spucodes
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetSkucommodityListBySpu(string spucodes)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // spucodes is one caller string, sent with the session branch.
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("branchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("spucodes", spucodes);
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.dcms.pos.print.skucommoditybyspu.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取点餐设置
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetTableRequiredMenu()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Sends the minimal key set: an empty account_id, appcode and the session's shop id.
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.table.getTableRequiredMenuListLoad.v5/1.0.0/action"), dic);
        }


        /// <summary>
        /// 获取桌台数据
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetRestaurantTableConfigList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Asks for one page of up to 10000 tables with forceFlush set to "1".
            dic.Add("page", "1");
            dic.Add("pageSize", "10000");
            dic.Add("forceFlush", "1");
            dic.Add("account_id", "");
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.com.queryPosRestaurantTableConfigListPage.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取桌台区域
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetRestaurantTableAreaList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The session branch is sent under usebranchcode.
            dic.Add("usebranchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.com.queryPosRestaurantTableAreaList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取桌台标签
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetRestaurantTableCategoryList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", LoginUserManager.Instance.UserEntity.access_code);

            // Scopes table tags to the session branch and requests page 1 with a page size of
            // 1000.
            dic.Add("branchcode", LoginUserManager.Instance.UserEntity.branchcode);
            dic.Add("page", "1");
            dic.Add("pageSize", "1000");


            return HttpHelper.PostInfo(string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.wxmsv5.pos.queryselectcategory.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 占用/释放库存
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse OccupationReleaseStorage(string requestData)
        {
            // Forwards the caller's prebuilt string through HttpPost. No session ids are added
            // here, so any ids the endpoint needs must already be inside requestData.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.stms.storage.occupationreleasestorage.v5/1.0.0/action"), requestData);
        }
         
        /// <summary>
        /// 查询单个会员等级
        /// </summary>
        /// <param name="levelcode"></param>
        /// <returns></returns>
        public CommonHttpResponse GetMemberLevelInfo(string levelcode)
        {
            // Looks up one member level by levelcode using the session ids.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("levelcode", levelcode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.mbms.memberlevel.getMemberLevelInfo.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 终端支付
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public CommonHttpResponse Terminalpay(Dictionary<String, String> parameters)
        {
            // The caller's dictionary is passed as it is. No appcode or session ids are added, so
            // the caller must include every key the endpoint needs.
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.zl.pos.pay.terminalpay.v5/1.0.0/action"), parameters);
        }

        /// <summary>
        /// 终端支付-查询支付状态
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <param name="apiordercode"></param>
        /// <returns></returns>
        public CommonHttpResponse QueryTerminalStatus(string ticketcode, string apiordercode)
        {
            // Queries a terminal payment by ticket and API order code, adding the cached device
            // code as deviceid.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("ticketcode", ticketcode);
            dic.Add("apiordercode", apiordercode);
            dic.Add("deviceid", EnvironmentCache.Instance.DeviceUniqueCode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.zl.pos.pay.queryterminalstatus.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 获取主收银员机器列表
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse QueryMainPosHistoryDeviceList() 
        {
            // Uses the same device-list endpoint as GetMainDeputyDeviceList. It differs only in
            // the filter: querymode MAIN_POS_HISTORY with this machine's code as devicefilter.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("querymode", "MAIN_POS_HISTORY");
            dic.Add("devicefilter", EnvironmentCache.Instance.DeviceUniqueCode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.urms.yxlpos.device.queryDeviceBranchList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 主收银员机,副收银员机列表
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetMainDeputyDeviceList()
        {
            // Calls the same endpoint as QueryMainPosHistoryDeviceList, filtered by cashiermode
            // "1" and a fixed comma-separated cashierrole list instead of a query mode.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("cashiermode", "1");
            dic.Add("cashierrole","1,2");
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.urms.yxlpos.device.queryDeviceBranchList.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 更新设备
        /// </summary>
        /// <param name="uniquecode"></param>
        /// <param name="devicename"></param>
        /// <param name="cashierrole"></param>
        /// <returns></returns>
        public CommonHttpResponse UpdateDeviceInfo(string uniquecode, string devicename,string cashierrole)
        {

            // Renames a device and sets its cashier role. The target device is chosen by
            // uniquecode from the caller, not by this machine's code.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("branchcode", userEntity.branchcode);
            dic.Add("cashierrole", cashierrole);
            dic.Add("uniquecode", uniquecode);
            dic.Add("devicename", devicename);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.urms.yxlpos.device.updateDevice.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 检查售出
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse CheckQuerySale(string requestData)
        {
            // Forwards the caller's string unchanged, like the other HttpPost methods.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.stms.storage.checkquerysale.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 查询销售库存
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse QueryCommodityStorage(string requestData)
        {
            // Same pattern: the caller builds the whole request body.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.stms.storage.salecommodity.querybybranch.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 订单冲销
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CommonHttpResponse SaleBillOffset(SaleBillOffsetRequest request)
        {
            // Every order field, including branch and shop codes, comes from the request object.
            // The session supplies only access, account and shop ids, and a null request throws
            // before sending.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("orderno", request.orderno);
            dic.Add("ticketcode", request.ticketcode);
            dic.Add("newticketcode", request.newticketcode);
            dic.Add("offsetreason", request.offsetreason);
            dic.Add("branchcode", request.branchcode);
            dic.Add("shopcode", request.shopcode);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.salebill.offset.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 退单原因查询
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetRefundReasonList()
        {
            // Sends only session ids; there is no branch or device filter.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.dcms.return.reason.query.v5/1.0.0/action"), dic);
        }
        /// <summary>
        /// 查询设备数据
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetPosDeviceData(string devicecode)
        {
            // Reads stored data for the given device code, which may belong to another device.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("devicecode", devicecode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.device.getPosDeviceData/1.0.0/action"), dic);
        }

        /// <summary>
        /// 保存设备数据
        /// </summary>
        /// <param name="devicecode"></param>
        /// <param name="devicedata"></param>
        /// <returns></returns>
        public CommonHttpResponse SavePosDeviceData(string devicecode, string devicedata)
        {
            // Stores the caller's devicedata string for the given device code without inspecting
            // it.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("devicecode", devicecode);
            dic.Add("devicedata", devicedata);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.device.insertPosDeviceData/1.0.0/action"), dic);
        }

        /// <summary>
        /// 合并订单 
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse StorageMergeOrder(string requestData)
        {

            // Forwards the caller's string body to the merge endpoint.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.stms.storage.mergeorder/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 拆分订单 
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse StorageSplitOrder(string requestData)
        {

            // Forwards the caller's string body to the split endpoint.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.stms.storage.splitorder/1.0.0/action"), requestData);
        }

        /// <summary>
        ///保存账单
        /// </summary>
        /// <param name="billInfo"></param>
        /// <returns></returns>
        public CommonHttpResponse SaveTableOrder(string billInfo)
        {
            // Builds the form itself and fixes ismainpos at "1". SaveTableOrderApi calls the same
            // endpoint with a caller-built string instead.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("billInfo", billInfo);
            dic.Add("ismainpos","1");
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action"), dic);
        }

        /// <summary>
        ///保存账单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SaveTableOrderApi(String requestData)
        {

            // Same endpoint as SaveTableOrder, but the whole body comes from the caller. No
            // session ids or ismainpos flag are added.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action"), requestData);
        }
        /// <summary>
        /// 保存操作记录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SaveOperationRecords(String requestData)
        {

            // Forwards the caller's operation records unchanged.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.table.saveOperationRecords.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Forwards the caller's string body; no ids are added here.
        /// </summary>
        public CommonHttpResponse CancelBilling(String requestData) 
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.chashe.service.cancelBilling.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Forwards the caller's string body to the lock endpoint.
        /// </summary>
        public CommonHttpResponse LockTablOrder(string requestData)
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.pomsv5.tableorder.locktablorder/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Forwards the caller's string body to the unlock endpoint.
        /// </summary>
        public CommonHttpResponse UnLockTablOrder(string requestData)
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.posmsv5.tableorder.unlocktableorder/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Forwards the caller's string body to the table-transfer endpoint.
        /// </summary>
        public CommonHttpResponse TurnTable(string requestData) 
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.updatePosAdvanceTurnTable.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Sends a single-table pause; BatchPausesTime calls the all-tables endpoint with the same
        /// pattern.
        /// </summary>
        public CommonHttpResponse PausesTime(string requestData)
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.table.suspend.reckon.by.time.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// Forwards the caller's string body to the all-tables pause endpoint.
        /// </summary>
        public CommonHttpResponse BatchPausesTime(string requestData)
        {
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.table.suspend.reckon.by.all.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 保存预定桌台信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SavePosAdvanceTable(string requestData)
        {
            // Forwards the caller's reservation data as a raw string.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.savePosAdvanceTable.v5/1.0.0/action"), requestData);
        }


        /// <summary>
        /// 修改预定桌台信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse UpdatePosAdvanceTableById(string requestData)
        {
            // Forwards the caller's string body; any record id must be inside that string.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.updatePosAdvanceTableById.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 保存拼台信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SavePosAdvanceJoinTable(string requestData)
        {
            // Forwards the caller's table-joining data unchanged.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.savePosAdvanceJoinTable.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 还原台位
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse UpdatePosAdvanceJoinTableCancel(string requestData)
        {
            // Forwards the caller's string body to the join-cancel endpoint.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.updatePosAdvanceJoinTableCancel.v5/1.0.0/action"), requestData);
        }



        /// <summary>
        /// 更新桌台号状态
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse UpdateTableStatus(string requestData)
        {
            // Forwards the caller's string body to the table-status endpoint.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.updatePosTableConfigByNo.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 桌台画面查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse GetPosAllTableData(string requestData)
        {
            // Forwards the caller's string body to the all-tables query endpoint.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.table.getPosAllTableData/1.0.0/action"), requestData);
        }

        /// <summary>
        /// 更新账单状态
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse UpdateMianOrderStatus(BillEntity bill, string tableno, string iscleantable, string ordermsgtype = "", string totablename = "")
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // ticketcode, orderstatus, joincode, cancelremark and the cashier and device fields
            // all come from the bill, so a null bill throws here.
            dic.Add("ticketcode", bill.ticketcode);
            dic.Add("tableno", tableno);
            dic.Add("iscleantable", iscleantable);
            dic.Add("orderstatus", bill.orderstatus);
            dic.Add("joincode", bill.joincode);
            // The optional parameters default to "" and are still added, so these keys are always
            // present, possibly empty.
            dic.Add("ordermsgtype", ordermsgtype);
            dic.Add("totablename", totablename);
            dic.Add("cancelremark", bill.cancelremark);
            dic.Add("username", bill.username);
            dic.Add("cashierid", bill.cashierid);
            dic.Add("cashiername", bill.cashiername);
            dic.Add("cashiertelephone", bill.cashiertelephone);
            dic.Add("deviceuniquecode", bill.deviceuniquecode);
            dic.Add("devicecode", bill.devicecode);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.order.updateMianOrderStatus/1.0.0/action"), dic);
        }

        /// <summary>
        /// 保存餐盒商品订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SaveShopCart(string requestData)
        {
            // Forwards the caller's shop-cart string unchanged.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.chashe.saveShopCart.v5/1.0.0/action"), requestData);
        }

        /// <summary>
        ///查询预约桌台列表
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetAdvanceTableList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // ismainpos is fixed at "1", as in SaveTableOrder and SaleBillOffsetPosms.
            dic.Add("ismainpos", "1");   
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.queryPosAdvanceTablePage.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 查询预约桌台信息详情
        /// </summary>
        /// <param name="reservecode"></param>
        /// <returns></returns>
        public CommonHttpResponse GetAdvanceTableDetail(string reservecode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // The reservation is selected only by the caller's reservecode.
            dic.Add("reservecode", reservecode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.getPosAdvanceTableList.v5"), dic);
        }

        /// <summary>
        /// 获取主机收银员桌台详情
        /// </summary>
        /// <param name="tableno"></param>
        /// <returns></returns>
        public CommonHttpResponse GetMainTableDetail(string tableno)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // Selects the main cashier's table by the caller's tableno.
            dic.Add("tableno", tableno);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.com.getMainTableDetail.v5/1.0.0/action"), dic);
        }

        /// <summary>
        ///副收银员机保存挂单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public CommonHttpResponse SaveSuspendMainPos(string requestData)
        {

            // Forwards the caller's suspended-order string unchanged.
            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.posmsv5.pauses.saveSuspendMainPos/1.0.0/action"), requestData);
        }

        /// <summary>
        ///AI结果上报
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse SaveAIStudyData(string aichannelcode, string studyData, string studyDataMd5)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("deviceid", EnvironmentCache.Instance.DeviceUniqueCode);
            // devicename is the local machine name, read on each call.
            dic.Add("devicename", Environment.MachineName);
            dic.Add("aichannelcode", aichannelcode);
            dic.Add("studyData", studyData);
            // The MD5 value is sent as supplied; nothing here computes it or checks it against
            // studyData.
            dic.Add("studyDataMd5", studyDataMd5);

            // Unlike the other dictionary methods, this serializes the dictionary to a JSON object
            // string and sends it through HttpPost, the string overload used by the table methods.
            string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(dic);

            return HttpHelper.HttpPost(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.posmsv5.ai.setting.save.v5/1.0.0/action"), requestData);
        }
        /// <summary>
        ///修改POS发送状态
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse UpdatePosSendStatus(string mainposorderid, string ticketcode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // The main-POS order id and ticket code from the caller identify the order to update.
            dic.Add("mainposorderid", mainposorderid);
            dic.Add("ticketcode", ticketcode);

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.posmsv5.order.updatePosSendStatus.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 后台打折
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse UpdateOrderForComTab(string ticketcode, string newticketcode, string orderno, string neworderno)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // Sends the old and new ticket codes and order numbers as pairs, exactly as the caller
            // gives them.
            dic.Add("ticketcode", ticketcode);
            dic.Add("newticketcode", newticketcode);
            dic.Add("orderno", orderno);
            dic.Add("neworderno", neworderno);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.pays.billing.updateOrderForComTab.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 获取送餐单详情
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse GetSendMainPosOrderDetail(string mainposorderid,string ticketcode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            // The order is identified by the caller's main-POS order id and ticket code.
            dic.Add("mainposorderid", mainposorderid);
            dic.Add("ticketcode", ticketcode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.posmsv5.order.getSendMainPosOrderDetail.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 终端支付取消支付
        /// </summary>
        /// <returns></returns>
        public CommonHttpResponse TerminalCancelOrder(string ticketcode,string apiordercode, string cancelapiordercode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("ticketcode", ticketcode);
            dic.Add("apiordercode", apiordercode);
            // Sends the cancel request's own API order code next to the original one.
            dic.Add("cancelapiordercode", cancelapiordercode);
            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "zl.bs.posmsv5.pay.terminalcancelorder.v5/1.0.0/action"), dic);
        }

        /// <summary>
        /// 主机发起删除取消
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CommonHttpResponse SaleBillOffsetPosms(SaleBillOffsetRequest request)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            dic.Add("access_code", userEntity.access_code);
            dic.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
            dic.Add("appcode", "stableposv5_h5-1");
            dic.Add("mt_shop_id", userEntity.access_code);
            dic.Add("orderno", request.orderno);
            dic.Add("ticketcode", request.ticketcode);
            dic.Add("newticketcode", request.newticketcode);
            dic.Add("offsetreason", request.offsetreason);
            dic.Add("branchcode", request.branchcode);
            dic.Add("shopcode", request.shopcode);
            // Builds the same fields as SaleBillOffset, adds ismainpos "1", and posts to a
            // different endpoint path.
            dic.Add("ismainpos", "1");

            return HttpHelper.Post(string.Format(EnvironmentCache.Instance.EnvUrlHead ?? "", "/zl.bs.pos.salebill.offset.v5/1.0.0/action"), dic);
        }
    }
}
