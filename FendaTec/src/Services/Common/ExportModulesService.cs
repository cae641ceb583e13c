/*
 * Writes text supplied by the caller to a file inside a folder the user picks in a WinForms folder
 * dialog. Fun shows the dialog on a dedicated STA thread and blocks until that thread signals an
 * AutoResetEvent. The thread fills the shared ServiceResult that Fun then returns. IsInsideFolder
 * checks the combined destination before anything is written.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Core;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using File = System.IO.File;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 导出打印模板
    /// </summary>
    [Actions.ServiceMapper(Mapper = "ExportModules")]
    public class ExportModulesService
    {

        [Actions.ServiceMethodExecuter(PostAllFrame = true)]
        public ServiceResult Fun(dynamic p)
        {
            // Both values are read null-conditionally, so a null request gives a null file name
            // (later replaced by "default") and null content.
            string fileName = p?.filename;
            string context = p?.context;
            ServiceResult serviceResult = new ServiceResult();
            using (AutoResetEvent autoReset = new AutoResetEvent(false))
            {
                // The dialog runs on a new thread because FolderBrowserDialog needs a
                // single-threaded apartment, which the calling thread may not have.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                        {
                            // When the request has no filename, the file is named "default" inside
                            // the chosen folder.
                            var path = fileName ?? "default";
                            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                            {
                                string selectedPath = folderBrowserDialog.SelectedPath;

                                if (!string.IsNullOrEmpty(selectedPath) && System.IO.Directory.Exists(selectedPath))
                                {
                                    // GetFullPath resolves ".." segments, so the containment check
                                    // compares the real destination rather than the raw text.
                                    string targetPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(selectedPath, path));
                                    if (IsInsideFolder(selectedPath, targetPath))
                                    {
                                        // StreamWriter creates the file or overwrites an existing
                                        // file with the same name.
                                        using (var sw = new System.IO.StreamWriter(targetPath))
                                        {
                                            sw.Write(context);
                                        }
                                        serviceResult.IsSuccess = true;
                                    }
                                    else
                                    {
                                        serviceResult.IsSuccess = false;
                                        serviceResult.ErrorMessge = "导出文件名无效";
                                    }
                                }
                                else
                                {
                                    serviceResult.IsSuccess = false;
                                    serviceResult.ErrorMessge = "未选择导出路径或路径不存在";
                                }

                            }
                            else
                            {
                                serviceResult.IsSuccess = false;
                                serviceResult.ErrorMessge = "未选择导出路径";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.LogHelper.Error("ExportPrintModels err", ex);
                        serviceResult.IsSuccess = false;
                        serviceResult.ErrorMessge = "未知原因";
                    }

                    // Set comes after the try/catch, and the catch takes every exception, so the
                    // waiting caller is released on each outcome.
                    autoReset.Set();
                });
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();

                // WaitOne has no timeout, so the calling thread stays blocked until the user
                // closes the dialog.
                autoReset.WaitOne();
            }
            return serviceResult;
        }

        /// <summary>
        /// Returns true only when fullPath lies strictly beneath folder. The base is trimmed and
        /// given exactly one trailing separator, so "C:\Out" does not match "C:\Outbox\a.txt". The
        /// comparison ignores case, as Windows paths do. Example: with folder "C:\Out", a filename
        /// of "..\a.txt" resolves to "C:\a.txt", which lacks the prefix "C:\Out\" and fails, while
        /// "a.txt" gives "C:\Out\a.txt" and passes.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fullPath)
        {
            string baseDir = System.IO.Path.GetFullPath(folder)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            // The length test rejects a target equal to the folder itself. An empty filename gives
            // "C:\Out", which already fails the prefix test.
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
                && fullPath.Length > baseDir.Length;
        }
    }
}
