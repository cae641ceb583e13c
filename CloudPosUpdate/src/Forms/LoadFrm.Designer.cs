using CloudPosUpdate.Properties;
using CloudPosUpdate.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CloudPosUpdate.Forms
{
	public class LoadFrm : Form
	{
		public LoadFrm()
		{
			InitializeComponent();
		}

		private void LoadFrm_Load(object sender, EventArgs e)
        {
            var screenArray = Screen.AllScreens;
            StartPosition = FormStartPosition.Manual;
		    var screenWidth = SystemInformation.PrimaryMonitorSize.Width;
		    var screenHeight = SystemInformation.PrimaryMonitorSize.Height;
		    Location = new Point((screenWidth - Width) / 2, (screenHeight - Height) / 2);
            UserAPIUtils.AnimateWindows(Handle, 1000);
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
			pictureBox1 = new PictureBox();
			labelMsg = new Label();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			pictureBox1.SuspendLayout();
			SuspendLayout();
			pictureBox1.Controls.Add(labelMsg);
			pictureBox1.Image = Resources.picture2;
			pictureBox1.Location = new Point(0, 0);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(320, 200);
			pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBox1.TabIndex = 0;
			pictureBox1.TabStop = false;
			labelMsg.AutoSize = true;
			labelMsg.BackColor = Color.Transparent;
			labelMsg.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			labelMsg.ForeColor = Color.White;
			labelMsg.Location = new Point(122, 179);
			labelMsg.Name = "labelMsg";
			labelMsg.Size = new Size(77, 12);
			labelMsg.TabIndex = 1;
			labelMsg.Text = "正在加载程序";
			AutoScaleDimensions = new SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(320, 200);
			Controls.Add(pictureBox1);
			FormBorderStyle = FormBorderStyle.None;
			Name = "LoadFrm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "CloudPos";
			TopMost = true;
            Load += new EventHandler(LoadFrm_Load);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			pictureBox1.ResumeLayout(false);
			pictureBox1.PerformLayout();
			ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components = null;

		private PictureBox pictureBox1;

		private Label labelMsg;
	}
}
