/*
 * Provides service endpoints for print templates. Stored templates of chosen types can be exported
 * to a JSON file, and templates can be imported from such a file. Templates and their images can
 * also be downloaded from a remote query into local storage and the shared logo cache. Export and
 * import each show a Windows Forms dialog on a separate STA thread while the calling thread waits
 * on an AutoResetEvent, then return the ServiceResult that thread filled in. Import checks
 * per-type capacity before adding anything. The download keys images by URL in
 * GlobalContext.Instance.LogoMapper, which QueryLogoMapper reads back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Enums;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// Request payload for a template query by model code, source and type; all fields are plain
    /// strings.
    /// </summary>
    public class QueryTemplateRequest
    {
        public string modelcode { get; set; }
        public string source { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Response envelope for a template query; success is carried as a string rather than a bool,
    /// so callers compare its text.
    /// </summary>
    public class QueryTemplateResult
    {
        public TemplateData data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }

    /// <summary>
    /// One template record as returned by the template query, with every field, numeric-looking
    /// ones included, kept as a string.
    /// </summary>
    public class TemplateData
    {
        public string id { get; set; }
        public string modeltype { get; set; }
        public string modelcode { get; set; }
        public string applybranch { get; set; }
        public string pagewidth { get; set; }
        public string modelname { get; set; }
        public string model { get; set; }
        public string isopen { get; set; }
        public string phonestatus { get; set; }
        public string industryid { get; set; }
        public string updatetime { get; set; }
        public string updateuser { get; set; }
        public string source { get; set; }
        public string barcodestyle { get; set; }
        public string commoditystyle { get; set; }
        /// <summary>
        /// 设备类型枚举
        /// </summary>
        public string drivertype { get; set; }
        /// <summary>
        /// 模板类型：商品货签，保修卡
        /// </summary>
        public string modelclass { get; set; }
    }

    /// <summary>
    /// Exports stored templates of the requested types to a single JSON file in a folder the user
    /// picks.
    /// </summary>
    [ServiceMapper(Mapper = "exportPrintModels")]
    public class ExportPrintModelService
    {
        /// <summary>
        /// Entry point bound through the service mapper; takes a comma-separated modeltypes string,
        /// where a missing value or empty segments yield no types.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult ExportPrintModels(dynamic obj)
        {
            var types = ((string)(obj.modeltypes ?? "")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return ExportModels(types);
        }

        /// <summary>
        /// Refuses the whole export if any requested type has no stored template, otherwise writes
        /// all matching templates to one file.
        /// </summary>
        public ServiceResult ExportModels(string[] types)
        {
            var shopcodes = new[] { "0", "1" };
            var printModelController = new PrinterModelController();
            var errmsg = string.Empty;
            // Collects the display names of empty types, each followed by the enumeration comma;
            // the name comes from the enum value, so a type number with no enum member appears as
            // the number itself.
            types.ToList().ForEach(type =>
            {
                int modelCount = printModelController.GetModelNum(type);
                if (modelCount < 1)
                {
                    var typekey = int.Parse(type);
                    errmsg += ((PrintModelConfignameEnums)typekey).ToString() + "、";
                }
            });

            if (!string.IsNullOrEmpty(errmsg))
            {
                // Drops the trailing separator before the message is appended; for example types
                // "1,3" with only type 3 empty give the enum name of 3 plus the message.
                errmsg = errmsg.Substring(0, errmsg.Length - 1);
                errmsg += "模板未设置，请先设置模板！";
                return new ServiceResult { IsSuccess = false, ErrorMessge = errmsg };
            }

            // The same two fixed shop codes are passed on every export, with the two trailing
            // filters left empty.
            var printModels = printModelController.GetPrinterModels(types, shopcodes, "", "");

            
            var serviceResult = new ServiceResult();

            // FolderBrowserDialog needs a single-threaded apartment thread, so the dialog runs on
            // a new STA thread and this thread blocks until it signals.
            using (var autoReset = new System.Threading.AutoResetEvent(false))
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (var dialog = new FolderBrowserDialog())
                        {
                            var fileName = "标签模板.json";
                            if (dialog.ShowDialog() == DialogResult.OK)
                            {
                                var foldPath = dialog.SelectedPath;
                                if (!string.IsNullOrEmpty(foldPath) && Directory.Exists(foldPath))
                                {
                                    var setting = new JsonSerializerSettings()
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    };
                                    var path = Path.Combine(foldPath, fileName);
                                    // Only name, modeltype, model, remarks and barcodestyle are
                                    // written, and null members are omitted; import later requires
                                    // model and a numeric modeltype, so exported files meet that
                                    // check.
                                    var exportedModels = printModels.Select(i => new { i.name, i.modeltype, i.model, i.remarks, i.barcodestyle });
                                    // StreamWriter creates the file or overwrites an existing one
                                    // with the same fixed name in the chosen folder.
                                    using (StreamWriter file_writer = new StreamWriter(path))
                                    {
                                        file_writer.Write(JsonConvert.SerializeObject(exportedModels, Formatting.None, setting));
                                    }

                                    serviceResult.IsSuccess = true;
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
                    catch (System.Exception err)
                    {
                        LogHelper.Error("ExportPrintModels err", err);
                        serviceResult.IsSuccess = false;
                        serviceResult.ErrorMessge = "未知原因";
                    }
                    // Set runs after the try/catch, so the waiting thread is released on success,
                    // cancel and error alike.
                    autoReset.Set();
                });
                thread.TrySetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                autoReset.WaitOne();
            }
            return serviceResult;
        }
    }

    /// <summary>
    /// Imports templates from a user-selected JSON file, validating the content and per-type
    /// capacity before anything is stored.
    /// </summary>
    [ServiceMapper(Mapper = "importPrintModels")]
    public class ImportPrintModelService
    {
        [ServiceMethodExecuter]
        public ServiceResult ImportPrintModels()
        {
            var serviceResult = new ServiceResult();
            using (var autoReset = new System.Threading.AutoResetEvent(false))
            {
                // OpenFileDialog needs an STA thread, so it runs on its own thread while the
                // caller waits on the event, as in the export path.
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (var dialog = new OpenFileDialog())
                        {
                            dialog.Multiselect = false;//该值确定是否可以选择多个文件
                            dialog.Title = "请选择模板";
                            dialog.Filter = "JSON(.json)|*.json;";
                            if (dialog.ShowDialog() == DialogResult.OK)
                            {
                                if (File.Exists(dialog.FileName))
                                {
                                    using (StreamReader file = new StreamReader(dialog.FileName))
                                    {
                                        List<PrinterModel> models = null;
                                        try
                                        {
                                            // A parse failure leaves models null, so only the
                                            // format error set in the catch reaches the caller.
                                            models = JsonConvert.DeserializeObject<List<PrinterModel>>(file.ReadToEnd());
                                        }
                                        catch (Exception err)
                                        {
                                            LogHelper.Error("ImportPrintModels err", err);
                                            serviceResult.ErrorMessge = "格式不正确";
                                            serviceResult.IsSuccess = false;
                                        }

                                        if (models != null)
                                        {
                                            // Every entry must have a non-empty model and an
                                            // integer modeltype; one bad entry rejects the whole
                                            // file.
                                            if (models.FindAll(i => string.IsNullOrEmpty(i.model) || !int.TryParse(i.modeltype, out _)).Any())
                                            {
                                                serviceResult.IsSuccess = false;
                                                serviceResult.ErrorMessge = "格式不正确";
                                            }
                                            else if (models.Any())
                                            {
                                                // The result of AddModels replaces the local result
                                                // object, so its success flag and message are what
                                                // the caller sees.
                                                serviceResult = AddModels(models);
                                            }
                                            else
                                            {
                                                serviceResult.IsSuccess = false;
                                                serviceResult.ErrorMessge = "没有可导入的模板";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    serviceResult.ErrorMessge = "文件不存在";
                                    serviceResult.IsSuccess = false;
                                }
                            }
                            else
                            {
                                serviceResult.ErrorMessge = "未选择文件";
                                serviceResult.IsSuccess = false;
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        LogHelper.Error("ImportPrintModels err", err);
                        serviceResult.ErrorMessge = "未知原因";
                        serviceResult.IsSuccess = false;
                    }
                    autoReset.Set();
                });
                thread.TrySetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                autoReset.WaitOne();
            }
            return serviceResult;
        }

        /// <summary>
        /// Groups the imported templates by modeltype and checks all groups first, so either every
        /// template is added or none is.
        /// </summary>
        private ServiceResult AddModels(List<PrinterModel> lst)
        {
            var serviceResult = new ServiceResult();


            var grouping = lst.GroupBy(i => i.modeltype).ToList();
            var errmsg = CheckCount(grouping);
            if (string.IsNullOrEmpty(errmsg))
            {
                var service = new AddOrEditPrintModelService();
                grouping.ForEach(i =>
                {
                    foreach (PrinterModel j in i)
                    {
                        // Each imported template is stored with status "0" before being handed to
                        // AddOrEditModel, whatever status the file contained.
                        j.status = "0";
                        service.AddOrEditModel(j);
                    }
                });
                serviceResult.IsSuccess = true;
            }
            else
            {
                serviceResult.ErrorMessge = errmsg;
                serviceResult.IsSuccess = false;
            }
            return serviceResult;
        }

        /// <summary>
        /// Builds one line per template type that would exceed its limit, or returns empty when all
        /// groups fit.
        /// </summary>
        private string CheckCount(List<IGrouping<string, PrinterModel>> group)
        {
            var errmsg = string.Empty;
            var printModelController = new PrinterModelController();
            group.ForEach(i =>
            {
                try
                {
                    if (int.TryParse(i.Key, out var key))
                    {
                        PrintModelConfigcodeEnums pmcEnums = (PrintModelConfigcodeEnums)key;
                        // The limit is read from the ConfigCenterAttribute on the matching enum
                        // field; a key that is not a defined enum member makes the field lookup
                        // fail, and that exception is logged below so the group adds no message.
                        var objs = pmcEnums.GetType().GetField(pmcEnums.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                        // Without the attribute a type allows one template.
                        int max = 1;
                        if (objs.Length > 0)
                        {
                            max = ((ConfigCenterAttribute)objs[0]).max;
                        }
                        int storedCount = printModelController.GetModelNum(i.Key);
                        // Free slots are max minus stored; for example max 5, stored 3 and 4
                        // incoming give 2 free slots, so the message asks to delete 4 - 2 = 2
                        // templates.
                        if (max - storedCount < i.Count())
                        {
                            var n = i.Count() - (max - storedCount);
                            errmsg += ((ConfigCenterAttribute)objs[0]).name + "的模板超过" + max + ",请先删除" + n + "个模板！\n";
                        }
                    }
                }
                catch (Exception err)
                {
                    LogHelper.Error("CheckCount err", err);
                }
            });
            return errmsg;
        }
    }

    /// <summary>
    /// Returns the cached base64 images for the given logo URLs from the shared LogoMapper.
    /// </summary>
    [ServiceMapper(Mapper = "QueryLogoMapper")]
    internal class QueryLogoMapper : ServiceSupplyLogic
    {
        /// <summary>
        /// 查询并覆盖Logo
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult QueryAndCover(dynamic p)
        {
            string[] logourls = p?.logourls?.ToObject<string[]>();
            // Where is deferred, so the matching entries are enumerated only when Data is read,
            // against the dictionary's contents at that time.
            var result = GlobalContext.Instance.LogoMapper.Where(i => logourls.Contains(i.Key));
            return new ServiceResult() { IsSuccess = true, Data = result };
        }
    }

    /// <summary>
    /// Downloads templates from the remote query and replaces or updates local templates, template
    /// images and barcode styles.
    /// </summary>
    [ServiceMapper(Mapper = "querymodelsandcover")]
    public class QueryModelsAndCover : ServiceSupplyLogic
    {

        private DataDownloadConfigManager _dataDownloadConfigManager = new DataDownloadConfigManager();

        public ServiceResult Test()
        {
            System.Threading.Thread.Sleep(30000);
            return new ServiceResult() { IsSuccess = true };
        }

        #region 更新基础模版
        /// <summary>
        /// 查询并覆盖
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult QueryAndCover(bool full, DataDownloadConfig downloadConfig)
        {
            // The type list stays empty, so the query is not narrowed by model type.
            var types = new List<int>();
            var current = downloadConfig?.datadownloadtime ?? "";
            // A full refresh sends an empty request time; an incremental one sends the last saved
            // download time. If no time was saved, the request is empty and full is forced to
            // true, so a first run is always a full refresh.
            var request = full ? "" : (current ?? "");
            full = request == "";

            try
            {
                // Image cache folder under the application's Resources directory, one per shop
                // code of the logged-in user.
                var tempPath = Path.Combine(Application.StartupPath, "Resources", LoginUserManager.Instance.UserEntity.shopcode ?? "");
                var resul = GetInstance<EvderiaManager>().QueryByModeltyp(types, request);
                if (!resul.IsSuccess)
                    throw new Exception($"{resul.errorCode}:{resul.ErrorMessge}");
                if (string.IsNullOrEmpty(resul.Result))
                    throw new Exception("未查询到结果");

                var ctl = GetInstance<PrinterModelController>();
                var newmodels = JsonConvert.DeserializeObject<PrinterNewModels>(resul.Result??"") ?? new PrinterNewModels();
                var models = newmodels.data.modellist;
                var pics = newmodels.data.modelpiclist;
                // An empty model list ends the run here, before any deletion, so local data and
                // the saved download time stay unchanged.
                if (models == null || models.Count <= 0)  
                    throw new Exception("未获取到模板数据");

                if (full)
                {
                    // Full refresh clears this shop's templates, the logo cache and the cached
                    // image files; files that cannot be deleted are skipped.
                    new NewPrintModelManager().DeleteModelByShopCode();
                    GlobalContext.Instance.LogoMapper = new ConcurrentDictionary<string, string>();
                    var tip = new DirectoryInfo(tempPath);
                    if (tip.Exists)
                    {
                        foreach (var item in tip.GetFiles())
                        {
                            try
                            {
                                File.Delete(item.FullName);
                            }
                            catch (Exception) { }
                        }
                    }
                }
                else if (newmodels?.data != null && models.Count > 0)
                {
                    // Incremental refresh removes each incoming template by guid first, so the
                    // AddModelPure call below re-inserts it rather than duplicating it.
                    models?.AsParallel().ForAll(i => { ctl.DelPrintModel(i.guid); });
                    List<string> ids = ctl.GetPrinterModels(new string[] { }, new string[] { }, "", "").Select(p => p.id).ToList();
                    if (ids != null && newmodels != null && newmodels.data?.allmodelid?.Count > 0)
                    {
                        var newids = newmodels.data.allmodelid.ToList();
                        // Local ids not listed in allmodelid are deleted; for example local
                        // {a,b,c} against server {a,c} deletes b.
                        List<string> reslist = ids.Except(newids).ToList(); //差集
                        ctl.DeleteModelByIds(reslist);
                    }

                }
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                pics?.AsParallel().ForAll(i =>
                {
                    // picurl may hold several comma-separated URLs; each URL is the cache key and
                    // is turned into a file name by replacing "/" with "_" and lowercasing.
                    var urls = i.picurl.Split(',');
                    foreach (var item in urls)
                    {
                        var bae = string.Empty;
                        var url = item.ToString(); //key
                        var tempname = url.Replace("/", "_").ToLower();
                        var filename = Path.Combine(tempPath, tempname);
                        if (File.Exists(filename))
                        {
                            // A cached file is read locally; otherwise the image is fetched from
                            // the URL.
                            bae = ImageHelper.LocalUrlByBase64(filename);
                        }
                        else
                        {
                            bae = ImageHelper.GetUrlBase64(url, printerModelType: 1); //value
                        }

                        // Entries already in the map are kept, so in incremental mode a URL seen
                        // before keeps its existing image value.
                        if ((!GlobalContext.Instance.LogoMapper.ContainsKey(url)))
                        {
                            GlobalContext.Instance.LogoMapper.TryAdd(url, bae);
                        }
                    }
                    
                });

                models?.AsParallel().ForAll(i => { ctl.AddModelPure(i); });
                
                // Type "3" templates with a barcode style register that style once per distinct
                // style, using ProductIdComparer so two templates sharing a style add it only
                // once.
                models?
                    .Where(i => i.modeltype == "3" && !string.IsNullOrEmpty(i.barcodestyle))
                    .Distinct(new ProductIdComparer())
                    .AsParallel()
                    .ForAll(i =>
                    {
                        new AddOrEditBarcodeService().AddOrEditBarcodeScale(new { idx = "", name = i.name, style = i.barcodestyle, oldstyle = "" });
                    });

                // The server's lastrequesttime is saved as the next incremental request time only
                // after all steps above succeeded.
                _dataDownloadConfigManager.SaveOrUpdate(downloadConfig, newmodels?.data?.lastrequesttime, 1);

                LogHelper.Info("加载模板数据成功");
            }
            catch (Exception err)
            {
                // Any failure above is only logged; the returned result reports success in every
                // case.
                LogHelper.Error("QueryAndCoverEx:", err);
            }

            return new ServiceResult() { IsSuccess = true };
        }
        #endregion
    }

    /// <summary>
    /// Treats two templates as equal when their barcodestyle strings match, which is what the
    /// barcode step uses to deduplicate.
    /// </summary>
    class ProductIdComparer : IEqualityComparer<PrinterModel> {

        public bool Equals(PrinterModel x, PrinterModel y)
        {
            if (x == null) return y == null;
            return x.barcodestyle == y.barcodestyle;
        }

        public int GetHashCode(PrinterModel obj)
        {
            if (obj == null) return 0;
            // Null templates and null styles hash to 0, consistent with Equals treating matching
            // styles as equal.
            return obj.barcodestyle?.GetHashCode() ?? 0;
        }
    }



    /// <summary>
    /// Root of the download response; the templates and images sit under data.
    /// </summary>
    public class PrinterNewModels
    {
        public PrinterModels data { get; set; }
    }

    public class PrinterModels
    {
        /// <summary>
        /// Templates to add or replace in this download.
        /// </summary>
        public List<PrinterModel> modellist { get; set; }
        /// <summary>
        /// Server time stored as the start point for the next incremental download.
        /// </summary>
        public string lastrequesttime { get; set; }

        /// <summary>
        /// Ids of every template the server still holds; local templates outside this list are
        /// deleted during an incremental run.
        /// </summary>
        public List<string> allmodelid { get; set; }
        public List<PicModel> modelpiclist { get; set; }
    }
    /// <summary>
    /// Image entry whose picurl is a comma-separated list of image URLs.
    /// </summary>
    public class PicModel{
        public string guid { get; set; }
        public string picurl { get; set; }
    }
}
