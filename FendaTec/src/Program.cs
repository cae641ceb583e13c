global using AppContext = FendaTec.Bizlogic.AppContext;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Forms;
using FendaTec.Services;
using FendaTec.Services.HttpListener;
using FendaTec.Services.Network;
using FendaTec.SplashScreen;
using FendaTec.Utils;
using SqlSugar;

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
                .Register<NetworkStatusInfo, NetworkStatusInfo>(Lifetime.Root)
                .Register<IPublicMethod, PublicMethod>(Lifetime.Root)
                .Register<DataMatchingService, DataMatchingService>(Lifetime.Root)
                .Register(Services.Kds.KdsMapping.Configuration);
            EnvironmentCache.Instance.DeviceUniqueCode = RootFac.Root.GetService<IPublicMethod>().GetDeviceId();
            EnvironmentCache.Instance.OSVer = Environment.OSVersion.ToString();
            CheckDatabase();
            MainPosHttpListenerService.Start();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Splash with the page package check, then updater pair A's start-up check. An
            // incremental update is installed at once by CloudPosUpdate, which restarts the POS; a
            // full one asks in its own window and closes the POS through CommunicateUtils.
            SplasherHelper.InitLoading(true);
            var communicate = new SelleVan.Bizlogic.CommunicateUtils
            {
                CloseFendaTec = Application.Exit,
                Updating = () => LogHelper.Info("updating"),
                EndUpdate = () => LogHelper.Info("update ended")
            };
            if (new SelleVan.Bizlogic.CheckUpdateBegin().CheckUpdate("0") && !"1".Equals(SelleVan.Bizlogic.UpdateInfo.Instance.updateInfo.invoking))
                return;
            Application.Run(new MainForm());
        }

        /// <summary>
        /// 建库建表:主库的表和主键修复、配置库的表,以及各库旧表缺少的列
        /// </summary>
        private static void CheckDatabase()
        {
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase"));
            new DBIniter().DBCheck();
            RestoreBackupErrorTable.Restore();
            new ConfigDbCheck().DbCheck();
            var checkColumn = new DbCheckColumn(log4net.LogManager.GetLogger(typeof(Program)));
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.Namespace == "FendaTec.Models" && t.IsClass && !t.IsAbstract && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var columns = type.GetProperties().Where(p => p.CanWrite && !(p.GetCustomAttribute<SugarColumn>()?.IsIgnore ?? false)
                    && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))).Select(p => p.Name).ToArray();
                typeof(DbCheckColumn).GetMethod("CheckColumn").MakeGenericMethod(type).Invoke(checkColumn, new object[] { columns });
                AddMissingColumns(ConfigSugarDao.Instance, type, columns, typeof(ConfigUpgradingSchema).GetMethod("ConfigUpgradingVersionAddColumn"));
                AddMissingColumns(LogSugarDao.Instance, type, columns, typeof(LogUpgradingSchema).GetMethod("LogUpgradingVersionAddColumn"));
            }
        }

        private static void AddMissingColumns(SqlSugarClient db, Type type, string[] columns, MethodInfo upgrade)
        {
            using (db)
            {
                if (!db.DbMaintenance.IsAnyTable(type.Name, false))
                    return;
                var existing = db.DbMaintenance.GetColumnInfosByTableName(type.Name, false).Select(c => c.DbColumnName).ToList();
                var missing = columns.Where(c => !existing.Contains(c)).ToArray();
                if (missing.Length > 0)
                    upgrade.MakeGenericMethod(type).Invoke(null, new object[] { missing });
            }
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
