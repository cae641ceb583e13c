/*
 * A WinForms splash window with one status label. SetStatusInfo is implemented explicitly, so
 * callers reach it only through an ISplashForm reference. The label exists only after the
 * constructor's InitializeComponent call has run.
 */
using System.ComponentModel;
using System.Windows.Forms;
using FendaTec.SplashScreen;
using System.Drawing;

namespace FendaTec.Forms
{
    public class FrmSplashScreen : Form,ISplashForm
    {
        private IContainer components;
        private Label lbStatusInfo;

        public FrmSplashScreen()
        {
            InitializeComponent();
        }


        void ISplashForm.SetStatusInfo(string NewStatusInfo)
        {
            this.lbStatusInfo.Text = NewStatusInfo;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbStatusInfo = new Label();
            this.SuspendLayout();
            // 
            // lbStatusInfo
            // 
            this.lbStatusInfo.AutoSize = true;
            this.lbStatusInfo.Location = new Point(262, 207);
            this.lbStatusInfo.Name = "lbStatusInfo";
            this.lbStatusInfo.Size = new Size(41, 12);
            this.lbStatusInfo.TabIndex = 0;
            this.lbStatusInfo.Text = "label1";
            // 
            // FrmSplashScreen
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(this.lbStatusInfo);
            this.Name = "FrmSplashScreen";
            this.Text = "FrmSplashScreen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
