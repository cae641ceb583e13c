/*
 * Receives WM_COPYDATA messages from another process and turns three known text commands into
 * calls on the CloseFendaTec, Updating and EndUpdate delegates; the window handle published in
 * AppContext is how the sender can address this window.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SelleVan.Bizlogic
{
    public class CommunicateUtils : ContainerControl
    {
        /// <summary>
        /// 记录日志
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 用户消息
        /// </summary>
        private const int WM_USER = 0x400;

        /// <summary>
        /// WM_COPYDATA
        /// </summary>
        private const int WM_COPYDATA = 0X4A;

        /// <summary>
        /// 关闭ZLPOS程序
        /// </summary>
        public Action CloseFendaTec;

        /// <summary>
        /// 开始升级
        /// </summary>
        public Action Updating;

        /// <summary>
        /// 升级结束
        /// </summary>
        public Action EndUpdate;

        public CommunicateUtils()
        {
            // Reading Handle creates the window handle, so the window can receive messages as soon
            // as the constructor returns.
            AppContext.Instance.Handle = this.Handle.ToString();
        }

        protected override void WndProc(ref Message m)
        {

            if (m.Msg == WM_COPYDATA)
            {
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                Type mytype = cds.GetType();
                // The lParam of WM_COPYDATA points to a COPYDATASTRUCT, which is marshalled here
                // so the sent string can be read from lpData.
                cds = (COPYDATASTRUCT)m.GetLParam(mytype);
                string stringData = cds.lpData; //传递过来的内容
                logger.Info(stringData);
                if (m.LParam != null)
                {
                    if (stringData.Equals("CloseFendaTec"))
                    {
                        // Each delegate must be assigned before its command arrives, or invoking
                        // it throws; any other text is only logged.
                        CloseFendaTec();
                    }
                }
                if (m.LParam != null)
                {
                    if (stringData.Equals("Updating"))
                    {
                        Updating();
                    }
                }
                if (m.LParam != null)
                {
                    if (stringData.Equals("EndUpdate"))
                    {
                        EndUpdate();
                    }
                }
            }

            // Every message, including a handled WM_COPYDATA, still goes on to the base handler.
            base.WndProc(ref m);
        }
    }
}
