/*
 * Reads printer state through System.Printing. GetPrinterStatusCodeInt reduces the default queue's
 * flags to one code from 0 to 8. GetPrinterStatusMessage turns that code into Chinese text, so
 * both methods share one numbering. GetPrintJobInfo gathers the names of the jobs in each queue
 * that the print server returns.
 */
using System.Collections.Generic;
using System.Printing;

namespace FendaTec.Services.Hardware
{
    public class PrinterHelper
    {
        public static int GetPrinterStatusCodeInt()
        {
            // 0 is returned when none of the checked flags is set.
            int intStatusCodeValue = 0;
            LocalPrintServer ps = new LocalPrintServer();
            // Only the default queue is checked; other installed printers are not looked at.
            PrintQueue pq = ps.DefaultPrintQueue;
            // Flags are tested in a fixed order and the first match returns, so a queue that is
            // both offline and out of paper reports 2, not 5; reordering these blocks changes
            // which state wins.
            if (pq.IsNotAvailable == true)
            {
                intStatusCodeValue = 1;
                return intStatusCodeValue;
            }
            if (pq.IsOutOfPaper == true)
            {
                intStatusCodeValue = 2;
                return intStatusCodeValue;
            }
            if (pq.IsBusy == true)
            {
                intStatusCodeValue = 3;
                return intStatusCodeValue;
            }
            if (pq.IsInError == true)
            {
                intStatusCodeValue = 4;
                return intStatusCodeValue;
            }
            if (pq.IsOffline == true)
            {
                intStatusCodeValue = 5;
                return intStatusCodeValue;
            }
            if (pq.IsOutOfMemory == true)
            {
                intStatusCodeValue = 6;
                return intStatusCodeValue;
            }
            if (pq.HasPaperProblem == true)
            {
                intStatusCodeValue = 7;
                return intStatusCodeValue;
            }
            if (pq.IsPaused == true)
            {
                intStatusCodeValue = 8;
                return intStatusCodeValue;
            }
            return intStatusCodeValue;
        }

        /// <summary>
        /// Codes 0 to 8 mirror GetPrinterStatusCodeInt; any other value, such as -1 or 9, falls to
        /// the unknown-status text.
        /// </summary>
        public static string GetPrinterStatusMessage(int intStatusCodeValue)
        {
            string strStatusMessage = string.Empty;
            switch (intStatusCodeValue)
            {
                case 0:
                    strStatusMessage = "正常";
                    break;
                case 1:
                    strStatusMessage = "打印机不可用";
                    break;
                case 2:
                    strStatusMessage = "打印机缺纸";
                    break;
                case 3:
                    strStatusMessage = "打印机正忙";
                    break;
                case 4:
                    strStatusMessage = "打印机正在处于错误状态";
                    break;
                case 5:
                    strStatusMessage = "打印机处于脱机状态";
                    break;
                case 6:
                    strStatusMessage = "打印机内存溢出";
                    break;
                case 7:
                    strStatusMessage = "遇到了未指定的纸张错误";
                    break;
                case 8:
                    strStatusMessage = "打印机打印队列暂停了";
                    break;
                default:
                    strStatusMessage = "未知状态（Unknown Status）";
                    break;
            }
            return strStatusMessage;
        }

        public static List<string> GetPrintJobInfo()
        {
            List<string> jobsInfo = new List<string>();
            PrintServer printServer = new PrintServer();
            foreach (PrintQueue pq in printServer.GetPrintQueues())
            {
                // Refresh updates the queue's cached properties before its jobs are read.
                pq.Refresh();
                foreach (PrintSystemJobInfo job in pq.GetPrintJobInfoCollection())
                {
                    // Only job names are kept, so jobs sharing a name appear as duplicate entries;
                    // with no jobs the list comes back empty.
                    jobsInfo.Add(job.Name);
                }
            }
            return jobsInfo;
        }
    }
}
