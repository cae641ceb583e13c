/*
 * Prints pages that arrive already laid out as lists of draw entities: each list goes into the
 * inherited print queue, then the inherited print document starts. A lock keeps concurrent Print
 * calls from interleaving their queue entries. PrintTest builds one text entity as wide as the
 * printable area and sends it through Print.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using FendaTec.Models;
using System.Drawing;

namespace FendaTec.Device
{
    public class DriveTicketPrinterNew : DrivePrinterDeviceNew, ITicketPrinterDevice
    {
        private object obj = new object();
        public DriveTicketPrinterNew()
        {

        }

        public void Print(object contexts)
        {
            lock (obj)
            {
                // Input other than a list of entity lists is ignored.
                var pages = contexts as List<List<DriveDrawEntity>>;
                if (pages != null)
                {
                    pages.ForEach(i => { this._PrintQueue.Enqueue(i); });
                    _PrintDocument.Print();
                }
            }
        }

        public void PrintTest()
        {
            // One text entity at the top-left corner, 20 units tall and as wide as the printable
            // area, in black 9-point regular type.
            var entity = new DriveDrawEntity()
            {
                content = "驱动打印机连接成功",
                angle = 0,
                brush = new SolidBrush(Color.Black),
                font = new Font("宋体", 9, FontStyle.Regular),
                xpos = 0,
                ypos = 0,
                width = this._PrintDocument.DefaultPageSettings.PrintableArea.Width,
                height = 20,
                type = 0,
                stringFormat = new StringFormat()
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Near
                }
            };
            var row = new List<DriveDrawEntity>() { entity };
            var page = new List<List<DriveDrawEntity>>() { row };
            this.Print(page);
        }

        public void Opencash()
        {
        }
    }
}
