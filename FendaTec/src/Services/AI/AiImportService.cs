/*
 * Handles the "importAiFile" service call. It shows a file picker on a dedicated STA thread,
 * filtered to the AI learning file name used by the current channel, and imports the chosen file
 * through AiDetectService. The calling thread blocks on an AutoResetEvent until the dialog thread
 * signals, then returns the result that thread built. A cancelled dialog, a missing file, or an
 * exception each produces a failed result with a message.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using System.Windows.Forms;
using FendaTec.Utils;
using System;
using System.IO;
using FendaTec.Services.AI;
using FendaTec.Common;
using FendaTec.Bizlogic;
using System.Threading;
using FendaTec.Models;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// ai学习文件导入
    /// </summary>
    [ServiceMapper(Mapper = "importAiFile")]
    public class AiImportService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func()
        {
            ServiceResult result = new ServiceResult();
            result.IsSuccess = false;
            ServiceResult exportAiFileRs = new ServiceResult { IsSuccess = true };

            using (var resetEvent = new AutoResetEvent(false))
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        using (var openFileDialog = new OpenFileDialog())
                        {
                            // The default file name is replaced for the Yuanmang channel. The
                            // choice follows AppContext.Instance.AIType as it stands when the
                            // dialog opens.
                            string AiFile = "plu.map_dict_4.0";
                            if (AppContext.Instance.AIType.ToInt() == (int)AiChannelCode.Yuanmang)
                            {
                                AiFile = "data-copy";
                            }
                            // The pattern part of the filter is a literal file name, so the dialog
                            // lists only files with exactly that name.
                            openFileDialog.Filter = "所有文件 | " + AiFile;
                            openFileDialog.FilterIndex = 2;
                            // RestoreDirectory puts the process's current directory back after the
                            // dialog closes, so browsing does not change relative paths elsewhere.
                            openFileDialog.RestoreDirectory = true;

                            // 显示对话框并获取结果
                            DialogResult dialogResult = openFileDialog.ShowDialog();
                            if (dialogResult == DialogResult.OK)
                            {
                                string filePath = openFileDialog.FileName;
                                // The file's existence is checked again before importing, because
                                // the dialog result alone does not prove the path is still there.
                                if (File.Exists(filePath))
                                {
                                    // On success, AiDetectService replaces the message with a
                                    // notice that a restart is needed.
                                    result = new AiDetectService().AiImport(filePath);
                                }
                                else
                                {
                                    result.IsSuccess = false;
                                    result.ErrorMessge = "未找到AI学习文件";
                                }
                            }
                            else
                            {
                                result.ErrorMessge = "未选择AI文件";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("exportAiFile err", ex, "");
                        result.ErrorMessge = "未知原因";
                    }
                    // The event is signalled after the try/catch, so the caller is released
                    // whether the import succeeded, failed or threw.
                    resetEvent.Set();
                });
                // 关键：设置STA
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                resetEvent.WaitOne();
            }
            return result;
        }
    }
}
