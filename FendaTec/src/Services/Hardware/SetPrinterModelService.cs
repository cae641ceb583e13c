/*
 * Handles a "setprintermodel" service request that adds, updates, deletes or toggles a locally
 * stored print template after fetching that template's data through _EvderiaManager.QueryTemplate.
 * The request must carry modelcode, type and source. The fetched JSON is deserialized, and the
 * type value "1" to "4" picks the manager call whose returned row count decides success. When rows
 * change and the data carries a barcodestyle, that style is resolved and registered with
 * ILinkMaps. The second SetPrinterModel overload copies template fields onto a PrinterModel and
 * caches base64 images referenced by the template in GlobalContext.Instance.LogoMapper.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Manager;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Models;
using FendaTec.Actions;
using FendaTec.Services.SellingGoods;
using FendaTec.Common;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Core;
namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// 设置模板
    /// </summary>
    [ServiceMapper(Mapper = "setprintermodel")]
    public class SetPrinterModelService : ServiceSupplyLogic
    {
        /// <summary>
        /// Local template store: insert, update, delete and lookup by model code all go through
        /// this manager.
        /// </summary>
        NewPrintModelManager _PrinterModelManager;
        EvderiaManager _EvderiaManager;

        [ServiceMethodExecuter]
        public ServiceResult SetPrinterModel(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                LogHelper.Info(string.Format("设置模板请求参数{0}", JsonConvert.SerializeObject(dyc)),"设置模板");

                // dyc is round-tripped through JSON so that any matching property names bind onto
                // QueryTemplateRequest whatever the caller's object type.
                var Request = JsonConvert.DeserializeObject<QueryTemplateRequest>(JsonConvert.SerializeObject(dyc));

                // Each of the three required fields stops processing with errorCode "1" before any
                // remote query, so an empty type never reaches the branches below.
                if (string.IsNullOrEmpty(Request.modelcode))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "模板编码为空";
                    result.IsSuccess = false;
                    LogHelper.Error("模板编码为空", "设置模板");
                    return result;
                }

                if (string.IsNullOrEmpty(Request.type))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "操作类型为空";
                    result.IsSuccess = false;
                    LogHelper.Error("操作类型为空", "设置模板");
                    return result;
                }

                if (string.IsNullOrEmpty(Request.source))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "来源为空";
                    result.IsSuccess = false;
                    LogHelper.Error("来源为空", "设置模板");
                    return result;
                }

                // Single success signal: it stays 0 when the parsed result is null, success is not
                // "1", type is not "1" to "4", or the local template is absent.
                int rowsChanged = 0;

                //拉取模板
                var jsonStr = _EvderiaManager.QueryTemplate(Request);
                LogHelper.Info(string.Format("拉取南京模板{0}", JsonConvert.SerializeObject(jsonStr)), "设置模板");
                // A null parse result skips every write and the call reports failure.
                var QueryTemplateResult = JsonConvert.DeserializeObject<QueryTemplateResult>(jsonStr.Result);

                if (QueryTemplateResult != null)
                {
                    if (QueryTemplateResult.success == "1")
                    {
                        var datalist = QueryTemplateResult.data;

                        //拉单个模板
                        if (Request.type == "1")
                        {
                            // Built from a fresh object, so every field SetPrinterModel sets comes
                            // from the fetched data or the logged-in user.
                            PrinterModel printer = new PrinterModel();

                            printer = SetPrinterModel(printer, datalist);
                            rowsChanged = _PrinterModelManager.InsertModel(printer);

                        }//修改模板
                        else if (Request.type == "2")
                        {
                            // Update and delete need the template to exist locally; if it doesn't,
                            // nothing is written and rowsChanged stays 0.
                            var printer = _PrinterModelManager.GetPrinterModelInfo(Request.modelcode);

                            if (printer != null)
                            {
                                printer = SetPrinterModel(printer, datalist);

                                rowsChanged = _PrinterModelManager.UpdateModel(printer);
                            }
                        }//删除
                        else if (Request.type == "3")
                        {
                            var printer = _PrinterModelManager.GetPrinterModelInfo(Request.modelcode);

                            if (printer != null)
                            {
                                // The local record is deleted as found; the fetched data is not
                                // applied to it.
                                rowsChanged = _PrinterModelManager.DeletePrinterModel(printer);
                            }

                        }//启停模板
                        else if (Request.type == "4")
                        {
                            EnablePrinterModelService del = new EnablePrinterModelService();

                            // The enable or disable count is treated like the row counts of the
                            // other branches.
                            rowsChanged = del.EnablePrinterModel(datalist, Request.modelcode);
                        }

                        //barcodestyle字段做为条码类型传进来
                        if (rowsChanged > 0)
                        {
                            // Registration only follows a write that changed at least one row, and
                            // it uses the fetched data's modelname and barcodestyle.
                            if (!string.IsNullOrEmpty(datalist.barcodestyle))
                            {
                                ILinkMaps LinkMaps = RootFac.Root.GetService<ILinkMaps>();

                                var ResolverType = BarcodeResolver.Resolvestyle(datalist.modelname, datalist.barcodestyle);

                                LinkMaps.AddBarcodestyle(ResolverType);

                            }
                        }

                    }

                }

                // Example: rowsChanged 1 gives errorCode "0" and IsSuccess true; 0 gives "1" and
                // false. ErrorMessge is not set on this path.
                result.errorCode = rowsChanged > 0 ? "0" : "1";
                result.IsSuccess = rowsChanged > 0 ? true : false;
                LogHelper.Info("保存模板最终返回 " + JsonConvert.SerializeObject(result), "设置模板");

                // Reached whether rowsChanged is 0 or not; only the exception path skips this notice.
                Call<PushFrontMessageService>(new
                {
                    type = "modifyprintpreset",
                    tips = "设置模板成功"
                });

                return result;

            }
            catch (System.Exception e)
            {
                // Failures from parsing, the managers or image loading all end here with errorCode
                // "1" and no ErrorMessge.
                LogHelper.Info("设置模板请求异常" + JsonConvert.SerializeObject(e), "设置模板");
                result.errorCode = "1";
                result.IsSuccess = false;                
                return result;
            }

        }

        /// <summary>
        /// Overwrites fields of printer in place and returns the same instance. guid and id come
        /// from the fetched data, rangecode from the user's shopcode, and createtime is reset to
        /// now even when updating.
        /// </summary>
        public PrinterModel SetPrinterModel(PrinterModel printer, TemplateData templateDataModel)
        {
            printer.name = templateDataModel.modelname; ///模板名称
            printer.model = templateDataModel.model;   ///模板内容 
            printer.modeltype = templateDataModel.modeltype; ///模板类型
            printer.status = templateDataModel.isopen;   ///模板状态（是否开启）
            printer.guid = templateDataModel.modelcode;  ///模板编号
            printer.rangecode = LoginUserManager.Instance.UserEntity.shopcode;  ///店铺id  
            printer.createtime = DateTime.Now.ToString(); ///日期 createtime
            printer.barcodestyle = templateDataModel.barcodestyle;
            printer.drivertype = templateDataModel.drivertype;//打印机驱动
            printer.modelclass = templateDataModel.modelclass;//清单样式   
            printer.applybranch = templateDataModel.applybranch;
            printer.pagewidth = templateDataModel.pagewidth;//多页打印的宽度
            printer.commoditystyle = templateDataModel.commoditystyle;
            printer.id = templateDataModel.id;

            //打印机模板图片  先取本地，再从服务器取
            if (printer.modelclass == "0" || printer.modelclass == "1" || printer.modelclass =="2")
            {
                // Matches relative paths such as "abc/12345678/name.png": lowercase letters,
                // slash, exactly eight digits, slash, word characters or hyphens, then one of four
                // image extensions.
                foreach (Match item in Regex.Matches(templateDataModel.model, @"[a-z]+\/\d{8}\/[\w-]+\.(jpeg|jpg|png|bmp)"))
                {
                    // Images live in a per-shop folder under Resources; a null shopcode falls back
                    // to the Resources folder itself.
                    string path = Path.Combine(Application.StartupPath, "Resources", LoginUserManager.Instance.UserEntity.shopcode??"");
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    string imagestr = string.Empty;
                    string uri = item.ToString();
                    // Example: "abc/12345678/Logo.png" becomes the file name
                    // "abc_12345678_logo.png", so each cached file sits flat in the shop folder.
                    string key = uri.Replace("/", "_").ToLower();
                    string localPath = path + "\\" + key;
                    // A local file is preferred; only a missing file leads to fetching the image
                    // from the uri.
                    if (File.Exists(localPath))
                    {
                        imagestr = ImageHelper.LocalUrlByBase64(localPath);
                    }
                    else
                    {
                        imagestr = ImageHelper.GetUrlBase64(uri, 1);
                    }

                    // The cache is keyed by the original uri, not the lowered key, and an existing
                    // entry is never replaced, so the first base64 stored for a uri is kept.
                    if (!GlobalContext.Instance.LogoMapper.ContainsKey(uri))
                        GlobalContext.Instance.LogoMapper.TryAdd(uri, imagestr);
                }
            }          

            return printer;
        }

    }
}
