/*
 * Drives an update from download to restart, with every decision read from the shared UpdateInfo
 * singleton. StartUpgrade downloads the package, then either calls Install at once or raises
 * ShowControlsPanelEvent so the UI can offer it. Install asks the running application to exit,
 * unzips the package, waits for the exit notice, applies an incremental or full update, then calls
 * ExitApp. All UI feedback goes through the three static events. They are invoked without null
 * checks, so each needs a subscriber before these methods run.
 */
using log4net;
using SilentUpdate.Bizlogic;
using SilentUpdate.Models;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

using System.Windows.Forms;

namespace SilentUpdate
{
    class Upgrade
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static event LabelDownloadMsgEventHandler LabelDownloadMsgEvent;
        /// <summary>
        /// Codes raised here are 1 (download done, update optional), 2 (download failed), 3 (before
        /// the exit request), 4 (exit acknowledged), 5 (incremental update failed or an exception
        /// occurred), 6 (unzip failed) and 7 (exit request or wait failed).
        /// </summary>
        public static event ShowControlsPanelEventHandler ShowControlsPanelEvent;

        public static event ExitEventHandler ExitEvent;

        public static void StartUpgrade()
        {
            LabelDownloadMsgEvent("正在下载最新版本" + UpdateInfo.Instance.updateInfo.versionno);
            bool b = DownloadUitls.DownloadFile();
            if (b)
            {
                // An upgradetype of "1" installs straight away whatever isforce holds. Any other
                // value installs only when isforce is "1". Comparing from the literal side gives
                // false for a null field.
                if ("1".Equals(UpdateInfo.Instance.updateInfo.upgradetype))
                {
                    Install();//增量更新马上开始更新， 已经退出
                }
                else
                {
                    if ("1".Equals(UpdateInfo.Instance.updateInfo.isforce))
                    {
                        Install();
                    }
                    else//自由更新 ui提示show是否马上更新
                    {
                        ShowControlsPanelEvent(1);

                    }
                }
            }
            else
            {
                ShowControlsPanelEvent(2);
            }

        }


        public static void Install()
        {

            string newPath = UpdateInfo.Instance.updateInfo.unzipPath;

            ShowControlsPanelEvent(3);
            try
            {
                // The exit request goes before unzipping and the wait comes after it, so unzipping
                // overlaps the shutdown. The update is applied only once exit is confirmed.
                if (Communication.SendExit())//发送退出命令,
                {
                    ShowControlsPanelEvent(4);
                    if (ZipHelper.Decompression(UpdateInfo.Instance.updateInfo.zipPath, newPath, true))
                    { //解压
                        if (Communication.WaitExit())//等待收到程序退出通知
                        {

                            if ("1".Equals(UpdateInfo.Instance.updateInfo.upgradetype))
                            {
                                if (Updater.InUpdate(newPath))
                                {
                                    ExitApp();//增量更新自行退出

                                }
                                else
                                {
                                    ShowControlsPanelEvent(5);
                                    logger.Error("InUpdate Err");
                                }
                            }
                            else
                            {
                                Updater.FullUpdate(newPath);
                                ExitApp();//全量更新自行退出

                            }


                        }
                        else
                        {
                            ShowControlsPanelEvent(7);

                            //失败界面通知
                        }
                    }
                    else
                    {
                        //失败界面通知
                        ShowControlsPanelEvent(6);
                        logger.Error("解压文件失败");
                    }

                }
                else
                {
                    ShowControlsPanelEvent(7);
                    logger.Error("SendExit failed");
                }
            }
            catch (Exception e)
            {
                // An exception from any step lands here and shows code 5, the same code as a
                // failed incremental update.
                logger.Error("Install err " + e);
                ShowControlsPanelEvent(5);
            }

        }

        public static void ExitApp()
        {
            int count = 5;
            // Only incremental updates relaunch the executable under rootPath. The launch runs on
            // a background task, so the countdown starts without waiting, and a launch failure is
            // only logged.
            if ("1".Equals(UpdateInfo.Instance.updateInfo.upgradetype))
            {
                Task.Factory.StartNew(delegate
                {
                    try
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = System.IO.Path.Combine(UpdateInfo.Instance.updateInfo.rootPath, "FendaTec.exe");
                        p.StartInfo.WorkingDirectory = UpdateInfo.Instance.updateInfo.rootPath;
                        p.Start();
                        logger.Info("运行程序");
                    }
                    catch (Exception e)
                    {
                        logger.Error("增量更新运行程序异常 " + e);
                    }
                });
            }
            // ExitEvent fires with 5, 4, 3, 2, 1 one second apart, blocking the caller for about
            // five seconds before the application exits.
            while (count > 0)
            {
                ExitEvent(string.Format("更新成功，正在重启应用[{0}]", count));
                count--;
                System.Threading.Thread.Sleep(1000);
            }

            Application.Exit();
        }

    }
}
