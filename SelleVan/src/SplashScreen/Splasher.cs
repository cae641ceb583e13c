using SelleVan.Interface;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SelleVan.SplashScreen
{
    /// <summary>
    /// 启动界面:由调用方提供的 DLL 中的窗体类(dynamicFormNameSpace,如 "*.frmMain"),在单独的STA线程上显示;
    /// 两者都为空时不显示
    /// </summary>
    public class Splasher : ISplasher
    {
        private readonly string dynamicFormDllPath;
        private readonly string dynamicFormNameSpace;
        private Form splashForm;

        public Splasher(string dynamicFormDllPath, string dynamicFormNameSpace)
        {
            this.dynamicFormDllPath = dynamicFormDllPath;
            this.dynamicFormNameSpace = dynamicFormNameSpace;
        }

        public void Show()
        {
            if (string.IsNullOrEmpty(dynamicFormDllPath) || string.IsNullOrEmpty(dynamicFormNameSpace))
            {
                return;
            }
            Type formType = Assembly.LoadFrom(Path.Combine(AppContext.Instance.RootPath, dynamicFormDllPath)).GetType(dynamicFormNameSpace, true);
            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                splashForm = (Form)Activator.CreateInstance(formType);
                splashForm.Shown += (s, e) => shown.Set();
                Application.Run(splashForm);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne(5000);
        }

        public void Close()
        {
            Form form = splashForm;
            splashForm = null;
            if (form != null && form.IsHandleCreated)
            {
                form.Invoke(new Action(form.Close));
            }
        }
    }
}
