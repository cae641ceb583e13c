/*
 * Prints label templates through the system print driver, one page per template list. Print queues
 * every list and starts the shared PrintDocument. Its PrintPage handler, DoPrint, peeks at the
 * head of the queue, draws barcodes as bitmaps and text as strings, removes that entry and asks
 * for another page while entries remain. The queue and document are shared by both methods, and
 * Print calls are serialized by a lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using FendaTec.Models;
using FendaTec.LabelPrinter;
using FendaTec.Utils;

namespace FendaTec.Device
{
    public class DriveLabelPrinter : DrivePrinterDevice,ILabelPrinterDevice
    {
        private Queue<List<TemplatePropertyEntity>> _PrintQueue;

        private object obj = new object();

        public DriveLabelPrinter()
            : base()
        {
            // Attached once here, so every Print call drives DoPrint once for each queued page.
            this._PrintDocument.PrintPage += new PrintPageEventHandler(DoPrint);
            this._PrintQueue = new Queue<List<TemplatePropertyEntity>>();
            obj = new object();
        }

        private void DoPrint(object sender, PrintPageEventArgs e)
        {
            try
            {
                PrintTransform utils = new PrintTransform();
                utils._Graphics = e.Graphics;
                PrinterBitmapUtils bitmapUtils = new PrinterBitmapUtils();

                // Peek leaves the entry queued while drawing. It is removed afterwards on both the
                // normal path and the error path.
                List<TemplatePropertyEntity> templates = this._PrintQueue.Peek();
                
                if (templates != null)
                {
                    templates.ForEach((i) =>
                    {
                        if (i.isBarCode == 1 && !string.IsNullOrEmpty(i.text))
                        {
                            // The first comma part of barcodesize sets both the bar size and the
                            // caption font. For example, "2,2" gives 2 and a font of 5+5*2 = 15
                            // pt.
                            int sizeNum = int.Parse((i.barcodesize.Split(',')[0]));
                            Bitmap bitmap = bitmapUtils.GetBarBitmap(i.text, sizeNum, (int)float.Parse(i.height), new Font("宋体", 5 + 5 * sizeNum, FontStyle.Bold));
                            // The bitmap takes the printer's resolution so that its drawn size
                            // follows the printer's dots per inch.
                            bitmap.SetResolution(this._PrintDocument.DefaultPageSettings.PrinterResolution.X, this._PrintDocument.DefaultPageSettings.PrinterResolution.Y);
                            
                            // Multiplying by 3.937 turns millimetres into hundredths of an inch. A
                            // directionX of 10 therefore lands at about 39.4.
                            utils.DrawImage(bitmap, new PointF(float.Parse(i.directionX)*3.937f, float.Parse(i.directionY)*3.937f), float.Parse(i.angle));
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(i.text))
                            {
                                Font font = null;
                                // Only the first part of the font code counts. "2", "3" and "4"
                                // give 18, 27 and 36 pt, and any other code gives 9 pt.
                                if ("2".Equals(i.font.Split(',')[0]))
                                {
                                    font = new Font("宋体", 18, FontStyle.Bold);
                                }
                                else if ("3".Equals(i.font.Split(',')[0]))
                                {
                                    font = new Font("宋体", 27, FontStyle.Bold);
                                }
                                else if ("4".Equals(i.font.Split(',')[0]))
                                {
                                    font = new Font("宋体", 36, FontStyle.Bold);
                                }
                                else
                                {
                                    font = new Font("宋体", 9, FontStyle.Bold);
                                }
                                SolidBrush sb = new SolidBrush(Color.Black);

                                utils.DrawString(i.text, font, sb, new PointF(float.Parse(i.directionX) * 3.937f, float.Parse(i.directionY) * 3.937f), new StringFormat(), float.Parse(i.angle));
                            }
                        }
                    });
                }
                this._PrintQueue.Dequeue();

                if (this._PrintQueue.Count > 0)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    e.HasMorePages = false;
                }
            }
            catch
            {
                // A failing template is still removed, so it is not drawn again. HasMorePages is
                // not set on this path.
                this._PrintQueue.Dequeue();
            }


        }

        public void Print(object contexts)
        {
            lock (obj)
            {
                // Any other argument type is ignored. Each inner list becomes one page.
                if (contexts is List<List<TemplatePropertyEntity>>)
                {
                    (contexts as List<List<TemplatePropertyEntity>>).ForEach((i) =>
                    {
                        List<TemplatePropertyEntity> template = i;
                        this._PrintQueue.Enqueue(template);
                    });
                    if (this._PrintQueue.Count > 0)
                    {
                        // Runs under the lock, so another caller's pages cannot join the queue
                        // while this job is draining it.
                        this._PrintDocument.Print();
                    }
                }
            }
        }
    }
}
