global using AppContext = FendaTec.Bizlogic.AppContext;
using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Forms;

namespace FendaTec
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            LoadSettings(AppContext.Instance);
            LoadSettings(RuntimeContext.Instance);
            foreach (var line in (ConfigurationManager.AppSettings["HostList"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = line.Split('=');
                RuntimeContext.Instance.HostList[int.Parse(pair[0])] = pair[1];
            }
            RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.HostList.Values.FirstOrDefault();

            RootFac.Root.Register<IAction, ServiceExecuter>(Lifetime.Root)
                .Register<IPublicMethod, PublicMethod>(Lifetime.Root);
            EnvironmentCache.Instance.DeviceUniqueCode = RootFac.Root.GetService<IPublicMethod>().GetDeviceId();
            EnvironmentCache.Instance.OSVer = Environment.OSVersion.ToString();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// appSettings中与属性同名的键写入属性
        /// </summary>
        private static void LoadSettings(object target)
        {
            foreach (var property in target.GetType().GetProperties().Where(p => p.CanWrite && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))))
            {
                var value = ConfigurationManager.AppSettings[property.Name];
                if (value != null)
                    property.SetValue(target, Convert.ChangeType(value, property.PropertyType));
            }
        }
    }
}
