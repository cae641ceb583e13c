/*
 * Tells another window about the update's progress and waits for the processes using it to end.
 * SendExit, SendUpdating and SendEndUpdate each wrap one fixed ANSI string in a COPYDATASTRUCT and
 * pass it with WM_COPYDATA to the window handle held in UpdateInfo.Instance.updateInfo.hWnd.
 * SendMessage blocks until that window has handled the message. WaitExit sends nothing; it waits
 * for processes found by name, main process first. Every method logs any exception and returns
 * false instead of throwing.
 */
using System;
using CloudPosUpdate.Models;
using log4net;
using System.Diagnostics;

namespace CloudPosUpdate.Bizlogic
{
    public class Communication : MsgHandler
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 发送退出信号
        /// </summary>
        /// <returns></returns>
        public bool SendExit()
        {
            bool sent = false;
            COPYDATASTRUCT mydata;
            // dwData is always zero, so the receiver can tell the signals apart only by their
            // string.
            mydata.dwData = (IntPtr)Convert.ToInt16(0);
            // cbData is the number of bytes copied to the till: the 13 ANSI characters of
            // "CloseFendaTec" plus the terminating null up to which the receiver's LPStr reads.
            mydata.cbData = 14;
            mydata.lpData = "CloseFendaTec";
            try
            {
                // If the stored handle value cannot be converted, the exception goes to the catch
                // and the method returns false.
                var hWnd = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                // The SendMessage result is ignored, so true means only that no exception was
                // thrown, not that the receiver acted on the signal.
                MsgHandler.SendMessage(hWnd, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref mydata);
                sent = true;
            }
            catch (Exception ex)
            {
                logger.Error("SendExit err", ex);
                sent = false;
            }
            return sent;
        }

        /// <summary>
        /// 发送正在更新信号
        /// </summary>
        /// <returns></returns>
        public bool SendUpdating()
        {
            bool sent = false;
            COPYDATASTRUCT mydata;
            mydata.dwData = (IntPtr)Convert.ToInt16(0);
            mydata.lpData = "Updating";
            // Byte count plus one for the null terminator: "Updating" is 8 bytes in the default
            // ANSI code page, so cbData is 9.
            mydata.cbData = System.Text.Encoding.Default.GetBytes(mydata.lpData).Length + 1;
            try
            {
                var hWnd = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                MsgHandler.SendMessage(hWnd, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref mydata);
                sent = true;
            }
            catch (Exception ex)
            {
                logger.Error("SendUpdating err", ex);
                sent = false;
            }
            return sent;
        }

        /// <summary>
        /// 发送更新结束信号
        /// </summary>
        /// <returns></returns>
        public bool SendEndUpdate()
        {
            bool sent = false;
            COPYDATASTRUCT mydata;
            mydata.dwData = (IntPtr)Convert.ToInt16(0);
            mydata.lpData = "EndUpdate";
            // "EndUpdate" is 9 bytes, plus the terminator gives 10.
            mydata.cbData = System.Text.Encoding.Default.GetBytes(mydata.lpData).Length + 1;
            try
            {
                var hWnd = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                MsgHandler.SendMessage(hWnd, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref mydata);
                sent = true;
            }
            catch (Exception ex)
            {
                logger.Error("SendEndUpdate err", ex);
                sent = false;
            }
            return sent;
        }
        /// <summary>
        /// 等待ZlPos退出
        /// </summary>
        /// <returns></returns>
        public bool WaitExit()
        {
            bool waitCompleted = false;
            try
            {
                string processName = "FendaTec";
                Process[] processes = Process.GetProcessesByName(processName);
                foreach (Process process in processes)
                {
                    // WaitForExit returns false if the process is still running after 60 seconds,
                    // and it is then killed. The processes are handled one after another, so three
                    // stuck ones take up to three minutes.
                    if (!process.WaitForExit(60 * 1000))
                    {
                        process.Kill();
                    }
                }
                // Browser subprocesses are checked after the main process has ended or been
                // killed, so many of them may already be gone.
                string webProcessName = "CefSharp.BrowserSubprocess";
                Process[] webProcesses = Process.GetProcessesByName(webProcessName);
                foreach (Process webProcess in webProcesses)
                {
                    if (!webProcess.WaitForExit(60 * 1000))
                    {
                        webProcess.Kill();
                    }
                }
                // This is reached even when processes had to be killed; an exception from Kill
                // stops the remaining loop and returns false.
                waitCompleted = true;
            }
            catch (Exception ex)
            {
                logger.Error("WaitExit err", ex);
                waitCompleted = false;
            }
            return waitCompleted;
        }


    }
}
