using System;
using System.Windows.Forms;
using SilentUpdate.Forms;

namespace SilentUpdate
{
    static class Program
    {
        /// <summary>
        /// Started with no arguments (RalviLin Upgrade.StartUpgrade); the window reads everything from
        /// updateInfo.xml under the install folder.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new progressFrm());
        }
    }
}
