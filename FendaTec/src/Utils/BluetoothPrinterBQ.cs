/*
 * Drives a Bluetooth label printer by building label-printer command text and sending it over the
 * serial-port Bluetooth service. openConnection probes the device and records its address, and
 * every later send depends on that address. PrintString opens a new client for each send. The
 * template methods parse JSON label layouts, repeat each field across labelrow columns, and
 * multiply positions by 8 before writing TEXT or BARCODE lines. The template methods swallow their
 * errors, so a failed print is not reported to the caller.
 */
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.PrintServices;

namespace FendaTec.Utils
{
    /// <summary>
    /// 蓝牙打印机
    /// </summary>
    class BluetoothPrinterBQ : BQPrinter
    {
        BluetoothDeviceInfo bluetoothDevice;
        BluetoothAddress bluetoothAddress;
        /// <summary>
        /// openConnection's probe uses this client, and each PrintString call replaces it with a
        /// new one.
        /// </summary>
        BluetoothClient Blueclient = new BluetoothClient();

        /// <summary>
        /// 打印机宽度
        /// </summary>
        public string pageWidth { get; set; }
        public BluetoothPrinterBQ(BluetoothDeviceInfo bluetoothDevice)
        {
            this.bluetoothDevice = bluetoothDevice;
        }

        public object MacAddress { get; internal set; }
        public PrinterType CurrentPrintType { get; set; }
        internal void closeConnection()
        {
            Blueclient.Close();
        }
        /// <summary>
        /// Only openConnection sets this flag: true after a successful probe connect, false if the
        /// probe threw. Later sends do not update it, so isConnected reflects only the most recent
        /// probe.
        /// </summary>
        private bool init = false;
        internal bool isConnected()
        {
            return init;
        }

        internal void openConnection()
        {
            try
            {
                // The address is assigned here and nowhere else in this class, so PrintString
                // depends on openConnection having run first.
                bluetoothAddress = bluetoothDevice.DeviceAddress;
                Blueclient.Connect(bluetoothAddress, BluetoothService.SerialPort);
                // The connection is closed immediately after connecting, because the probe only
                // checks that the device is reachable; each send reconnects on its own.
                Blueclient.Close();
                init = true;
            }catch(Exception e)
            {
                init = false;
            }
        }

        /// <summary>
        /// Sends a fixed 60×40 test label with one copy, without reading any device settings.
        /// </summary>
        internal void printTest()
        {
            byte[] CommandArray = new byte[1];
            CommandArray[0] = Convert.ToByte(10);

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SIZE 60 mm,40 mm");
            builder.AppendLine("DIRECTION 0");
            builder.AppendLine("REFERENCE 0,0");
            builder.AppendLine("SET TEAR ON");
            builder.AppendLine("CLS");
            builder.AppendLine("TEXT 140,100,\"TSS24.BF2\",0,2,2,\"标签打印测试\"");
            builder.AppendLine(" PRINT 1");
            builder.AppendLine("SOUND 2,100");
            PrintString(builder.ToString());
        }
        internal void printTest(DeviceInstance deviceinstance)
        {
            int linefeednumber = 0;
            // A non-numeric linefeednumber throws FormatException here, before anything is sent.
            if (!string.IsNullOrEmpty(deviceinstance.linefeednumber))
            {
                linefeednumber = int.Parse(deviceinstance.linefeednumber);
            }
            // A missing or empty printnumber falls back to one copy. Any other value is inserted
            // into the PRINT line exactly as given.
            string printnumber = string.IsNullOrEmpty(deviceinstance.printnumber)?"1": deviceinstance.printnumber;
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SIZE 60 mm,40 mm");
            builder.AppendLine("DIRECTION 0");
            builder.AppendLine("REFERENCE 0,0");
            builder.AppendLine("SET TEAR ON");
            builder.AppendLine("CLS");
            builder.AppendLine("TEXT 140,100,\"TSS24.BF2\",0,2,2,\"标签打印测试\"");
            builder.AppendLine(" PRINT "+printnumber);
            builder.AppendLine("SOUND 2,100");
            PrintString(builder.ToString());
        }

        public override void PrintTxt(string json,string width, string height)
        {
            
        }

        public override void Openbox(DeviceInstance cashbox, Action<object> webCallback)
        {
            
        }

