/*
 * Enables a printer template. When the incoming data is marked open, matching stored templates are
 * set to status "0", stamped with the logged-in user's branch and saved in one bulk update. The
 * template for modelcode is then filled from the dynamic data by SetPrinterModelService and
 * inserted if missing or updated otherwise, returning the manager's result.
 */
using System.Collections.Generic;
using FendaTec;

using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Manager;
using FendaTec.Models;

using FendaTec.Actions;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// 启用打印机模板服务
    /// </summary>
    public class EnablePrinterModelService : ServiceSupplyLogic
    {
        NewPrintModelManager _PrinterModelManager = new NewPrintModelManager();

        public int EnablePrinterModel(dynamic templateDataModel,string modelcode)
        {
            // The dynamic data is compared at runtime, so only the exact value "1" runs the reset
            // step.
            if (templateDataModel.isopen == "1")
            {
                List<PrinterModel> list = new List<PrinterModel>();
                if (templateDataModel.drivertype == "1")
                {
                    // For driver type "1", class "1" matches without page width, while any other
                    // class also filters by pagewidth.
                    if (templateDataModel.modelclass == "1")
                    {
                        list = _PrinterModelManager.SearchModelList(templateDataModel.drivertype, templateDataModel.modeltype, templateDataModel.modelclass);
                    }
                    else
                    {
                        list = _PrinterModelManager.SearchModelList(templateDataModel.drivertype, templateDataModel.modeltype, templateDataModel.modelclass, templateDataModel.pagewidth);
                    }
                }
                else
                {
                    // Other driver types match on driver type and model type only.
                    list = _PrinterModelManager.SearchDriveModelList(templateDataModel.drivertype, templateDataModel.modeltype);
                }
                // A null or empty match list skips the bulk update.
                if (list!=null && list.Count>0)
                {
                    foreach (var item in list)
                    {
                        item.status = "0";
                        item.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    }
                    LogHelper.Info("启用无效模板 " + JsonConvert.SerializeObject(list), "设置模板", false);
                    _PrinterModelManager.UpdatePrinterModelList(list);
                }
            }

            // The lookup uses the modelcode argument, not a field of templateDataModel.
            PrinterModel entity = _PrinterModelManager.GetPrinterModelInfo(modelcode);
            if (entity == null)
            {
                PrinterModel p = new PrinterModel();
                p = new SetPrinterModelService().SetPrinterModel(p, templateDataModel);
                // The return value is treated as success when above zero.
                int r = _PrinterModelManager.InsertModel(p);
                string res = r > 0 ? "成功" : "失败";
                LogHelper.Info("启用模板最终保存 " + res, "设置模板", false);
                return r;
            }
            else
            {
                entity = new SetPrinterModelService().SetPrinterModel(entity,templateDataModel);
                int r = _PrinterModelManager.UpdateModel(entity);
                string res = r > 0 ? "成功" : "失败";
                LogHelper.Info("修改启用模板最终保存 " + res, "设置模板", false);
                return r;
            }
        }

    }
}
