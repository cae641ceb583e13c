// Stand-in for the AForge.NET video libraries (AForge.Video, AForge.Video.DirectShow, AForge.Controls), which are not
// served: only the members the POS calls (Forms/VideoShootForm.cs). There is no DirectShow here: the video input
// devices are the machine's video4linux devices (/dev/video*, the path as moniker), and no frames are
// captured, so a device reports no capabilities and the player has no current frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace AForge.Video
{
    public interface IVideoSource
    {
        void Start();
    }
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
        }

        public string MonikerString { get; }
    }

    public class FilterInfoCollection
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
            if (category != FilterCategory.VideoInputDevice || !Directory.Exists("/dev"))
                return;
            foreach (var device in Directory.GetFiles("/dev", "video*").OrderBy(d => d))
                filters.Add(new FilterInfo(device));
        }

        public int Count => filters.Count;

        public FilterInfo this[int index] => filters[index];
    }

    public class VideoCapabilities
    {
    }

    public class VideoCaptureDevice : AForge.Video.IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public VideoCapabilities[] VideoCapabilities { get; } = new VideoCapabilities[0];

        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
        }
    }
}

namespace AForge.Controls
{
    public class PictureBox : System.Windows.Forms.PictureBox
    {
    }

    public class VideoSourcePlayer : System.Windows.Forms.Control
    {
        public AForge.Video.IVideoSource VideoSource { get; set; }

        public Bitmap GetCurrentVideoFrame()
        {
            return null;
        }
    }
}