        public override void PrintTxt(string txt, string width, string height, string labelinterval, string labelrow, string number,string rate)
        {
            try
            {
                List<TemplateEntity> cons = JsonConvert.DeserializeObject<List<TemplateEntity>>(txt);
                int intwidth = int.Parse(width);
                int intlabelinterval = int.Parse(labelinterval);
                int intlabelrow = int.Parse(labelrow);
                // The stock width covers labelrow labels plus the gaps between them. For example,
                // width 40, interval 2 and labelrow 3 give 40 + 2 × 42 = 124.
                var widths = (intwidth + (intlabelrow - 1) * (intlabelinterval + intwidth)).ToString() ?? "";
                foreach (TemplateEntity entity in cons)
                {
                    // labelTemplate is serialised back to JSON and parsed again to turn it into a
                    // typed field list.
                    List<TemplatePropertyEntity> labelTemplate = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(entity.labelTemplate));
                    var builder = new StringBuilder();
                    // The builder is created per entity, so each entity is sent separately. Its
                    // label block is repeated printTicketNums times and each block ends with PRINT
                    // number, so printTicketNums 2 with number 3 issues PRINT 3 twice.
                    for (int j = 0; j < int.Parse(entity.printTicketNums); j++)
                    {
                        string per = "GAP 2 mm,0 mm";
                        byte[] CommandArray = new byte[1];
                        CommandArray[0] = Convert.ToByte(10);
                        builder.AppendLine("SIZE " + widths + " mm," + height + " mm");
                        builder.AppendLine(per);
                        builder.AppendLine("DIRECTION 0");
                        builder.AppendLine("REFERENCE 0,0");
                        builder.AppendLine("SET TEAR ON");
                        builder.AppendLine("CLS");
                        foreach (TemplatePropertyEntity labelTemplateEntity in labelTemplate)
                        {
                            // A field is drawn as a barcode only when isBarCode is 1 and its text
                            // is non-empty. Anything else, including a barcode field with empty
                            // text, is written as TEXT.
                            if (labelTemplateEntity.isBarCode == 1 && !string.IsNullOrEmpty(labelTemplateEntity.text))
                            {
                                var multiple = 8;
                                // Only the text before the first comma is encoded in the barcode.
                                // The barcode height is written unscaled, while X and Y are
                                // multiplied by 8.
                                string[] strings = labelTemplateEntity.text.Split(',');
                                for (int i = 0; i < intlabelrow; i++)
                                {
                                    // Each column i is shifted by i × (interval + width) before
                                    // scaling. For example, directionX 5 in column 1, with width
                                    // 40 and interval 2, gives (5 + 42) × 8 = 376.
                                    builder.AppendLine("BARCODE " + ((int.Parse(labelTemplateEntity.directionX) + i * (intlabelinterval + intwidth)) * multiple).ToString() + "," +
                                             (int.Parse(labelTemplateEntity.directionY) * multiple).ToString() + "," + "\"128\"," + int.Parse(labelTemplateEntity.height).ToString() + ",1,"
                                            + labelTemplateEntity.angle + "," + labelTemplateEntity.barcodesize + ",\"" + strings[0] + "\"");
                                }
                            }
                            else
                            {
                                for (int i = 0; i < intlabelrow; i++)
                                {
                                    var multiple = 8;
                                    builder.AppendLine("TEXT " + ((int.Parse(labelTemplateEntity.directionX) + i * (intlabelinterval + intwidth)) * multiple).ToString() +
                                        "," + (int.Parse(labelTemplateEntity.directionY) * multiple).ToString() + ",\"TSS24.BF2\"," + labelTemplateEntity.angle + "," +
                                        labelTemplateEntity.font + ",\"" + labelTemplateEntity.text + "\"");
                                }
                            }
                        }
                        builder.AppendLine(" PRINT " + number);
                        builder.AppendLine("SOUND 2,100");
                    }
                    PrintString(builder.ToString());
                }
            }
            catch (Exception e)
            {
                // Any parse, JSON or send error ends the method silently. Entities that were
                // already sent have still been printed.
                return;
            }
        }

