using System;
using System.Threading;
using System.Windows.Forms;

namespace InUpdate
{
    /// <summary>
    /// 闪屏:在单独的STA线程上运行闪屏窗体,Status 显示到窗体上,Close 关闭
    /// </summary>
    public static class Splasher
    {
        private static Form splashForm;
        private static string status = "";

        public static void Show(Type splashFormType)
        {
            if (splashForm != null)
            {
                return;
            }
            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                splashForm = (Form)Activator.CreateInstance(splashFormType);
                splashForm.Shown += (s, e) => shown.Set();
                Application.Run(splashForm);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne(5000);
        }

        public static string Status
        {
            get { return status; }
            set
            {
                status = value;
                var form = splashForm as InFrm;
                if (form != null && form.IsHandleCreated)
                {
                    form.Invoke(new Action(() => form.SetStatusInfo(value)));
                }
            }
        }

        public static void Close()
        {
            var form = splashForm;
            splashForm = null;
            if (form != null && form.IsHandleCreated)
            {
                form.Invoke(new Action(form.Close));
            }
        }
    }
}
