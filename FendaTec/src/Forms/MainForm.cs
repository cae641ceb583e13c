using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Natives;
using FendaTec.Services.HttpListener;

namespace FendaTec.Forms
{
    /// <summary>
    /// 主窗口:主屏页面,以及副屏页面
    /// </summary>
    public class MainForm : Form
    {
        private readonly Form secondScreen;

        public MainForm()
        {
            Text = AppContext.Instance.AppName;
            WindowState = FormWindowState.Maximized;
            AppContext.Instance.MainForm = this;

            var browser = new ChromiumWebBrowser(PagePath("")) { Name = "main", Dock = DockStyle.Fill };
            Controls.Add(browser);
            CefCoreServices.Engine.MainBrowser = browser;
            var nativeMethod = new NativeMethod2();
            browser.JavascriptObjectRepository.Register("nativeMethod2", nativeMethod, true);
            browser.JavascriptObjectRepository.Register("dynamicNative", new DynamicNative(), true);

            if (AppContext.Instance.HasSecondScreen)
            {
                var screen = Screen.AllScreens.FirstOrDefault(s => !s.Primary);
                secondScreen = new Form
                {
                    FormBorderStyle = FormBorderStyle.None,
                    StartPosition = FormStartPosition.Manual,
                    Bounds = screen?.Bounds ?? new System.Drawing.Rectangle(0, 0, AppContext.Instance.SecondScreenWidth, AppContext.Instance.SecondScreenHeight),
                    ShowInTaskbar = false
                };
                var second = new ChromiumWebBrowser(PagePath("screen")) { Name = "second", Dock = DockStyle.Fill };
                secondScreen.Controls.Add(second);
                CefCoreServices.Engine.SecondScreenBrowser = second;
                second.JavascriptObjectRepository.Register("secondScreenMethod", new SecondScreenMethod(), true);
            }
            nativeMethod.OnInitJavascript();
        }

        /// <summary>
        /// 关闭时停止监听
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            MainPosHttpListenerService.Close();
            WebSocketServerHost.Close();
            base.OnFormClosed(e);
        }

        private static string PagePath(string folder)
        {
            return "file:///" + Path.Combine(Application.StartupPath, "Html", folder, AppContext.Instance.HTML5FileName).Replace('\\', '/');
        }

        /// <summary>
        /// 副屏开关:"1"显示副屏
        /// </summary>
        public void ShowSecondScreen(string subscreen_display)
        {
            if (secondScreen == null)
                return;
            Invoke(new Action(() =>
            {
                if (subscreen_display == "1")
                    secondScreen.Show(this);
                else
                    secondScreen.Hide();
            }));
        }
    }
}
