/*
 * Progress bar that paints itself and follows the download. The constructor hooks the static max
 * and progress events of DownloadUitls, and OnPaint fills a blue bar in proportion to Value over
 * Maximum.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SilentUpdate.Bizlogic
{
    class MyProgressBar : ProgressBar
    {
        public MyProgressBar()
        {
            // UserPaint hands all drawing to OnPaint, and double buffering avoids flicker while
            // Value changes often.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DownloadUitls.ProgressMaxEvent += new SilentUpdate.ProgressMaxEventHandler(SetMax);
            DownloadUitls.ProgressEvent += new SilentUpdate.ProgressEventHandler(SetValue);
        }

        private void SetMax(long Max){
            this.Maximum = (int)Max;
        }

        /// <summary>
        /// Value must stay within Minimum and Maximum or the setter throws, so the max event has to
        /// arrive before any value beyond the current Maximum. The long is cast to int.
        /// </summary>
        private void SetValue(long value){
            this.Value = (int)value;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            SolidBrush brush = null;
            Rectangle area = new Rectangle(0, 0, this.Width, this.Height);
            area.Height = area.Height - 4;
            // For example, Width 200, Height 20, Value 50 and Maximum 100 give 200 × 0.5 − 4 = 96
            // wide and 16 high, drawn at (2,2) to leave a 2-pixel margin.
            area.Width = (int)(area.Width * ((double)Value / Maximum)) - 4;
            brush = new SolidBrush(Color.FromArgb(30, 119, 203));
            e.Graphics.FillRectangle(brush, 2, 2, area.Width, area.Height);
        }
    }
}
