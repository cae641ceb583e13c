/*
 * Wraps a native AI recognition library behind IAiServie, turning its integer codes and unmanaged
 * structs into ResponseEntity results: ResponseCode.SUCCESS on success, 9998 plus a message on
 * failure. Init must succeed first, because the camera, sync, detect and mark methods check the
 * static InitRet flag and refuse until it equals 1. Init activates on demand and seeds a default
 * camera area. SyncPluInfo sends the logged-in branch's filtered SKUs keyed by uid, and
 * AiAutoDetect maps matched codes back through SKUs to SPUs and posts them to the aiPushCallBack
 * browser callback. AiRelease uninitializes only on application close.
 */
using log4net;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;


using Newtonsoft.Json;

using FendaTec.AIService.Request;
using FendaTec.AIService.Response;
using FendaTec.Bean;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.AI.Youyou;

namespace FendaTec.AIService
{
    /// <summary>
    /// 优优AI实现服务
    /// </summary>
    public class YouyouAiService : IAiServie
    {
        /// <summary>
        /// 写日志类
        /// </summary>
        protected static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 硬件类型
        /// 1:AP1000
        /// 2:BY100
        /// </summary>
        private const int deviceType = 2;

        /// <summary>
        /// 厂家密钥
        /// </summary>
        private const string vendorKey = "YOUR_VENDOR_KEY";

        /// <summary>
        /// 厂家唯一码(固定)
        /// </summary>
        private const string vendorCode = "YOUR_VENDOR_CODE";

        /// <summary>
        /// 门店名称
        /// </summary>
        private const string shopName = "示例门店";

        /// <summary>
        /// 门店服务联系人
        /// </summary>
        private const string shopContact = "售后服务组";

