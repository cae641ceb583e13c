/*
 * Drives a borderless, topmost update window that walks the user through download,
 * install-confirmation, install and exit-confirmation panels. The constructor sets up logging,
 * loads the update info XML, creates the unzip directory, builds the controls, then subscribes to
 * static events of DownloadUitls and Upgrade so that background work can change labels and panels.
 * Every event handler that can be called off the UI thread re-posts itself with BeginInvoke.
 * Showing the form starts Upgrade.StartUpgrade on a worker task, and buttons restart it, start
 * Upgrade.Install or open the exit panel. isDownload tells the exit panel's cancel button whether
 * to resume downloading.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SilentUpdate.Bizlogic;
using SilentUpdate.Models;
using System.Reflection;
using log4net.Appender;
using log4net.Layout;
using log4net;
using System.Threading.Tasks;
using Ionic.Zip;
using AppContext = SilentUpdate.Bizlogic.AppContext;


namespace SilentUpdate.Forms
{
    public partial class progressFrm : Form
    {
        /// <summary>
        /// Custom bar drawn inside progressBarDownload; it is created only by InitProgressBar.
        /// </summary>
        private MyProgressBar cp;
        /// <summary>
        /// Set by the give-up button and never cleared here; btEndExit_Click reads it to decide
        /// whether to restart StartUpgrade.
        /// </summary>
        public bool isDownload = false;
        /// <summary>
        /// This initial logger is replaced in the constructor by the logger named "Logger".
        /// </summary>
        private static ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //事件挂起
        public static event SuspendEventHandler SuspendEvent;

        public progressFrm()
        {
            // Must run only once per process, because log4net raises an exception when a
            // repository name that already exists is created again.
            InitLog4netCfg(log4net.Core.Level.Error);
            logger = LogManager.GetLogger("Logger");
            //读取更新信息
            string xmlPath = UpdateInfo.Instance.updateInfo.rootPath + "\\temp" + "\\upgrade" + "\\updateInfo.xml";
            // rootPath is read from the UpdateInfo singleton before this call, so it must already
            // be set when the form is constructed.
            XmlHelper.ReadInfoXml(xmlPath);
            CreateDirUtils.CreateUnzipPath();

            InitializeComponent();
            // Must follow InitializeComponent, because it copies size and style from
            // progressBarDownload, which is null before that.
            InitProgressBar();

            //下载过程
            DownloadUitls.LabelErrMsgEvent += new LabelErrMsgEventHandler(SetLabelErrMsg);
            DownloadUitls.LabelPackageMsgEvent += new LabelPackageMsgEventHandler(SetLabelPackageMsg);
            DownloadUitls.ShowGiveUpbtEvent += new ShowGiveUpbtEventHandler(ShowGiveupbt);
            Upgrade.LabelDownloadMsgEvent += new LabelDownloadMsgEventHandler(SetLabelDownloadMsg);
            Upgrade.ShowControlsPanelEvent += new ShowControlsPanelEventHandler(ShowControls);
            Upgrade.ExitEvent += new ExitEventHandler(ExitMsg);

        }

        private void SetLabelErrMsg(string msg)
        {
            // A call from a worker thread is queued to the UI thread and returns at once. The
            // queued call re-enters this method with InvokeRequired false and sets the text.
            if (InvokeRequired) { BeginInvoke(new Action<string>(SetLabelErrMsg), msg); return; }
            labelErrMsg.Text = msg;
        }

        private void SetLabelDownloadMsg(string msg)
        {
            if (InvokeRequired) { BeginInvoke(new Action<string>(SetLabelDownloadMsg), msg); return; }
            labelDownloadMsg.Text = msg;
        }

        private void SetLabelPackageMsg(string msg)
        {
            if (InvokeRequired) { BeginInvoke(new Action<string>(SetLabelPackageMsg), msg); return; }
            labelPackageMsg.Text = msg;
        }

        private void ShowGiveupbt(bool isShow)
        {
            if (InvokeRequired) { BeginInvoke(new Action<bool>(ShowGiveupbt), isShow); return; }
            btGiveup.Visible = isShow;
        }

        /// <summary>
        /// Maps codes from Upgrade to screens. 1 switches to the confirm panel. 2 shows the buttons
        /// for a failed download. 3 switches to the install panel. 4 changes the install text. 5 to
        /// 7 show a failure text, hide the marquee and show the OK button. Any other value changes
        /// nothing.
        /// </summary>
        private void ShowControls(int i)
        {
            if (InvokeRequired) { BeginInvoke(new Action<int>(ShowControls), i); return; }
            switch (i)
            {
                case 1:
                    panelDownload.Visible = false;
                    labelTitle.Text = "更新确认";
                    panelConfirm.Visible = true;
                    break;
                case 2:
                    // On a server error only the OK button appears, and it leads to the exit
                    // panel. Otherwise the user gets continue and give-up. btContinue_Click clears
                    // this flag.
                    if (Models.UpdateInfo.Instance.updateInfo.isServerErr)
                    {
                        btServerErr.Visible = true;
                    }
                    else 
                    {
                        btContinue.Visible = true;
                        btExit.Visible = true;
                    }
                    break;
                case 3:
                    panelDownload.Visible = false;
                    labelTitle.Text = "更新-关闭应用";
                    panelInstall.Visible = true;
                    break;
                case 4:
                    labelTitle.Text = "更新-安装应用";
                    labelInstallMsg.Text = "正在安装，请勿关闭";
                    break;
                case 5:
                    labelInstallMsg.Text = "安装失败，请重新更新";
                    progressBarInstall.Visible = false;
                    btFail.Visible = true;
                    break;
                case 6:
                    labelInstallMsg.Text = "文件下载失败，请重新更新";
                    progressBarInstall.Visible = false;
                    btFail.Visible = true;
                    break;
                case 7:
                    labelInstallMsg.Text = "进程退出失败，请重新更新";
                    progressBarInstall.Visible = false;
                    btFail.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Stops the marquee but shows no button, so the message stays up until the user closes the
        /// window another way.
        /// </summary>
        private void ExitMsg(string msg)
        {
            if (InvokeRequired) { BeginInvoke(new Action<string>(ExitMsg), msg); return; }
            labelInstallMsg.Text = msg;
            progressBarInstall.Visible = false;
        }

        private void InitProgressBar()
        {
            cp = new MyProgressBar();
            // Parenting to the native bar places the overlay at its origin, and the copied width
            // and height make it cover the bar exactly.
            cp.Parent = progressBarDownload;
            cp.Width = progressBarDownload.Width;
            cp.Height = progressBarDownload.Height;
            cp.BackColor = progressBarDownload.BackColor;
            cp.Style = progressBarDownload.Style;
        }

        private void progressFrm_Load(object sender, EventArgs e)
        {
            btContinue.Visible = false;
            btGiveup.Visible = false;
            btServerErr.Visible = false;
            btExit.Visible = false;
            btFail.Visible = false;
            showOnMonitor(0);
            this.ShowInTaskbar = false;
            panelConfirm.Visible = false;
            panelInstall.Visible = false;
            panelExit.Visible = false;
            // Pairs with SendEndUpdate, which the close and exit paths send.
            Communication.SendUpdating();
        }

        private void showOnMonitor(int showOnMonitor)
        {
            this.StartPosition = FormStartPosition.Manual;

            // Anchors the window 20 pixels left of the work area's right edge and flush with its
            // bottom. For a 1920×1040 work area and the 250×200 form, x = 1920 − 250 − 20 = 1650
            // and y = 1040 − 200 = 840.
            int x = Screen.PrimaryScreen.WorkingArea.Right - this.Width - 20;
            int y = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height;
            this.Location = new Point(x, y);
            //界面浮现
            User32API.AnimateWindows(this.Handle, 1000);
        }


        /// <summary>
        /// Starting on Shown rather than Load means the window is already visible when the first
        /// events arrive. Exceptions thrown inside StartUpgrade stay on the task and do not reach
        /// this catch.
        /// </summary>
        private void progressFrm_Shown(object sender, EventArgs e)
        {
            try
            {
                Task.Factory.StartNew((() =>
                {
                    Upgrade.StartUpgrade();
                }));
            }
            catch (Exception ex)
            {
                logger.Info(ex);
            }
        }
        private void btExit_Click(object sender, EventArgs e)
        {
            try
            {
                // The cancel button on the exit panel resumes downloading only if isDownload was
                // already set by the give-up button.
                logger.Info("网络中断，退出更新");
                panelExit.Visible = true;
                panelExit.BringToFront();
            }
            catch (Exception ex)
            {
                logger.Info("btExit err " + ex);
            }

        }


        private void btContinue_Click(object sender, EventArgs e)
        {
            labelErrMsg.Text = "";
            btContinue.Visible = false;
            btExit.Visible = false;
            // Clearing the flag before the retry means a later code 2 shows continue/give-up again
            // instead of the OK button.
            Models.UpdateInfo.Instance.updateInfo.isServerErr = false;
            Task.Factory.StartNew((() =>
            {
                Upgrade.StartUpgrade();
            }));

        }

        private void btInstall_Click(object sender, EventArgs e)
        {
            // Does locally what ShowControls code 3 does, so the install panel is up before
            // Install begins sending codes 4 to 7.
            panelConfirm.Visible = false;
            labelTitle.Text = "更新-关闭应用";
            panelInstall.Visible = true;
            try
            {
                Task.Factory.StartNew((() =>
                {
                    Upgrade.Install();
                }));
            }
            catch (Exception ex)
            {
                logger.Info(ex);
            }

        }

        private void btAbandonInstall_Click(object sender, EventArgs e)
        {
            panelExit.Visible = true;
            panelExit.BringToFront();
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            panelExit.Visible = true;
            panelExit.BringToFront();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Acts as a toggle. A hidden or minimized window is shown, restored and activated, and
            // a normal visible window is hidden.
            if (this.Visible != true || this.WindowState == FormWindowState.Minimized)
            {
                if (this.Visible != true)
                {

                    this.Visible = true;
                }
                WindowState = FormWindowState.Normal;
                Activate();
            }
            else if (this.Visible == true)
            {
                this.Visible = false;
            }
        }

        private void notifyIcon1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The menu is opened by hand at the cursor, because the tray icon is not given a
                // context menu of its own.
                exitMenu.Show(Control.MousePosition);
            }
        }

        private void progressFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            notifyIcon1.Dispose();
        }

        private void btFail_Click(object sender, EventArgs e)
        {
            panelExit.Visible = true;
            panelExit.BringToFront();
        }
        private void progressFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close path ends the whole application, because closing is never cancelled here
            // and this is the main form.
            Communication.SendEndUpdate();
            notifyIcon1.Dispose();
        }

        private static void InitLog4netCfg(log4net.Core.Level level)
        {

            // Builds a per-application repository and a rolling file appender that writes one
            // UTF-8 file per day, named by the yyyyMMdd pattern, under ../../LogFiles/ relative to
            // the working directory. The root level is set to the given level.
            log4net.Repository.Hierarchy.Hierarchy hier = (log4net.Repository.Hierarchy.Hierarchy)LogManager.CreateRepository(
                "Rep_" + AppContext.Instance.AppName);
            RollingFileAppender appenderBus = new log4net.Appender.RollingFileAppender()
            {
                Name = "App_File_" + AppContext.Instance.AppName,
                AppendToFile = true,
                File = "../../LogFiles/",
                ImmediateFlush = true,
                MaxSizeRollBackups = 90,  // 最多保存90个文件
                StaticLogFileName = false,  // 仅使用 DatePattern里设置的格式来区分文件名
                DatePattern = "yyyyMMdd'.log'",
                RollingStyle = RollingFileAppender.RollingMode.Date
            };

            PatternLayout layout = new PatternLayout
            {
                ConversionPattern = "%d %-5p - %m%n",
            };
             
            layout.ActivateOptions();
            appenderBus.Layout = layout;
            appenderBus.Encoding = Encoding.UTF8;
            appenderBus.ActivateOptions();

            hier.Root.Level = level;
            hier.Root.AddAppender(appenderBus);
            hier.Configured = true;

            // Also attaches the same appender to the default repository, which is where the logger
            // named "Logger" fetched in the constructor writes.
            log4net.Config.BasicConfigurator.Configure(appenderBus);
        }


        private void btConExit_Click(object sender, EventArgs e)
        {
            // Application.Exit then raises FormClosing, so SendEndUpdate and the icon Dispose run
            // a second time there.
            Communication.SendEndUpdate();
            notifyIcon1.Dispose();
            Application.Exit();
        }

        private void btEndExit_Click(object sender, EventArgs e)
        {
            // Cancelling closes the exit panel. If a download was paused by give-up, the error UI
            // is reset and the upgrade restarts. Because isDownload stays true, every later cancel
            // restarts it as well.
            panelExit.Visible = false;
            if (this.isDownload)
            {
                labelErrMsg.Text = "";
                btContinue.Visible = false;
                btExit.Visible = false;
                Task.Factory.StartNew((() =>
                {
                    Upgrade.StartUpgrade();
                }));
            }
        }

        private void btGiveip_Click(object sender, EventArgs e)
        {
            // Raises the static SuspendEvent so that subscribers pause the running download before
            // the exit panel asks for confirmation.
            SuspendEvent();//调用SuspendEvent的调用列表中的方法。
            isDownload = true;
            panelExit.Visible = true;
            panelExit.BringToFront();
        }

        private void btServerErr_Click(object sender, EventArgs e)
        {
            panelExit.Visible = true;
            panelExit.BringToFront();
        }

    }
}
