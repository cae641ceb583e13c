using Newtonsoft.Json;
using System;
using System.Collections.Generic;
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
    /// Exports all selected templates into one JSON array in a file the user picks.
    /// </summary>
    public class PrinterModelUtilsOne : PrinterModelUtils
    {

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
                // Malformed JSON throws here and ends up in the catch, which reports an export
                // error.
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
                // The dialog adds the .json extension automatically when the user leaves it off.
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Title = "保存模板";
                    dialog.Filter = "JSON(.json)|*.json";
                    dialog.DefaultExt = "json";
                    dialog.AddExtension = true;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // Templates are collected first, so the file is written only once, after
                        // every guid has been looked up.
                        List<Dictionary<string, string>> lst = new List<Dictionary<string, string>>();
                        guids.ForEach(guid =>
                        {
                            using (var child = RootFac.Root.CreateChild().Register<DbContext<PrinterModel>, PrinterModelManager>())
                            {
                                PrinterModel printerModel = (child.GetService<DbContext<PrinterModel>>() as PrinterModelManager).GetModelEntityByGuid(guid);
                                // Guids with no stored template are left out of the array without
                                // notice.
                                if (printerModel != null)
                                {
                                    Dictionary<string, string> valuePairs = new Dictionary<string, string>();
                                    valuePairs.Add("name", printerModel.name);
                                    valuePairs.Add("model", printerModel.model);
                                    valuePairs.Add("modeltype", printerModel.modeltype);
                                    valuePairs.Add("remarks", printerModel.remarks);
                                    lst.Add(valuePairs);
                                }
                            }
                        });
                        // Overwrites the chosen file. This writer uses the default UTF-8 encoding
                        // with no byte-order mark, whereas the per-folder export writes a mark.
                        using (StreamWriter writer = new StreamWriter(dialog.FileName))
                        {
                            writer.Write(JsonConvert.SerializeObject(lst));
                        }
                        // Success is reported even when no guid matched, in which case the file
                        // holds "[]".
                        responseEntity.code = ResponseCode.SUCCESS;
                        responseEntity.msg = "导出成功";
                    }
                }
            }
            catch (Exception ex)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "导出模板异常";
                logger.Error("ExportPrinterModel err", ex);
            }
            // Cancelling the dialog sets nothing, so the listener then receives the default
            // entity.
            if (listener != null)
            {
                listener.Invoke(responseEntity);
            }
        }
    }
}