        internal void BQPrintTemplet(string json,string width, string height, string labelinterval, string labelrow, string number,string density)
        {
            try
            { 
                
                int intwidth = int.Parse(width);
                int intlabelinterval = int.Parse(labelinterval);
                int intlabelrow = int.Parse(labelrow);
                // The stock width is calculated as in PrintTxt, but here the JSON is a list of
                // field lists, one list per label.
                var widths = (intwidth+ (intlabelrow-1)*( intlabelinterval+intwidth)).ToString() ?? "";
                List<List<TemplatePropertyEntity>> cons = 
                    JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                // A single builder collects every label, so all labels go out in one PrintString
                // call, and nothing is sent if any parse fails first.
                var builder = new StringBuilder();
                foreach (List<TemplatePropertyEntity> template in cons)
                {
                    string per = "GAP 2 mm,0 mm";
                    byte[] CommandArray = new byte[1];
                    CommandArray[0] = Convert.ToByte(10);
                    builder.AppendLine("SIZE " + widths + " mm,"+ height + " mm");
                    builder.AppendLine(per);
                    builder.AppendLine("DIRECTION 0");
                    builder.AppendLine("REFERENCE 0,0");
                    builder.AppendLine("SET TEAR ON");
                    // Unlike PrintTxt, this version also sets the print density from the caller's
                    // value.
                    builder.AppendLine("DENSITY " + density);
                    builder.AppendLine("CLS");
                    foreach (TemplatePropertyEntity labelTemplateEntity in template)
                    {
                        if(labelTemplateEntity.isBarCode == 1 && !string.IsNullOrEmpty(labelTemplateEntity.text))
                        {
                            var multiple = 8;
                            string[] strings = labelTemplateEntity.text.Split(',');
                            for(int i = 0;i < intlabelrow; i++)
                            {
                                builder.AppendLine("BARCODE " + ((int.Parse(labelTemplateEntity.directionX)+ i* (intlabelinterval + intwidth)) * multiple).ToString() + "," +
                                     (int.Parse(labelTemplateEntity.directionY) * multiple).ToString() + "," + "\"128\"," + int.Parse(labelTemplateEntity.height).ToString() + ",1,"
                                    + labelTemplateEntity.angle + "," + labelTemplateEntity.barcodesize + ",\"" + strings[0] + "\"");
                            }
                        }
                        else
                        {
                            for (int i = 0; i < intlabelrow; i++)
                            {
                                var multiple = 8;
                                builder.AppendLine("TEXT " + ((int.Parse(labelTemplateEntity.directionX)+ i* (intlabelinterval + intwidth)) * multiple).ToString() +
                                    "," + (int.Parse(labelTemplateEntity.directionY) * multiple).ToString()+ ",\"TSS24.BF2\"," + labelTemplateEntity.angle + "," +
                                    labelTemplateEntity.font + ",\"" + labelTemplateEntity.text + "\"");
                            }
                        } 
                    }
                    builder.AppendLine(" PRINT " + number);
                    builder.AppendLine("SOUND 2,100"); 
                }
                PrintString(builder.ToString());
            }
            catch (Exception e)
            {
                // JSON that deserialises to null, or any parse or send error, ends the method here
                // without reporting anything.
                return;
            }

        }
        internal void BQPrintTempletDocument(string json, string width, string height, string labelinterval, string labelrow, string number, string density)
        {
            try
            {

                int intwidth = int.Parse(width);
                int intlabelinterval = int.Parse(labelinterval);
                int intlabelrow = int.Parse(labelrow);
                var widths = (intwidth + (intlabelrow - 1) * (intlabelinterval + intwidth)).ToString() ?? "";
                List<TemplateEntity> cons = JsonConvert.DeserializeObject<List<TemplateEntity>>(json);
                var builder = new StringBuilder();
                foreach (TemplateEntity entity in cons)
                {
                    string per = "GAP 2 mm,0 mm";
                    byte[] CommandArray = new byte[1];
                    CommandArray[0] = Convert.ToByte(10);
                    builder.AppendLine("SIZE " + widths + " mm," + height + " mm");
                    builder.AppendLine(per);
                    builder.AppendLine("DIRECTION 0");
                    builder.AppendLine("REFERENCE 0,0");
                    builder.AppendLine("SET TEAR ON");
                    builder.AppendLine("DENSITY " + density);
                    builder.AppendLine("CLS");
                    // Each entity's fields are converted as in PrintTxt, but every label is
                    // appended to one shared builder instead of being sent separately.
                    List<TemplatePropertyEntity> labelTemplate = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(entity.labelTemplate));
                    foreach (TemplatePropertyEntity labelTemplateEntity in labelTemplate)
                    {
                        if (labelTemplateEntity.isBarCode == 1 && !string.IsNullOrEmpty(labelTemplateEntity.text))
                        {
                            var multiple = 8;
                            string[] strings = labelTemplateEntity.text.Split(',');
                            for (int i = 0; i < intlabelrow; i++)
                            {
                                builder.AppendLine("BARCODE " + ((int.Parse(labelTemplateEntity.directionX) + i * (intlabelinterval + intwidth)) * multiple).ToString() + "," +
                                     (int.Parse(labelTemplateEntity.directionY) * multiple).ToString() + "," + "\"128\"," + int.Parse(labelTemplateEntity.height).ToString() + ",1,"
                                    + labelTemplateEntity.angle + "," + labelTemplateEntity.barcodesize + ",\"" + strings[0] + "\"");
                            }
                        }
                        else
                        {
                            for (int i = 0; i < intlabelrow; i++)
                            {
                                var multiple = 8;
                                builder.AppendLine("TEXT " + ((int.Parse(labelTemplateEntity.directionX) + i * (intlabelinterval + intwidth)) * multiple).ToString() +
                                    "," + (int.Parse(labelTemplateEntity.directionY) * multiple).ToString() + ",\"TSS24.BF2\"," + labelTemplateEntity.angle + "," +
                                    labelTemplateEntity.font + ",\"" + labelTemplateEntity.text + "\"");
                            }
                        }
                    }
                    // The copies per label are printTicketNums times number, so 3 tickets × 2
                    // gives PRINT 6, written in one block instead of repeated blocks.
                    var printnumber = (int.Parse(entity.printTicketNums) * int.Parse(number)).ToString() ?? "";
                    builder.AppendLine(" PRINT " + printnumber);
                    builder.AppendLine("SOUND 2,100");
                }
                PrintString(builder.ToString());
            }
            catch (Exception e)
            {
                return;
            }

        }
        public int PrintString(String mess)
        {
            int result = 0;
            // The previous client is closed and replaced on every call, which drops any connection
            // left open by the last send, because this overload does not close its client after
            // sending.
            Blueclient.Close();
            Blueclient = new BluetoothClient();
            Blueclient.Connect(bluetoothAddress, BluetoothService.SerialPort);
            if (Blueclient.Connected)
            {
                // Code page 0 selects the system default encoding, so all command text, including
                // label text, is sent in that code page's bytes.
                Encoding encoding2 = Encoding.GetEncoding(0);
                int byteCount2 = encoding2.GetByteCount(mess);
                byte[] byteBuffer = new byte[byteCount2];
                byteBuffer = encoding2.GetBytes(mess);
                int length_of_data_sent = Blueclient.Client.Send(byteBuffer);
                // The method returns the byte count only when a single Send transmits every byte.
                // A partial send gives 0, and a client that failed to connect gives -1.
                if (length_of_data_sent == byteCount2)
                {
                    result = length_of_data_sent;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = -1;
            }
            return result;
        }



        /// <summary>
        /// This overload closes its client after sending. It returns 0 whenever the client
        /// connected and -1 otherwise, regardless of how many bytes were sent.
        /// </summary>
        public int PrintString(byte[] arrayOfByte)
        {
            int result = 0;
            Blueclient = new BluetoothClient();
            Blueclient.Connect(bluetoothAddress, BluetoothService.SerialPort);
            if (Blueclient.Connected)
            {
                int length_of_data_sent = Blueclient.Client.Send(arrayOfByte, arrayOfByte.Length, SocketFlags.None);
                Blueclient.Close();
            }
            else
            {
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Expects raw command bytes. A result of 0 from PrintString(byte[]) means the client
        /// connected and is reported as true, while -1 or a null argument gives false. An object
        /// that is not a byte[] throws InvalidCastException.
        /// </summary>
        public override bool PrintTxt(object obj)
        {
            if (obj != null)
            {
                var result = PrintString((byte[])obj);
                if (result != 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

    }
}