        /// <summary>
        /// 门店服务电话
        /// </summary>
        private const string shopContactPhone = "4000000000";
        /// <summary>
        /// 下载
        /// </summary>
        /// <returns></returns>
        public ResponseEntity Download()
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            var url = "http://downloads.example/windows/youyouai/youyou.zip";
            // Path.Combine with a single argument returns it unchanged, so the archive is stored
            // and unpacked directly in the application's startup folder.
            var filePath = Path.Combine(Application.StartupPath);
            // The zip file itself marks the component as installed: while it exists, both the
            // download and the unzip are skipped, so replacing the component requires deleting the
            // zip.
            if (!File.Exists(Path.Combine(filePath, "youyou.zip")))
            {
                string path = Path.Combine(filePath, "youyou.zip");
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }
                // A failed download deletes the file so the next call retries; left in place, the
                // existence check above would treat it as installed.
                if (!FileHelper.HttpDownload(url, path))
                {
                    logger.Error(url + "下载异常", new Exception(url + "下载异常"));
                    File.Delete(path);
                    response.code = 9998;
                    response.msg = "AI组件下载失败";
                    return response;
                }
                FileHelper.NewUnZip(path, filePath, true, "");
            }
            return response;
        }

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <returns></returns>
        public ResponseEntity Init(string ativateCode, params object[] keyParams)
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            // InitRet is static, so after any instance has initialized, later Init calls return
            // success at once without touching the library or using the new activation code.
            if (InitRet == 1) //已经初始化了
            {
                return response;
            }
            try
            {
                // Every running process with this name is force-killed before initializing; if a
                // kill throws, the outer catch turns it into 9998.
                var processes = Process.GetProcessesByName("OsaiServer");
                if (processes != null && processes.Length > 0)
                {
                    foreach (var p in processes)
                    {
                        p.Kill(); //强制关闭进程
                    }
                }

                // Init returns 1 on success. On 1005 the device is activated with the supplied
                // code and shop constants, and Active's result replaces ret, so a successful
                // activation counts as initialized without calling Init again.
                int ret = YouyouAiUtils.Init(deviceType, ToUTF8ByteArray(vendorKey), ToUTF8ByteArray(vendorCode));
                if (ret == 1005) //设备码参数不合法
                {
                    //设备激活
                    ret = YouyouAiUtils.Active(deviceType, ToUTF8ByteArray(ativateCode), ToUTF8ByteArray(shopName), ToUTF8ByteArray(shopContact), ToUTF8ByteArray(shopContactPhone));
                    // Returning here skips the assignment below, so InitRet keeps its earlier
                    // non-1 value.
                    if (ret != 1)
                    {
                        logger.Info("AI设备激活失败：" + EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret));
                        response.code = 9998;
                        response.msg = "AI设备激活失败：" + EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret);
                        return response;
                    }
                }
                // The raw code is stored even on failure. Only the value 1 unlocks the other
                // methods, and any other code is reported through its AIResponseCodeEnums
                // description.
                InitRet = ret;
                if (ret != 1)
                {
                    response.code = 9998;
                    response.msg = "AI设备激活失败：" + EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret);
                    return response;
                }
                //设置摄像头区域
                try
                {
                    //获取原有摄像头区域
                    var oldRect = GetCameraAreaInfo();
                    // The area read from the library is only logged; whether a default is applied
                    // depends solely on the stored rectjson.
                    string oldRectJson = Newtonsoft.Json.JsonConvert.SerializeObject(oldRect);
                    logger.Info("AI初始化-原摄像区域：" + oldRectJson);
                    var activationCodemodel = new ActivationCodeManager().GetActivationCodeEntity();
                    // A default quadrilateral is applied only when the stored activation record
                    // has no rectjson; otherwise the library keeps whatever area it currently
                    // holds.
                    if (activationCodemodel == null || string.IsNullOrEmpty(activationCodemodel.rectjson))
                    {
                        //设置摄像头区域
                        var cameraAreaParam = new GetCameraAreaResponse()
                        {
                            LeftTopX = 489,
                            LeftTopY = 295,
                            RightTopX = 1519,
                            RightTopY = 311,
                            RightBottomX = 1788,
                            RightBottomY = 1079,
                            LeftBottomX = 177,
                            LeftBottomY = 1074
                        };
                        // A failure here is only logged and the default is still saved to
                        // rectjson, so later Init calls will not try to set it again.
                        var setCameraAreaRet = SetCameraArea(cameraAreaParam);
                        if (setCameraAreaRet.code != ResponseCode.SUCCESS)
                        {
                            logger.Info("AI初始化-设置摄像区域-失败：" + setCameraAreaRet.msg);
                        }
                        activationCodemodel.rectjson = Newtonsoft.Json.JsonConvert.SerializeObject(cameraAreaParam);
                        new ActivationCodeManager().Save(activationCodemodel);
                    }
                }
                catch (Exception ex)
                {
                    // Camera-area errors are contained here, so a successful activation still
                    // returns success.
                    logger.Info("AI初始化-设置摄像区域-异常：" + ex);
                }
                Thread.Sleep(100);
                return response;
            }
            catch (Exception ex)
            {
                // Other exceptions, including those from killing processes or from the native init
                // and activation calls, become 9998 with the exception message.
                logger.Info("AI设备初始化异常：" + ex);
                response.code = 9998;
                response.msg = "AI设备初始化异常：" + ex.Message;
                return response;
            }
        }

        /// <summary>
        /// 获取摄像头区域
        /// </summary>
        /// <returns></returns>
        public ResponseEntity GetCameraAreaInfo()
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            if (InitRet != 1)
            {
                response.code = 9998;
                response.msg = "AI未初始化";
                return response;
            }
            try
            {
                // The returned pointer is copied into a managed CameraAreaParams; code 1 marks a
                // valid area, and otherwise err_msg is a zero-terminated UTF-8 string read by
                // PtrToUtf8.
                var cameraPtr = YouyouAiUtils.GetCameraArea();
                var camera = (CameraAreaParams)Marshal.PtrToStructure(cameraPtr, typeof(CameraAreaParams));
                if (camera.code != 1)
                {
                    response.code = 9998;
                    response.msg = PtrToUtf8(camera.err_msg);
                    return response;
                }
                // Unlike the input to SetCameraArea, the result also carries the total frame width
                // and height.
                response.data = new GetCameraAreaResponse()
                {
                    LeftTopX = camera.left_top_x,
                    LeftTopY = camera.left_top_y,
                    RightTopX = camera.right_top_x,
                    RightTopY = camera.right_top_y,
                    RightBottomX = camera.right_bottom_x,
                    RightBottomY = camera.right_bottom_y,
                    LeftBottomX = camera.left_bottom_x,
                    LeftBottomY = camera.left_bottom_y,
                    TotalWidth = camera.total_width,
                    TotalHeight = camera.total_height
                };
                return response;
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("GetCameraArea Error: {0}", ex));
                response.code = 9998;
                response.msg = ex.Message;
                return response;
            }
        }

        /// <summary>
        /// 设置摄像头区域
        /// </summary>
        /// <returns></returns>
        public ResponseEntity SetCameraArea(GetCameraAreaResponse request)
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            if (InitRet != 1)
            {
                response.code = 9998;
                response.msg = "AI未初始化";
                return response;
            }
            try
            {
                var camera = new CameraAreaParams()
                {
                    left_top_x = request.LeftTopX,
                    left_top_y = request.LeftTopY,
                    right_top_x = request.RightTopX,
                    right_top_y = request.RightTopY,
                    right_bottom_x = request.RightBottomX,
                    right_bottom_y = request.RightBottomY,
                    left_bottom_x = request.LeftBottomX,
                    left_bottom_y = request.LeftBottomY
                };
                // The struct is marshalled into CoTaskMem for the call and freed as soon as it
                // returns, so the library must copy the area rather than keep the pointer.
                var ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(camera));

                Marshal.StructureToPtr(camera, ptr, true);

                var ret = YouyouAiUtils.SetCameraArea(ptr);
                Marshal.FreeCoTaskMem(ptr);
                if (ret != 1)
                {
                    response.code = 9998;
                    response.msg = EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret);
                    return response;
                }
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("SetCameraArea Error: {0},request:{1}", ex, Newtonsoft.Json.JsonConvert.SerializeObject(request)));
                response.code = 9998;
                response.msg = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// 获取相机摄像头画面
        /// </summary>
        /// <returns></returns>
        public ResponseEntity GetCameraImageInfo()
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            if (InitRet != 1)
            {
                response.code = 9998;
                response.msg = "AI未初始化";
                return response;
            }
            try
            {
                byte[] imgData = new byte[0];
                var imgPtr = YouyouAiUtils.GetCameraImage();
                if (imgPtr == IntPtr.Zero)
                {
                    response.code = 9998;
                    response.msg = EnumOperate.GetEnumDesc(AIResponseCodeEnums.ErrImage);
                    return response;
                }
                // ByteArray carries code, err_msg, a data pointer and a length. Length bytes are
                // copied out and returned Base64-encoded in response.data; for example, the three
                // bytes 01 02 03 become "AQID".
                var img = (ByteArray)Marshal.PtrToStructure(imgPtr, typeof(ByteArray));
                if (img.code != 1)
                {
                    response.code = 9998;
                    response.msg = PtrToUtf8(img.err_msg);
                    return response;
                }
                if (img.length == 0)
                {
                    response.code = 9998;
                    response.msg = "照片数据为空";
                    return response;
                }
                imgData = new byte[img.length];
                Marshal.Copy(img.data, imgData, 0, img.length);
                response.data = Convert.ToBase64String(imgData);
                return response;
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("GetCameraImageInfo Error: {0}", ex));
                response.code = 9998;
                response.msg = ex.Message;
                return response;
            }
        }

        /// <summary>
        /// 初始化库中sku
        /// </summary>
        /// <returns></returns>
        public ResponseEntity SyncPluInfo()
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            if (InitRet != 1)
            {
                response.code = 9998;
                response.msg = "AI未初始化";
                return response;
            }
            try
            {
                var manager = DBUtils.Instance.DbManager;
                List<SKUEntity> skuList = new List<SKUEntity>();
                // With no logged-in user the list stays empty, so the call fails with "no goods
                // found" before the library is touched.
                if (LoginUserManager.Instance.Login)
                {
                    var model = LoginUserManager.Instance.UserEntity;
                    using (var db = SugarDao.Instance)
                    {
                        // Only SKUs of the user's shop and branch with commoditystatus "0" and
                        // updownstatus "1" are sent.
                        skuList = db.Queryable<SKUEntity>().Where(i => (i.shopcode == model.shopcode) && (i.branchcode == model.branchcode)&&i.commoditystatus=="0" && i.updownstatus == "1").ToList();
                    }
                }

                if (skuList != null && skuList.Count > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var sku in skuList)
                    {
                        // "name,code,price,number\r\n"
                        stringBuilder.AppendFormat("{0},{1},0,1\r\n", sku.commodityname, sku.uid);
                    }
                    // Each SKU becomes one line holding its name and uid, with price fixed at 0
                    // and number at 1, and the final CRLF is trimmed; two SKUs give
                    // "A,u1,0,1\r\nB,u2,0,1". The uid is the code that AiAutoDetect later receives
                    // back as plu_code.
                    var ret = YouyouAiUtils.SyncPluByData(ToUTF8ByteArray(stringBuilder.ToString().TrimEnd('\r', '\n')));
                    if (ret != 1)
                    {
                        response.code = 9998;
                        response.msg = "同步数据失败:" + EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret);
                        return response;
                    }
                    Thread.Sleep(100);
                    return response;
                }
                else
                {
                    response.code = 9998;
                    response.msg = "同步数据失败:未查询到商品";
                    return response;
                }
                
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("SyncPluByData Error: {0}", ex));
                response.code = 9998;
                response.msg = "同步数据异常:" + ex.Message;
                return response;
            }
        }

        // 记录锁，防止多线程下数据访问
        private static readonly object Lock = new object();

        /// <summary>
        /// Ai自动识别
        /// </summary>
        /// <returns></returns>
        public void AiAutoDetect(int weight, params object[] keyParams)
        {
            logger.Info("into AiAutoDetect");
            // Returns without posting any callback, so the page gets no reply in this case.
            if (InitRet != 1)
            {
                logger.Info("into AiAutoDetect AI未初始化");
                return;
            }
            try
            {
                // The static lock serializes matching across all instances, so concurrent weight
                // events run one at a time, each posting its own callback.
                lock (Lock)
                {
                    List<SPUEntity> spuList = new List<SPUEntity>();
                    List<SKUEntity> skuList = new List<SKUEntity>();
                    // The weight is passed through, and the other three arguments are passed as
                    // they stand. The output gives plu_total, an error string, and plu_list
                    // pointing to a contiguous PluItem array.
                    var aiRePtr = YouyouAiUtils.AIMatching(5, weight, 1, 1);
                    var aiRe = (AIMatchingOutput)Marshal.PtrToStructure(aiRePtr, typeof(AIMatchingOutput));

                    var pluNum = aiRe.plu_total;
                    var err = PtrToUtf8(aiRe.err_msg);
                    // A non-empty error still posts the callback with an empty JSON array "[]", so
                    // the page gets a reply on match errors too.
                    if (err.Length > 0)
                    {
                        logger.Info("AiMatching Error: " + err);
                        CefCoreServices.Engine.ExecuteCallback("aiPushCallBack", JsonConvert.SerializeObject(spuList));
                        return;
                    }
                    if (pluNum > 0)
                    {
                        List<string> codeList = new List<string>();
                        int pSize = Marshal.SizeOf(typeof(PluItem));
                        // Item i is read at plu_list + i * sizeof(PluItem); with a 16-byte
                        // PluItem, for example, the third item starts at offset 32.
                        for (int pi = 0; pi < pluNum; pi++)
                        {
                            var pi_ptr = (IntPtr)((Int64)aiRe.plu_list + pi * pSize);
                            var pi_ = (PluItem)Marshal.PtrToStructure(pi_ptr, typeof(PluItem));
                            codeList.Add(PtrToUtf8(pi_.plu_code));
                        }
                        logger.Info("AiAutoDetect data:" + JsonConvert.SerializeObject(codeList));
                        var manager = DBUtils.Instance.DbManager;
                        if (LoginUserManager.Instance.Login)
                        {
                            var model = LoginUserManager.Instance.UserEntity;
                            using (var file = SugarDao.Instance)
                            {
                                // Codes are matched against SKU uid, then the SKUs' spucodes
                                // select SPU rows through an IN filter. Several matched SKUs of
                                // one SPU therefore yield that SPU once, and the callback lists
                                // SPUs in query order, not necessarily in match order.
                                skuList = file.Queryable<SKUEntity>().Where(i => (i.shopcode == model.shopcode) && (i.branchcode == model.branchcode)).In(i => i.uid, codeList).ToList();
                                if (skuList != null && skuList.Count > 0)
                                {
                                    var spuCodes = skuList.Select(t => t.spucode).ToList();
                                    spuList = file.Queryable<SPUEntity>().Where(i => (i.shopcode == model.shopcode) && (i.branchcode == model.branchcode)).In(i => i.spucode, spuCodes).ToList();
                                }
                            }
                        }

                    }
                    logger.Info("GetAIMatchingInfo: " + JsonConvert.SerializeObject(spuList));
                    //发送回调
                    CefCoreServices.Engine.ExecuteCallback("aiPushCallBack", JsonConvert.SerializeObject(spuList));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and no callback is posted for them.
                logger.Error("SynsSkuInfo err", ex);
            }
        }

        /// <summary>
        /// 识别商品打印
        /// </summary>
        /// <returns></returns>
        public ResponseEntity AiMarkSku(AiMarkSkuRequest request)
        {
            logger.Info("into AiMarkSku " + JsonConvert.SerializeObject(request));
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            if (InitRet != 1)
            {
                response.code = 9998;
                response.msg = "AI未初始化";
                return response;
            }
            try
            {
                // Weight is scaled by 1000 and price by 100, each rounded to the nearest integer
                // with ties to even; weight 1.25 gives 1250 and price 3.5 gives 350. The uid is
                // sent as both the first and sixth argument, and values that fail to convert land
                // in the catch as 9998.
                var ret = YouyouAiUtils.AIMark(ToUTF8ByteArray(request.Uid), deviceType, Convert.ToInt32(Convert.ToDouble(request.Weight) * 1000), Convert.ToInt32(Convert.ToDecimal(request.Price) * 100), ToUTF8ByteArray(EnvironmenCache.Instance.DeviceUniqueCode), ToUTF8ByteArray(request.Uid), ToUTF8ByteArray(shopContact));
                logger.Info("AiMarkSku ret:" + ret.ToString());
                if (ret != 1)
                {
                    logger.Info("AiMarkSku err ret:" + EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret));
                    response.code = 9998;
                    response.msg = EnumOperate.GetEnumDesc((AIResponseCodeEnums)ret);
                    return response;
                }
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("AiMark Error: {0},request:{1}", ex, JsonConvert.SerializeObject(request)));
                response.code = 9998;
                response.msg = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <returns></returns>
        public ResponseEntity AiRelease(bool isAppClose = false)
        {
            ResponseEntity response = new ResponseEntity();
            response.code = ResponseCode.SUCCESS;
            logger.Info(string.Format("AiRelease isAppClose:{0},InitRet:{1}", isAppClose, InitRet));
            // Only an application-close call with an initialized library releases it; any other
            // call just returns success. Resetting InitRet to 0 lets a later Init run fully again.
            if (isAppClose && InitRet == 1)
            {
                YouyouAiUtils.UnInit();
                InitRet = 0;
                Thread.Sleep(1000);
            }
            return response;
        }
        /// <summary>
        /// Shared by all instances: 1 after a successful init or activation, otherwise 0 or the
        /// last failing code. Only AiRelease on application close sets it back to 0.
        /// </summary>
        private static int InitRet = 0;

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="model"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public static ActivationCodeEntity GetAIConfig(ActivationCodeEntity model, ActivationCodeResponse response)
        {
            // Copies each response field onto the entity and substitutes "" or 0 when the response
            // is null, so a null response blanks the stored activation data. The entity is then
            // stamped, saved and returned; InitRet is not checked.
            model.equipmentid = response?.EquipmentId ?? "";
            model.aiactivationcode = response?.AiActivationCode ?? "";
            model.aichannelname = response?.AiChannelName ?? "";
            model.aichannelcode = response?.AiChannelCode ?? "";
            model.servercode = response?.ServerCode ?? "";
            model.servertel = response?.ServerTel ?? "";
            model.servername = response?.ServerName ?? "";
            model.channelconfig = response?.Channelconfig ?? 0;
            model.updatetime = DateTime.Now;
            new ActivationCodeManager().Save(model);
            return model;
        }

        #region workhelper

        /// <summary>
        /// Returns the UTF-8 bytes with no byte-order mark; a null string makes GetBytes throw
        /// ArgumentNullException, which callers turn into 9998.
        /// </summary>
        private static byte[] ToUTF8ByteArray(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Reads bytes one at a time until the first zero and decodes them as UTF-8, so bytes 41 42
        /// 00 give "AB". A null pointer gives an empty string, which AiAutoDetect treats as no
        /// error.
        /// </summary>
        private static string PtrToUtf8(IntPtr p)
        {
            if (p == IntPtr.Zero)
            {
                return string.Empty;
            }

            List<byte> data = new List<byte>();
            int index = 0;
            while (true)
            {
                byte b = Marshal.ReadByte(p, index);
                if (b == 0)
                {
                    break;
                }
                data.Add(b);
                index++;
            }
            return Encoding.UTF8.GetString(data.ToArray());
        }

        /// <summary>
        /// Allocates len + 1 bytes with AllocHGlobal, copies the UTF-8 bytes and writes a zero
        /// terminator, so "AB" takes 3 bytes. The caller owns the block and must release it with
        /// FreeHGlobal.
        /// </summary>
        private static IntPtr StringToPtr(string str)
        {
            byte[] strBytes = Encoding.UTF8.GetBytes(str);
            int len = strBytes.Length;
            IntPtr ptr = Marshal.AllocHGlobal(len + 1);
            Marshal.Copy(strBytes, 0, ptr, len);
            Marshal.WriteByte(ptr + len, 0);
            return ptr;
        }

        #endregion
    }

    /// <summary>
    /// Holds a uid string together with an integer weight.
    /// </summary>
    public class PluData
    {
        public string uid;
        public int weight;
    }
}
