/*
 * Talks to the running main program during an update. Three senders deliver a fixed command text
 * to its window through a WM_COPYDATA message, and WaitExit blocks until the main program and its
 * browser subprocesses are gone. The target window comes from the hWnd string in the shared
 * UpdateInfo singleton, so ReadInfoXml must have filled it before any send. Each method catches
 * and logs its exception and reports the outcome as a Boolean.
 */
using log4net;
using SilentUpdate.Models;
using System;
using System.Diagnostics;
using System.Reflection;

namespace SilentUpdate.Bizlogic
{
    public class Communication
    {
        private const int WM_COPYDATA = 0x004A;

        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends the exit.
        /// </summary>
        public static Boolean SendExit()
        {
            // cbData counts the command's bytes in the system default encoding plus one for the
            // terminating zero, so the 13-character ASCII command below gives 14.
            Boolean isSend = false;
            MsgHandler.COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)Convert.ToInt16(0);
            cds.lpData = "CloseFendaTec";
            cds.cbData = System.Text.Encoding.Default.GetBytes(cds.lpData).Length + 1;
            try
            {

                // hWnd is decimal text, so "65794" becomes handle 65794. An empty value makes
                // Convert.ToInt32 throw FormatException, which lands in the catch and yields
                // false.
                IntPtr intPtr = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                // SendMessage blocks until the receiving window has handled the message. Its
                // return value is ignored, so true only means no exception was thrown.
                MsgHandler.SendMessage(intPtr, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref cds);
                isSend = true;
            }catch(Exception e){
                isSend = false;
                logger.Error("进程关闭失败",e);
            }
            return isSend;
        }

        public static Boolean SendUpdating(){
            Boolean isSend = false;
            MsgHandler.COPYDATASTRUCT cds;
            // Same layout as SendExit with dwData 0 in all three senders, so the receiver tells
            // the commands apart by lpData alone.
            cds.dwData = (IntPtr)Convert.ToInt16(0);
            cds.lpData = "Updating";
            cds.cbData = System.Text.Encoding.Default.GetBytes(cds.lpData).Length + 1;
            try
            {

                IntPtr intPtr = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                MsgHandler.SendMessage(intPtr, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref cds);
                isSend = true;
            }
            catch (Exception e)
            {
                isSend = false;
                logger.Error("正在更新指令发送失败", e);
            }
            return isSend;
        }

        public static Boolean SendEndUpdate(){
            Boolean isSend = false;
            MsgHandler.COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)Convert.ToInt16(0);
            cds.lpData = "EndUpdate";
            cds.cbData = System.Text.Encoding.Default.GetBytes(cds.lpData).Length + 1;
            try
            {

                IntPtr intPtr = new IntPtr(Convert.ToInt32(UpdateInfo.Instance.updateInfo.hWnd));
                MsgHandler.SendMessage(intPtr, WM_COPYDATA, (IntPtr)Convert.ToInt16(0), ref cds);
                isSend = true;
            }
            catch (Exception e)
            {
                isSend = false;
                logger.Error("结束更新指令发送失败", e);
            }
            return isSend;
        }

        /// <summary>
        /// Waits for exit.
        /// </summary>
        public static Boolean WaitExit()
        {
            // Waits for each instance of the main program first, then each browser subprocess.
            // Every process gets up to 60 000 ms before Kill, so two lingering instances of one
            // name can take two minutes.
            Boolean isExit = false;
            try
            {
                String processName = "FendaTec";
                Process[] processArray = Process.GetProcessesByName(processName);
                foreach (Process processTemp in processArray)
                {
                    // WaitForExit returns false on timeout, and only then is the process killed.
                    if (!processTemp.WaitForExit(60 * 1000))
                    {
                        processTemp.Kill();
                    }
                }

                String processName1 = "CefSharp.BrowserSubprocess";
                Process[] processArray1 = Process.GetProcessesByName(processName1);
                foreach (Process processTemp in processArray1)
                {
                    if (!processTemp.WaitForExit(60 * 1000))
                    {
                        processTemp.Kill();
                    }
                }

                // Reached only if every wait and kill succeeded; an exception stops the loops, so
                // later processes are neither waited on nor killed.
                isExit = true;
            }catch(Exception e){
                isExit = false;
                logger.Error("等待主程序退出超时",e);
            }
            return isExit;
        }

    }
}
