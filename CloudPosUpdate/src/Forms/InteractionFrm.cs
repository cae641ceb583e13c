/*
 * Shows update progress in a borderless, topmost, tray-backed window and asks the user to decide
 * at each stage. The constructor subscribes to static events raised by DownloadUitls and
 * UpdateUtils; because these can fire on worker threads, each handler re-invokes itself on the UI
 * thread before touching controls. The stages are stacked panels at the same spot (download,
 * confirm, install) under a title bar, and panelExit is brought in front as a confirmation layer.
 * Update work runs on pool tasks started from Shown, Continue, Install, and from cancelling an
 * exit after giving up. Confirming exit or closing the form sends an end notice through
 * Communication and disposes the tray icon.
 */
using log4net;
using System;
using CloudPosUpdate.Utils;
using System.Drawing;
using System.Windows.Forms;
using CloudPosUpdate.Bizlogic;
using CloudPosUpdate.Models;
using System.Threading.Tasks;
using CloudPosUpdate.UserControls;
using System.Reflection;
namespace CloudPosUpdate.Forms
{
    /// <summary>
    /// 用户交互界面
    /// </summary>
    public partial class InteractionFrm : Form
    {
        /// <summary>
        /// Starts out named after the declaring type; Load replaces it with the "Logger" logger
        /// once log4net is configured, so anything logged before Load goes through this first
        /// logger.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only by btGiveup_Click and read and cleared by btEndExit_Click. Cancelling the exit
        /// layer after giving up mid-download restarts the update; cancelling from any other path
        /// only hides the layer.
        /// </summary>
        private bool isDownload = false;

        /// <summary>
        /// These delegate types let each handler pass itself to Invoke when it is called from a
        /// non-UI thread.
        /// </summary>
        public delegate void ExitEventHandler(string msg);

        public delegate void LabelDownloadMsgEventHandler(string msg);

        public delegate void ShowControlsPanelEventHandler(int i);

        public delegate void SuspendEventHandler();

        /// <summary>
        /// Raised by btGiveup_Click just before the exit layer appears.
        /// </summary>
        public static event SuspendEventHandler SuspendEvent;

        public InteractionFrm()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because it copies progressBarDownload's size,
            // colour and style.
            InitProgressBar();
            // The handlers below may run on background threads, which is why each one checks
            // InvokeRequired before writing to a control.
            DownloadUitls.LabelErrMsgEvent += SetLabelErrMsg;
            DownloadUitls.LabelPackageMsgEvent += SetLabelPackageMsg;
            DownloadUitls.ShowGiveUpbtEvent += ShowGiveupbt;
            UpdateUtils.LabelDownloadMsgEvent += SetLabelDownloadMsg;
            UpdateUtils.ShowControlsPanelEvent += ShowControls;
            UpdateUtils.ExitEvent += ExitMsg;
        }

