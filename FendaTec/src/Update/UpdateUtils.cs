/*
 * Runs the application upgrade on a background thread through one lazily created instance guarded
 * by a lock. UpdateCheck starts UpGrade on a new thread. UpGrade reads the entry assembly's file
 * version and a window handle found by the assembly title, and passes both, with the lowercased
 * environment name, to Upgrade.StartUpgrade. Any exception is logged instead of ending the thread.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using FendaTec.Core;
using FendaTec.Bizlogic;
using System.Threading;
using RalviLin;
using System.Web;
using FendaTec.Enums;

namespace FendaTec.Update
{
    class UpdateUtils : BasicModule
    {
        private static UpdateUtils _UpdateUtils = null;
        private static readonly Object obj = new Object();

        public static UpdateUtils Instance
        {

            get
            {

                lock (obj)
                {
                    if (_UpdateUtils == null)
                        _UpdateUtils = new UpdateUtils();

                    return _UpdateUtils;
                }

            }

        }


        public void UpdateCheck()
        {
            var thread = new Thread(UpGrade);
            thread.Start();
        }

        public void UpGrade()
        {
            try
            {
                var v1 = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
                
                var handle = User32API.GetCurrentHandle(AssemblyEx.AssemblyTitle);
                new Upgrade().StartUpgrade(AppContext.Instance.Environment.ToLower(),v1,handle);
            }
            catch (Exception ex)
            {
                logger.Error("升级程序加载失败", ex);
            }
        }
    }
}
