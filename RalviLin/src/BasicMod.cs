/*
 * Provides a blocking HTTP GET that returns a response body as text, maps an environment name to a
 * base address, and sets up log4net to write daily rolling files. Logging setup is static and
 * reads the application name from the shared application context, so that context must be ready
 * before it runs.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using RalviLin.Bizlogic;

namespace RalviLin
{
    public class BasicMod : IResolver
    {
        /// <summary>
        /// Reads the whole response body as UTF-8 text; error statuses and network failures surface
        /// as exceptions from GetResponse, not as a return value.
        /// </summary>
        public string ResolveJson(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Keep-alive is off, so the connection closes after this single request.
            request.KeepAlive = false;
            request.Method = "GET";
            request.ContentType = "application/json;characterSet:UTF-8";
            using (Stream myResponseStream = request.GetResponse().GetResponseStream())
            {
                using (StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8))
                {
                    string retString = myStreamReader.ReadToEnd();
                    return retString;
                }
            }
        }

        public string GetEnvUrlHead(string _Env)
        {
            string strRetUrl = "";
            // Matching is case-insensitive, so "PRO" selects the same host as "pro"; a null name
            // throws here, and an unknown name returns the empty starting value.
            switch (_Env.ToLower())
            {
                case "pro":
                    strRetUrl = "http://ls.posvendor.example";
                    break;
                case "sit":
                    strRetUrl = "http://possit.posvendor.example";
                    break;
                case "pre":
                    strRetUrl = "http://pospre.posvendor.example";
                    break;
                case "dev":
                    strRetUrl = "http://posdev.posvendor.example";
                    break;
                case "local":
                    strRetUrl = "http://192.168.102.189:8089/mt/pos/";
                    break;
                default:
                    break;
            }
            return strRetUrl;
        }
        /// <summary>  
        /// 配置Log4Net日志  
        /// </summary>  
        public static void InitLog4netCfg(Level level)
        {
            // The app name is part of both the repository and appender names, giving each
            // application its own log hierarchy.
            var repository = (log4net.Repository.Hierarchy.Hierarchy)LogManager.CreateRepository("Rep_" + AppContext.Instance.AppName);
            // File names only a folder; with StaticLogFileName off, each file is that folder plus
            // DatePattern, as LogFiles/yyyyMMdd.log, and a new file starts each day.
            var appender = new RollingFileAppender()
            {
                Name = "App_File_" + AppContext.Instance.AppName,
                AppendToFile = true,
                File = string.Format(@"LogFiles/"),
                ImmediateFlush = true,
                MaxSizeRollBackups = 90,
                StaticLogFileName = false,
                DatePattern = "yyyyMMdd'.log'",
                RollingStyle = RollingFileAppender.RollingMode.Date
            };
            var layout = new PatternLayout { ConversionPattern = @"%d %-5p - %m%n" };
            // ActivateOptions applies the properties set above and must run before any logging.
            layout.ActivateOptions();
            appender.Layout = layout;
            appender.Encoding = Encoding.UTF8;
            appender.ActivateOptions();
            repository.Root.Level = level;
            repository.Root.AddAppender(appender);
            repository.Configured = true;
            // Also attaches the appender to the default repository, so loggers that don't name the
            // new repository write to the same files.
            BasicConfigurator.Configure(appender);
        }
    }

}
