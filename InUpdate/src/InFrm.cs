using System.Drawing;
using System.Windows.Forms;

namespace InUpdate
{
    /// <summary>
    /// 启动闪屏:居中,无边框,底部显示当前状态
    /// </summary>
    public class InFrm : Form
    {
        private Label labelStatus;

        public InFrm()
        {
            labelStatus = new Label();
            SuspendLayout();
            labelStatus.Dock = DockStyle.Bottom;
            labelStatus.Height = 24;
            labelStatus.ForeColor = Color.White;
            labelStatus.TextAlign = ContentAlignment.MiddleCenter;
            labelStatus.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            BackColor = Color.FromArgb(30, 119, 203);
            ClientSize = new Size(320, 200);
            Controls.Add(labelStatus);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Name = "InFrm";
            ResumeLayout(false);
        }

        /// <summary>
        /// 显示状态
        /// </summary>
        public void SetStatusInfo(string status)
        {
            labelStatus.Text = status;
        }
    }
}
