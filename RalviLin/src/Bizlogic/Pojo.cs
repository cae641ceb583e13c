using System;
using System.IO;
using System.Reflection;
using log4net;

namespace RalviLin.Bizlogic
{
    /// <summary>
    /// Writes the updater carried in this assembly into a folder.
    /// </summary>
    class Pojo
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Writes SilentUpdate.exe (embedded at build time) into path; returns its full path, or
        /// an empty string on failure.
        /// </summary>
        internal static string ReleaseEXE(string path)
        {
            string exePath = Path.Combine(path, "SilentUpdate.exe");
            try
            {
                using (Stream exe = Assembly.GetExecutingAssembly().GetManifestResourceStream("SilentUpdate.exe"))
                using (FileStream fs = new FileStream(exePath, FileMode.Create))
                {
                    exe.CopyTo(fs);
                }
                return exePath;
            }
            catch (Exception ex)
            {
                logger.Error("ReleaseEXE " + ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The incremental updater this would write is not in the code base (InUpdate
        /// holds only its ZipHelper), so nothing is released and the caller starts nothing.
        /// </summary>
        internal static string ReleaseInEXE(string path)
        {
            return string.Empty;
        }
    }
}
