using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FendaTec.Config;
using FendaTec.Bean;
using FendaTec.Models;
using System.Windows.Forms;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Dao;

namespace FendaTec.Device
{
    /// <summary>
    /// Exports each selected template into its own file inside a chosen folder.
    /// </summary>
    public class PrinterModelUtilsMultiple : PrinterModelUtils
    {
        /// <summary>
        /// 获取文件名称
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="name">文件名称</param>
        /// <param name="code">文件后缀</param>
        /// <returns></returns>
        public string GetName(string path, string name, int code = 0)
        {
            // Returns a file name in the folder that no file uses yet, adding " (n)" when needed.
            // For example, if "A.json" and "A (1).json" exist, the result is "A (2).json".
            string modelPath = Path.Combine(path, name + ".json");
            if (code == 0)
            {
                if (File.Exists(modelPath))
                {
                    modelPath = GetName(path, name, 1);
                }
            }
            else
            {
                modelPath = Path.Combine(path, name + " (" + code + ").json");
                if (File.Exists(modelPath))
                {
                    // Each name that is already taken recurses with the next number, so the depth
                    // grows with the number of existing copies.
                    modelPath = GetName(path, name, code = code + 1);
                }
            }
            return modelPath;
        }



        /// <summary>
        /// 导出模板
        /// </summary>
        /// <param name="json"></param>
        /// <param name="listener"></param>
        public override void ExportPrinterModel(string json, Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "选择模板为空";
                    if (listener != null)
                    {
                        listener.Invoke(responseEntity);
                    }
                    return;
                }
                // Malformed JSON throws here and is reported through the catch as an export error.
                List<string> guids = JsonConvert.DeserializeObject<List<string>>(json);
                if (guids == null || guids.Count == 0)
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "未选择模板";
                    if (listener != null)
                    {
                        listener.Invoke(responseEntity);
                    }
                    return;
                }
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string path = dialog.SelectedPath;
                        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                        {
                            guids.ForEach(guid =>
                            {
                                // A fresh child container for each guid, disposed after the
                                // lookup. Guids with no stored template are skipped without
                                // notice.
                                using (var child = RootFac.Root.CreateChild().Register<DbContext<PrinterModel>, PrinterModelManager>())
                                {
                                    PrinterModel printerModel = (child.GetService<DbContext<PrinterModel>>() as PrinterModelManager).GetModelEntityByGuid(guid);
                                    if (printerModel != null)
                                    {
                                        // A blank or whitespace-only name falls back to a default
                                        // file name, but the JSON keeps the stored name unchanged.
                                        string name = string.IsNullOrEmpty(printerModel.name.Trim()) ? "模板" : printerModel.name;
                                        // GetName has already chosen an unused path, so the
                                        // overwrite flag never replaces an existing template.
                                        using (StreamWriter writer = new StreamWriter(GetName(path, name, 0), false, Encoding.UTF8))
                                        {
                                            Dictionary<string, string> valuePairs = new Dictionary<string, string>();
                                            valuePairs.Add("name", printerModel.name);
                                            valuePairs.Add("model", printerModel.model);
                                            valuePairs.Add("modeltype", printerModel.modeltype);
                                            valuePairs.Add("remarks", printerModel.remarks);
                                            // Each file holds a one-element array, which is the
                                            // same list-of-objects shape the single-file export
                                            // writes.
                                            List<Dictionary<string, string>> values = new List<Dictionary<string, string>>();
                                            values.Add(valuePairs);
                                            writer.Write(JsonConvert.SerializeObject(values));
                                        }
                                    }
                                }
                            });
                            responseEntity.code = ResponseCode.SUCCESS;
                            responseEntity.msg = "导出成功";
                        }
                    }
                    else
                    {
                        // Cancelling the dialog is reported as a failure.
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "未选择保存路径";
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("ExportPrinterModel err", ex);
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "导出模板异常";
            }
            // Early returns invoke the listener themselves, so the listener runs exactly once on
            // every path.
            if (listener != null)
            {
                listener.Invoke(responseEntity);
            }
        }
    }
}