        private void SetLabelErrMsg(string msg)
        {
            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so the raising thread waits until the UI thread has set
                // the text. On that second call InvokeRequired is false and the else branch runs.
                this.Invoke(new DownloadUitls.LabelErrMsgEventHandler(SetLabelErrMsg), msg);
            }
            else
            {
                this.labelErrMsg.Text = msg;
            }
        }

        private void SetLabelDownloadMsg(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new LabelDownloadMsgEventHandler(SetLabelDownloadMsg), msg);
            }
            else
            {
                this.labelDownloadMsg.Text = msg;
            }
        }

        private void SetLabelPackageMsg(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DownloadUitls.LabelPackageMsgEventHandler(SetLabelPackageMsg), msg);
            }
            else
            {
                this.labelPackageMsg.Text = msg;
            }
        }

        private void ShowGiveupbt(bool isShow)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DownloadUitls.ShowGiveUpbtEventHandler(ShowGiveupbt), isShow);
            }
            else
            {
                this.btGiveup.Visible = isShow;
            }
        }

        /// <summary>
        /// 根据步骤显示对应控件
        /// </summary>
        /// <param name="i"></param>
        private void ShowControls(int i)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowControlsPanelEventHandler(ShowControls), i);
            }
            else
            {
                // Step codes: 1 switches from download to confirm; 2 shows error buttons; 3
                // switches to the install panel; 4 relabels for installing; 5, 6 and 7 show a
                // failure text, stop the marquee and show btFail. Any other value is ignored.
                switch (i)
                {
                    case 1://Exit
                        this.panelDownload.Visible = false;
                        this.labelTitle.Text = "更新确认";
                        this.panelConfirm.Visible = true;
                        break;
                    case 2://check err
                        // The shared isServerErr flag decides the buttons. When it is set, only
                        // btServerErr appears and leads to exit. Otherwise Continue and Exit
                        // appear so the user can retry.
                        if (UpdateInfo.Instance.updateInfo.isServerErr)
                        {
                            btServerErr.Visible = true;
                        }
                        else
                        {
                            this.btContinue.Visible = true;
                            this.btExit.Visible = true;
                        }
                        break;

                    case 3:
                        this.panelDownload.Visible = false;
                        this.labelTitle.Text = "更新-关闭应用";
                        this.panelInstall.Visible = true;
                        break;
                    case 4:
                        this.labelTitle.Text = "更新-安装应用";
                        this.labelInstallMsg.Text = "正在安装，请勿关闭";
                        break;
                    case 5:
                        this.labelInstallMsg.Text = "安装失败，请重新更新";
                        this.progressBarInstall.Visible = false;
                        this.btFail.Visible = true;
                        break;
                    case 6:
                        this.labelInstallMsg.Text = "文件下载失败，请重新更新";
                        this.progressBarInstall.Visible = false;
                        this.btFail.Visible = true;
                        break;
                    case 7:
                        this.labelInstallMsg.Text = "进程退出失败，请重新更新";
                        this.progressBarInstall.Visible = false;
                        this.btFail.Visible = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="msg"></param>
        private void ExitMsg(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ExitEventHandler(ExitMsg), msg);
            }
            else
            {
                // Writes to labelInstallMsg inside panelInstall and changes no panel visibility,
                // so the text is only seen once the install panel is showing.
                this.labelInstallMsg.Text = msg;
                this.progressBarInstall.Visible = false;
            }
        }

        /// <summary>
        /// 初始化进图条
        /// </summary>
        private void InitProgressBar()
        {
            // Setting Parent places the custom bar inside progressBarDownload at its full size. No
            // field keeps this reference; it stays reachable through the parent's Controls.
            MyProgressBar progressBar = new MyProgressBar();
            progressBar.Parent = this.progressBarDownload;
            progressBar.Width = this.progressBarDownload.Width;
            progressBar.Height = this.progressBarDownload.Height;
            progressBar.BackColor = this.progressBarDownload.BackColor;
            progressBar.Style = this.progressBarDownload.Style;
        }

        #region 控件事件

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Toggles the form: if it is hidden or minimized, it is shown, restored and activated;
            // otherwise it is hidden.
            if (!this.Visible || WindowState == FormWindowState.Minimized)
            {
                if (!this.Visible)
                {
                    this.Visible = true;
                }
                WindowState = FormWindowState.Normal;
                Activate();
            }
            else if (this.Visible)
            {
                this.Visible = false;
            }
        }

        private void notifyIcon1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // exitMenu is not assigned to the tray icon's ContextMenuStrip, so a right-click
                // opens it by hand at the cursor.
                this.exitMenu.Show(Control.MousePosition);
            }
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only opens the confirmation layer; the application ends in btConExit_Click.
            this.panelExit.Visible = true;
            this.panelExit.BringToFront();
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            try
            {
                this.panelExit.Visible = true;
                this.panelExit.BringToFront();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// websocket连接出错后继续更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btContinue_Click(object sender, EventArgs e)
        {
            // Clears the error text and buttons and resets the shared isServerErr flag before a
            // fresh StartUpdate, so a later step 2 chooses its buttons from the new run.
            this.labelErrMsg.Text = "";
            this.btContinue.Visible = false;
            this.btExit.Visible = false;
            UpdateInfo.Instance.updateInfo.isServerErr = false;
            Task.Factory.StartNew(() =>
            {
                UpdateUtils updateUtils = new UpdateUtils();
                updateUtils.StartUpdate();
            });
        }

        private void btInstall_Click(object sender, EventArgs e)
        {
            // Performs the same switch as step 3 at once, so the install panel is up before
            // Install raises any step events.
            this.panelConfirm.Visible = false;
            this.labelTitle.Text = "更新-关闭应用";
            this.panelInstall.Visible = true;
            try
            {
                // The surrounding try covers only scheduling the task; exceptions thrown inside
                // Install end up on the task, not in this catch.
                Task.Factory.StartNew(() =>
                {
                    UpdateUtils updateUtils = new UpdateUtils();
                    updateUtils.Install();
                });

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void btAbandonInstall_Click(object sender, EventArgs e)
        {
            this.panelExit.Visible = true;
            this.panelExit.BringToFront();
        }

        /// <summary>
        /// 取消退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEndExit_Click(object sender, EventArgs e)
        {
            this.panelExit.Visible = false;
            // True only after a give-up during download; then the download controls are reset and
            // StartUpdate runs again.
            if (isDownload)
            {
                isDownload = false;
                this.labelErrMsg.Text = "";
                this.btContinue.Visible = false;
                this.btExit.Visible = false;
                Task.Factory.StartNew(() =>
                {
                    UpdateUtils updateUtils = new UpdateUtils();
                    updateUtils.StartUpdate();
                });
            }
        }

        private void btConExit_Click(object sender, EventArgs e)
        {
            Communication communication = new Communication();
            communication.SendEndUpdate();
            // Application.Exit closes open forms, so InteractionFrm_FormClosing also runs its
            // SendEndUpdate and Dispose.
            this.notifyIcon1.Dispose();
            Application.Exit();
        }

        /// <summary>
        /// 下载中放弃更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btGiveup_Click(object sender, EventArgs e)
        {
            // Subscribers are notified first, then isDownload marks this path so cancelling the
            // exit layer can resume the update.
            SuspendEvent.Invoke();
            isDownload = true;
            this.panelExit.Visible = true;
            this.panelExit.BringToFront();
        }

        /// <summary>
        /// 服务器报错
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btServerErr_Click(object sender, EventArgs e)
        {
            this.panelExit.Visible = true;
            this.panelExit.BringToFront();
        }

        private void btFail_Click(object sender, EventArgs e)
        {
            this.panelExit.Visible = true;
            this.panelExit.BringToFront();
        }

        private void InteractionFrm_Load(object sender, EventArgs e)
        {
            // Hides every optional button and every panel except download and title, so the form
            // always opens on the download step regardless of designer visibility.
            this.btContinue.Visible = false;
            this.btGiveup.Visible = false;
            this.btServerErr.Visible = false;
            this.btExit.Visible = false;
            this.btFail.Visible = false;
            ShowInTaskbar = false;
            this.panelConfirm.Visible = false;
            this.panelInstall.Visible = false;
            this.panelExit.Visible = false;

            //初始化log4net
            InitLog4netCfg(log4net.Core.Level.Error);
            // GetLogger by name reads the default repository, which BasicConfigurator has just
            // given the rolling file appender.
            logger = LogManager.GetLogger("Logger");

            // Placement and the 1000-value animation run here in Load, before the form is first
            // shown.
            showOnMonitor(0);
            Communication communication = new Communication();
            // SendUpdating is sent after placement and before Shown starts the update task.
            communication.SendUpdating();
        }

        /// <summary>
        /// 设置窗显示位置
        /// </summary>
        /// <param name="showOnMonitor"></param>
        private void showOnMonitor(int showOnMonitor)
        {
            //获取所有屏幕
            Screen[] sBigScreen = Screen.AllScreens;
            //设置窗体开始位置不用windows窗体管理器管理
            this.StartPosition = FormStartPosition.Manual;

            //显示在屏幕右下
            int X = Screen.PrimaryScreen.WorkingArea.Right - Width - 20;
            // Places the form at the bottom right of the primary working area, 20 pixels from its
            // right edge. For example, a 1920x1040 area and a 250x200 form give X = 1920-250-20 =
            // 1650 and Y = 1040-200 = 840.
            int Y = Screen.PrimaryScreen.WorkingArea.Bottom - Height;
            Location = new Point(X, Y);
            UserAPIUtils.AnimateWindows(this.Handle, 1000);
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InteractionFrm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Shown fires after the form is first displayed, so the update starts once the
                // window is visible. The catch covers only task creation.
                logger.Info("1");
                Task.Factory.StartNew(() =>
                {
                    UpdateUtils updateUtils = new UpdateUtils();
                    updateUtils.StartUpdate();
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        private void InteractionFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Communication communication = new Communication();
            communication.SendEndUpdate();
            // Closing the main form ends the application; Application.Exit here would raise
            // FormClosing again (on Mono without end).
            this.notifyIcon1.Dispose();
        }

        /// <summary>
        /// 初始化日志配置
        /// </summary>
        private static void InitLog4netCfg(log4net.Core.Level level)
        {
            // log4net rejects a second repository with the same name, so this must run once per
            // process.
            log4net.Repository.Hierarchy.Hierarchy repository = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.CreateRepository("Rep_CloudPos_win");

            log4net.Appender.RollingFileAppender rfa = new log4net.Appender.RollingFileAppender();
            // File is a folder path resolved against the working directory. With StaticLogFileName
            // false and Date rolling, each file name is that folder plus the date formatted as
            // yyyyMMdd followed by .log.
            rfa.Name = "App_File_CloudPos_win";
            //生成日志方式（true 追加日志/false 覆盖之前日志）
            rfa.AppendToFile = true;
            //写日志的方式   日期方式（每天一个日志文件）
            //备份的日志存放目录及前缀名。（注：每次新生成的日志都是前缀名，即目前的日志名。之前的都以前缀+时间的格式）
            rfa.File = string.Format(@"../../LogFiles/");
            //log立即启动
            rfa.ImmediateFlush = true;
            //最大备份
            rfa.MaxSizeRollBackups = 90;
            //备份文件的名称是否是固定即即目前的日志是否重命名
            rfa.StaticLogFileName = false;
            //定义文件名
            rfa.DatePattern = "yyyyMMdd'.log'";
            //log4net.Appender.RollingFileAppender.RollingMode.Date 按日期另存文件
            rfa.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;
            //定义布局格式
            log4net.Layout.PatternLayout patternLayout = new log4net.Layout.PatternLayout();
            // Each line is the timestamp, the level padded to five characters, " - ", the message
            // and a newline.
            patternLayout.ConversionPattern = "%d %-5p - %m%n";
            patternLayout.ActivateOptions();
            //定义编码
            rfa.Layout = patternLayout;
            rfa.Encoding = System.Text.Encoding.UTF8;
            // ActivateOptions is called last, after layout and encoding are set, so the appender
            // opens its file with those settings.
            rfa.ActivateOptions();
            //配置log对象
            repository.Root.Level = level;
            // Root is set to the given level, which Load passes as Error, so this repository drops
            // events below it. The next call attaches the same appender to the default repository
            // as well.
            repository.Root.AddAppender(rfa);
            repository.Configured = true;
            //配置log4net对象
            log4net.Config.BasicConfigurator.Configure(rfa);
        }
        #endregion
    }
}
