/*
 * Validates and saves a barcode style from the addOrEditBarcodeStyle request. It rejects an empty
 * style, or a new style that is already taken. It then resolves the style text into an entity.
 * Finally it either adds that entity or replaces the stored entry named by oldstyle. Every store
 * access goes through the ILinkMaps service from RootFac.Root. Each rejection returns IsSuccess
 * false with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "addOrEditBarcodeStyle")]
    public class AddOrEditBarcodeService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditBarcodeScale(dynamic obj)
        {
            string style = obj.style;
            string name = obj.name;
            string oldstyle = obj.oldstyle;
            if (string.IsNullOrEmpty(style))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "条码格式为空或不存在" };
            }
            // The taken-style check is skipped when style equals oldstyle, so saving an edit
            // without changing the style does not clash with its own record.
            if (style != oldstyle && RootFac.Root.GetService<ILinkMaps>().HasBarcodeStyle(style))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "该条码格式已存在" };
            }
            // A null entity means the style text did not fit the resolver's rules.
            BarcodeStyleEntity barcodeEntity = BarcodeResolver.GetBarcodeStyle(name, style);
            if(barcodeEntity == null)
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "条码格式不匹配规则" };
            }
           
            // An empty oldstyle marks a new style; any other value means an edit of the style
            // stored under oldstyle.
            if (string.IsNullOrEmpty(oldstyle))
            {
                if (RootFac.Root.GetService<ILinkMaps>().HasSimilarStyle(barcodeEntity.length, barcodeEntity.departmentnum))
                {
                    return new ServiceResult { IsSuccess = false, ErrorMessge = "此标识位已被其他条码占用，请更改！" };
                }
                RootFac.Root.GetService<ILinkMaps>().AddBarcodestyle(barcodeEntity);

            }
            else
            {
                List<BarcodeStyleEntity> list = RootFac.Root.GetService<ILinkMaps>().GetBarcodeStyles();
                // Another stored style with the same length and departmentnum blocks the edit. The
                // record being edited is left out, so it can keep its own values.
                if (list.Count(i => i.length == barcodeEntity.length && i.departmentnum == barcodeEntity.departmentnum && i.style != oldstyle) > 0) {
                    return new ServiceResult { IsSuccess = false, ErrorMessge = "此标识位已被其他条码占用，请更改！" };
                }
                var temp = list.FirstOrDefault(i => i.style == oldstyle);
                // If no stored record has oldstyle, the entity is added as new instead.
                if (temp == null)
                {
                    RootFac.Root.GetService<ILinkMaps>().AddBarcodestyle(barcodeEntity);
                    return new ServiceResult { IsSuccess = true };
                }
                // Copies uid, createtime and rangecode from the stored record, so the replacement
                // carries them over.
                barcodeEntity.uid = temp.uid;
                barcodeEntity.createtime = temp.createtime;
                barcodeEntity.rangecode = temp.rangecode;
                RootFac.Root.GetService<ILinkMaps>().EditBarcodestyle(barcodeEntity, oldstyle);
               
            }
            return new ServiceResult { IsSuccess = true };
        }

        private BarcodeStyleEntity GetBarStyle(string barcode, string name)
        {
            // Accepts F, three digits, W, three digits, then one or more capital letters or
            // digits, e.g. F123W456A1.
            Regex regex= new Regex("^F\\d{3}W\\d{3}[A-Z0-9]+$");
            if (!regex.IsMatch(barcode)) {
                return null;
            }
            return BarcodeResolver.Resolvestyle(name, barcode);
        }
    }
}
