using CloudPosUpdate.Bizlogic;
using CloudPosUpdate.Forms;
using CloudPosUpdate.Interface;
using CloudPosUpdate.Models;
using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace CloudPosUpdate.Utils
{
    /// <summary>
    /// 更新流程:下载 → 关闭应用 → 校验解压 → 等待退出 → 安装 → (增量)重启应用。
    /// 界面步骤码见 InteractionFrm.ShowControls
    /// </summary>
    class UpdateUtils : IUpdate
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static event InteractionFrm.LabelDownloadMsgEventHandler LabelDownloadMsgEvent;
        public static event InteractionFrm.ShowControlsPanelEventHandler ShowControlsPanelEvent;
        public static event InteractionFrm.ExitEventHandler ExitEvent;

        private readonly IDownload download = new DownloadUitls();
        private readonly IInstall installer = new Installer();
        private readonly Communication communication = new Communication();

        public void StartUpdate()
        {
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            LabelDownloadMsgEvent?.Invoke("正在下载最新版本" + info.versionno);
            if (download.DownloadFile())
            {
                // 增量或强制更新马上安装,否则询问用户
                if ("1".Equals(info.upgradetype) || "1".Equals(info.isforce))
                {
                    Install();
                }
                else
                {
                    ShowControlsPanelEvent?.Invoke(1);
                }
            }
            else
            {
                ShowControlsPanelEvent?.Invoke(2);
            }
        }

        public void Install()
        {
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            ShowControlsPanelEvent?.Invoke(3);
            try
            {
                if (!communication.SendExit())
                {
                    ShowControlsPanelEvent?.Invoke(7);
                    return;
                }
                ShowControlsPanelEvent?.Invoke(4);
                if (!ZipHelper.Decompression(info.zipPath, info.unzipPath, true))
                {
                    ShowControlsPanelEvent?.Invoke(6);
                    return;
                }
                if (!communication.WaitExit())
                {
                    ShowControlsPanelEvent?.Invoke(7);
                    return;
                }
                if (InstallPackage(info))
                {
                    ExitApp();
                }
                else
                {
                    ShowControlsPanelEvent?.Invoke(5);
                }
            }
            catch (Exception e)
            {
                logger.Error("Install err", e);
                ShowControlsPanelEvent?.Invoke(5);
            }
        }

        /// <summary>
        /// 加载界面下的更新(启动时的检查):不询问,结束后(成功或失败)执行 action
        /// </summary>
        public void StartUpdateLoad(Action action)
        {
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            try
            {
                if (download.DownloadFileLoad() && ZipHelper.Decompression(info.zipPath, info.unzipPath, true)
                    && communication.WaitExit() && InstallPackage(info))
                {
                    StartApp(info);
                }
            }
            catch (Exception e)
            {
                logger.Error("StartUpdateLoad err", e);
            }
            action();
        }

        private bool InstallPackage(UpdateInfoEntity info)
        {
            return "1".Equals(info.upgradetype) ? installer.InInstall(info.unzipPath) : installer.FullInstall(info.unzipPath);
        }

        /// <summary>
        /// 增量更新后重启应用(全量由安装程序完成)
        /// </summary>
        private static void StartApp(UpdateInfoEntity info)
        {
            if (!"1".Equals(info.upgradetype))
            {
                return;
            }
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = info.exePath;
                p.StartInfo.WorkingDirectory = info.rootPath;
                p.Start();
                logger.Info("运行程序");
            }
            catch (Exception e)
            {
                logger.Error("增量更新运行程序异常", e);
            }
        }

        private void ExitApp()
        {
            StartApp(UpdateInfo.Instance.updateInfo);
            for (int count = 5; count > 0; count--)
            {
                ExitEvent?.Invoke(string.Format("更新成功，正在重启应用[{0}]", count));
                Thread.Sleep(1000);
            }
            Application.Exit();
        }
    }
}
