/*
 * Adds or edits a printer template through the "addOrEditPrintModel" mapper. AddOrEditPrintModel
 * converts the payload to a PrinterModel and hands it to AddOrEditModel. That method validates the
 * barcode style, enforces a per-type template limit on adds, then calls
 * PrinterModelController.AddModel or EditModel. Both return a string that is empty on success and
 * otherwise becomes the error message. Only on success is the style registered in ILinkMaps.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "addOrEditPrintModel")]
    public class AddOrEditPrintModelService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditPrintModel(dynamic obj)
        {
            PrinterModel model = obj.ToObject<PrinterModel>();
            return AddOrEditModel(model);
        }
        /// <summary>
        /// This method is public, so it can be called directly with a PrinterModel without a
        /// dynamic payload.
        /// </summary>
        public ServiceResult AddOrEditModel(PrinterModel p)
        {
            PrinterModelController pc = new PrinterModelController();
            string bo = string.Empty;

            //condition barcodestyle  check if has same style in db

            if (!string.IsNullOrEmpty(p.barcodestyle)&&!ResolveBarStyle(p.barcodestyle))
            {
                return new ServiceResult(){IsSuccess = false,ErrorMessge = "此标识位已被其他条码占用，请更改！"};
            }
            if (string.IsNullOrEmpty(p.guid))
            {
                #region 增加时限制模料不能超过设置上限
                // The limit comes from a ConfigCenterAttribute on the enum member that modeltype
                // parses to, and falls back to 1 when the member has none.
                PrintModelConfigcodeEnums _enum = (PrintModelConfigcodeEnums) int.Parse(p.modeltype);
                var _pict = _enum.GetType().GetField(_enum.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                int max = 1;
                if (_pict.Length > 0)
               {
                   max = ((ConfigCenterAttribute) _pict[0]).max;
               }
                // For example, if max is 3 and GetModelNum already returns 3, the add is refused.
                // With the default of 1, a single existing template of that type blocks another.
                if (pc.GetModelNum(p.modeltype) >= max)
                {
                    return new ServiceResult(){IsSuccess = false,ErrorMessge = "当前模板数量达到上限"};
                }
                #endregion
             
                // The GUID is set before AddModel and is returned in Data on success.
                p.guid = Guid.NewGuid().ToString();
             
                bo = pc.AddModel(p);
            }
            else
            {
                
                bo = pc.EditModel(p);
            }
            // An empty string from AddModel or EditModel means success, and any other text is
            // passed back unchanged as ErrorMessge.
            if(string.IsNullOrEmpty(bo))
            {
                //condition barcodestyle 
            if (!string.IsNullOrEmpty(p.barcodestyle))
            {
                // The style is registered under the template name, and only after the store
                // succeeded.
                RootFac.Root.GetService<ILinkMaps>().AddBarcodestyle(BarcodeResolver.Resolvestyle(p.name, p.barcodestyle));
            }

                return new ServiceResult() { Data = new { guid = p.guid }, IsSuccess = true };
            }
            else
                return new ServiceResult() { IsSuccess = false,ErrorMessge = bo};
        }

        //condition barcodestyle
        public bool ResolveBarStyle(string barcode)
        {
            // This applies the same acceptance rules as AddOrEditDeviceService: an already
            // registered style passes, while a new one must match the pattern and must not clash
            // with an existing length and departmentnum.
            if(RootFac.Root.GetService<ILinkMaps>().HasBarcodeStyle(barcode))
                return true;
            Regex reg = new Regex(@"^F\d{3}W\d{3}[A-Z0-9]+$");
            if (!reg.IsMatch(barcode))
                return false;
            BarcodeStyleEntity style = BarcodeResolver.Resolvestyle(barcode, barcode);
            if (RootFac.Root.GetService<ILinkMaps>().HasSimilarStyle(style.length, style.departmentnum))
                return false;
            return true;
        }
    }
}
