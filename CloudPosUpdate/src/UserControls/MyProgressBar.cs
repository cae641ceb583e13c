/*
 * Draws a flat progress bar that follows a download. Each new bar subscribes to the static
 * ProgressMaxEvent and ProgressEvent of DownloadUitls. It sets Maximum and Value from those events
 * on the UI thread and paints its own filled rectangle in place of the system style.
 */
using System.Windows.Forms;
using System.Drawing;
using CloudPosUpdate.Utils;

namespace CloudPosUpdate.UserControls
{
    class MyProgressBar : ProgressBar
    {
        #region Handles 事件声明(扩展开放)
        public delegate void ProgressEventHandler(long value);
        public delegate void ProgressMaxEventHandler(long Max);
        #endregion
        #region 构造函数
        public MyProgressBar()
        {
            //SetStyle关键，为使其支持透明参数，具体参数自行查找
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
            ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
            DownloadUitls.ProgressMaxEvent += new ProgressMaxEventHandler(SetMax);
            DownloadUitls.ProgressEvent += new ProgressEventHandler(SetValue);
        }
        #endregion

        /// <summary>
        /// 总大小
        /// </summary>
        /// <param name="Max"></param>
        private void SetMax(long Max)
        {
            // Events may be raised from a download thread, so Invoke runs this same method again
            // on the UI thread, where InvokeRequired is false.
            if (this.InvokeRequired)
            {
                Invoke(new ProgressMaxEventHandler(SetMax), new object[] { Max });
            }
            else
            {
                this.Maximum = (int)Max;

            }
        }

        /// <summary>
        /// 下载大小
        /// </summary>
        /// <param name="value"></param>
        private void SetValue(long value)
        {
            if (this.InvokeRequired)
            {
                Invoke(new ProgressEventHandler(SetValue), new object[] { value });
            }
            else
            {
                // ProgressBar throws when Value is set outside Minimum to Maximum, so the maximum
                // event has to arrive before progress values larger than the current Maximum.
                this.Value = (int)value;

            }
        }

        #region OnPaint 重绘事件
        /// <summary>
        /// The fill is the control width scaled by Value over Maximum, minus 4, drawn from (2,2) at
        /// Height minus 4. For example, width 200, Value 50 and Maximum 100 give a fill 96 pixels
        /// wide.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //根据进度框的长度与实际都百分比调整当前显示长度
            SolidBrush Brush = null;
            //重载进度长度
            Rectangle ContentRectangle = new Rectangle(0, 0, this.Width, this.Height);
            //进度高度调整
            ContentRectangle.Height -= 4;
            //只所以-4，是从视觉而控制进度条显示位置
            ContentRectangle.Width = (int)(ContentRectangle.Width * ((double)this.Value / (double)this.Maximum)) - 4;
            //进度颜色RGB
            Brush = new SolidBrush(Color.FromArgb(30, 119, 203));
            //绘制进度条
            e.Graphics.FillRectangle(Brush, 2, 2, ContentRectangle.Width, ContentRectangle.Height);
        }


        #endregion

    }
}
