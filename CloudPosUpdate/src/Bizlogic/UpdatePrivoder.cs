/*
 * Configures log4net file logging and then runs the update off the UI thread. StartUpdateLoad
 * first builds a daily rolling file appender at Error level. It then starts a task that calls
 * UpdateUtils.StartUpdateLoad with a callback that ends the Windows Forms application. The
 * application also ends if that call throws, after the error is logged.
 */
using CloudPosUpdate.Models;
using CloudPosUpdate.Utils;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CloudPosUpdate.Bizlogic
{
    internal class UpdatePrivoder
    {
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The method must be called only once: a second call fails in CreateRepository because the
        /// repository name already exists. That exception is not caught.
        /// </summary>
        public void StartUpdateLoad()
        {
            //初始化log4net
            InitLog4netCfg(log4net.Core.Level.Error);
            // Replaces the static logger after configuration, so later errors go through the named
            // logger that the configured default repository serves.
            logger = LogManager.GetLogger("Logger"); 

            // StartNew returns at once, so the caller is not blocked; the try inside keeps update
            // exceptions from going unobserved on the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                   
                    UpdateUtils updateUtils = new UpdateUtils();
                    updateUtils.StartUpdateLoad(() =>
                    {
                        //退出更新程序
                        System.Windows.Forms.Application.Exit();
                    });
                }
                catch (Exception ex)
                {
                    logger.Error("StartUpdateLoad err", ex);
                    System.Windows.Forms.Application.Exit();
                }
            });
        }

        #region 初始化Log4net配置
        ///   <summary>   
        ///   初始化Log4net  
        ///   </summary>   
        ///   <param name="level">日志级别</param>   
        private static void InitLog4netCfg(log4net.Core.Level level)
        {  

            //create a RollingFileAppender
            Hierarchy myHierarchy = (Hierarchy)LogManager.CreateRepository("Rep_CloudPos_win");
            RollingFileAppender roller = new RollingFileAppender();
            roller.Name = "App_File_CloudPos_win";
            roller.AppendToFile = true;
            // The relative path resolves against the current working directory. Because
            // StaticLogFileName is false, each day's file name is this folder plus the yyyyMMdd
            // date and ".log".
            roller.File = string.Format(@"{0}", "../../LogFiles/");
            roller.ImmediateFlush = true;  //实时保存
            roller.MaxSizeRollBackups = 90;  //最大备份数
            roller.StaticLogFileName = false; //不固定文件名
            roller.DatePattern = @"yyyyMMdd'.log'"; //日期文件格式（备份文件名，当天文件名可以预知）
            roller.RollingStyle = RollingFileAppender.RollingMode.Date;
            PatternLayout patternLayout = new PatternLayout
            {
                ConversionPattern = "%d %-5p - %m%n"
            };
            // ActivateOptions must run after the properties are set, or the layout and appender
            // ignore them.
            patternLayout.ActivateOptions();
            roller.Layout = patternLayout;
            roller.Encoding = System.Text.Encoding.UTF8;
            roller.ActivateOptions();
            // 配置根Logger
            myHierarchy.Root.Level = level;
            myHierarchy.Root.AddAppender(roller);
            myHierarchy.Configured = true;
            // 使用默认的Logger
            log4net.Config.BasicConfigurator.Configure(roller);
        }
        #endregion
    }
}
