/*
 * A facade that, on construction, chooses one IAiServie channel implementation from
 * AppContext.Instance.AIType and forwards each AI operation to it. The choice is made per
 * instance, so a new AiDetectService created after getAiStatus updates AIType uses the new
 * channel. Most methods return the channel's result unchanged. AiRelease also clears
 * AppContext.Instance.AiStatus, while AiExport and AiImport replace the message with user-facing
 * text on success. If AIType matches no known channel, the field stays null. In that case every
 * forwarding method except AiRelease throws a NullReferenceException.
 */
using System;
using System.Web.UI;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// AI服务
    /// </summary>
    public class AiDetectService
    {
        /// <summary>
        /// Holds the channel chosen in the constructor and is not assigned anywhere else.
        /// </summary>
        private IAiServie AiServieInstance;

        public AiDetectService()
        {
            if (AiServieInstance == null)
            {
                // AIType is the channel-code string that getAiStatus stores. It is converted with
                // ToInt and compared with the AiChannelCode values.
                switch (AppContext.Instance.AIType.ToInt())
                {
                    //优优
                    case (int)AiChannelCode.Youyou:
                        {
                            AiServieInstance = new Youyou.YouyouAiService();
                            break;
                        }
                    //优优V2
                    case (int)AiChannelCode.YouyouV2:
                        {
                            AiServieInstance = new YouyouV2.YouyouV2AiService();
                            break;
                        }
                    //元芒
                    case (int)AiChannelCode.Yuanmang:
                        {
                            AiServieInstance = new Yuanmang.YuanmangAiService();
                            break;
                        }
                    //创智链
                    case (int)AiChannelCode.Chuangzhilian:
                        {
                            AiServieInstance = new Chuangzhilian.ChuangzhilianService();
                            break;
                        }
                    // An unrecognised code, including the Error channel code, leaves
                    // AiServieInstance null.
                    default:break;
                }
            }
        }

        /// 下载Ai资源
        public ServiceResult Download()
        {
            return AiServieInstance.Download();
        }

        /// <summary>
        /// 启动摄像头
        /// </summary>
        public ServiceResult OpenCamara()
        {
            return AiServieInstance.OpenCamara();
        }

        /// <summary>
        ///  AI模块单品信息上传
        /// </summary>
        public ServiceResult SyncPluInfo()
        {
            return AiServieInstance.SyncPluInfo();
        }

        /// <summary>
        /// AI模块识别区域信息获取
        /// </summary>
        public ServiceResult GetCameraAreaInfo()
        {
            return AiServieInstance.GetCameraAreaInfo();
        }

        /// <summary>
        /// 设置AI模块识别区域
        /// </summary>
        public ServiceResult SetCameraArea(GetCameraAreaResponse request)
        {
            return AiServieInstance.SetCameraArea(request);
        }

        /// <summary>
        /// 获取图片集 
        /// </summary>
        public ServiceResult GetCameraImageInfo()
        {
            return AiServieInstance.GetCameraImageInfo();
        }
        /// <summary>
        /// AI自动检测
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="isIsCashierOrPrepackaged"></param>
        public void AiAutoDetect(int weight, bool isIsCashierOrPrepackaged, params object[] keyParams)
        {
            // Nothing is returned to the caller; any outcome is left to the channel
            // implementation.
            AiServieInstance.AiAutoDetect(weight, isIsCashierOrPrepackaged, keyParams);
        }

        /// <summary>
        /// AI模块商品标记
        /// </summary>
        public ServiceResult AiMarkSku(AiMarkSkuRequest request)
        {
            return AiServieInstance.AiMarkSku(request);
        }

        /// <summary>
        /// 释放AI资源
        /// </summary>
        public ServiceResult AiRelease(bool isAppClose = false)
        {
            // The null-conditional call makes this method return null instead of throwing when no
            // channel was selected.
            var result = AiServieInstance?.AiRelease(isAppClose);
            if (result != null && result.IsSuccess)
            {
                // The AI status flag is cleared only when the channel reports a successful
                // release.
                AppContext.Instance.AiStatus = false;
            }
            return result;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ServiceResult Init(string ativateCode, params object[] keyParams)
        {
            return AiServieInstance.Init(ativateCode, keyParams);
        }

        /// <summary>
        /// 导出ai学习文件
        /// </summary>
        public ServiceResult AiExport(string destPath)
        {
            var result = AiServieInstance.AiExport(destPath);
            // On success, ErrorMessge is overwritten with a user-facing "export succeeded" text,
            // because the same field carries the message in both cases.
            if (result.IsSuccess) result.ErrorMessge = "导出成功";
            return result;

        }

        /// <summary>
        /// 倒入ai学习文件
        /// </summary>
        public ServiceResult AiImport(string resourcePath)
        {
            var result = AiServieInstance.AiImport(resourcePath);
            // On success, the message tells the user that the import takes effect only after the
            // program restarts.
            if (result.IsSuccess) result.ErrorMessge = "导入成功需重启程序后生效";
            return result;
        }
        /// <summary>
        /// 删除指定单品的ai模型
        /// </summary>
        /// <returns></returns>
        public ServiceResult DelAiDetectData(string spuCode, params object[] keyParams)
        {
            return AiServieInstance.DelAiDetectData(spuCode, keyParams);
        }


        /// <summary>
        /// 获取全部学习数据
        /// </summary>
        public ServiceResult GetStudyData()
        {
            // Every caller gets the same request: 0 with an empty string. How those arguments are
            // interpreted is up to the channel.
            return AiServieInstance.GetStudyData(0, "");
        }

        /// <summary>
        /// 设置AI学习数据
        /// </summary>
        /// <param name="mode">0：整包数据，1：一张图片，2：一个单品数据</param>
        /// <param name="studyData"></param>
        /// <param name="studyDataMd5"></param>
        /// <returns></returns>
        public ServiceResult SetStudyData(int mode, string studyData, string studyDataMd5)
        {
            // mode is forwarded without a range check, so values outside those listed in the
            // summary reach the channel as they are.
            return AiServieInstance.SetStudyData(mode, studyData, studyDataMd5);
        }
    }
}
