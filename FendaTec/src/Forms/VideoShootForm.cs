using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FendaTec.Forms
{
    /// <summary>
    /// Hosts a camera player that fills the form. On load it opens the first video input device,
    /// and CutVideoFrame grabs a still from it.
    /// </summary>
    public class VideoShootForm : Form
    {
        AForge.Controls.PictureBox pb = new AForge.Controls.PictureBox();
        AForge.Controls.VideoSourcePlayer vispShoot = new AForge.Controls.VideoSourcePlayer();
        /// <summary>
        /// 摄像头列表
        /// </summary>
        private FilterInfoCollection videoDevices;
        /// <summary>
        /// 视频捕获设备
        /// </summary>
        private VideoCaptureDevice videoDevice;
        /// <summary>
        /// 视频捕获设备能力
        /// </summary>
        private VideoCapabilities[] videoCapabilities;
        /// <summary>
        /// 截屏快照能力
        /// </summary>
        private VideoCapabilities[] snapshotCapabilities;

        private System.ComponentModel.IContainer components = null;

        public VideoShootForm()
        {
            InitializeComponent();
        }

        private void VideoShootForm_Load(object sender, EventArgs e)
        {
            //自动全屏按照全屏效果来
            vispShoot.Dock = DockStyle.Fill;
            // The player is added at load time, not in InitializeComponent, so the designer layout
            // never contains it.
            this.Controls.Add(vispShoot);

            try
            {
                //声明设备集合
                videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                //判断能否获取到这些设备
                if (videoDevices.Count != 0)
                {
                    // Only the first device found is used, even when several cameras are attached.
                    videoDevice = new VideoCaptureDevice(videoDevices[0].MonikerString);
                }
                //隐藏视频控件
                vispShoot.Hide();
                // The first capability the device reports sets the resolution, whatever its size.
                videoDevice.VideoResolution = videoDevice.VideoCapabilities[0]; //选择摄像头分辨率 
                vispShoot.VideoSource = videoDevice;
                videoDevice.Start();
            }
            catch (Exception ee)
            {
            }
        }

        public Bitmap CutVideoFrame()
        {
            // Reads from the player, so it only has frames once the device started in the Load
            // handler is running.
            return vispShoot.GetCurrentVideoFrame();
        }

        private void VideoShootForm_Shown(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "VideoShootForm";
            this.Text = "VideoShootForm";
            this.Load += new System.EventHandler(this.VideoShootForm_Load);
            this.Shown += new System.EventHandler(this.VideoShootForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
