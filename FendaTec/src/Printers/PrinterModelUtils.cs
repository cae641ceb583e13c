/*
 * Exports and imports label print templates as one JSON file of type/content pairs, with the user
 * choosing the location through Windows dialogs. Export reads each requested template from the
 * cache and writes the file only if every requested type was found. Otherwise it reports which
 * ones are missing. Import keeps only entries of the four known types that have content and
 * returns them as Base64-encoded JSON. Both methods report their outcome through a ResponseEntity
 * passed to the optional listener instead of a return value or exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core.InterFaces.PrintModuleI;
using Newtonsoft.Json;
using System.IO;
using FendaTec.Models;
using System.Text;
using log4net;
using System.Reflection;
using FendaTec.Utils;

namespace FendaTec.Printers
{
   /// <summary>
   /// 打印的工具类
   /// </summary>
    class PrinterModelUtils : IPrinterModelUtils
    {
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private string name;
        private string[] types;

        public PrinterModelUtils()
        {
            // These four codes are the only types import accepts. The export file is always
            // written under this fixed name, so a new export to the same folder overwrites the
            // previous one.
            types = new string[] { "SPBQ", "DDBQ" ,"BJQ", "YBZBQ"};
            name = "标签模版.json";
        }

        /// <summary>
        /// 打印模板的导出
        /// </summary>

        public void ExportBQModel(string types, Action<ResponseEntity> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            //选择文件夹
            using (FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog())
            {
                // Cancelling the folder dialog ends with a failure response and nothing is
                // written.
                if (folderBrowserDlg.ShowDialog() == DialogResult.OK)
                {
                    string path = folderBrowserDlg.SelectedPath;
                    if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        //文件的 路径
                        string filename = Path.Combine(path, name);

                        List<PrintModelTypeEntity> models = new List<PrintModelTypeEntity>();
                        // Split never returns an empty list, so the "未选择模板" branch is reached only
                        // if the list check fails. An empty string gives one empty entry, which
                        // the switch ignores.
                        List<string> listTypes = types.Split(',').ToList();
                        if (listTypes != null && listTypes.Count > 0)
                        {
                            List<string> notes = new List<string>();
                            //一个个获取
                            listTypes.ForEach(it =>
                            {
                                // Each known code fetches its own cached template. A null template
                                // adds a readable name to notes instead of a model. An
                                // unrecognised code adds neither a model nor a note.
                                switch (it)
                                {
                                    case "SPBQ"://商品标签
                                        string spbq = CacheManager.GetSPBQTemplet();
                                        if (spbq == null)
                                        {
                                            notes.Add("商品标签模板");
                                            break;
                                        }
                                        models.Add(new PrintModelTypeEntity { content = spbq, type = it });
                                        break;
                                    case "DDBQ"://订单标签
                                        string ddbq = CacheManager.GetDDBQTemplet();
                                        if (ddbq == null)
                                        {
                                            notes.Add("订单标签模板");
                                            break;
                                        }
                                        models.Add(new PrintModelTypeEntity { content = ddbq, type = it });
                                        break;
                                    case "BJQ"://标价签
                                        string bjq = CacheManager.GetBJQTemplet();
                                        if (bjq == null)
                                        {
                                            notes.Add("标价签模板");
                                            break;
                                        }
                                        models.Add(new PrintModelTypeEntity { content = bjq, type = it });
                                        break;
                                    case "YBZBQ"://预包装标签
                                        string ybzbq = CacheManager.GetYBZBQTemplet();
                                        if (ybzbq == null)
                                        {
                                            notes.Add("预包装标签模板");
                                            break;
                                        }
                                        models.Add(new PrintModelTypeEntity { content = ybzbq, type = it });
                                        break;
                                    default:
                                        break;
                                }

                            });

                            #region  处理提示未获取到的
                            string message = string.Empty;
                            if (notes.Count > 0)
                            {
                                // The loop stops one short of the end so the last note gets the
                                // closing sentence instead of a separator. For example, notes
                                // [商品标签模板, 订单标签模板] give "商品标签模板、订单标签模板未设置过，请设置模板后再导出。".
                                int i = 0;
                                for (; i < notes.Count - 1; i++)
                                {
                                    message += notes[i] + "、";
                                }
                                message += notes[i] + "未设置过，请设置模板后再导出。";
                            }
                            #endregion

                            //获取的模板 完整的 
                            if (models != null && models.Count == listTypes.Count)
                            {
                                // The file is written only when every requested entry yielded a
                                // model. Any missing template, or an entry outside the four codes,
                                // makes the export fail and nothing is written. For unknown codes
                                // alone the message is empty.
                                using (StreamWriter sw = new StreamWriter(filename))
                                {
                                    sw.Write(JsonConvert.SerializeObject(models));
                                }
                                responseEntity.code = ResponseCode.SUCCESS;
                                // The data field carries the written file's full path as Base64 of
                                // its UTF-8 bytes, not the file content.
                                responseEntity.data = Convert.ToBase64String(Encoding.UTF8.GetBytes(filename));
                                responseEntity.msg = "文件导出成功！";
                            }
                            else
                            {
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = message;
                            }
                        }
                        else
                        {
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "未选择模板";
                        }



                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "未选择路径或路径不存在";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "未选择路径";
                }
            }


            // The listener receives the response on every path, including cancelled dialogs.
            if (listener != null)
            {
                listener(responseEntity);
            }
        }

        /// <summary>
        /// 打印模板的导入
        /// </summary>

        public void ImportBQModel(Action<ResponseEntity> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            using (OpenFileDialog openFileDlg = new OpenFileDialog())
            {
                openFileDlg.Multiselect = false;
                openFileDlg.Title = "请选择模板";
                // Only .json files are offered, and Multiselect is off, so FileName holds a single
                // path.
                openFileDlg.Filter = "JSON(.json)|*.json;";
                if (openFileDlg.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(openFileDlg.FileName))
                    {
                        //读取文件 
                        using (StreamReader sr = new StreamReader(openFileDlg.FileName))
                        {
                            string json = sr.ReadToEnd();
                            try
                            {
                                List<PrintModelTypeEntity> models = JsonConvert.DeserializeObject<List<PrintModelTypeEntity>>(json);

                                // Entries of unknown type or with empty content are dropped
                                // silently. The import succeeds if at least one entry survives. If
                                // the file's JSON is null, this call throws and the catch reports
                                // the template as invalid.
                                models = models.FindAll(it => types.Contains(it.type) && !string.IsNullOrEmpty(it.content)).ToList();

                                if (models != null && models.Count > 0)
                                {
                                    // The surviving entries are serialised again and returned as
                                    // Base64 of UTF-8 JSON, not saved anywhere here.
                                    responseEntity.data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(models)));
                                    responseEntity.code = ResponseCode.SUCCESS;
                                }
                                else
                                {
                                    responseEntity.code = ResponseCode.Failed;
                                    responseEntity.msg = "当前导入的模板无效，请检查导入的模板是否正确";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Parse failures are logged at Info level and reported with the
                                // same message as a file that has no valid entries.
                                logger.Info("ImportBQModel", ex);
                                responseEntity.msg = "当前导入的模板无效，请检查导入的模板是否正确";
                                responseEntity.code = ResponseCode.Failed;
                            }


                        }
                    }
                    else
                    {
                        responseEntity.msg = "文件不存在";
                        responseEntity.code = ResponseCode.Failed;
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "未选择路径";
                }
            }
            // As with export, every outcome reaches the listener when one is given.
            if (listener != null)
            {
                listener(responseEntity);
            }
        }
    }
}
