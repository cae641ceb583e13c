/*
 * Reads and saves the camera recognition area through AiDetectService. Saving writes the raw
 * request JSON to an activation record's rectjson field and persists it. It then parses the same
 * text as a GetCameraAreaResponse and applies it to the camera.
 */
using Newtonsoft.Json;
using System;
using System.Web;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Entity;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 获取识别区域
    /// </summary> 
    [ServiceMapper(Mapper = "getrect")]
    class GetRectService
    {
        ActivationCodeManager ActivationCode = new ActivationCodeManager();
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            return new AiDetectService().GetCameraAreaInfo();
        }
    }

    /// <summary>
    /// 保存识别区域
    /// </summary> 
    [ServiceMapper(Mapper = "setrect")]
    class SaveRectService
    {

        ActivationCodeManager activationCodeManager = new ActivationCodeManager();
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            var item = activationCodeManager.GetActivationCodeEntity("");
            // The full request text is stored, and it is saved before SetCameraArea runs, so the
            // stored copy remains even if applying fails.
            item.rectjson = p.ToString();
            activationCodeManager.Save(item);
            GetCameraAreaResponse info = JsonConvert.DeserializeObject<GetCameraAreaResponse>(p.ToString());
            return new AiDetectService().SetCameraArea(info);
        }
    }
}
