using CloudPosUpdate.Bizlogic;
using CloudPosUpdate.Forms;
using CloudPosUpdate.Models;
using CloudPosUpdate.Utils;
using System;
using System.IO;
using System.Windows.Forms;

namespace CloudPosUpdate
{
    static class Program
    {
        /// <summary>
        /// Started with no arguments by SelleVan (CheckUpdateBegin.CheckUpdate), from
        /// &lt;POS&gt;\temp\upgrade where it also wrote updateInfo.xml. invoking "1" (the POS window's
        /// handle in hWnd) shows the interactive window; "0" (the start-up check) the loading window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The log goes to ../../LogFiles, the POS's log folder seen from temp\upgrade.
            Environment.CurrentDirectory = Application.StartupPath;
            new AnalysisXml().AnalysisXmlUpdate(Path.Combine(Application.StartupPath, "updateInfo.xml"));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if ("1".Equals(UpdateInfo.Instance.updateInfo.invoking))
            {
                Application.Run(new InteractionFrm());
            }
            else
            {
                LoadFrm loadFrm = new LoadFrm();
                new UpdatePrivoder().StartUpdateLoad();
                Application.Run(loadFrm);
            }
        }
    }
}
