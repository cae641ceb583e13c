/*
 * Per-line shape of a ticket entry: content text, integer height and width levels, and
 * string-valued flags for QR code, logo, image, bold, layout, line wrapping and zoom.
 */
namespace Device.PrintDll.Models
{
    internal class TicketModelEntity
    {
        public string content { get; set; }
        public int heightLevel { get; set; }
        public int widthLevel { get; set; }
        public string isQRCode { get; set; }
        public string needAutoNewLine { get; set; }
        public string isLogo { get; set; }
        public string layout { get; set; }
        public string bold { get; set; }
        public string isImg { get; set; }
        /// <summary>
        /// Starts as "0" unless a value is assigned.
        /// </summary>
        public string isZoom { get; set; } = "0";
    }

    internal class Canvas
    {
        private int height { get; set; }
        private int width { get; set; }
    }
}
