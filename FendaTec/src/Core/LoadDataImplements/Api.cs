/*
 * Wraps calls to remote POS service endpoints. Every method follows the same path: it reads fields
 * of LoginUserManager.Instance.UserEntity, so that entity has to be set before any call. It then
 * builds a dictionary of string parameters, joins the environment URL head from BasicModule with a
 * fixed endpoint path, and sends the request through ResponseBlz.RequestData. The four recipe and
 * plugin methods parse the reply as dynamic JSON, throw unless success reads "1", and return only
 * the data member. The two activation-code methods log the raw reply and deserialize it into a
 * typed BaseResponse without checking it.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using log4net;
using FendaTec.Manager;
using FendaTec.Models;
using System.Reflection;
using FendaTec.AIService.Response;

namespace FendaTec.Core.LoadDataImplements
{

    /// <summary>
    /// 请求接口数据实现类
    /// </summary>
    public class Api
    {

        /// <summary>
        /// 获取蚂蚁唇插件数据
        /// </summary>
        public object GetAntIpLugInInfo()
        {
            // The user entity supplies the access_code that every request in this class sends;
            // this method sends branchcode where the recipe methods send shopcode.
            UserEntity user = LoginUserManager.Instance.UserEntity;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("branchcode", user.branchcode);

            // The path is appended to whatever GetEnvUrlHead returns, so the same code targets
            // whichever environment that head points at.
            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.pos.pays.download.queryantiplugininfo/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);

            dynamic json = JsonConvert.DeserializeObject(data);
            // success is compared as a string, so both a JSON number 1 and a string "1" pass; any
            // other value, such as 0, throws with the server's errorMsg as the message.
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }
            // Returns the data member of the parsed JSON as a dynamic token rather than a typed
            // model, so callers must convert it themselves.
            return json.data;
        }

        /// <summary>
        /// 获取菜单口味配方信息
        /// </summary>
        public object GetRecipes()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("shopcode", user.shopcode);
            dic.Add("lastrequesttime", "");

            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.zl.pos.data.getrecipes/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);

            dynamic json = JsonConvert.DeserializeObject(data);
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }
            return json.data;
        }

        /// <summary>
        /// 获取桌台口味类型
        /// </summary>
        public object GetAllReciperelationUid()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("shopcode", user.shopcode);
            dic.Add("lastrequesttime", "");

            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.zl.pos.data.getallreciperelationuid/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);

            dynamic json = JsonConvert.DeserializeObject(data);
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }
            return json.data;
        }

        /// <summary>
        /// 获取口味类型与配方菜品关系记录
        /// </summary>
        public object GetReciperelations()
        {

            UserEntity user = LoginUserManager.Instance.UserEntity;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("shopcode", user.shopcode);
            dic.Add("lastrequesttime", "");
            dic.Add("start", "");
            dic.Add("pagesize", "");

            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.zl.pos.data.getreciperelations/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);

            dynamic json = JsonConvert.DeserializeObject(data);
            if (!"1".Equals(json.success.ToString()))
            {
                throw new Exception(json.errorMsg.ToString());
            }
            return json.data;
        }

        /// <summary>
        /// 获取AI订单的支付激活码
        /// </summary>
        public BaseResponse<ActivationCodeResponse> GetActivationCode()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("shopcode", user.shopcode);
            dic.Add("branchcode", user.branchcode);
            // equipmentid comes from EnvironmenCache's DeviceUniqueCode, so the same account sends
            // a different value from each terminal.
            dic.Add("equipmentid", EnvironmenCache.Instance.DeviceUniqueCode);

            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.pos.equipmentai.detail/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);
            // The raw reply is logged before deserialization, so it is still recorded if the
            // conversion on the next line throws.
            logger.Info("GetActivationCode: " + data);
            // Nothing throws on a failed success flag here, unlike the dynamic methods above; the
            // caller receives the whole envelope and has to check it.
            return JsonConvert.DeserializeObject<BaseResponse<ActivationCodeResponse>>(data);
        }

        /// <summary>
        /// 保存AI交易激活码
        /// </summary>
        public BaseResponse<object> SaveActivationCode(string aiactivationcode, string aichannelcode, string aichannelname)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Starts with the same four identity parameters that GetActivationCode sends, then
            // adds the three caller-supplied values unchanged.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("access_code", user.access_code);
            dic.Add("shopcode", user.shopcode);
            dic.Add("branchcode", user.branchcode);
            dic.Add("equipmentid", EnvironmenCache.Instance.DeviceUniqueCode);
            dic.Add("aichannelname", aichannelname);
            dic.Add("aichannelcode", aichannelcode);
            dic.Add("aiactivationcode", aiactivationcode);
            string url = new BasicModule().GetEnvUrlHead() + "/mt/pos/zl.bs.pos.pm.srv.shop.aichannel.save/1.0.0/action";
            string data = new ResponseBlz().RequestData(url, dic);
            logger.Info("SaveActivationCode: " + data);
            return JsonConvert.DeserializeObject<BaseResponse<object>>(data);
        }

        /// <summary>
        /// One static logger is shared by all Api instances and named after the declaring type
        /// through reflection, so its entries appear under this class in log4net output.
        /// </summary>
        protected static log4net.ILog logger =
                   log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
