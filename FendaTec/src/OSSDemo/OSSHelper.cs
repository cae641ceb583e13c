/*
 * Uploads a local file to an OSS bucket using temporary credentials from a token service, and
 * reports transfer progress to an optional caller callback. Both public upload methods follow the
 * same path: pick the user's access code, build an object key under a log or database prefix,
 * fetch the credentials, open the file, send it with streamProgressCallback attached, then run an
 * optional follow-up action. PutObjectProgressCallback also builds a query-string body describing
 * the device, shop and pending order count, and sends it as callback headers with the object. The
 * static Act field carries the caller's progress callback from whichever upload last started to
 * the shared progress handler.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;

namespace OSSDemo
{
    class OSSHelper
    {
        /// <summary>
        /// Class-wide log4net logger named after the declaring type, used for upload results and
        /// for failures in the order-count and free-space lookups.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the progress callback of the most recent upload call; both public upload methods
        /// overwrite it and streamProgressCallback reads it, so a callback from an earlier upload
        /// is replaced rather than kept.
        /// </summary>
        private static Action<object> Act = null;

        /// <summary>
        /// Uploads filePath under windows/UserLog/, or windows/UserDB/ when isUserLogs is false,
        /// keeping only the file name: C:\logs\a.txt becomes windows/UserLog/a.txt. If the access
        /// code is null or empty, or filePath is empty, it returns without doing anything and
        /// execAfter is not called. A token reply whose success is not "1" throws with its
        /// errorMsg, and upload errors are printed and rethrown.
        /// </summary>
        public static void PutObjectProgress(string filePath, Action<Object> p = null, bool isUserLogs = true, Action execAfter = null)
        {
            // The old user entity is used only when the current access code is null; an empty
            // current code is kept and then stops the upload at the next check.
            string accessToken = LoginUserManager.Instance.UserEntity.access_code ?? LoginUserManager.Instance.UserEntityOld.access_code;
            if (!string.IsNullOrEmpty(accessToken))
            {
                // Set before the file is opened so that progress events from this upload reach p;
                // passing null clears any callback left by an earlier call.
                Act = p;
                if (!string.IsNullOrEmpty(filePath))
                {
                    string filename = Path.GetFileName(filePath);
                    string endpoint = "https://oss-cn-shanghai.aliyuncs.com";
                    string bucketName = "pos-upload-bucket";
                    string key = "windows/UserLog/" + filename;
                    if (!isUserLogs)
                        key = "windows/UserDB/" + filename;
                    string localFilename = filePath;

                    // EnvUrlHead is a format string whose placeholder receives the token action
                    // path; the access code is posted and the reply is read as dynamic JSON.
                    string servicePoint = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.pos.file.distributetoken/1.0.0/action");
                    var dic = new Dictionary<string, string>();
                    dic.Add("access_code", accessToken);
                    var result1 = JsonConvert.DeserializeObject(new Responser().RequestData(servicePoint, dic)) as dynamic;
                    // success is compared as text, so both a numeric 1 and a string "1" in the
                    // JSON pass.
                    if ("1".Equals(result1.success.ToString()))
                    {
                        string accesskeyId = result1.data.AccessKeyId;
                        string accessKeySecret = result1.data.AccessKeySecret;
                        string securityToken = result1.data.SecurityToken;
                        // The temporary key pair and security token sign the request, so the
                        // client is built per call with freshly fetched credentials.
                        OssClient client = new OssClient(endpoint, accesskeyId, accessKeySecret, securityToken);
                        try
                        {
                            // File.Open opens for reading and shares read and write access, so a
                            // log writer may keep the file open; this still throws if the file is
                            // missing.
                            using (var fs = File.Open(localFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                var putObjectRequest = new PutObjectRequest(bucketName, key, fs);
                                // The handler must be subscribed before PutObject so it sees this
                                // transfer.
                                putObjectRequest.StreamTransferProgress += streamProgressCallback;
                                client.PutObject(putObjectRequest);
                            }
                            // Runs only after PutObject returns and the stream has been disposed,
                            // so the follow-up action sees the file already closed by this method.
                            execAfter?.Invoke();
                            Console.WriteLine("Put object:{0} succeeded", key);
                        }
                        catch (OssException ex)
                        {
                            Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID: {2}\tHostID: {3}",
                                ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Failed with error info: {0}", ex.Message);
                            throw ex;
                        }
                    }
                    else
                    {
                        throw new Exception(result1.errorMsg.ToString());
                    }
                }
            }
        }

        // 获取上传进度
        private static void streamProgressCallback(object sender, StreamTransferProgressArgs args)
        {

            // Percent uses integer arithmetic on byte counts: 512 of 2048 bytes gives 51200 / 2048
            // = 25, and 2047 of 2048 gives 99, so 100 appears only once all bytes are sent.
            Console.WriteLine("ProgressCallback - Progress: {0}%, TotalBytes:{1}, TransferredBytes:{2} ",
                (args.TransferredBytes * 100) / args.TotalBytes, args.TotalBytes,
                args.TransferredBytes);
            // Callers receive an anonymous object, so they must read ProgressNumber,
            // TransferredBytes, TotalBytes and IsStart through reflection or dynamic access;
            // IsStart is always 1 here.
            Act?.Invoke(new { ProgressNumber = Convert.ToInt32((args.TransferredBytes * 100) / args.TotalBytes), TransferredBytes = args.TransferredBytes, TotalBytes = args.TotalBytes, IsStart = 1 });
        }

        /// <summary>
        /// 上传OSS
        /// </summary>
        public static void PutObjectProgressCallback(string filePath, Action<Object> p = null, bool isUserLogs = true, Action execAfter = null)
        {
            // This does the same as PutObjectProgress. It gets the token from EvderiaManager and also
            // attaches callback metadata, so the server is told about the device, the shop and
            // pending orders.
            string accessToken = LoginUserManager.Instance.UserEntity.access_code ?? LoginUserManager.Instance.UserEntityOld.access_code;
            if (!string.IsNullOrEmpty(accessToken))
            {
                Act = p;
                if (!string.IsNullOrEmpty(filePath))
                {
                    string filename = Path.GetFileName(filePath);
                    string endpoint = "https://oss-cn-shanghai.aliyuncs.com";
                    string bucketName = "pos-upload-bucket";
                    string key = "windows/UserLog/" + filename;
                    if (!isUserLogs)
                        key = "windows/UserDB/" + filename;
                    string localFilename = filePath;

                    // A response that is not successful throws before any parsing; only a
                    // successful response has its Result parsed as dynamic JSON.
                    CommonHttpResponse res = new EvderiaManager().GetDistributetoken();
                    if (!res.IsSuccess)
                    {
                        throw new Exception("getdistributetoekn error");
                    }
                    var result1 = JsonConvert.DeserializeObject<dynamic>(res.Result);

                    if ("1".Equals(result1.success.ToString()))
                    {
                        string accesskeyId = result1.data.AccessKeyId;
                        string accessKeySecret = result1.data.AccessKeySecret;
                        string securityToken = result1.data.SecurityToken;
                        // The reply must also carry OsscallbackUrl, which becomes the URL OSS
                        // calls after it stores the object.
                        string OsscallbackUrl = result1.data.OsscallbackUrl;

                        //设置回调参数
                        string callbackBody = CallbackBody(key);

                        //设置发送的Metadata
                        ObjectMetadata metadata = BuildCallbackMetadata(OsscallbackUrl, callbackBody);

                        OssClient client = new OssClient(endpoint, accesskeyId, accessKeySecret, securityToken);
                        try
                        {
                            // This overload opens the file for read-write with no sharing, so,
                            // unlike the first method, it fails while another process holds the
                            // file open.
                            using (var fs = File.Open(localFilename, FileMode.Open))
                            {
                                var putObjectRequest = new PutObjectRequest(bucketName, key, fs, metadata);
                                putObjectRequest.StreamTransferProgress += streamProgressCallback;
                                // The PutObjectResult is only logged here; its response body is
                                // not read.
                                var result = client.PutObject(putObjectRequest);
                                logger.Info("PutObjectProgress:" + result);
                            }

                            execAfter?.Invoke();

                            Console.WriteLine("Put object:{0} succeeded", key);
                        }
                        catch (OssException ex)
                        {
                            Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID: {2}\tHostID: {3}",
                                ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Failed with error info: {0}", ex.Message);
                            throw ex;
                        }
                    }
                    else
                    {
                        throw new Exception(result1.errorMsg.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Builds the callback body as key=value pairs joined by &amp;, such as
        /// access_code=X&amp;shopcode=Y, with values written as they are, without escaping.
        /// folderpath joins a fixed prefix with the object key passed in as url. If counting
        /// pending bills throws, the error is logged and unuploadorder stays 0; the other lookups
        /// have no such guard, so their exceptions reach the upload method.
        /// </summary>
        private static string CallbackBody(string url)
        {
            int unuploadorder = 0;
            try
            {
                var param = LoginUserManager.Instance.UserEntity;
                BillEntityManager delegateEnt = new BillEntityManager(LoginUserManager.Instance.UserEntity);

                unuploadorder = delegateEnt.GetBillCountByStructure();
            }
            catch (Exception ex)
            {
                logger.Error("UploadUserLogs get unuploadorder err", ex);
            }
            // breakdowntime is the local time in the current culture's format, storagesize is the
            // free bytes on the startup drive, and versioninfo passes the entry assembly's file
            // version through Version, which normalises its text form.
            Dictionary<string, string> projectColl = new Dictionary<string, string>()
            {
            { "access_code", LoginUserManager.Instance.UserEntity.access_code },
            { "shopcode", LoginUserManager.Instance.UserEntity.shopcode},
            { "branchcode", LoginUserManager.Instance.UserEntity.branchcode},
            { "folderpath", "http://files.example/" + url},
            { "source", "1"},
            { "breakdowntime", DateTime.Now.ToString() },
            { "devicenumber", SystemInfo.GetMotherBoardID() },
            { "devicetype", "1" },
            { "opsystem", EnvironmentCache.Instance.OSVer },
            { "versioninfo", new Version(FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileVersion).ToString() },
            { "storagesize", GetSDAvaliableSize().ToString() },
            { "unuploadorder", unuploadorder.ToString() },
            { "loginuser", LoginUserManager.Instance.UserEntity.username },
            { "branchname", LoginUserManager.Instance.UserEntity.branchname }

           };
            string Json = string.Empty;
            if (projectColl != null && projectColl.Count != 0)
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (var key in projectColl.Keys)
                {
                    // The first pair is written without a leading & so the string never starts
                    // with a separator; i counts the pairs already written.
                    if (i > 0)
                        sb.AppendFormat("&{0}={1}", key, projectColl[key]);
                    else
                        sb.AppendFormat("{0}={1}", key, projectColl[key]);
                    i++;
                }
                Json = sb.ToString();
            }
            return Json;
        }
        /// <summary>
        /// Wraps the callback URL and body into the header values OSS expects for upload callbacks,
        /// using the SDK builders to encode them. It adds two custom callback variables with fixed
        /// names and values, and both headers travel in the metadata given to the PutObjectRequest.
        /// </summary>
        private static ObjectMetadata BuildCallbackMetadata(string callbackUrl, string callbackBody)
        {
            var callbackHeaderBuilder = new Aliyun.OSS.Util.CallbackHeaderBuilder(callbackUrl, callbackBody);
            var callback = callbackHeaderBuilder.Build();
            var variableHeaderBuilder = new Aliyun.OSS.Util.CallbackVariableHeaderBuilder();
            var callbackVar = variableHeaderBuilder.AddCallbackVariable("x:var1", "x:value1")
                                                   .AddCallbackVariable("x:var2", "x:value2")
                                                   .Build();

            var metadata = new ObjectMetadata();
            metadata.AddHeader("x-oss-callback", callback);
            metadata.AddHeader("x-oss-callback-var", callbackVar);
            return metadata;
        }
        /// <summary>
        /// Decodes the upload response body as UTF-8, taking at most 4096 bytes from a single Read
        /// call; the using block disposes the result's response stream.
        /// </summary>
        private static string GetCallbackResponse(PutObjectResult putObjectResult)
        {
            string callbackResult = null;
            using (var stream = putObjectResult.ResponseStream)
            {
                byte[] buf = new byte[4096];
                var length = stream.Read(buf, 0, buf.Length);
                callbackResult = Encoding.UTF8.GetString(buf, 0, length);
            }
            return callbackResult;
        }
        /// <summary>
        /// Returns the free bytes on the drive the application started from, or 0 if no drive
        /// matches or the lookup throws. For example, a startup path D:\Pos\bin splits at ':' to
        /// "D" and becomes "D:\", which matches the drive named "D:\" regardless of case. A path
        /// without a colon keeps the whole path as the prefix, matches nothing and gives 0.
        /// </summary>
        private static long GetSDAvaliableSize()
        {
            long avaliableSize = 0;
            try
            {
                string SDDrive = Application.StartupPath.Split(new char[] { ':' })[0];
                SDDrive += ":\\";
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (string.Equals(drive.Name, SDDrive, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // TotalFreeSpace counts all free space on the volume, not only the quota
                        // open to the current user.
                        avaliableSize = drive.TotalFreeSpace;
                    }
                }
            }
            catch (Exception e)
            {

                OSSHelper.logger.Error("GetSDSize err", e);
            }

            return avaliableSize;
        }
    }
}
