namespace CloudPosUpdate.Forms
{
    partial class InteractionFrm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelDownloadMsg = new System.Windows.Forms.Label();
            this.labelPackageMsg = new System.Windows.Forms.Label();
            this.labelErrMsg = new System.Windows.Forms.Label();
            this.btExit = new System.Windows.Forms.Button();
            this.panelDownload = new System.Windows.Forms.Panel();
            this.btServerErr = new System.Windows.Forms.Button();
            this.btGiveup = new System.Windows.Forms.Button();
            this.btContinue = new System.Windows.Forms.Button();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.panelConfirm = new System.Windows.Forms.Panel();
            this.btAbandonInstall = new System.Windows.Forms.Button();
            this.btInstall = new System.Windows.Forms.Button();
            this.labelConfirmMsg = new System.Windows.Forms.Label();
            this.panelInstall = new System.Windows.Forms.Panel();
            this.btFail = new System.Windows.Forms.Button();
            this.labelInstallMsg = new System.Windows.Forms.Label();
            this.progressBarInstall = new System.Windows.Forms.ProgressBar();
            this.panelTitle = new System.Windows.Forms.Panel();
            this.labelTitle = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.exitMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelExit = new System.Windows.Forms.Panel();
            this.btEndExit = new System.Windows.Forms.Button();
            this.btConExit = new System.Windows.Forms.Button();
            this.labelExitMsg = new System.Windows.Forms.Label();
            this.labelExitTitle = new System.Windows.Forms.Label();
            this.panelDownload.SuspendLayout();
            this.panelConfirm.SuspendLayout();
            this.panelInstall.SuspendLayout();
            this.panelTitle.SuspendLayout();
            this.exitMenu.SuspendLayout();
            this.panelExit.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelDownloadMsg
            // 
            this.labelDownloadMsg.AutoSize = true;
            this.labelDownloadMsg.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelDownloadMsg.Location = new System.Drawing.Point(9, 19);
            this.labelDownloadMsg.Name = "labelDownloadMsg";
            this.labelDownloadMsg.Size = new System.Drawing.Size(72, 16);
            this.labelDownloadMsg.TabIndex = 2;
            this.labelDownloadMsg.Text = "正在检测";
            // 
            // labelPackageMsg
            // 
            this.labelPackageMsg.AutoSize = true;
            this.labelPackageMsg.Font = new System.Drawing.Font("宋体", 10F);
            this.labelPackageMsg.ForeColor = System.Drawing.Color.Black;
            this.labelPackageMsg.Location = new System.Drawing.Point(8, 102);
            this.labelPackageMsg.Name = "labelPackageMsg";
            this.labelPackageMsg.Size = new System.Drawing.Size(0, 14);
            this.labelPackageMsg.TabIndex = 4;
            this.labelPackageMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelErrMsg
            // 
            this.labelErrMsg.AutoSize = true;
            this.labelErrMsg.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelErrMsg.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(96)))), ((int)(((byte)(20)))));
            this.labelErrMsg.Location = new System.Drawing.Point(7, 54);
            this.labelErrMsg.Name = "labelErrMsg";
            this.labelErrMsg.Size = new System.Drawing.Size(0, 14);
            this.labelErrMsg.TabIndex = 6;
            // 
            // btExit
            // 
            this.btExit.BackColor = System.Drawing.Color.White;
            this.btExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btExit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btExit.Location = new System.Drawing.Point(40, 135);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(75, 25);
            this.btExit.TabIndex = 8;
            this.btExit.Text = "放弃";
            this.btExit.UseVisualStyleBackColor = false;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // panelDownload
            // 
            this.panelDownload.Controls.Add(this.btServerErr);
            this.panelDownload.Controls.Add(this.btGiveup);
            this.panelDownload.Controls.Add(this.btContinue);
            this.panelDownload.Controls.Add(this.progressBarDownload);
            this.panelDownload.Controls.Add(this.btExit);
            this.panelDownload.Controls.Add(this.labelDownloadMsg);
            this.panelDownload.Controls.Add(this.labelPackageMsg);
            this.panelDownload.Controls.Add(this.labelErrMsg);
            this.panelDownload.Location = new System.Drawing.Point(0, 25);
            this.panelDownload.Name = "panelDownload";
            this.panelDownload.Size = new System.Drawing.Size(250, 175);
            this.panelDownload.TabIndex = 11;
            this.panelDownload.TabStop = true;
            // 
            // btServerErr
            // 
            this.btServerErr.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btServerErr.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btServerErr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btServerErr.ForeColor = System.Drawing.Color.White;
            this.btServerErr.Location = new System.Drawing.Point(92, 135);
            this.btServerErr.Name = "btServerErr";
            this.btServerErr.Size = new System.Drawing.Size(75, 25);
            this.btServerErr.TabIndex = 16;
            this.btServerErr.Text = "确定";
            this.btServerErr.UseVisualStyleBackColor = false;
            this.btServerErr.Click += new System.EventHandler(this.btServerErr_Click);
            // 
            // btGiveup
            // 
            this.btGiveup.BackColor = System.Drawing.Color.White;
            this.btGiveup.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btGiveup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btGiveup.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btGiveup.Location = new System.Drawing.Point(92, 135);
            this.btGiveup.Name = "btGiveup";
            this.btGiveup.Size = new System.Drawing.Size(75, 25);
            this.btGiveup.TabIndex = 3;
            this.btGiveup.Text = "放弃";
            this.btGiveup.UseVisualStyleBackColor = false;
            this.btGiveup.Click += new System.EventHandler(this.btGiveup_Click);
            // 
            // btContinue
            // 
            this.btContinue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btContinue.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btContinue.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btContinue.ForeColor = System.Drawing.Color.White;
            this.btContinue.Location = new System.Drawing.Point(135, 135);
            this.btContinue.Name = "btContinue";
            this.btContinue.Size = new System.Drawing.Size(75, 25);
            this.btContinue.TabIndex = 15;
            this.btContinue.Text = "继续";
            this.btContinue.UseVisualStyleBackColor = false;
            this.btContinue.Click += new System.EventHandler(this.btContinue_Click);
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.BackColor = System.Drawing.SystemColors.Control;
            this.progressBarDownload.Location = new System.Drawing.Point(12, 82);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(226, 15);
            this.progressBarDownload.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarDownload.TabIndex = 12;
            // 
            // panelConfirm
            // 
            this.panelConfirm.Controls.Add(this.btAbandonInstall);
            this.panelConfirm.Controls.Add(this.btInstall);
            this.panelConfirm.Controls.Add(this.labelConfirmMsg);
            this.panelConfirm.Location = new System.Drawing.Point(0, 25);
            this.panelConfirm.Name = "panelConfirm";
            this.panelConfirm.Size = new System.Drawing.Size(250, 175);
            this.panelConfirm.TabIndex = 11;
            // 
            // btAbandonInstall
            // 
            this.btAbandonInstall.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btAbandonInstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btAbandonInstall.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btAbandonInstall.Location = new System.Drawing.Point(150, 135);
            this.btAbandonInstall.Name = "btAbandonInstall";
            this.btAbandonInstall.Size = new System.Drawing.Size(75, 25);
            this.btAbandonInstall.TabIndex = 12;
            this.btAbandonInstall.Text = "下次再说";
            this.btAbandonInstall.UseVisualStyleBackColor = true;
            this.btAbandonInstall.Click += new System.EventHandler(this.btAbandonInstall_Click);
            // 
            // btInstall
            // 
            this.btInstall.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btInstall.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btInstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btInstall.ForeColor = System.Drawing.Color.White;
            this.btInstall.Location = new System.Drawing.Point(25, 135);
            this.btInstall.Name = "btInstall";
            this.btInstall.Size = new System.Drawing.Size(110, 25);
            this.btInstall.TabIndex = 11;
            this.btInstall.Text = "立即退出并安装";
            this.btInstall.UseVisualStyleBackColor = false;
            this.btInstall.Click += new System.EventHandler(this.btInstall_Click);
            // 
            // labelConfirmMsg
            // 
            this.labelConfirmMsg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelConfirmMsg.AutoSize = true;
            this.labelConfirmMsg.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelConfirmMsg.Location = new System.Drawing.Point(8, 54);
            this.labelConfirmMsg.Name = "labelConfirmMsg";
            this.labelConfirmMsg.Size = new System.Drawing.Size(232, 16);
            this.labelConfirmMsg.TabIndex = 0;
            this.labelConfirmMsg.Text = "新版本下载完成，是否立即安装";
            // 
            // panelInstall
            // 
            this.panelInstall.Controls.Add(this.btFail);
            this.panelInstall.Controls.Add(this.labelInstallMsg);
            this.panelInstall.Controls.Add(this.progressBarInstall);
            this.panelInstall.Location = new System.Drawing.Point(0, 25);
            this.panelInstall.Name = "panelInstall";
            this.panelInstall.Size = new System.Drawing.Size(250, 175);
            this.panelInstall.TabIndex = 12;
            // 
            // btFail
            // 
            this.btFail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btFail.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btFail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btFail.ForeColor = System.Drawing.Color.White;
            this.btFail.Location = new System.Drawing.Point(87, 135);
            this.btFail.Name = "btFail";
            this.btFail.Size = new System.Drawing.Size(75, 25);
            this.btFail.TabIndex = 2;
            this.btFail.Text = "确定";
            this.btFail.UseVisualStyleBackColor = false;
            this.btFail.Click += new System.EventHandler(this.btFail_Click);
            // 
            // labelInstallMsg
            // 
            this.labelInstallMsg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelInstallMsg.Font = new System.Drawing.Font("宋体", 12F);
            this.labelInstallMsg.Location = new System.Drawing.Point(13, 62);
            this.labelInstallMsg.Name = "labelInstallMsg";
            this.labelInstallMsg.Size = new System.Drawing.Size(228, 19);
            this.labelInstallMsg.TabIndex = 1;
            this.labelInstallMsg.Text = "正在关闭应用,请耐心等候";
            this.labelInstallMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarInstall
            // 
            this.progressBarInstall.BackColor = System.Drawing.SystemColors.Control;
            this.progressBarInstall.Location = new System.Drawing.Point(37, 102);
            this.progressBarInstall.MarqueeAnimationSpeed = 50;
            this.progressBarInstall.Name = "progressBarInstall";
            this.progressBarInstall.Size = new System.Drawing.Size(178, 23);
            this.progressBarInstall.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBarInstall.TabIndex = 0;
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.panelTitle.Controls.Add(this.labelTitle);
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(250, 25);
            this.panelTitle.TabIndex = 13;
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelTitle.Font = new System.Drawing.Font("宋体", 10F);
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(69, 5);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(112, 14);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "更新-下载更新包";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "CloudPosUpdate";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
            // 
            // exitMenu
            // 
            this.exitMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ExitToolStripMenuItem});
            this.exitMenu.Name = "exitMenu";
            this.exitMenu.Size = new System.Drawing.Size(101, 26);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.ExitToolStripMenuItem.Text = "退出";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // panelExit
            // 
            this.panelExit.Controls.Add(this.btEndExit);
            this.panelExit.Controls.Add(this.btConExit);
            this.panelExit.Controls.Add(this.labelExitMsg);
            this.panelExit.Controls.Add(this.labelExitTitle);
            this.panelExit.ForeColor = System.Drawing.Color.White;
            this.panelExit.Location = new System.Drawing.Point(0, 0);
            this.panelExit.Name = "panelExit";
            this.panelExit.Size = new System.Drawing.Size(250, 200);
            this.panelExit.TabIndex = 3;
            // 
            // btEndExit
            // 
            this.btEndExit.BackColor = System.Drawing.Color.White;
            this.btEndExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btEndExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btEndExit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btEndExit.Location = new System.Drawing.Point(40, 160);
            this.btEndExit.Name = "btEndExit";
            this.btEndExit.Size = new System.Drawing.Size(75, 25);
            this.btEndExit.TabIndex = 9;
            this.btEndExit.Text = "取消";
            this.btEndExit.UseVisualStyleBackColor = false;
            this.btEndExit.Click += new System.EventHandler(this.btEndExit_Click);
            // 
            // btConExit
            // 
            this.btConExit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btConExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.btConExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btConExit.ForeColor = System.Drawing.Color.White;
            this.btConExit.Location = new System.Drawing.Point(135, 160);
            this.btConExit.Name = "btConExit";
            this.btConExit.Size = new System.Drawing.Size(75, 25);
            this.btConExit.TabIndex = 3;
            this.btConExit.Text = "确定退出";
            this.btConExit.UseVisualStyleBackColor = false;
            this.btConExit.Click += new System.EventHandler(this.btConExit_Click);
            // 
            // labelExitMsg
            // 
            this.labelExitMsg.AutoSize = true;
            this.labelExitMsg.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelExitMsg.ForeColor = System.Drawing.Color.Black;
            this.labelExitMsg.Location = new System.Drawing.Point(31, 88);
            this.labelExitMsg.Name = "labelExitMsg";
            this.labelExitMsg.Size = new System.Drawing.Size(200, 16);
            this.labelExitMsg.TabIndex = 1;
            this.labelExitMsg.Text = "确认放弃更新并关闭应用？";
            // 
            // labelExitTitle
            // 
            this.labelExitTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(119)))), ((int)(((byte)(203)))));
            this.labelExitTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelExitTitle.Font = new System.Drawing.Font("宋体", 10F);
            this.labelExitTitle.Location = new System.Drawing.Point(0, 0);
            this.labelExitTitle.Name = "labelExitTitle";
            this.labelExitTitle.Size = new System.Drawing.Size(250, 25);
            this.labelExitTitle.TabIndex = 0;
            this.labelExitTitle.Text = "确认";
            this.labelExitTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // InteractionFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(250, 200);
            this.Controls.Add(this.panelInstall);
            this.Controls.Add(this.panelConfirm);
            this.Controls.Add(this.panelExit);
            this.Controls.Add(this.panelTitle);
            this.Controls.Add(this.panelDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "InteractionFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "CloudPos";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InteractionFrm_FormClosing);
            this.Load += new System.EventHandler(this.InteractionFrm_Load);
            this.Shown += new System.EventHandler(this.InteractionFrm_Shown);
            this.panelDownload.ResumeLayout(false);
            this.panelDownload.PerformLayout();
            this.panelConfirm.ResumeLayout(false);
            this.panelConfirm.PerformLayout();
            this.panelInstall.ResumeLayout(false);
            this.panelTitle.ResumeLayout(false);
            this.exitMenu.ResumeLayout(false);
            this.panelExit.ResumeLayout(false);
            this.panelExit.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelDownloadMsg;
        private System.Windows.Forms.Label labelPackageMsg;
        private System.Windows.Forms.Label labelErrMsg;
        private System.Windows.Forms.Button btExit;
        private System.Windows.Forms.Panel panelDownload;
        private System.Windows.Forms.Panel panelConfirm;
        private System.Windows.Forms.Label labelConfirmMsg;
        private System.Windows.Forms.Button btAbandonInstall;
        private System.Windows.Forms.Button btInstall;
        private System.Windows.Forms.Panel panelInstall;
        private System.Windows.Forms.Label labelInstallMsg;
        private System.Windows.Forms.ProgressBar progressBarInstall;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.ProgressBar progressBarDownload;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.ContextMenuStrip exitMenu;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.Button btFail;
        public System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Button btContinue;
        private System.Windows.Forms.Panel panelExit;
        private System.Windows.Forms.Button btEndExit;
        private System.Windows.Forms.Button btConExit;
        private System.Windows.Forms.Label labelExitMsg;
        private System.Windows.Forms.Label labelExitTitle;
        private System.Windows.Forms.Button btGiveup;
        private System.Windows.Forms.Button btServerErr;
    }
}
