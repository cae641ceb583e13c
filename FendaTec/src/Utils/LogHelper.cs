/*
 * Writes log4net entries that name the calling method, and on some errors notifies the front end.
 * Info and both Error overloads add the caller's type and method name, found two stack frames up,
 * so they must be called directly from the code being logged. The exception overload also checks
 * for a full-database message and pushes a notice through WebSocketHost for a low disk reading.
 * The string overload can instead send a warning callback when a user is logged in. AddTableLog
 * stores a key and text through TableLogManager on a background task.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;

namespace FendaTec.Utils
{
    public static class LogHelper
    {
        /// <summary>
        /// A single logger named after LogHelper serves every method, so the caller's name has to
        /// be written into the message text.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 一般信息日志记录
        /// </summary>
        /// <param name="content">日志内容</param>
        /// <param name="tag">关键字，用于标记记录为某一个方法使用</param>
        public static void Info(string content, string tag = "", bool isSyncToNet = false)
        {
            // Depth 2 skips GetCurrentMethodFullName and Info itself, so the entry names the
            // method that called Info.
            logger.Info("【content】:" + content + "【method】:" + LogHelper.GetCurrentMethodFullName(2) + ";【tag】:" + tag);
            if (isSyncToNet)
            {
                SyncToNet();
            }
        }

        /// <summary>
        /// 异常日志记录
        /// </summary>
        /// <param name="content">日志内容</param>
        /// <param name="ex" />
        /// <param name="tag">关键字，用于标记记录为某一个方法使用</param>
        public static void Error(string content, Exception ex, string tag = "", bool isSyncToNet = false)
        {
            logger.Error("【content】:" + content + "【method】:" + LogHelper.GetCurrentMethodFullName(2) + ";【tag】:" + tag, ex);

            try
            {
                // A null ex makes this line throw NullReferenceException, which the catch below
                // logs as a second entry.
                if (ex.Message.Contains("database or disk is full"))
                {
                    var diskSpace = Utils.Computer.CreateComputer().GetHardDiskSpace();
                    // A notice is pushed only for a reading above 0 and below 150; a reading of 0
                    // or less, or of 150 and up, sends nothing.
                    if (diskSpace > 0 && diskSpace < 150)
                    {
                        PushDetectMsg(JsonConvert.SerializeObject(new { type = "diskfullerror", msg = "磁盘空间不足请清理磁盘空间后登录使用" }));
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error("【content】:" + content + "【method】:" + LogHelper.GetCurrentMethodFullName(2) + ";【tag】:" + tag, exception);
            }

            if (isSyncToNet)
            {
                SyncToNet();
            }
        }

        private static void PushDetectMsg(string msg)
        {
            if (WebSocketHost.Instance.NoticeFrontFunc != null)
                WebSocketHost.Instance.NoticeFrontFunc.Invoke(msg, new Random().Next());
        }

        /// <summary>
        /// 异常日志记录
        /// </summary>
        /// <param name="content">日志内容</param>
        /// <param name="tag">关键字，用于标记记录为某一个方法使用</param>
        public static void Error(string content, string tag = "", bool isSyncToNet = false)
        {
            // The content is wrapped in a new Exception that is never thrown, so the entry carries
            // an exception object with no stack trace.
            logger.Error("【content】:" + content + "【method】:" + LogHelper.GetCurrentMethodFullName(2) + ";【tag】:" + tag, new Exception(content));

            if (isSyncToNet)
            {
                // The warning callback goes out only when isSyncToNet is true and a user is logged
                // in.
                if (LoginUserManager.Instance.UserEntity != null)
                {
                    FendaTec.Core.CefCoreServices.Engine.Callback("zd_warn_callback", new { method = GetCurrentMethodFullName(2), tag = tag, in_param = "", out_param = content, });
                }
                SyncToNet();
            }
        }

        public static void SyncToNet()
        {
        }

        /// <summary>
        /// 获取当前类+方法名
        /// </summary>
        /// <param name="depth"></param>
        /// <returns></returns>
        internal static string GetCurrentMethodFullName(int depth)
        {
            try
            {
                // Frame 0 is this method, so depth 2 seen from Info or Error is their caller,
                // written as Namespace.Type.Method. A depth past the end of the stack makes
                // GetFrame return null, and the catch then returns null.
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                string methodName = stackTrace.GetFrame(depth).GetMethod().Name;
                return stackTrace.GetFrame(depth).GetMethod().DeclaringType?.ToString() + "." + methodName;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 日志保存到DB
        /// </summary>
        /// <param name="key"></param>
        /// <param name="content"></param>
        public static void AddTableLog(string key, string content)
        {
            try
            {
                // The write runs on a pool thread and is not awaited. The catch covers only the
                // start of the task, so an exception from Add stays inside the task.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var dbManager = new TableLogManager();
                    dbManager.Add(key, content);
                });
            }
            catch
            {
            }
        }
    }
}
