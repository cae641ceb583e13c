/*
 * Binds one System.Drawing.Printing PrintDocument to a printer named in a DeviceInstance, and lets
 * callers choose, list and read that printer's paper sizes. SetDevice or SetPrinterName picks the
 * printer. SetPaperName and the getters then work on that printer's PaperSizes and
 * DefaultPageSettings through the same document. Every public method reports through an optional
 * listener instead of returning or throwing: SetDevice passes a bool, and the others pass a
 * ResponseEntity with code, msg and, for the getters, data. No PrintPage handler is attached in
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.LabelPrinter;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class DrivePrinterDevice : PrinterDevice, IDrivePrinter
    {
        /// <summary>
        /// Shared by every method; its PrinterSettings and DefaultPageSettings carry the chosen
        /// printer and paper from one call to the next.
        /// </summary>
        public PrintDocument _PrintDocument { get; set; }
        public DrivePrinterDevice()
        {
            _PrintDocument = new PrintDocument();
        }

        /// <summary>
        /// Converts a pixel height to hundredths of an inch, the unit PrintDocument sizes use, by
        /// dividing by the vertical printer resolution in dots per inch. For example, 800 px at 200
        /// dpi gives 800 / 200 * 100 = 400. The int height is promoted to float, so the division is
        /// not truncated.
        /// </summary>
        internal float GetBitmapHeight(Bitmap bitmap)
        {
            float dpi = _PrintDocument.DefaultPageSettings.PrinterResolution.Y;
            return (bitmap.Height / dpi * 100);
        }
        /// <summary>
        /// Same conversion across the page, using the horizontal resolution; 384 px at 200 dpi
        /// gives 192.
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
                // The device's port field is used as the Windows printer name.
                _PrintDocument.PrinterSettings.PrinterName = deviceInstance.port;
                // For the three listed pagewidth values, the paper keeps the current width and
                // gets a fixed height of 8192 hundredths of an inch, about 82 inches. Any other
                // value leaves the driver's paper size unchanged.
                if ("80".Equals(deviceInstance.pagewidth) || "76".Equals(deviceInstance.pagewidth) || "58".Equals(deviceInstance.pagewidth))//自定义纸张
                {
                    int width = _PrintDocument.DefaultPageSettings.PaperSize.Width;
                    _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", width, 8192);

                }
                // Success and failure reach the listener as true or false, not as the
                // ResponseEntity the other methods send.
                if (listener != null)
                    listener(true);
            }
            catch(Exception e)
            {
                logger.Error("DrivePrinterDevice SetDevice err",e);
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
                // Any exception from this assignment becomes a Failed response carrying its
                // message; nothing is rethrown.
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
                // FirstOrDefault yields null when no paper name matches exactly (the match is
                // case-sensitive), and that case is reported as a failure.
                PaperSize paperSize = paperSizes.FirstOrDefault(i => i.PaperName == name);
                if (paperSize == null)
                    throw new ArgumentException("Paper not found: " + name);
                // The instance taken from the printer's own list becomes the default for later
                // pages.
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
                // Names come back in the order the driver lists them, duplicates kept; an empty
                // list still reports SUCCESS.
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
                // Data holds the current default PaperSize object, whose width and height are in
                // hundredths of an inch.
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
        /// Nothing to release; the PrintDocument stays usable after this call.
        /// </summary>
        public override void CloseConnect()
        {

        }

        public override bool OpenConnect()
        {
            // Always throws, so callers cannot use this to test whether the printer is reachable.
            throw new Exception("驱动无法判断连接状况");
        }

    }
}
