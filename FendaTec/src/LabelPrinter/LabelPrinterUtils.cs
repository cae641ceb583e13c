/*
 * Drives label printers by turning JSON label templates into plain-text printer commands and
 * writing them over USB. Output goes either through the UsbOperation object held in NewUsb or to a
 * device handle given to UsbPrinterHelper.Write2USB. Each template becomes its own command block:
 * SIZE, a gap or black-line setting, direction, reference, tear, CLS, one TEXT or BARCODE line per
 * element, PRINT with a copy count, and SOUND, with each line followed by a newline byte. The BQ
 * methods repeat every element across side-by-side labels, and the BJQ methods print a single
 * label. The Drive methods pass the raw string to DrivePrinterBQ or DrivePrinterBJQ instead.
 */
using libUsbContorl;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using FendaTec.Models;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.LabelPrinter
{
    class LabelPrinterUtils
    {
        /// <summary>
        /// Connect_Printer links a port on this object, and SendData_Printer writes through the
        /// same object.
        /// </summary>
        private UsbOperation NewUsb = new UsbOperation();

        private int enterPrinterIndex = 1;
        private int mPrinterIndex = 0; //指定打印机编号
        private int usbPrintIndex = 0; //指定USB打印机编号
        private Dictionary<string, IntPtr> deviceIndexMap = new Dictionary<string, IntPtr>();

        #region Log4Net
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region 启动端口
        private const int MAIN_QUERY_PRINTER_STATUS = 0xfe;
        private const int REQUEST_PRINT_LABEL = 0xfd;
        private const int REQUEST_PRINT_RECEIPT = 0xfc;
        #endregion

        readonly static object obj = new object();

        /// <summary>
        /// Writes the whole array in one call. It is used by the BQPrintTemplet and BJQPrintTemplet
        /// overloads that take no handle.
        /// </summary>
        private void SendData_Printer(byte[] str)
        {
            NewUsb.SendData2USB(str, str.Length);
        }

        /// <summary>
        /// 链接USB设备
        /// </summary>
        /// <returns></returns>
        public bool Connect_Printer()
        {
            // Tries the found port indexes in order until one links. isConnected is overwritten on each pass, so
            // the result is that of the last index tried. A failed index triggers a rescan before
            // the next one.
            bool isConnected = false;
            List<string> usblist = FindUSBPrinter();

            // FindUSBPrinter returns null, not an empty list, when it finds no port.
            if (usblist == null)
            {
                logger.Info("Connect_Printer : find usblist is null");
                return false;
            }

            foreach (string i in usblist)
            {
                // Port indexes travel as strings and are parsed back to integers here.
                isConnected = NewUsb.LinkUSB(Convert.ToInt32(i));
                if (isConnected)
                {
                    break;
                }

                if (!isConnected)
                {
                    logger.Info("Connect_Printer : reFindUSB >> port index => i=" + i);
                    // The rescan does not rebuild usblist, so the remaining indexes come from the
                    // first scan.
                    reFindUSB();
                }
            }

            return isConnected;
        }

        /// <summary>
        /// 查询所有的USB设备
        /// </summary>
        /// <returns></returns>
        public List<string> FindUSBPrinter()
        {
            List<string> usblist = null;
            // Refreshes NewUsb.USBPortCount. Each port is then reported by its position; for
            // example, three ports give "0", "1" and "2".
            NewUsb.FindUSBPrinter();

            if (NewUsb.USBPortCount != 0)
            {
                usblist = new List<string>();

                for (int i = 0; i < NewUsb.USBPortCount; i++)
                {
                    usblist.Add(i.ToString());
                }
            }

            return usblist;
        }

        /// <summary>
        /// 重新查找USB设备
        /// </summary>
        private void reFindUSB()
        {
            // Rescans without returning a list, so callers keep whatever list they already hold.
            NewUsb.FindUSBPrinter();
        }

        #region 打印标签
        /// <summary>
        ///标签打印
        /// </summary>
        /// <param name="json"></param>
        /// <param name="height"></param>
        public void BQPrintTemplet(string json, string width, string height, string labelinterval, string labelrow, string number)
        {
            try
            {
                // All numeric arguments arrive as strings and are parsed here. A non-numeric
                // value, bad JSON or a failed write ends the whole job in the catch, which logs
                // the error. Commands already written stay at the printer.
                int labelWidth = int.Parse(width);
                int labelInterval = int.Parse(labelinterval);
                int labelRow = int.Parse(labelrow);

                // The total media width spans every label across: width plus (labelrow - 1) times
                // (interval + width). For example, width 40, interval 2 and 3 labels give 40 + 2 ×
                // 42 = 124 mm.
                int int_zongkuandu = (labelWidth + ((labelRow - 1) * (labelInterval + labelWidth)));
                string totalWidth = int_zongkuandu.ToString();

                // Each inner list is one label layout and becomes a separate command block with
                // its own CLS and PRINT.
                List<List<TemplatePropertyEntity>> listTemplet = JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                foreach (List<TemplatePropertyEntity> item in listTemplet)
                {
                    // This newline byte is written after every command line.
                    byte[] pos = { 0x0A };
                    string GAP_S = "GAP 2 mm,0 mm";
                    List<string> sentBackList = new List<string>();

                    // SIZE uses the computed total width, while height is passed through as text
                    // without parsing.
                    sentBackList.Add("SIZE " + totalWidth + " mm," + height + " mm");
                    sentBackList.Add(GAP_S);
                    sentBackList.Add("DIRECTION 0");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in item)
                    {
                        // Only elements flagged isBarCode == 1 with non-empty text become
                        // barcodes. A flagged element with empty text falls through to an empty
                        // TEXT line.
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            // Only the part of the text before the first comma is printed as the
                            // barcode.
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            for (var i = 0; i < labelRow; i++)
                            {
                                // Each label across shifts X by (interval + width), and the
                                // millimetre values are multiplied by 8 into dots. For example, X
                                // 5 on the second label with width 40 and interval 2 gives (5 +
                                // 42) × 8 = 376. The barcode height is used as given.
                                sentBackList.Add("BARCODE " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                            }
                        }
                        else
                        {
                            for (var i = 0; i < labelRow; i++)
                            {
                                // The text is placed between quotes exactly as given, with the
                                // fixed font name TSS24.BF2. The angle and font values are copied
                                // in as text.
                                sentBackList.Add("TEXT " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                            }
                        }
                    }
                    // The copy count is passed through as text, without parsing.
                    sentBackList.Add(" PRINT " + number);
                    sentBackList.Add("SOUND 2,100");
                    // Lines are sent one at a time, each followed by the newline byte.
                    // Encoding.Default decides how non-ASCII text is turned into bytes.
                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            SendData_Printer(_Ls_Bytes);
                            SendData_Printer(pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets no sign that printing failed.
                logger.Error("BQPrintTemplet : print failed", ex);
            }
        }

        public void BQPrintTemplet(string json, string width, string height, IntPtr intPtr, string labelinterval, string labelrow, string number)
        {
            try
            {
                // Same layout as the overload above, but written to the given device handle. Here
                // an empty barcodesize also defaults to "2,2".
                int labelWidth = int.Parse(width);
                int labelInterval = int.Parse(labelinterval);
                int labelRow = int.Parse(labelrow);

                int int_zongkuandu = (labelWidth + ((labelRow - 1) * (labelInterval + labelWidth)));
                string totalWidth = int_zongkuandu.ToString();

                // A failure in a later template stops the loop after earlier templates have
                // already been fully written.
                List<List<TemplatePropertyEntity>> listTemplet = JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                foreach (List<TemplatePropertyEntity> item in listTemplet)
                {
                    byte[] pos = { 0x0A };
                    string GAP_S = "GAP 2 mm,0 mm";
                    List<string> sentBackList = new List<string>();

                    sentBackList.Add("SIZE " + totalWidth + " mm," + height + " mm");
                    sentBackList.Add(GAP_S);
                    sentBackList.Add("DIRECTION 0");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in item)
                    {
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            for (var i = 0; i < labelRow; i++)
                            {
                                sentBackList.Add("BARCODE " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                            }
                        }
                        else
                        {
                            for (var i = 0; i < labelRow; i++)
                            {
                                sentBackList.Add("TEXT " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                            }
                        }
                    }
                    sentBackList.Add(" PRINT " + number);
                    sentBackList.Add("SOUND 2,100");
                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            // This class neither opens nor closes the handle; it only writes to
                            // it.
                            UsbPrinterHelper.Write2USB(intPtr, _Ls_Bytes);
                            UsbPrinterHelper.Write2USB(intPtr, pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("BQPrintTemplet : print failed", ex);
            }
        }

        /// <summary>
        /// Works like the handle-based BQPrintTemplet, but the JSON is a list of TemplateEntity,
        /// each carrying its layout in labelTemplate and its own print count.
        /// </summary>
        public void BQPrintTempletDocument(string json, string width, string height, IntPtr intPtr, string labelinterval, string labelrow, string number)
        {
            try
            {
                int labelWidth = int.Parse(width);
                int labelInterval = int.Parse(labelinterval);
                int labelRow = int.Parse(labelrow);

                int int_zongkuandu = (labelWidth + ((labelRow - 1) * (labelInterval + labelWidth)));
                string totalWidth = int_zongkuandu.ToString();

                List<TemplateEntity> listTemplet = JsonConvert.DeserializeObject<List<TemplateEntity>>(json);
                foreach (TemplateEntity template in listTemplet)
                {
                    // Serializing labelTemplate back to JSON and reading it again as a typed list
                    // converts whatever shape it was deserialized into, at the cost of one extra
                    // JSON round trip per template.
                    List<TemplatePropertyEntity> labelList = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));

                    byte[] pos = { 0x0A };
                    string GAP_S = "GAP 2 mm,0 mm";
                    List<string> sentBackList = new List<string>();

                    sentBackList.Add("SIZE " + totalWidth + " mm," + height + " mm");
                    sentBackList.Add(GAP_S);
                    sentBackList.Add("DIRECTION 0");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in labelList)
                    {
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            for (var i = 0; i < labelRow; i++)
                            {
                                sentBackList.Add("BARCODE " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                            }
                        }
                        else
                        {
                            for (var i = 0; i < labelRow; i++)
                            {
                                sentBackList.Add("TEXT " + ((int.Parse(p.directionX) + i * (labelInterval + labelWidth)) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                            }
                        }
                    }

                    // The copies for this template are printTicketNums × number; for example, 2
                    // and 3 give PRINT 6. If either value fails to parse, the job ends in the
                    // catch.
                    string totalNumber = (int.Parse(template.printTicketNums) * int.Parse(number)).ToString() ?? "";
                    sentBackList.Add("PRINT " + totalNumber);
                    sentBackList.Add("SOUND 2,100");
                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            UsbPrinterHelper.Write2USB(intPtr, _Ls_Bytes);
                            UsbPrinterHelper.Write2USB(intPtr, pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("BQPrintTempletDocument : print failed", ex);
            }
        }

        /// <summary>
        ///标签打印
        /// </summary>
        /// <param name="json"></param>
        /// <param name="height"></param>
        public void BJQPrintTemplet(string json, string width, string height, string number)
        {
            try
            {

                // Unlike the BQ methods, there is no repetition across labels. SIZE uses the width
                // as given, BLINE 32 mm replaces GAP, DIRECTION is 1, and coordinates are only
                // multiplied by 8.
                List<List<TemplatePropertyEntity>> listTemplet = JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                foreach (List<TemplatePropertyEntity> item in listTemplet)
                {
                    byte[] pos = { 0x0A };
                    List<string> sentBackList = new List<string>();
                    sentBackList.Add("SIZE " + width + " mm," + height + " mm");

                    sentBackList.Add("BLINE 32 mm,0 mm");

                    sentBackList.Add("DIRECTION 1");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in item)
                    {
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            // For example, X 5 and Y 10 become 40 and 80, while height and
                            // barcodesize are used as given.
                            sentBackList.Add("BARCODE " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                        }
                        else
                        {
                            sentBackList.Add("TEXT " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                        }
                    }
                    // The copy count is passed through unparsed.
                    sentBackList.Add("PRINT " + number);
                    sentBackList.Add("SOUND 2,100");
                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            SendData_Printer(_Ls_Bytes);
                            SendData_Printer(pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other print methods, the error is logged and not passed on.
                logger.Error("BJQPrintTemplet : print failed", ex);
            }
        }

        /// <summary>
        /// Produces the same commands as the handle-less BJQPrintTemplet, written to the given
        /// handle instead of through NewUsb.
        /// </summary>
        public void BJQPrintTemplet(string json, string width, string height, IntPtr intPtr, string number)
        {
            try
            {
                List<List<TemplatePropertyEntity>> listTemplet = JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                foreach (List<TemplatePropertyEntity> item in listTemplet)
                {
                    byte[] pos = { 0x0A };
                    List<string> sentBackList = new List<string>();

                    sentBackList.Add("SIZE " + width + " mm," + height + " mm");

                    sentBackList.Add("BLINE 32 mm,0 mm");

                    sentBackList.Add("DIRECTION 1");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in item)
                    {
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            sentBackList.Add("BARCODE " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                        }
                        else
                        {
                            sentBackList.Add("TEXT " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                        }
                    }
                    sentBackList.Add("PRINT " + number);
                    sentBackList.Add("SOUND 2,100");
                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            UsbPrinterHelper.Write2USB(intPtr, _Ls_Bytes);
                            UsbPrinterHelper.Write2USB(intPtr, pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("BJQPrintTemplet : print failed", ex);
            }
        }

        /// <summary>
        /// Each template's copies are printTicketNums times number, as in BQPrintTempletDocument,
        /// but with the BJQ single-label layout.
        /// </summary>
        public void BJQPrintTempletDocument(string json, string width, string height, IntPtr intPtr, string number)
        {
            try
            {
                List<TemplateEntity> listTemplet = JsonConvert.DeserializeObject<List<TemplateEntity>>(json);
                foreach (TemplateEntity template in listTemplet)
                {
                    // This JSON round trip turns labelTemplate into a typed list of elements.
                    List<TemplatePropertyEntity> labelList = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));

                    byte[] pos = { 0x0A };
                    List<string> sentBackList = new List<string>();

                    sentBackList.Add("SIZE " + width + " mm," + height + " mm");

                    sentBackList.Add("BLINE 32 mm,0 mm");

                    sentBackList.Add("DIRECTION 1");
                    sentBackList.Add("REFERENCE 0,0");
                    sentBackList.Add("SET TEAR ON");
                    sentBackList.Add("CLS");
                    foreach (TemplatePropertyEntity p in labelList)
                    {
                        if (p.isBarCode == 1 && !string.IsNullOrEmpty(p.text))
                        {
                            string[] bar = p.text.Split(',');
                            if (string.IsNullOrEmpty(p.barcodesize))
                            {
                                p.barcodesize = "2,2";
                            }
                            sentBackList.Add("BARCODE " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"128\"," + (int.Parse(p.height)).ToString() + ",1," + p.angle + "," + p.barcodesize + ",\"" + bar[0] + "\"");
                        }
                        else
                        {
                            sentBackList.Add("TEXT " + (int.Parse(p.directionX) * 8).ToString() + "," + (int.Parse(p.directionY) * 8).ToString() + ",\"" + "TSS24.BF2" + "\"," + p.angle + "," + p.font + ",\"" + p.text + "\"");
                        }
                    }

                    // Non-numeric printTicketNums or number ends the job in the catch below.
                    string totalNumber = (int.Parse(template.printTicketNums) * int.Parse(number)).ToString() ?? "";
                    sentBackList.Add("PRINT " + totalNumber);
                    sentBackList.Add("SOUND 2,100");

                    foreach (string str in sentBackList)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            byte[] _Ls_Bytes = System.Text.Encoding.Default.GetBytes(str);
                            UsbPrinterHelper.Write2USB(intPtr, _Ls_Bytes);
                            UsbPrinterHelper.Write2USB(intPtr, pos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("BJQPrintTempletDocument : print failed", ex);
            }
        }

        /// <summary>
        /// Passes the string, width, interval, label count and copies to
        /// DrivePrinterBQ.PrintString; height is accepted but not forwarded.
        /// </summary>
        public void BQPrintTempletDrive(string s, string width, string height, DrivePrinterBQ driveBQPrinter, string labelinterval, string labelrow, string number)
        {
            driveBQPrinter.PrintString(s, width, labelinterval, labelrow, number);
        }

        /// <summary>
        /// Same forwarding as BQPrintTempletDrive, but to PrintStringDocument; height is again not
        /// passed on.
        /// </summary>
        public void BQPrintTempletDocumentDrive(string s, string width, string height, DrivePrinterBQ driveBQPrinter, string labelinterval, string labelrow, string number)
        {
            driveBQPrinter.PrintStringDocument(s, width, labelinterval, labelrow, number);
        }

        /// <summary>
        /// Only the string and copy count reach DrivePrinterBJQ; width and height are not
        /// forwarded.
        /// </summary>
        public void BJQPrintTempletDrive(string s, string width, string height, DrivePrinterBJQ driveBJQPrinter, string number)
        {
            driveBJQPrinter.PrintString(s, number);
        }

        /// <summary>
        /// Only the string and copy count reach DrivePrinterBJQ.PrintStringDocument.
        /// </summary>
        public void BJQPrintTempletDocumentDrive(string s, string width, string height, DrivePrinterBJQ driveBJQPrinter, string number)
        {
            driveBJQPrinter.PrintStringDocument(s, number);
        }
        #endregion
    }
}
