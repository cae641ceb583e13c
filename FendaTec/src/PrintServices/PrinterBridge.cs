/*
 * Turns print jobs into calls on four abstract output methods, which concrete printer classes
 * implement for their transport. One path reads a JSON list of entries and sends, for each entry,
 * hex command strings for alignment, font and character size, followed by text, a QR code or a
 * logo. It then feeds a set number of blank lines, optionally sends the device's cut command, and
 * resets the printer. A second path asks a resolver from a child container to build the whole job
 * as bytes, and writes those bytes as many times as the device's copy count.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces.PrintModuleI;
using FendaTec.Models;
using FendaTec.Printers;

namespace FendaTec.PrintServices
{
    public abstract class PrinterBridge : TicketPrinter
    {
        /// <summary>
        /// Hex command strings passed to PrintHexStringTxt; Init is sent after every entry and once
        /// more at the end of a job, so each entry sets its alignment and size again from scratch.
        /// </summary>
        public const String Init = "1B40";
        public const String WordFont = "1B4D30";
        public const String LEFT_ALIGN = "1B6130";
        public const String MIDDLE_ALIGN = "1B6131";
        public const String RIGHT_ALIGN = "1B6132";
        public const String SIZE_NORMAL = "1D2100";
        public const String SIZE_DOUBLE = "1D2111";
        public const String SIZE_DOUBLE_WEITH = "1D2110";
        public const String SIZE_DOUBLE_HIGH = "1D2101";

        /// <summary>
        /// 打印十六进制指令
        /// </summary>
        /// <param name="v"></param>
        public abstract void PrintHexStringTxt(String v);
        /// <summary>
        /// 打印文本
        /// </summary>
        /// <param name="v"></param>
        public abstract void PrintStringTxt(String v);

        /// <summary>
        /// 打印文本(带参数的)
        /// </summary>
        /// <param name="v"></param>
        public abstract Boolean PrintStringTxt(byte[] v);

        /// <summary>
        /// 打印二维码
        /// </summary>
        /// <param name="v"></param>
        public abstract void PrintQRCode(String v);

        public abstract void PrintLogo(String v);

        /// <summary>
        /// This overload has no implementation here and always returns false without printing.
        /// </summary>
        public override bool PrintTxt(object txt, bool printtitle = false)
        {
            return false;
        }

        /// <summary>
        /// Reads deviceInstance from the base class, so it must be set before this is called; a
        /// null or empty content string returns before anything is printed, including the paper
        /// feed and cut.
        /// </summary>
        public override void PrintTxt(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // Expects a JSON array of PrintEntity objects; a null or empty array skips the entries
            // but still feeds paper, cuts and resets.
            List<PrintEntity> list = JsonConvert.DeserializeObject<List<PrintEntity>>(content);
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Layout "1" centers and "2" right-aligns. Every other value prints
                    // left-aligned.
                    if ("1".Equals(list[i].layout))
                    {//0左对齐，1，中间对齐，2右对齐
                        PrintHexStringTxt(MIDDLE_ALIGN);
                    }
                    else if ("2".Equals(list[i].layout))
                    {
                        PrintHexStringTxt(RIGHT_ALIGN);
                    }
                    else
                    {
                        PrintHexStringTxt(LEFT_ALIGN);
                    }
                    if (!string.IsNullOrEmpty(list[i].isLogo) && list[i].isLogo == "1")//如果是图片
                    {
                        PrintLogo( list[i].content);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(list[i].isQRCode) || list[i].isQRCode == "0")//如果不是二维码
                        {
                            //76的纸张需要调用方法打印
                            if (!"76".Equals(deviceInstance.pagewidth))
                            {
                                PrintHexStringTxt(WordFont);//字体
                            }
                            // Height level 2 with width level 2 picks SIZE_DOUBLE, height 2 alone
                            // picks SIZE_DOUBLE_HIGH, width 2 alone picks SIZE_DOUBLE_WEITH, and
                            // any other pair, such as 1 and 1, picks SIZE_NORMAL.
                            if (list[i].heightLevel == 2)
                            {
                                if (list[i].widthLevel == 2)
                                {
                                    PrintHexStringTxt(SIZE_DOUBLE);
                                }
                                else
                                {
                                    PrintHexStringTxt(SIZE_DOUBLE_HIGH);
                                }
                            }
                            else
                            {
                                if (list[i].widthLevel == 2)
                                {
                                    PrintHexStringTxt(SIZE_DOUBLE_WEITH);
                                }
                                else
                                {
                                    PrintHexStringTxt(SIZE_NORMAL);
                                }
                            }
                            logger.Info("port print:" + list[i].content + "\n");
                            PrintStringTxt(list[i].content + "\n");
                        }
                        else
                        {
                            // QR content goes to PrintQRCode without the font or size commands
                            // used for text.
                            PrintQRCode(list[i].content);
                        }
                    }
                    PrintHexStringTxt(Init);
                }
            }
            // linefeednumber is parsed on every pass; "3" gives three newlines, and a non-numeric
            // or null value throws out of the method after the entries have already been sent.
            for (int i = 0; i < int.Parse(deviceInstance.linefeednumber); i++)
            {
                PrintStringTxt("\n");//走纸
            }
            if ("1".Equals(deviceInstance.iscut))
            {
                // The device's order string is sent as a hex command when iscut is "1", and
                // skipped for any other value.
                PrintHexStringTxt(deviceInstance.order);
            }
            PrintHexStringTxt(Init);//初始化指令
        }

        /// <summary>
        /// The deviceInstance parameter hides the inherited property, so this overload uses the
        /// record passed in and not the one stored on the printer.
        /// </summary>
        public override bool PrintTxt(string txt, DeviceInstance deviceInstance,ContainerFac root = null)
        {
            bool printed = false;
            try
            {
                using (ContainerFac container = root.CreateChild().Register<IPrintContext, ResolverPrintModel>())
                {
                    // Registering ResolverPrintModel in a child of root means the resolver is
                    // disposed with the child container when the using block ends.
                    byte[] destBytes = container.GetService<IPrintContext>().ResolverContext(txt, deviceInstance);
                    if (destBytes.Length > 0)
                    {
                        // printnumber is parsed on every pass; "2" writes the same bytes twice.
                        for (int i = 0; i < int.Parse(deviceInstance.printnumber); i++)
                        {
                            // printed keeps only the last write's result; with two copies where
                            // the first succeeds and the second fails, the method returns false.
                            printed = PrintStringTxt(destBytes);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception inside the try is swallowed, and the method then returns whatever
            // printed held before the exception, false if no write had completed.
            return printed;
        }
    }
}
