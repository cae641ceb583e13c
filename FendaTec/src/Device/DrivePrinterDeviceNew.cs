/*
 * Prints queued pages through a Windows printer driver. Each list of DriveDrawEntity items in
 * _PrintQueue is one page, and DoPrint draws it when the PrintDocument raises PrintPage. The
 * constructor wires DoPrint to the document, so a caller enqueues every page's list first and then
 * starts printing. DoPrint takes one list per page and asks for another page while lists remain.
 * Printer and paper selection work as in DrivePrinterDevice: SetDevice or SetPrinterName picks the
 * printer, SetPaperName and the getters act on its paper sizes, and results reach an optional
 * listener as a bool or a ResponseEntity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Enums;
using FendaTec.LabelPrinter;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class DrivePrinterDeviceNew : PrinterDevice, IDrivePrinter
    {
        /// <summary>
        /// Shared across calls; it holds the chosen printer and paper and raises PrintPage once per
        /// page.
        /// </summary>
        public PrintDocument _PrintDocument { get; set; }
        /// <summary>
        /// First-in, first-out list of pages. DoPrint removes one entry per page, so the queue must
        /// be filled before printing starts, and it empties as the job runs.
        /// </summary>
        public Queue<List<DriveDrawEntity>> _PrintQueue;

        public DrivePrinterDeviceNew()
        {
            _PrintDocument = new PrintDocument();
            // Subscribed once here, so every print job on this document draws from _PrintQueue.
            _PrintDocument.PrintPage += DoPrint;
            _PrintQueue = new Queue<List<DriveDrawEntity>>();

        }

        /// <summary>
        /// 绘制打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoPrint(Object sender, PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                // An empty queue makes Dequeue throw. The catch below logs the exception and goes
                // on with the pages still queued.
                List<DriveDrawEntity> driveDrawEntities = _PrintQueue.Dequeue();
                // A null list draws nothing and leaves HasMorePages at its default false, which
                // ends the job even if lists remain queued.
                if (driveDrawEntities != null)
                {
                    // A fresh PrintTransform per page is bound to this page's Graphics. Entities
                    // are drawn through it in list order, so later items paint over earlier ones.
                    var iPrintTransform = new PrintTransform();
                    iPrintTransform._Graphics = g;
                    driveDrawEntities.ForEach(i =>
                    {
                        // Types other than Text and Bitmap are skipped. Content is cast with as,
                        // so a mismatched type passes null on.
                        switch ((DriveModelTypeEnums)i.type)
                        {
                            case DriveModelTypeEnums.Text:
                                // Text is laid out inside a rectangle whose corner is (xpos, ypos)
                                // and whose size is the entity's width and height, using its font,
                                // brush, format and angle.
                                iPrintTransform.DrawString(i.content as string, i.font, i.brush, new RectangleF(new PointF(i.xpos, i.ypos), new SizeF(i.width, i.height)), i.stringFormat, i.angle);
                                break;
                            case DriveModelTypeEnums.Bitmap:
                                // Only a point and an angle are passed for bitmaps; the entity's
                                // width and height are not used here.
                                iPrintTransform.DrawImage(i.content as Bitmap, new PointF(i.xpos, i.ypos), i.angle);
                                break;
                            default:
                                break;
                        }
                    });
                    // Worked case: with three lists queued, pages one and two leave 2 and then 1
                    // behind and set true. Page three leaves 0 and sets false, so the job ends
                    // after three pages.
                    if (_PrintQueue.Count > 0)
                        e.HasMorePages = true;
                    else
                        e.HasMorePages = false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("DrivePrinterDevice DoPrint err", ex);
                // After a failure the job still goes on while lists remain, so one bad page does
                // not drop the rest; an empty queue here ends the job.
                e.HasMorePages = _PrintQueue.Count > 0;
            }
        }


        /// <summary>
        /// Converts pixels to hundredths of an inch using the vertical printer dpi; for example,
        /// 600 px at 300 dpi gives 200.
        /// </summary>
        internal float GetBitmapHeight(Bitmap bitmap)
        {
            float dpi = _PrintDocument.DefaultPageSettings.PrinterResolution.Y;
            return (bitmap.Height / dpi * 100);
        }
        /// <summary>
        /// Horizontal counterpart; 576 px at 203 dpi gives about 283.7.
        /// </summary>
        internal float GetBitmapWidth(Bitmap bitmap)
        {
            float dpi = _PrintDocument.DefaultPageSettings.PrinterResolution.X;
            return (bitmap.Width / dpi * 100);

        }
        public override void SetDevice(DeviceInstance deviceInstance, Action<object> listener)
        {
            try
            {

                this.deviceInstance = deviceInstance;
                // The port field of the device is used as the printer name.
                _PrintDocument.PrinterSettings.PrinterName = deviceInstance.port;
                // Only these three pagewidth values switch to a custom paper that keeps the
                // driver's width and sets the height to 8192 hundredths of an inch; other values
                // keep the current paper.
                if ("80".Equals(deviceInstance.pagewidth) || "76".Equals(deviceInstance.pagewidth) || "58".Equals(deviceInstance.pagewidth))//自定义纸张
                {
                    int width = _PrintDocument.DefaultPageSettings.PaperSize.Width;
                    _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", width, 8192);

                }
                // Reports a plain bool to the listener, unlike the ResponseEntity the other
                // setters send.
                if (listener != null)
                    listener(true);
            }
            catch (Exception e)
            {
                logger.Error("DrivePrinterDevice SetDevice err", e);
                if (listener != null)
                    listener(false);
            }
        }

        /// <summary>
        /// 设置打印机
        /// </summary>
        public void SetPrinterName(string name, Action<object> listener)
        {
          
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                // Failures from this assignment are turned into a Failed response carrying the
                // exception message.
                _PrintDocument.PrinterSettings.PrinterName = name;
                responseEntity.code = ResponseCode.SUCCESS;
                if (listener != null)
                    listener(responseEntity);
            }
            catch (Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = e.Message;
                if (listener != null)
                    listener(responseEntity);
            }
           
        }

        /// <summary>
        /// 设置纸张大小
        /// </summary>
        /// <param name="name"></param>
        public void SetPaperName(string name, Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                List<PaperSize> paperSizes = _PrintDocument.PrinterSettings.PaperSizes.Cast<PaperSize>().ToList();
                // If no name matches exactly (case-sensitive), this is reported as a failure.
                PaperSize paperSize = paperSizes.FirstOrDefault(i => i.PaperName == name);
                if (paperSize == null)
                    throw new ArgumentException("Paper not found: " + name);
                // Later pages use the size object taken from the printer's own list.
                _PrintDocument.DefaultPageSettings.PaperSize = paperSize;
                responseEntity.code = ResponseCode.SUCCESS;
                if (listener != null)
                    listener(responseEntity);
            }
            catch (Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = e.Message;
                if (listener != null)
                    listener(responseEntity);
            }
        }
        /// <summary>
        /// 自动获取纸张
        /// </summary>
        public void GetPaperNames(Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                List<PaperSize> paperSizes = _PrintDocument.PrinterSettings.PaperSizes.Cast<PaperSize>().ToList();
                List<string> sizes = new List<string> ();
                // Paper names come back in driver order with duplicates kept; an empty list still
                // reports SUCCESS.
                sizes = paperSizes.Select(i => i.PaperName).ToList();
                responseEntity.code = ResponseCode.SUCCESS;
                responseEntity.data = sizes;
                if (listener != null)
                    listener(responseEntity);
            }
            catch(Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = e.Message;
                if (listener != null)
                    listener(responseEntity);
            }
        }

        /// <summary>
        /// 获取当前纸张大小
        /// </summary>
        public void GetPaperSize(Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                // Returns the current default PaperSize object, with its dimensions in hundredths
                // of an inch.
                responseEntity.data = _PrintDocument.DefaultPageSettings.PaperSize;
                responseEntity.code = ResponseCode.SUCCESS;
                if (listener != null)
                    listener(responseEntity);
            }
            catch(Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = e.Message;
                if (listener != null)
                    listener(responseEntity);
            }
        }

        /// <summary>
        /// No-op; the queue and the document are left as they are.
        /// </summary>
        public override void CloseConnect()
        {

        }

        public override bool OpenConnect()
        {
            // Always throws; connection state cannot be checked through this class.
            throw new Exception("驱动无法判断连接状况");
        }

    }
}
