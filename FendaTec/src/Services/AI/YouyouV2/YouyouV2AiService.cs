/*
 * Drives a local AI recognition process over HTTP on the loopback port. It downloads and unpacks
 * the component when its zip is absent, and starts the executable when no process of that name is
 * running. It then initialises or activates the process before any matching, marking, camera or
 * study-data call. Init sets the static InitRet flag, and most operations refuse to run until it
 * is 1 and the process is found by name. Each public call turns the service's status code (1 means
 * success) into a ServiceResult, while AiAutoDetect instead pushes its outcome as JSON messages
 * and updates AppContext.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.AI.Request;
using FendaTec.Services.AI.Response;
using FendaTec.Utils;

namespace FendaTec.Services.AI.YouyouV2
{
    /// <summary>
    /// Implements IAiServie; instances hold no state of their own, since the init flag and the lock
    /// are static and so are shared by every instance in the process.
    /// </summary>
    public class YouyouV2AiService : IAiServie
    {  
        /// <summary>
        /// Loopback address of the local process; its port must match the -p 48000 argument passed
        /// in StartProcessServer, or no request reaches the process.
        /// </summary>
        private const string urlHost = "http://127.0.0.1:48000";
        /// <summary>
        /// Used both as the name passed to Process.GetProcessesByName and, with .exe appended, as
        /// the file that is started, so it must equal the executable's name without extension.
        /// </summary>
        private const string AppName = "yutooaisdk";
        /// <summary>
        /// Static, so only one AiAutoDetect matching round runs at a time across all instances;
        /// other methods do not take it.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Static and set to 1 only at the end of a successful Init; nothing here sets it back to
        /// 0.
        /// </summary>
        private static int InitRet = 0;//0未初始化，1已经初始化
        /// <summary>
        /// These three shop values are sent only in the activation request built in Init.
        /// </summary>
        private const string shopName = "示例商户";
        private const string shopContact = "售后服务组";
        private const string shopContactPhone = "4000000000";
        public ServiceResult Download() {
            var result = new ServiceResult() { IsSuccess = true };
            try
            {
                var filename = "YouyouV2.zip";
                var downloadUrl = $"http://downloads.example/windows/ai/{filename}";
                var rootPath = Path.Combine(Application.StartupPath);
                // The zip's presence in the startup folder is the only check: once it exists, no
                // download or unzip happens again and the method goes straight to starting the
                // process.
                if (!File.Exists(Path.Combine(rootPath, filename)))
                {
                    // Running instances are ended first, so no running copy of the executable is
                    // in use while files are unpacked into the startup folder.
                    KillProcess();

                    var filePath = Path.Combine(rootPath, filename);
                    if (!File.Exists(filePath))
                    {
                        // Creates an empty file and closes its handle right away, so the path
                        // exists and is not held open here when HttpDownload writes to it.
                        File.Create(filePath).Close();
                    }
                    var ret = FileHelper.HttpDownload(downloadUrl, filePath);
                    if (!ret) {
                        // A failed download removes the zip, so the next call finds no file and
                        // tries the download again.
                        File.Delete(filePath);
                        result.IsSuccess = false;
                        result.ErrorMessge = "AI组件下载失败";
                        return result;
                    }
                    FileHelper.NewUnZip(filePath, rootPath, true, "");
                }
                // Runs whether or not a download happened, so a later call with the zip present
                // only makes sure the process is running.
                var startRtn = StartAppServer();
                if (!startRtn)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI服务未启动";
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("下载异常", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "AI服务未启动异常：" + ex;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Must succeed before the camera-image, marking, auto-detect and study-data calls, which
        /// all check InitRet; the activation code is used only when the init call answers with a
        /// code other than 1.
        /// </summary>
        public ServiceResult Init(string ativateCode, params object[] keyParams) {
            var result = new ServiceResult() { IsSuccess = true };
            try
            {
                var startRtn = StartAppServer();
                if (!startRtn)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI服务未启动";
                    return result;
                }

                //初始化
                var url = $"{urlHost}/grpc/init";
                // Init is posted with an empty body and a 30000 timeout; a null response ends the
                // call with the helper's error text and leaves InitRet untouched.
                var ret = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, "", out string error, out int status, 30000);
                if (ret == null)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI初始化失败:" + error;
                    return result;
                }
                // Code 1 from init counts as ready; any other code is logged and leads to
                // activation, e.g. init answering 0 sends the activate request, and InitRet
                // becomes 1 only if activation then returns 1.
                if (ret.Code != 1)
                {
                    LogHelper.Info("获取注册信息:" + JsonConvert.SerializeObject(ret));

                    //激活
                    var reqParam = new YouyouV2ActivateRequest
                    {
                        ActivateInfo = new Activate() { CdKey = ativateCode },
                        ShopInfo = new Shop()
                        {
                            Name = shopName,
                            Contact = shopContact,
                            Phone = shopContactPhone
                        }
                    };
                    url = $"{urlHost}/grpc/activate";
                    // url, error and status are reused, so any failure message after this point
                    // describes the activate call, not init.
                    ret = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, JsonConvert.SerializeObject(reqParam), out error, out status, 30000);
                    if (ret == null)
                    {
                        // Only the shop info is logged, which keeps the activation code out of the
                        // log.
                        LogHelper.Info($"AI设备激活失败:{error},request:{JsonConvert.SerializeObject(reqParam.ShopInfo)}");
                        result.IsSuccess = false;
                        result.ErrorMessge = "AI设备激活失败,数据为空";
                        return result;
                    }
                    if (ret.Code != 1)
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "AI设备激活失败:" + ret.Msg;
                        return result;
                    }
                }
                // Reached both when init returned 1 directly and when activation succeeded.
                InitRet = 1;
            }
            catch (Exception ex)
            {
                LogHelper.Error("AI设备初始化异常", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "AI设备初始化异常：" + ex.Message;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Checks neither InitRet nor the process, so it can be called before Init; it only needs
        /// the HTTP endpoint to answer.
        /// </summary>
        public ServiceResult GetCameraAreaInfo() {
            var result = new ServiceResult() { IsSuccess = true };
            var url = $"{urlHost}/grpc/camera/area";
            var ret = AICommonUtils.HttpGet<YouyouV2CameraAreaResponse>(url, "", out string error);
            // Both the response and its Status are checked before Code is read, because a body
            // without Status would otherwise throw here.
            if (ret == null || ret.Status == null)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "获取识别区域失败:" + error;
                return result;
            }
            if (ret.Status.Code != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "获取识别区域失败:" + ret.Status.Msg;
                return result;
            }
            // Copies the four corner points one to one; TotalWidth and TotalHeight are always 0 in
            // this result.
            result.Data = new GetCameraAreaResponse()
            {
                LeftTopX = ret.CameraAreaInfo.LeftTopX,
                LeftTopY = ret.CameraAreaInfo.LeftTopY,
                RightTopX = ret.CameraAreaInfo.RightTopX,
                RightTopY = ret.CameraAreaInfo.RightTopY,
                RightBottomX = ret.CameraAreaInfo.RightBottomX,
                RightBottomY = ret.CameraAreaInfo.RightBottomY,
                LeftBottomX = ret.CameraAreaInfo.LeftBottomX,
                LeftBottomY = ret.CameraAreaInfo.LeftBottomY,
                TotalWidth = 0,
                TotalHeight = 0,
            };

            return result;
        }

        /// <summary>
        /// Posts the same corner structure that GetCameraAreaInfo returns, wrapped as
        /// CameraAreaInfo, to the URL used for reading; like the getter it does not check InitRet.
        /// </summary>
        public ServiceResult SetCameraArea(GetCameraAreaResponse request)
        {
            var result = new ServiceResult() { IsSuccess = true };
            var reqData = new YouyouV2SetCameraAreaRequest() { CameraAreaInfo = request };
            var url = $"{urlHost}/grpc/camera/area";
            var ret = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, JsonConvert.SerializeObject(reqData), out string error, out int status, 30000);
            if (ret == null)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "设置识别区域失败:" + error;
                return result;
            }
            if (ret.Code != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "设置识别区域失败:" + ret.Msg;
                return result;
            }

            return result;
        }
        /// <summary>
        /// On success, Data is an anonymous object holding a data URL and the image's pixel size,
        /// read by decoding the image once.
        /// </summary>
        public ServiceResult GetCameraImageInfo()
        {
            var result = new ServiceResult() { IsSuccess = true };
            if (InitRet != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI未初始化";
                return result;
            }
            try
            {
                // Besides the flag, the process must still be running under AppName, because the
                // flag alone does not show that.
                if (!IsProcessExist(AppName))
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "服务未启动";
                    return result;
                }
                var url = $"{urlHost}/grpc/camera/image";
                var ret = AICommonUtils.HttpGet<YouyouV2GetImageResponse>(url, "", out string error);
                if (ret == null)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "获取照片失败:" + error;
                    return result;
                }
                if (ret.Status.Code != 1)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "获取照片失败:" + ret.Status.Msg;
                    return result;
                }

                var imageData = ret.ImgData;

                // The base64 text is decoded only to read width and height; the original string is
                // what goes back in ImageData, and bad base64 or image bytes throw into the catch
                // below.
                byte[] imageBytes = Convert.FromBase64String(imageData);
                int imgWidth = 0;
                int imgHeight = 0;
                Bitmap bitmap = new Bitmap(new MemoryStream(imageBytes));
                if (bitmap != null)
                {
                    imgWidth = bitmap.Width;
                    imgHeight = bitmap.Height;
                }

                // The data URL prefix is fixed to image/jpeg.
                result.Data = new { ImageData = "data:image/jpeg;base64," + imageData, Width = imgWidth, Height = imgHeight };
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessge = ex.Message;
                LogHelper.Error("获取照片失败异常", ex);
            }

            return result;
        }

        public ServiceResult OpenCamara()
        {
            //服务启动时已经启动相机
            var result = new ServiceResult() { IsSuccess = true };
            return result;
        }

        public ServiceResult SyncPluInfo()
        {
            //今天需求不是识别完成后全止spu信息同步到AI引擎，所以不走该方法逻辑
            var result = new ServiceResult() { IsSuccess = true };
            return result;
        }

        //AI标记
        public ServiceResult AiMarkSku(AiMarkSkuRequest request)
        {
            LogHelper.Info("AiMarkSku：" + JsonConvert.SerializeObject(request));
            var result = new ServiceResult() { IsSuccess = true };
            if (InitRet != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI未初始化";
                return result;
            }
            try
            {
                //1.标记上一次识别id
                if (!IsProcessExist(AppName))
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "服务未启动";
                    return result;
                }
                // Weight is scaled by 1000 before matching, so a parsed weight of 0.25 is sent as
                // 250; a null match or a status code other than 1 stops the mark.
                var ret = AIMatching((StringHelper.ToDouble(request.Weight) * 1000).ToString(), out string errorMsg);
                if (ret == null || ret.Status.Code != 1)
                {
                    LogHelper.Info("AI学习标记失败(识别)：" + errorMsg);
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI学习标记失败:" + errorMsg;
                    return result;
                }

                //AI标记
                var reqData = new YouyouV2MarkRequest
                {
                    IdentifyID = ret.IdentifyID,
                    MarkType = 2,
                    Plu = new YouyouV2MarkPluRequest()
                    {
                        Code = request.SpuCode
                    },
                    PluSaleInfo = new YouyouV2MarkPluSaleInfoRequest()
                    {
                        Sales = StringHelper.ToInt(request.Weight),             // 数量
                        PriceUnit = 0,                                          // 计价单位(0:计重  1:计数)
                        Price = StringHelper.ToInt(request.Price),              // 原价
                        SalePrice = StringHelper.ToInt(request.Price),          // 单价
                        Amount = StringHelper.ToInt(request.Price),             // 金额
                        BarCode = request.SpuCode,                              // 条码
                    }
                };
                // The mark request uses ret.IdentifyID from the match above; its sale fields take
                // Weight and Price through StringHelper.ToInt without the ×1000 scaling, and
                // Price, SalePrice and Amount are all set from request.Price.
                var url = $"{urlHost}/grpc/ai/mark";
                var reqMarkDataStr = JsonConvert.SerializeObject(reqData);
                // The body is already a JSON string, so serializing it again for the log makes it
                // appear quoted and escaped.
                LogHelper.Info("AiMarkSku-HttpPost：" + JsonConvert.SerializeObject(reqMarkDataStr));
                // errorMsg is overwritten by this call, so the messages below describe the mark
                // request, not the match.
                var rlt = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, reqMarkDataStr, out errorMsg, out int status, 30000);
                if (rlt == null)
                {
                    LogHelper.Info("AI学习标记失败：" + errorMsg);
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI学习标记失败:" + errorMsg;
                    return result;
                }
                if (rlt.Code != 1)
                {
                    LogHelper.Info("AI学习标记失败：" + rlt.Msg);
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI学习标记失败:" + rlt.Msg;
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI学习标记异常：" + ex.Message;
                LogHelper.Error("AI学习标记异常", ex);
            }
            return result;
        }


        /// <summary>
        /// 识别
        /// </summary>
        private YouyouV2MatchingResponse AIMatching(string weight, out string error)
        {
            // Sends a fixed Count of 5 and Mode 1 with the weight text as given; callers do any
            // scaling themselves.
            var matchingData = new { Count = 5, Weight = weight, Mode = 1 };
            var url = $"{urlHost}/grpc/ai/matching";  //识别
            // Only the parsed response and the error text reach the caller; the HTTP status is
            // dropped.
            var ret = AICommonUtils.HttpPost<YouyouV2MatchingResponse>(url, JsonConvert.SerializeObject(matchingData), out error, out int status, 30000);
            return ret;
        }

        /// <summary>
        /// AI自动识别
        /// </summary>
        public void AiAutoDetect(int weight, bool isCashierOrPrepackaged, params object[] keyParams)
        {
            LogHelper.Info("into AiAutoDetect weight:" + weight);
            // Without Init, a single aistatuspush with status 0 is pushed, no matching is tried,
            // and IsAiCompleted is not touched on this path.
            if (InitRet != 1)
            {
                LogHelper.Info("into AiAutoDetect AI未初始化");
                AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { method = "aistatuspush", status = 0 }));
                return;
            }
            try
            {
                // The static lock stops overlapping calls from running matches and pushing their
                // messages interleaved; a second caller waits until the first finishes.
                lock (Lock)
                {
                    var resultCode = 1;
                    var error = "";
                    var data = new List<string>();
                    // Weight is passed unscaled here, unlike in AiMarkSku.
                    var ret = AIMatching((weight).ToString(), out error);
                    // A null response or a status other than 1 sets resultCode to 0 and leaves
                    // data empty; only a non-null response has a message to log.
                    if (ret == null || ret.Status.Code != 1)
                    {
                        if (ret != null)
                        { 
                            LogHelper.Info("AiAutoDetect Error:" + ret.Status.Msg);
                        }
                        resultCode = 0;
                    }
                    else if(ret.PluList.Count > 0)
                    {
                        // Only the PLU codes are kept, in the service's order; e.g. three matches
                        // give three codes and status 1.
                        data = ret.PluList.Select(t => t.Code).ToList();
                    }
                    // Both messages are pushed on success and on failure, data first and then
                    // status; the aipush message always carries code "1", even when resultCode is
                    // 0.
                    AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { method = "aipush", data = data, code = "1", mode = "1", msg = "", extra = "" }));
                    AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { method = "aistatuspush", status = resultCode }));
                    LogHelper.Info("AiAutoDetect data:" + JsonConvert.SerializeObject(data));
                    // IsAiCompleted is set only when matching failed or returned no codes; when
                    // codes were found it is left unchanged here.
                    if (resultCode == 0 || data.Count == 0)
                    {
                        AppContext.Instance.IsAiCompleted = true; 
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info(string.Format("AiMatching Error: {0}", ex));
                // An exception also marks AI completion, but no status message is pushed on this
                // path.
                AppContext.Instance.IsAiCompleted = true;
            }
        }

        //AI数据导出
        public ServiceResult AiExport(string destPath)
        {
            var result = new ServiceResult() { IsSuccess = true };
            return result;
        }

        //AI数据导入
        public ServiceResult AiImport(string resourcePath)
        {
            var result = new ServiceResult() { IsSuccess = true };
            return result;
        }

        //释放AI资源（退出AI）
        public ServiceResult AiRelease(bool isAppClose = false)
        {
             var result = new ServiceResult() { IsSuccess = true };
             try
             {
                // With isAppClose false, nothing is done and success is returned.
                if (isAppClose)
                {
                    // The process is started first if absent so that it can answer the uninit
                    // request; it is then killed whatever uninit returned, since that result is
                    // not checked.
                    var startRtn = StartAppServer();
                    if (!startRtn)
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "AI服务未启动";
                        return result;
                    }
                    var url = $"{urlHost}/grpc/uninit";
                    var rlt = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, "", out string errorMsg, out int status, 30000); //释放资源
                    KillProcess();
                }
            }
            catch (Exception ex)
             {
                // Exceptions are only logged; the returned result still reports success.
                LogHelper.Info(string.Format("AiMatching Error: {0}", ex));
             }
            return result;
        }

        //删除单品标记
        public ServiceResult DelAiDetectData(string spuCode, params object[] keyParams)
        {
            var result = new ServiceResult() { IsSuccess = true };
            return result;
        }
    
        //获取AI学习数据
        public ServiceResult GetStudyData(int mode, string lastTimestamp)
        {
            var result = new ServiceResult() { IsSuccess = true };
            if (InitRet != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI未初始化";
                return result;
            }
            try
            {
                if (!IsProcessExist(AppName))
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "服务未启动";
                    return result;
                }
                var url = $"{urlHost}/grpc/study/data";
                var ret = AICommonUtils.HttpGet<YouyouV2GetStudyDataResponse>(url, "", out string error);
                if (ret == null)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "获取学习数据失败:" + error;
                    return result;
                }
                if (ret.Status.Code != 1)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "获取学习数据失败:" + ret.Status.Msg;
                    return result;
                }
                // The study data text is UTF-8 encoded and then base64 encoded before upload;
                // SetStudyData reverses these two steps, so data saved here can be passed back to
                // it together with its MD5.
                string str = Convert.ToBase64String(Encoding.UTF8.GetBytes(ret.StudyData));
                //结果存储后台
                var mag = new EvderiaManager();
                // .Result blocks this thread until the save task finishes, and a faulted task
                // surfaces as an exception caught below.
                var jsonRet = mag.SaveAIStudyData(AppContext.Instance.AIType, str, ret.StudyDataMd5).Result;
                dynamic msg = JsonConvert.DeserializeObject(jsonRet);
                // The backend's JSON must have a success field whose text is "1"; any other value,
                // e.g. 0, is reported with its errorMsg, and a missing success field throws in the
                // dynamic access and lands in the catch.
                if (!msg.success.ToString().Equals("1"))
                {
                    LogHelper.Error(string.Format("SaveAIStudyData异常：{0} ", msg.errorMsg), "【获取学习数据】");
                    result.IsSuccess = false;
                    result.ErrorMessge = "上传学习数据失败:" + msg.errorMsg;
                    return result;
                }
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessge = ex.Message;
                LogHelper.Error("获取学习数据异常", ex);
            }
            return result;
        }
        
        //配置AI学习数据
        public ServiceResult SetStudyData(int mode,string studyDataStr, string studyDataMd5)
        {
            var result = new ServiceResult() { IsSuccess = true };
            if (InitRet != 1)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI未初始化";
                return result;
            }
            try
            {
                if (!IsProcessExist(AppName))
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "服务未启动";
                    return result;
                }
                // studyDataStr must be base64 of UTF-8 text, as produced by GetStudyData; invalid
                // base64 throws and is reported as an exception result.
                byte[] decode = Convert.FromBase64String(studyDataStr);
                string originStr = Encoding.UTF8.GetString(decode);

                // This is the same URL that GetStudyData reads with GET; here POST writes the data
                // instead.
                var url = $"{urlHost}/grpc/study/data";
                var reqData = new
                {
                    Mode = mode,
                    StudyData = originStr,
                    StudyDataMd5 = studyDataMd5
                };
                // Mode and MD5 are forwarded unchanged to the service; nothing here checks the MD5
                // against the data.
                var ret = AICommonUtils.HttpPost<YouyouV2BaseResponse>(url, JsonConvert.SerializeObject(reqData), out string error, out int status, 30000);
                if (ret == null)
                {
                    LogHelper.Info("AI配置学习数据失败：" + error);
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI配置学习数据失败:" + error;
                    return result;
                }
                if (ret.Code != 1)
                {
                    LogHelper.Info("AI配置学习数据失败：" + ret.Msg);
                    result.IsSuccess = false;
                    result.ErrorMessge = "AI配置学习数据失败:" + ret.Msg;
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessge = "AI配置学习数据异常：" + ex.Message;
                LogHelper.Error("AI配置学习数据异常", ex);
            }
            return result;
        }

        //启动应用程序
        private bool StartAppServer()
        {
            try
            {
                // The executable is looked for in a YouyouV2 folder under the startup directory;
                // any exception is logged and reported as false.
                string filePath = Path.Combine(Application.StartupPath) + "\\YouyouV2";
                return StartProcessServer(AppName, filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error("启动服务异常", ex);
            }
            return false;
        }

        //判断进程是否存在 
        public static bool IsProcessExist(string processName)
        {
            // Matches by process name without the .exe extension; any count above zero counts as
            // running, including a process that is still starting.
            Process[] instance = Process.GetProcessesByName(processName);
            if (instance != null && instance.Length > 0)
            {
                return true;
            }
            return false;
        }

        //启动进程 processName 进程名称 filePath 文件路径
        public static bool StartProcessServer(string processName, string filePath)
        {
            try
            {
                var startInfo = new ProcessStartInfo();
                // A start happens only when no process of that name exists, so true is returned
                // both after a new start and when one was already running; it does not confirm
                // that the HTTP port answers.
                if (!IsProcessExist(processName))
                {
                    //进程不存在
                    startInfo.FileName = Path.Combine(filePath, processName + ".exe");
                    // The -p value must match the port in urlHost.
                    startInfo.Arguments = "-c YOUR_COMPANY_CODE -k YOUR_SDK_KEY -p 48000";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    Process.Start(startInfo);
                    // The fixed 3000 ms wait gives the new process time to open its port before
                    // the caller's first request, and it blocks the calling thread meanwhile.
                    Thread.Sleep(3000);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("启动服务异常", ex);
            }
            return false;
        }

        //结束进程
        public void KillProcess()
        {
            // Kills every process named AppName; a failure for one process, such as one that has
            // already exited, is ignored so the rest are still tried.
            var instance = Process.GetProcessesByName(AppName);
            if (instance != null && instance.Length > 0)
            {
                foreach (Process p in instance)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch { }
                }
            }
        }
    }
}
