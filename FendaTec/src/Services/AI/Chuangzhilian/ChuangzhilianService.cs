/*
 * Drives a local recognition process through the IAiServie calls. Download fetches and unpacks the
 * component once, and StartAppServer launches the executable when no process named AppName is
 * running. Init must then succeed, because it alone sets the static InitRet flag that the
 * detection, marking, export and delete methods check first. Every operation is an HTTP call built
 * on urlHost, judged by errorCode 0 or by a 204 or 200 status, and most failures come back as a
 * ServiceResult message rather than an exception. AiAutoDetect instead reports its result through
 * AICommonUtils.PushDetectMsg, under a shared static lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;
using System.Diagnostics;
using Newtonsoft.Json;

namespace FendaTec.Services.AI.Chuangzhilian
{
    public partial class ChuangzhilianService : IAiServie
    {
        /// <summary>
        /// Base of every endpoint URL used below, so all service calls go to this one local port.
        /// </summary>
        private const string urlHost = "http://127.0.0.1:17339";
        /// <summary>
        /// Process name without .exe, used for start, kill and liveness lookups; StartProcessServer
        /// launches AppName.exe.
        /// </summary>
        private const string AppName = "craft_cata";

        /// <summary>
        /// Static, so AiAutoDetect calls from any instance or thread run one at a time.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Stays 0 until Init completes its whole sequence, then becomes 1. It is static, so one
        /// successful Init unlocks every instance, and AiRelease does not reset it.
        /// </summary>
        static int InitRet = 0;


        /// <summary>
        /// 下载AI组件
        /// </summary>
        public ServiceResult Download()
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            try
            {
                //下载文件
                var fileName = "Chuangzhilian.zip";
                var httpPath = $"http://downloads.example/windows/ai/{fileName}";
                // Path.Combine with a single argument yields the startup directory itself, so the
                // zip lands beside the executable and is unpacked there.
                var filePath = Path.Combine(Application.StartupPath );
                var localFile = Path.Combine(filePath, fileName);
                // The local zip acts as the installed marker: once it exists, later calls skip the
                // download and unpack and only make sure the service is running.
                if (!File.Exists(localFile))
                {
                    // Any running service process is stopped before its component is fetched and
                    // unpacked.
                    KillChuangzhilianProcess();
                    var targetFile = Path.Combine(filePath, fileName);
                    if (!File.Exists(targetFile))
                    {
                        File.Create(targetFile).Close();
                    }
                    if (!FileHelper.HttpDownload(httpPath, targetFile))
                    {
                        // Deleting the partial file matters: if it stayed, the File.Exists check
                        // would treat the component as installed on the next call.
                        File.Delete(targetFile);
                        ret.IsSuccess = false;
                        ret.ErrorMessge = "AI组件下载失败";
                        return ret;
                    }
                    FileHelper.NewUnZip(targetFile, filePath, true);

                }
                // Runs on both paths, whether or not a download happened.
                if (!StartAppServer())
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "创智链服务(craft_cata)未启动";
                    return ret;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("下载异常", e);
                ret.IsSuccess = false;
                // Keeps the full exception text, stack trace included, while Init keeps only
                // Message.
                ret.ErrorMessge = "创智链服务(craft_cata)启动异常：" + e;
            }
            return ret;
        }
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <returns></returns>
        private bool StartAppServer()
        {
            try
            {
                // The executable is looked for in the subfolder named here, under the startup
                // directory.
                var dir = $"{Application.StartupPath}\\Chuangzhilian";
                StartProcessServer(AppName, dir);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("启动服务异常", ex);
            }
            return false;
        }

        /// <summary>
        /// AI模块初始化
        /// param ativateCode 未激活的情况下必传
        /// </summary>
        /// <param name="keyParams"></param>
        /// <returns></returns>
        public ServiceResult Init(string ativateCode, params object[] keyParams)
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            try
            {
                // Starting the service is repeated here so Init works even when Download was not
                // called. StartProcessServer launches nothing if the process is already up.
                if (!StartAppServer())
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "创智链服务(craft_cata)未启动";
                    return ret;
                }
                var url = $"{urlHost}/register";
                var httpContent = "";
                // This GET shows whether the device is already activated. A non-empty DeviceId
                // skips activation and the config and model downloads, and goes straight to
                // setting InitRet.
                var registerInfo = AICommonUtils.HttpGet<RegisterInfoResponse>(url, "", out httpContent);
                if (registerInfo == null)
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"获取注册信息失败:{httpContent}";
                    return ret;
                }
                if (string.IsNullOrEmpty(registerInfo.DeviceId))
                {
                    LogHelper.Info($"获取注册信息:{JsonConvert.SerializeObject(registerInfo)}");
                    // Activation posts {"registerKey": ativateCode}. With a null code Newtonsoft
                    // writes registerKey as null, so the code matters only on this
                    // first-activation path.
                    var queryInfo = new
                    {
                        registerKey = ativateCode
                    };
                    var httpStatusCode = 0;
                    registerInfo = AICommonUtils.HttpPost<RegisterInfoResponse>(url, JsonConvert.SerializeObject(queryInfo), out httpContent, out httpStatusCode, 30000);
                    if (registerInfo == null)
                    {
                        LogHelper.Info($"AI设备激活失败:{httpContent},request:{JsonConvert.SerializeObject(queryInfo)}");
                        ret.IsSuccess = false;
                        ret.ErrorMessge = $"AI设备激活失败,数据为空";
                        return ret;
                    }
                    // The enum description of the returned code becomes the user-facing message.
                    if (registerInfo.ErrorCode != 0)
                    {
                        ret.IsSuccess = false;
                        ret.ErrorMessge = $"AI设备激活失败:{EnumOperate.GetEnumDesc((CzLErrorCodeEnmu)registerInfo.ErrorCode)}";
                        return ret;
                    }
                    if (string.IsNullOrEmpty(registerInfo.DeviceId))
                    {
                        LogHelper.Info($"AI设备激活失败:{httpContent},request:{JsonConvert.SerializeObject(queryInfo)}");
                        ret.IsSuccess = false;
                        ret.ErrorMessge = $"AI设备激活失败:{httpContent}";
                        return ret;
                    }
                    //AI 初始化文件
                    url = $"{urlHost}/update-config";
                    httpContent = "";
                    AICommonUtils.HttpPost<object>(url, "", out httpContent, out httpStatusCode, 30000);
                    if (httpStatusCode != 204)
                    {
                        ret.IsSuccess = false;
                        ret.ErrorMessge = $"下载配置失败:{httpContent}";
                        return ret;
                    }
                    //AI 模型文件
                    url = $"{urlHost}/update-classifier";
                    httpContent = "";
                    AICommonUtils.HttpPost<object>(url, "", out httpContent, out httpStatusCode, 30000);
                    if (httpStatusCode != 204)
                    {
                        ret.IsSuccess = false;
                        ret.ErrorMessge = $"下载模型失败:{httpContent}";
                        return ret;
                    }
                }
                // Reached only when every step above succeeded, or when the device was already
                // registered.
                InitRet = 1;
                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Error("AI设备初始化异常", ex);
                ret.IsSuccess = false;
                ret.ErrorMessge = $"AI设备初始化异常：{ex.Message}";
                return ret;
            }
        }

        /// <summary>
        /// 获取AI识别区域
        /// </summary>
        /// <returns></returns>
        public ServiceResult GetCameraAreaInfo()
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            // Reads the crop in pixel units. No InitRet or process check is made here, so this
            // works before Init.
            var url = $"{urlHost}/config/image-crop?pixel=true";
            var httpContent = "";
            var cameraAreaInfo = AICommonUtils.HttpGet<CameraAreaResponse>(url, "", out httpContent);
            if (cameraAreaInfo == null)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = $"获取识别区域失败:{httpContent}";
                return ret;
            }
            if (cameraAreaInfo.ErrorCode != 0)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = $"获取识别区域失败:{EnumOperate.GetEnumDesc((CzLErrorCodeEnmu)cameraAreaInfo.ErrorCode)}";
                return ret;
            }
            // Points map by index to the four corners, in the order SetCameraArea writes them.
            // Each float passes through its string form into ToInt with 0 as the argument, and
            // TotalWidth and TotalHeight stay 0.
            ret.Data = new GetCameraAreaResponse
            {
                LeftTopX = cameraAreaInfo.Points[0].X.ToString().ToInt(0),
                LeftTopY = cameraAreaInfo.Points[0].Y.ToString().ToInt(0),
                RightTopX = cameraAreaInfo.Points[1].X.ToString().ToInt(0),
                RightTopY = cameraAreaInfo.Points[1].Y.ToString().ToInt(0),
                RightBottomX = cameraAreaInfo.Points[2].X.ToString().ToInt(0),
                RightBottomY = cameraAreaInfo.Points[2].Y.ToString().ToInt(0),
                LeftBottomX = cameraAreaInfo.Points[3].X.ToString().ToInt(0),
                LeftBottomY = cameraAreaInfo.Points[3].Y.ToString().ToInt(0),
                TotalWidth = 0,
                TotalHeight = 0
            };
            return ret;
        }
        /// <summary>
        /// 修改AI识别区域
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ServiceResult SetCameraArea(GetCameraAreaResponse request)
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            var setCameraAreaRequest = new SetCameraAreaRequest
            {
                Points = new List<CameraAreaPoint>(),
            };
            // Integer corners become floats in the order GetCameraAreaInfo reads them back. For
            // example, LeftTopX 100 and LeftTopY 50 serialize as {"x":100.0,"y":50.0}.
            var points = new List<CameraAreaPoint>
                {
                    new CameraAreaPoint { X = request.LeftTopX, Y = request.LeftTopY },
                    new CameraAreaPoint { X = request.RightTopX, Y = request.RightTopY },
                    new CameraAreaPoint { X = request.RightBottomX, Y = request.RightBottomY },
                    new CameraAreaPoint { X = request.LeftBottomX, Y = request.LeftBottomY }
                };

            setCameraAreaRequest.Points = points;
            var url = $"{urlHost}/config/image-crop";
            var httpContent = "";
            var httpStatusCode = 0;
            AICommonUtils.HttpPost<object>(url, JsonConvert.SerializeObject(setCameraAreaRequest), out httpContent, out httpStatusCode, 30000);
            // Success is judged only by a 204 status, not by an errorCode body.
            if (httpStatusCode != 204)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = $"设置识别区域失败:{httpContent}";
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <returns></returns>
        public ServiceResult GetCameraImageInfo()
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            if (InitRet != 1)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = "AI未初始化";
                return ret;
            }
            try
            {
                // Besides InitRet, the service process must still be alive, since it can exit
                // after Init.
                if (!IsProcessExist(AppName))
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "服务未启动";
                    return ret;
                }
                // A prediction is requested first, and the image is fetched only if the prediction
                // returns errorCode 0.
                var url = $"{urlHost}/predict-product-names";
                var httpContent = "";
                var detectResult = AICommonUtils.HttpGet<AiAutoDetectResponse>(url, "", out httpContent);
                if (detectResult == null)
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "获取照片失败:识别失败";
                    return ret;
                }
                if (detectResult.ErrorCode != 0)
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"获取照片失败:{EnumOperate.GetEnumDesc((CzLErrorCodeEnmu)detectResult.ErrorCode)}";
                    return ret;
                }

                // The image arrives as base64 text and is decoded into a Bitmap only to read its
                // width and height for the caller.
                var imageBase64 = ImageHelper.GetUrlBase64ByUrl($"{urlHost}/camera-images");
                var bytes = Convert.FromBase64String(imageBase64);
                var imageWidth = 0;
                var imageHeight = 0;
                var bitmap = new Bitmap(new MemoryStream(bytes));
                if (bitmap != null)
                {
                    imageWidth = bitmap.Width;
                    imageHeight = bitmap.Height;
                }

                // Data is an anonymous object holding a JPEG data URI, the width and the height.
                ret.Data = new
                {
                    Src = $"data:image/jpeg;base64,{imageBase64}",
                    Width = imageWidth,
                    Height = imageHeight
                };
                return ret;
            }
            catch (Exception ex)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = ex.Message;
                LogHelper.Error("获取照片失败异常", ex);
            }
            return ret;
        }

        /// <summary>
        /// 打开摄像头
        /// </summary>
        /// <returns></returns>
        public ServiceResult OpenCamara()
        {
            return new ServiceResult { IsSuccess = true };
        }


        /// <summary>
        /// 同步商品到机器
        /// </summary>
        /// <returns></returns>
        public ServiceResult SyncPluInfo()
        {
            return new ServiceResult { IsSuccess = true };
        }

        /// <summary>
        ///AI学习
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ServiceResult AiMarkSku(AiMarkSkuRequest request)
        {
            LogHelper.Info("AiMarkSku：" + JsonConvert.SerializeObject(request));
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            if (InitRet != 1)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = "AI未初始化";
                return ret;
            }
            try
            {
                if (!IsProcessExist(AppName))
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "服务未启动";
                    return ret;
                }
                var url = $"{urlHost}/predict-product-names";
                var httpContent = "";
                var httpStatusCode = 0;
                // A fresh prediction must succeed before feedback is posted. A null result or a
                // nonzero errorCode ends the call with the raw response text.
                var cameraRet = AICommonUtils.HttpGet<AiAutoDetectResponse>(url, "", out httpContent);
                if (cameraRet == null || cameraRet.ErrorCode != 0)
                {
                    LogHelper.Info("AI学习标记失败(识别)：" + httpContent);
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"AI学习标记失败:{httpContent}";
                    return ret;
                }
                // Only SpuCode from the request is sent, as the feedback name.
                var queryInfo = new
                {
                    name = request.SpuCode
                };
                var jsonRequest = JsonConvert.SerializeObject(queryInfo);
                LogHelper.Info("AiMarkSku-HttpPost：" + JsonConvert.SerializeObject(jsonRequest));
                url = $"{urlHost}/prediction-feedback-name";
                AICommonUtils.HttpPost<object>(url, jsonRequest, out httpContent, out httpStatusCode, 30000);
                if (httpStatusCode != 204)
                {
                    LogHelper.Info("AI学习标记失败：" + httpContent);
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"AI学习标记失败:{httpContent}";
                    return ret;
                }
                // The feedback is then persisted through /save, which is checked for 200 rather
                // than the 204 the other posts expect.
                url = $"{urlHost}/save";
                AICommonUtils.HttpPost<object>(url, "", out httpContent, out httpStatusCode, 30000);
                if (httpStatusCode != 200)
                {
                    LogHelper.Info("保存AI学习失败：" + httpContent);
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"保存AI学习失败:{httpContent}";
                    return ret;
                }
            }
            catch (Exception ex)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = "AI学习标记异常：" + ex.Message;
                LogHelper.Error("AI学习标记异常", ex);
            }

            return ret;
        }

        /// <summary>
        /// AI识别
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="isIsCashierOrPrepackaged"></param>
        /// <param name="keyParams"></param>
        public void AiAutoDetect(int weight, bool isIsCashierOrPrepackaged, params object[] keyParams)
        {
            // Before Init the caller gets only an aistatuspush with ret 0, and IsAiCompleted is
            // left unchanged.
            if (InitRet != 1)
            {
                LogHelper.Info("into AiAutoDetect AI未初始化");
                AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
                {
                    mode = "aistatuspush",
                    ret = 0
                }));
                return;
            }
            try
            {
                // Held for the whole predict-and-push sequence, so two detections never interleave
                // their messages.
                lock (Lock)
                {
                    // Starts at 1 and drops to 0 on a null response or a nonzero errorCode.
                    int status = 1;
                    var url = $"{urlHost}/predict-product-names";
                    var httpContent = "";
                    var imageList = new List<string>();
                    var cameraRet = AICommonUtils.HttpGet<AiAutoDetectResponse>(url, "", out httpContent);
                    if (cameraRet == null || cameraRet.ErrorCode != 0)
                    {
                        if (cameraRet != null)
                        {
                            LogHelper.Info("AiAutoDetect Error:" + EnumOperate.GetEnumDesc((CzLErrorCodeEnmu)cameraRet.ErrorCode));
                        }
                        status = 0;
                    }
                    else if (cameraRet.Products.Count > 0)
                    {
                        LogHelper.Info("AiAutoDetect data:" + JsonConvert.SerializeObject(cameraRet));
                        imageList = cameraRet.Products;
                    }
                    // The product list is pushed first, empty on failure, and the status push
                    // follows. For example, products ["a","b"] give plulist ["a","b"] and then ret
                    // 1, while errorCode 5 gives plulist [] and then ret 0.
                    AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
                    {
                        mode = "aipush",
                        plulist = imageList,
                        status = "1",
                        ispackage = "1",
                        pluid = "",
                        imagebase64 = ""
                    }));
                    AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
                    {
                        mode = "aistatuspush",
                        ret = status
                    }));
                    LogHelper.Info("AiAutoDetect data:" + JsonConvert.SerializeObject(imageList));
                    // IsAiCompleted is set here only when nothing was recognised; when products
                    // were found, this method leaves it unchanged.
                    if (status == 0 || imageList.Count == 0)
                    {
                        AppContext.Instance.IsAiCompleted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info($"AiMatching Error: {ex.ToString()}");
                // An exception also marks the detection complete, but this handler pushes no
                // status message.
                AppContext.Instance.IsAiCompleted = true;
            }
        }

        /// <summary>
        /// 导出AI学习
        /// </summary>
        /// <param name="destPath"></param>
        public ServiceResult AiExport(string destPath)
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            if (InitRet != 1)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = "AI未初始化";
                return ret;
            }
            try
            {
                if (!IsProcessExist(AppName))
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "服务未启动";
                    return ret;
                }
                var filename = "metadata";
                // Downloads go to a temp folder under the startup directory, created on demand,
                // into a file with the fixed name metadata.
                var filePath = Path.Combine(Path.Combine(Application.StartupPath), "temp");
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                var localFile = Path.Combine(filePath, filename);
                if (!File.Exists(localFile))
                {
                    File.Create(localFile).Close();
                }
                // A false result from HttpDownload ends the call before anything is copied to
                // destPath.
                if (!FileHelper.HttpDownload($"{urlHost}/dynamic-mappings/export/metadata", localFile))
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "AI学习数据导出失败";
                    return ret;
                }
                // Copies with overwrite into destPath; for example, destPath D:\backup yields
                // D:\backup\metadata. The temp copy is kept.
                File.Copy(localFile, destPath + "\\" + filename, true);
                return ret;
            }
            catch (Exception ex)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// AI关闭
        /// </summary>
        /// <param name="isAppClose">是否退出应用程序</param>
        /// <returns></returns>
        public ServiceResult AiRelease(bool isAppClose = false)
        {
            // Only an application exit stops the service process; otherwise the call changes
            // nothing and reports success.
            if (isAppClose)
            {
                KillChuangzhilianProcess();
            }
            return new ServiceResult { IsSuccess = true };
        }
        /// <summary>
        /// 关闭程序
        /// </summary>
        public void KillChuangzhilianProcess()
        {
            var appDatas = Process.GetProcessesByName(AppName);
            if (appDatas.Length > 0)
            {
                // Every process with this name is killed, and a failed Kill is ignored so the
                // remaining processes are still tried.
                foreach (var appData in appDatas)
                {
                    try
                    {
                        appData.Kill();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 删除识别学习数据
        /// </summary>
        /// <returns></returns>
        public ServiceResult DelAiDetectData(string spuCode, params object[] keyParams)
        {
            ServiceResult ret = new ServiceResult { IsSuccess = true };
            if (InitRet != 1)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = "AI未初始化";
                return ret;
            }
            try
            {
                if (!IsProcessExist(AppName))
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = "服务未启动";
                    return ret;
                }
                // spuCode is appended to the URL path, and success means status 204.
                var url = $"{urlHost}/delete-dynamic-mapping/{spuCode}";
                var httpContent = "";
                var httpStatusCode = 0;
                AICommonUtils.HttpPost<object>(url, "", out httpContent, out httpStatusCode, 30000);
                if (httpStatusCode != 204)
                {
                    ret.IsSuccess = false;
                    ret.ErrorMessge = $"删除识别数据失败:{httpContent}";
                    return ret;
                }
            }
            catch (Exception ex)
            {
                ret.IsSuccess = false;
                ret.ErrorMessge = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// True when at least one process with this name exists; the name is given without .exe.
        /// </summary>
        public static bool IsProcessExist(string processName)
        {
            var appDatas = Process.GetProcessesByName(processName);
            if (appDatas.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 服务开启
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool StartProcessServer(string processName, string filePath)
        {
            try
            {
                // A launch happens only when no process with this name is running; otherwise the
                // method returns true at once.
                var isApp = IsProcessExist(processName);
                if (!isApp)
                {
                    Process.Start(
                        new ProcessStartInfo
                        {
                            FileName = Path.Combine(filePath, $"{processName}.exe"),
                            WindowStyle = ProcessWindowStyle.Hidden
                        }
                        );
                    // After a launch the caller is blocked for 5 seconds, giving the new process
                    // time to start before the first HTTP call.
                    Thread.Sleep(5000);
                }
                return true;
            }
            catch
            {
            }
            // Reached only when starting the process threw, for example because the executable is
            // missing.
            return false;
        }
    }
}
