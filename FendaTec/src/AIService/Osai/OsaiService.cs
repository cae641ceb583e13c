/*
 * Drives a separate recognition server process over HTTP on a loopback address. Download fetches
 * and unpacks the server package only when the archive is not already on disk, then starts the
 * process. Init starts the process, reads its version status, activates it when needed, and sets
 * the static InitRet flag. GetCameraAreaInfo, SetCameraArea, GetCameraImageInfo and AiMarkSku
 * refuse to work until that flag is set, and they also confirm the process is running by name.
 * AiAutoDetect asks the server for matching SKU ids, resolves them to products in the local
 * database and pushes the list to the page. Failures become code 9998 with a message, and
 * HttpRequest returns default on any exception, so callers test for null.
 */
using log4net;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FendaTec.AIService.Osai.Response;
using FendaTec.AIService.Request;
using FendaTec.AIService.Response;
using FendaTec.Bean;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Dao;

using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.AIService.Osai
{
    public class OsaiService : IAiServie
    {
        /// <summary>
        /// 傲视本地服务地址
        /// </summary>
        private const string urlHost = "http://127.0.0.1:47000/api";
        /// <summary>
        /// Static, so AiAutoDetect calls from any instance or thread run one at a time.
        /// </summary>
        private static readonly object Lock = new object();
        private const string OsaiServerName = "Osai_Server_x86";
        protected static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 下载应用
        /// </summary>
        /// <returns></returns>
        public ResponseEntity Download()
        {
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            try
            {
                // The archive name stays on disk after unzipping, so later calls skip both the
                // download and the extraction.
                var fileName = "Osai_Server_x86.zip";
                var downloadUrl = "http://downloads.example/windows/ai/" + fileName;
                var path = Path.Combine(Application.StartupPath);
                if (!File.Exists(Path.Combine(path, fileName)))
                {
                    string filepath = Path.Combine(path, fileName);
                    if (!File.Exists(filepath))
                    {
                        // Creates an empty file before HttpDownload fills it. On failure that file
                        // is deleted below, so the next call sees no archive and tries again.
                        File.Create(filepath).Close();
                    }

                    if (!FileHelper.HttpDownload(downloadUrl, filepath))
                    {
                        logger.Error(downloadUrl + "下载异常", new Exception(downloadUrl + "下载异常"));
                        if (File.Exists(filepath))
                        {
                            File.Delete(filepath);
                        }
                        ret.code = 9998;
                        ret.msg = "AI组件下载失败";
                        return ret;
                    }

                    // Unpacks into the startup folder. StartAoshiServer expects
                    // Osai_Server_x86\Osai_Server.exe, so the archive must produce that folder.
                    FileHelper.NewUnZip(filepath, path, true, "");
                }

                //启动服务
                if (!StartAoshiServer())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }

            }
            catch (Exception ex)
            {
                logger.Info("AI初始化(Download)异常：" + ex?.ToString());
                ret.code = 9998;
                ret.msg = "AI初始化(Download)异常：" + ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// 激活应用
        /// </summary>
        /// <param name="ativateCode">激活码</param>
        /// <returns></returns>
        public ResponseEntity Init(string ativateCode, params object[] keyParams)
        {
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            try
            {
                if (!StartAoshiServer())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }

                // Status comes back wrapped in OsaiBaseResponse. A null result means the request
                // threw or returned nothing that could be parsed.
                var getOsaiVer = HttpRequest<OsaiBaseResponse<GetOsaiVerResponse>>("/v0.1/ver", null);
                logger.Info("获取傲视AI设备信息：" + JsonConvert.SerializeObject(getOsaiVer));
                if (getOsaiVer == null)
                {
                    ret.code = 9998;
                    ret.msg = "获取傲视AI设备信息失败";
                    return ret;
                }
                else if (getOsaiVer.Code != "200" || getOsaiVer?.Data?.Zt != 2)
                {
                    // The activation code goes straight into the URL path. A non-200 code sets
                    // 9998 on ret but does not return early.
                    var activeInfo = HttpRequest<OsaiBaseResponse<object>>("/v0.1/jh/" + ativateCode, null);
                    logger.Info("获取傲视AI激活信息：" + JsonConvert.SerializeObject(activeInfo));
                    if (activeInfo == null)
                    {
                        ret.code = 9998;
                        ret.msg = "AI设备激活失败";
                        return ret;
                    }

                    if (activeInfo.Code != "200")
                    {
                        ret.code = 9998;
                        ret.msg = !string.IsNullOrEmpty(activeInfo.Msg) ? "AI设备激活失败:" + activeInfo.Msg : "AI设备激活失败";
                        // Used only when Msg is empty: the raw Data text then replaces the message
                        // entirely, with no prefix.
                        if (string.IsNullOrEmpty(activeInfo.Msg) && activeInfo.Data != null && !string.IsNullOrEmpty(activeInfo.Data.ToString()))
                        {
                            ret.msg = activeInfo.Data.ToString();
                        }
                    }
                }
                // Shared by every instance, and nothing in this class clears it again, AiRelease
                // included.
                InitRet = 1;
            }
            catch (Exception ex)
            {
                logger.Info("AI设备初始化异常：" + ex?.ToString());
                ret.code = 9998;
                ret.msg = "AI设备初始化异常：" + ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// 1 marks that Init ran to completion. Every camera and marking method checks it first.
        /// </summary>
        private static int InitRet = 0;
        /// <summary>
        /// 获取摄像头信息
        /// </summary>
        /// <returns></returns>
        public ResponseEntity GetCameraAreaInfo()
        {
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            if (InitRet != 1)
            {
                ret.code = 9998;
                ret.msg = "傲视AI未初始化";
                return ret;
            }
            try
            {
                //傲视：AI摄像头初始化检查
                if (!IsAoshiServerExist())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }

                // The server describes the area as a corner (x, y) plus a size (w, h). The block
                // below expands that into four corners.
                var OsaicameraAreaInfo = HttpRequest<OsaiBaseResponse<OsaiAreaResponse>>("/v0.1/roi/get", null);
                logger.Info("GetCameraAreaInfo：" + JsonConvert.SerializeObject(OsaicameraAreaInfo));

                if (OsaicameraAreaInfo == null || OsaicameraAreaInfo.Code != "200")
                {
                    ret.code = 9998;
                    ret.msg = !string.IsNullOrEmpty(OsaicameraAreaInfo?.Msg) ? "AI设备激活失败:" + OsaicameraAreaInfo.Msg : "AI设备激活失败";
                    return ret;
                }

                // Example: x=100, y=50, w=300, h=200 gives RightTop (400,50), LeftBottom (100,250)
                // and RightBottom (400,250). If Data is null, the dereference throws and the catch
                // returns 9998.
                ret.data = new GetCameraAreaResponse
                {
                    LeftTopX = OsaicameraAreaInfo.Data.LeftTopX,
                    LeftTopY = OsaicameraAreaInfo.Data.LeftTopY,
                    RightTopX = OsaicameraAreaInfo.Data.TotalWidth + OsaicameraAreaInfo.Data.LeftTopX,
                    RightTopY = OsaicameraAreaInfo.Data.LeftTopY,
                    LeftBottomX = OsaicameraAreaInfo.Data.LeftTopX,
                    LeftBottomY = OsaicameraAreaInfo.Data.TotalHeight + OsaicameraAreaInfo.Data.LeftTopY,
                    RightBottomX = OsaicameraAreaInfo.Data.TotalWidth + OsaicameraAreaInfo.Data.LeftTopX,
                    RightBottomY = OsaicameraAreaInfo.Data.TotalHeight + OsaicameraAreaInfo.Data.LeftTopY,

                    TotalWidth = 640,
                    TotalHeight = 480
                };
                return ret;
            }
            catch (Exception ex)
            {
                logger.Info($"GetCameraArea Error: {ex}");
                ret.code = 9998;
                ret.msg = ex.Message;
                return ret;
            }
        }

        public ResponseEntity SetCameraArea(GetCameraAreaResponse request)
        {
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            if (InitRet != 1)
            {
                ret.code = 9998;
                ret.msg = "傲视AI未初始化";
                return ret;
            }
            try
            {
                //傲视：AI摄像头初始化检查
                if (!IsAoshiServerExist())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }

                // The inverse of GetCameraAreaInfo: width is RightTopX−LeftTopX and height is
                // LeftBottomY−LeftTopY. The other corners are ignored and rotation is always sent
                // as 0. The earlier example round-trips to x=100, y=50, w=300, h=200.
                var paras = new Dictionary<string, string>
                {
                    { "r", "0" },
                    { "x", request.LeftTopX.ToString() },
                    { "y", request.LeftTopY.ToString() },
                    { "w", (request.RightTopX - request.LeftTopX).ToString() },
                    { "h", (request.LeftBottomY - request.LeftTopY).ToString() },
                };

                logger.Info("SetCameraArea-request：" + JsonConvert.SerializeObject(paras));
                var cameraIsSetOk = HttpRequest<OsaiBaseResponse<OsaiAreaResponse>>("/v0.1/roi/set", paras);
                logger.Info("SetCameraArea：" + JsonConvert.SerializeObject(cameraIsSetOk));
                if (cameraIsSetOk == null || cameraIsSetOk.Code != "200")
                {
                    ret.code = 9998;
                    ret.msg = !string.IsNullOrEmpty(cameraIsSetOk?.Msg) ? cameraIsSetOk.Msg : "设置失败";
                }
            }
            catch (Exception ex)
            {
                logger.Info($"SetCameraArea Error: {ex},request:{JsonConvert.SerializeObject(request)}");
                ret.code = 9998;
                ret.msg = ex.Message;
            }

            return ret;
        }

        public ResponseEntity GetCameraImageInfo()
        {
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            if (InitRet != 1)
            {
                ret.code = 9998;
                ret.msg = "傲视AI未初始化";
                return ret;
            }
            try
            {
                //傲视：AI摄像头初始化检查
                if (!IsAoshiServerExist())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }

                // The last '.' in this URL lies inside the IP address, so the "extension" is the
                // rest of the URL and JPEG is chosen. A failed capture still returns SUCCESS, with
                // empty data, because GetUrlBase64ByUrl logs errors and returns "".
                ret.data = OsaiService.GetUrlBase64ByUrl($"http://127.0.0.1:47000/api/core/files/capture");
                return ret;
            }
            catch (Exception ex)
            {
                logger.Info($"GetCameraImageInfo Error: {ex}");
                ret.code = 9998;
                ret.msg = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        public ResponseEntity SyncPluInfo()
        {
            return new ResponseEntity() { code = ResponseCode.SUCCESS };
        }

        public void AiAutoDetect(int weight, params object[] keyParams)
        {
            logger.Info($"into AiAutoDetect");
            try
            {
                lock (Lock)
                {
                    List<SPUEntity> productList = new List<SPUEntity>();
                    List<SKUEntity> skuList = new List<SKUEntity>();
                    // The search body is read flat as OsaiDetectResponse, not inside
                    // OsaiBaseResponse.
                    var match = HttpRequest<OsaiDetectResponse>("/v0.1/search/5/0.6", null);
                    logger.Info($"AiAutoDetect：" + JsonConvert.SerializeObject(match));
                    if (match == null || match.Code != "200" || match?.SkuIds?.Count == 0)
                    {
                        // The page still receives an empty list when the search fails or finds
                        // nothing. Only an exception skips the callback, and that exception is
                        // just logged.
                        CefCoreServices.Engine.ExecuteCallback("aiPushCallBack", JsonConvert.SerializeObject(productList));
                        return;
                    }

                    var sugarDao = DBUtils.Instance.DbManager;


                    // When nobody is logged in, the empty list is pushed.
                    if (LoginUserManager.Instance.Login)
                    {
                        UserEntity userEntity = LoginUserManager.Instance.UserEntity;
                        using (SqlSugarClient db = SugarDao.Instance)
                        {
                            // Matches the returned ids against SKU uid, limited to the current
                            // user's shop and branch.
                            skuList = db.Queryable<SKUEntity>().Where(i => i.shopcode == userEntity.shopcode && i.branchcode == userEntity.branchcode).In(i => i.uid, match.SkuIds).ToList();
                            if (skuList != null && skuList.Count > 0)
                            {
                                var spucodes = skuList.Select(t => t.spucode).ToList();
                                // Several SKUs of one SPU still yield that SPU once, because SQL
                                // IN matches each row a single time. The page receives SPUs, not
                                // SKUs.
                                productList = db.Queryable<SPUEntity>().Where(i => i.shopcode == userEntity.shopcode && i.branchcode == userEntity.branchcode).In(i => i.spucode, spucodes).ToList();
                            }
                        }
                    }

                    logger.Info($"GetAIMatchingInfo: " + JsonConvert.SerializeObject(productList));
                    CefCoreServices.Engine.ExecuteCallback("aiPushCallBack", JsonConvert.SerializeObject(productList));
                }
            }
            catch (Exception ex)
            {
                logger.Error($"GetAIMatchingInfo err", ex);
            }
        }

        /// <summary>
        /// Only Uid is sent, as part of the path; Weight and Price in the request are logged but
        /// not forwarded.
        /// </summary>
        public ResponseEntity AiMarkSku(AiMarkSkuRequest request)
        {
            logger.Info($"into AiMarkSku " + JsonConvert.SerializeObject(request));
            ResponseEntity ret = new ResponseEntity() { code = ResponseCode.SUCCESS };
            if (InitRet != 1)
            {
                ret.code = 9998;
                ret.msg = "傲视AI未初始化";
                return ret;
            }
            try
            {
                //傲视：AI摄像头初始化检查
                if (!IsAoshiServerExist())
                {
                    ret.code = 9998;
                    ret.msg = "傲视服务(OsaiServer)未启动";
                    return ret;
                }
                var markRes = HttpRequest<OsaiMarkResponse>("/v0.1/skuset/update/" + request.Uid, null);
                logger.Info("AiMarkSku：" + JsonConvert.SerializeObject(markRes));
                if (markRes == null || markRes.Code != "200")
                {
                    ret.code = 9998;
                    ret.msg = "AI学习标记失败";
                }
            }
            catch (Exception ex)
            {
                logger.Info($"AiMark Error: {ex},request:{JsonConvert.SerializeObject(request)}");
                ret.code = 9998;
                ret.msg = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Does no work, does not stop the server process, and leaves InitRet set.
        /// </summary>
        public ResponseEntity AiRelease(bool isAppClose = false)
        {
            return new ResponseEntity() { code = ResponseCode.SUCCESS };
        }

        private bool IsAoshiServerExist()
        {
            // GetProcessesByName takes the name without ".exe", so this matches the
            // Osai_Server.exe that StartAoshiServer launches.
            System.Diagnostics.Process[] pHandleList = System.Diagnostics.Process.GetProcessesByName("Osai_Server");
            if (pHandleList != null && pHandleList.Length > 0)
            {
                return true;
            }
            return false;
        }

        private bool StartAoshiServer()
        {
            try
            {
                if (!IsAoshiServerExist())
                {
                    // Path.Combine with a single argument returns it unchanged, so this resolves
                    // to StartupPath\Osai_Server_x86\Osai_Server.exe.
                    var path = Path.Combine(Path.Combine(Application.StartupPath) + "\\Osai_Server_x86", "Osai_Server.exe");
                    var asosai = new System.Diagnostics.Process
                    {
                        StartInfo = { FileName = path }
                    };
                    asosai.Start();
                    // Blocks the caller for five seconds to give the server time to start. No
                    // readiness check follows, so returning true only means the launch did not
                    // throw or the process was already running.
                    Thread.Sleep(5000);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("启动傲视服务异常", ex);
            }
            return false;
        }
        public static string GetUrlBase64ByUrl(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return "";
                }
                Bitmap image = new Bitmap(UrlToImage(url));
                MemoryStream ms = new MemoryStream();
                // Takes the text after the last '.' as the extension: "a/b.PNG" gives "png" and
                // PNG format. Anything not listed falls back to JPEG.
                string ext = url.Substring(url.LastIndexOf('.') + 1, url.Length - url.LastIndexOf('.') - 1).ToLower();
                ImageFormat format = ext == "png"
                  ? ImageFormat.Png : (ext == "jpg" || ext == "jpeg")
                  ? ImageFormat.Jpeg : (ext == "bmp")
                  ? ImageFormat.Bmp : (ext == "gif")
                  ? ImageFormat.Gif : ImageFormat.Jpeg;
                // Re-encodes the downloaded image rather than passing the original bytes through,
                // so the Base64 reflects the chosen format.
                image.Save(ms, format);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                logger.Error("GetUrlBase64ByUrl", ex);
                return "";
            }
        }

        /// <summary>
        /// GDI+ needs the stream to stay open for as long as an Image made by FromStream is in use,
        /// so the image is copied into a new Bitmap before the using blocks dispose the stream.
        /// </summary>
        private static Image UrlToImage(string url)
        {
            using (WebClient wc = new WebClient())
            {
                using (var ms = new MemoryStream(wc.DownloadData(url)))
                {
                    using (var img = Image.FromStream(ms))
                    {
                        return new Bitmap(img);
                    }
                }
            }
        }
        /// <summary>
        /// Prefixes urlHost to the relative path and hands parameters to ResponseBlz unchanged. Any
        /// failure in the request or in deserialization is logged and gives default, which is null
        /// for these class types.
        /// </summary>
        public static TResponse HttpRequest<TResponse>(string url, Dictionary<string, string> parameters)
        {
            try
            {
                return JsonConvert.DeserializeObject<TResponse>(new ResponseBlz().RequestData(urlHost + url, parameters));
            }
            catch (Exception ex)
            {
                logger.Error("HttpRequest异常", ex);
                return default(TResponse);
            }
        }
    }
}
