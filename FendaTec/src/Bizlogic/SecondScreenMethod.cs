/*
 * Serves native calls from the second screen. GetDeviceId forwards to the registered IPublicMethod
 * service. DownLoadFile reads url and filename from JSON and downloads into BaseDirectory\temp on
 * a separate task. It returns at once and reports through the downLoadFileCallBack script
 * callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    //改版第2屏Native方法类
    class SecondScreenMethod : BasicModule, INativeMethod, ISecondScreenMethod
    {
        public string GetDeviceId()
        {
            return RootFac.Root.GetService<IPublicMethod>().GetDeviceId();
        }

        public void DownLoadFile(string json, string screen)
        {
            // Every exception is caught inside the task and turned into a code -1 callback, so
            // none reaches the caller.
            System.Threading.Tasks.Task.Factory.StartNew(delegate ()
            {
                try
                {
                    dynamic jsonobj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                    string url = jsonobj.url;
                    string fileName = jsonobj.filename;
                    string tempDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp"));
                    // A filename such as "..\\x.zip" resolves to a path outside temp and is
                    // rejected below. A missing filename is null, so Path.Combine throws and the
                    // outer handler reports the failure.
                    string fileAbsolutePath = Path.GetFullPath(Path.Combine(tempDirectory, fileName));
                    // The trailing separator stops a sibling folder such as "temp2" from passing
                    // the prefix check.
                    string tempPrefix = tempDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())
                        ? tempDirectory
                        : tempDirectory + Path.DirectorySeparatorChar;
                    if (!fileAbsolutePath.StartsWith(tempPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("filename must stay inside the temp folder", "filename");
                    }
                    try
                    {
                        DownloadUtils down = new FendaTec.Utils.DownloadUtils();
                        down.DownloadFile(url, fileAbsolutePath, param =>
                        {
                            CefCoreServices.Engine.ExecuteCallbackSecond<object>("downLoadFileCallBack", param);
                        }, param =>
                        {
                            CefCoreServices.Engine.ExecuteCallbackSecond<object>("downLoadFileCallBack", param);
                        });
                    }
                    catch (Exception exdown)
                    {
                        object p = new
                        {
                            code = "-1",
                            msg = fileName,
                            ratio = "0",
                            path = "file:///" + fileAbsolutePath.Replace(@"\", "/")
                        };
                        CefCoreServices.Engine.ExecuteCallbackSecond<object>("downLoadFileCallBack", p);
                        logger.Error("DownLoadFile err", exdown);
                    }
                }
                catch (Exception ex)
                {
                    // Parse and validation failures report code -1 with an empty msg and path.
                    object p = new
                    {
                        code = "-1",
                        msg = "",
                        ratio = "0",
                        path = ""
                    }; CefCoreServices.Engine.ExecuteCallbackSecond<object>("downLoadFileCallBack", p);
                    logger.Error("DownLoadFile err", ex);
                }
            });
        }

    }
}
