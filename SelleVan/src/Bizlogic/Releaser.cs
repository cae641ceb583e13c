using SelleVan.Properties;

using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;

namespace SelleVan.Bizlogic
{
    public class Releaser : IReleaser
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        extern static IntPtr FindWindow(string lpClassName, string lpWindowName);

        public string ReleaseEXE(string path)
        {
            string updateEXEPath = Path.Combine(path, "CloudPosUpdate.exe");

            try
            {
                Byte[] updateExeContent = Resources.CloudPosUpdate;

                // Each running instance of the updater gets up to 60000 ms (60 seconds) to exit
                // and is killed otherwise. On Windows a running executable's file cannot be
                // deleted or overwritten.
                Process[] cloudPosUpdatePro = Process.GetProcessesByName("CloudPosUpdate");
                for (int i = 0; i < cloudPosUpdatePro.Length; i ++)
                {                    
                    bool exited = cloudPosUpdatePro[i].WaitForExit(60000);
                    if (!exited)
                    {
                        cloudPosUpdatePro[i].Kill();
                    }
                }

                if (File.Exists(updateEXEPath))
                {
                    File.Delete(updateEXEPath);
                }

                using (FileStream fs = new FileStream(updateEXEPath, FileMode.Create))
                {
                    fs.Write(updateExeContent, 0, updateExeContent.Length);
                }

                return updateEXEPath;
            }
            catch (Exception)
            {

                // Any failure, whether waiting, killing, deleting or writing, yields an empty path
                // instead of an exception.
                return string.Empty;
            }
        }


        public string ReleaseUpdateFiles(string path, bool isIncremental, string dynamicFormDllPath = "", string dynamicFormNameSpace = "", string findWindowsName = "FendaTec")
        {
            string temppath = Path.Combine(path, "temp", "upgrade");
            if (!Directory.Exists(temppath))
            {
                Directory.CreateDirectory(temppath);
            }

            //拷贝界面dll
            string dynamicFormDllName = Path.GetFileName(dynamicFormDllPath);
            // With the default empty dynamicFormDllPath, the file name is "" and File.Exists is
            // false, so nothing is copied and the config records an empty library name.
            if (File.Exists(dynamicFormDllPath))
            {
                File.Copy(dynamicFormDllPath, Path.Combine(temppath, dynamicFormDllName), true);
            }

            // Incremental updates pass invoking "0". Full updates pass "1" together with the
            // handle from AppContext.Instance. A non-empty invoking stored in UpdateInfo overrides
            // either value inside CreatConfig.
            if (isIncremental)
            {
                XMLUtils.CreatConfig(dynamicFormDllName, dynamicFormNameSpace, "0", path, temppath);
            }
            else
            {
                XMLUtils.CreatConfig(dynamicFormDllName, dynamicFormNameSpace, "1", path, temppath, AppContext.Instance.Handle);
            }

            // The executable lands beside the updateInfo.xml written just above.
            string updateEXEPath = ReleaseEXE(temppath);

            return updateEXEPath;
        }
    }
}
