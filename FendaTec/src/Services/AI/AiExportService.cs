/*
 * Handles the "exportAiFile" service call. It shows a folder picker on a dedicated STA thread,
 * then exports the AI learning file into the chosen folder through AiDetectService. The calling
 * thread blocks on an AutoResetEvent until the dialog thread has finished, then returns the result
 * that thread produced. Cancelling, choosing a missing folder, or any exception each yields a
 * failed result with a message.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using System.Windows.Forms;
using FendaTec.Utils;
using System;
using System.IO;
using FendaTec.Services.AI;
using System.Threading;
namespace FendaTec.Services.AI
{
    /// <summary>
    /// ai学习文件导出
    /// </summary>
    [ServiceMapper(Mapper = "exportAiFile")]
    public class AiExportService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            // result is shared with the dialog thread through the closure. It is replaced by the
            // export result on success and edited in place otherwise.
            var result = new ServiceResult();
            result.IsSuccess = false;
            using (var resetEvent = new AutoResetEvent(false))
            {
                // FolderBrowserDialog needs a single-threaded apartment. The calling thread may
                // not be one, so the dialog runs on its own thread.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        using (var folderBrowserDialog = new FolderBrowserDialog())
                        {
                            DialogResult dialogResult = folderBrowserDialog.ShowDialog();
                            if (dialogResult == DialogResult.OK)
                            {
                                string folderPath = folderBrowserDialog.SelectedPath;
                                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                                {
                                    result = new AiDetectService().AiExport(folderPath);
                                }
                                else
                                {
                                    result.IsSuccess = false;
                                    result.ErrorMessge = "未选择导出路径或路径不存在";
                                    
                                }
                            }
                            else
                            {
                                result.ErrorMessge = "未选择导出路径";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("exportAiFile err", ex, "");
                        result.ErrorMessge = "未知原因";
                    }
                    // Set runs after the try/catch, so the waiting caller is released on both the
                    // normal and the exception path.
                    resetEvent.Set();
                });
                // 关键：设置STA
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                // There is no timeout. The caller waits for as long as the user keeps the dialog
                // open, and reads result only after the event fires.
                resetEvent.WaitOne();
            }
            return result;
        }
    }
}
