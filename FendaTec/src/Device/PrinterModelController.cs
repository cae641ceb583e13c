/*
 * Manages print templates for the logged-in shop. It creates, edits, toggles, searches and deletes
 * PrinterModel records through NewPrintModelManager, and builds a default triplicate ticket layout
 * when none is stored. The shop code captured at construction scopes new records, searches and the
 * lookup of the active template. Enabling a template (status "1") first sets the currently active
 * template of the same model type and driver type to "0". Each method creates its own manager, so
 * calls share no data-access state.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Core.Container;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device
{
    [Context]
    public class PrinterModelController : ServiceSupplyLogic
    {
        /// <summary>
        /// Copied from the logged-in user when the controller is constructed; an existing instance
        /// keeps this value even if the login changes later.
        /// </summary>
        private string _Shopcode;

        public PrinterModelController()
        {
            this._Shopcode = Manager.LoginUserManager.Instance.UserEntity.shopcode;
        }

        /// <summary>
        /// Returns the style registered in the link map for this barcode if there is one; otherwise
        /// it tries to derive a new style from the barcode text itself.
        /// </summary>
        private BarcodeStyleEntity ResolveBarStyle(string barcode)
        {
            var linkmap = Core.RootFac.Root.GetService<Core.InterFaces.ILinkMaps>();
            if (linkmap.HasBarcodeStyle(barcode))
            {
                return linkmap.GetBarcodeStyle(barcode);
            }
            else
            {
                // An unregistered barcode must be F, three digits, W, three digits, then uppercase
                // letters or digits, e.g. F123W456AB; anything else yields null.
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex("^F\\d{3}W\\d{3}[A-Z0-9]+$");
                if (!rx.IsMatch(barcode))
                {
                    return null;
                }
                var temp = BarcodeResolver.Resolvestyle(barcode, barcode);
                // A derived style is discarded (null) when HasSimilarStyle reports a match for its
                // length and department number, so only styles without such a match are returned.
                if (linkmap.HasSimilarStyle(temp.length, temp.departmentnum))
                {
                    return null;
                }
                else
                {
                    return temp;
                }
            }
        }

        /// <summary>
        /// Loads the shop's active template of type "11" with an empty driver type and deserializes
        /// its JSON model into a TriplicateModelEntity. When none is stored, the built-in default
        /// layout is returned instead; memberid only matters for that default.
        /// </summary>
        public TriplicateModelEntity GetTripModel(string memberid)
        {
            NewPrintModelManager manager = new NewPrintModelManager();
            var tripmodel = manager.GetInitModelEntity(this._Shopcode, "11", "");
            if (tripmodel == null)
            {
                return this.GetDefaultTripModel(memberid);
            }
            else
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<TriplicateModelEntity>(tripmodel.model);
            }
        }

        /// <summary>
        /// Inserts a new template stamped with the current time (converted to a long and stored as
        /// text) and the shop code. When it arrives enabled, the active template for the same model
        /// and driver type is switched off first. Always returns an empty string.
        /// </summary>
        public string AddModel(PrinterModel p)
        {
            if ("1".Equals(p.status))
            {
                //必须关闭之前的模板
                this.ClosePrinterModel(p.modeltype, p.drivertype);
            }
            p.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            p.rangecode = this._Shopcode;
            NewPrintModelManager manager = new NewPrintModelManager();
            manager.InsertModel(p);
            return "";
        }

        /// <summary>
        /// Same insert without touching any other template's status, so a template enabled here can
        /// sit beside one that is already active.
        /// </summary>
        public string AddModelPure(PrinterModel p)
        {
            p.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            p.rangecode = this._Shopcode;
            NewPrintModelManager manager = new NewPrintModelManager();
            manager.InsertModel(p);
            return "";
        }

        public int GetModelNum(string type)
        {
            return new NewPrintModelManager().GetModelNum(type, this._Shopcode);
        }

        /// <summary>
        /// Updates the template with this guid and returns an error message, or an empty string on
        /// success.
        /// </summary>
        public string EditModel(PrinterModel p)
        {

            if ("1".Equals(p.status))
            {
                //必须关闭之前的模板
                this.ClosePrinterModel(p.modeltype, p.drivertype);
            }
            NewPrintModelManager manager = new NewPrintModelManager();
            var oldmodel = manager.GetModelEntityByGuid(p.guid);
            if (oldmodel == null)
            {
                return "原模板不存在";
            }
            // uid, createtime and rangecode come from the stored record, so an edit cannot change
            // the record's identity, creation time or owning shop.
            p.uid = oldmodel.uid;
            p.createtime = oldmodel.createtime;
            p.rangecode = oldmodel.rangecode;
            manager.EditModel(p);
            return "";
        }

        /// <summary>
        /// Toggles a template's status. An enabled template is simply disabled. A disabled one
        /// first switches off the current active template of its model and driver type, then
        /// becomes active. Returns false only when the guid is not found.
        /// </summary>
        public bool InitModel(string guid)
        {
            bool result = false;
            NewPrintModelManager manager = new NewPrintModelManager();
            var p = manager.GetModelEntityByGuid(guid);
            if (p != null)
            {
                if ("1".Equals(p.status))
                {
                    p.status = "0";
                }
                else
                {
                    this.ClosePrinterModel(p.modeltype, p.drivertype);
                    p.status = "1";
                }
                manager.EditModel(p);
                result = true;
            }
            return result;
        }

        public void DelPrintModel(string guid)
        {
            NewPrintModelManager manager = new NewPrintModelManager();
            manager.DeleteModelEntityByGuid(guid);
        }

        public PrinterModel GetPrinterModelbyGuid(string guid)
        {
            NewPrintModelManager manager = new NewPrintModelManager();
            return manager.GetModelEntityByGuid(guid);
        }

        public List<PrinterModel> GetPrinterModels(string[] types, string[] status, string driverType = "", string autoposstatus = "")
        {
            NewPrintModelManager manager = new NewPrintModelManager();
            // A null search result becomes an empty list, so callers can iterate without checking
            // for null; empty driverType and autoposstatus are passed through as given.
            return manager.SearchModel(this._Shopcode, types, status, driverType, autoposstatus) ?? new List<PrinterModel>();
        }

        /// <summary>
        /// Finds the shop's active template for this model type and driver type and sets its status
        /// to "0"; when there is none, nothing is written.
        /// </summary>
        private void ClosePrinterModel(string type, string drivertype)
        {
            NewPrintModelManager manager = new NewPrintModelManager();
            var oldmodel = manager.GetInitModelEntity(this._Shopcode, type, drivertype);
            if (oldmodel != null)
            {
                oldmodel.status = "0";
                manager.EditModel(oldmodel);
            }
        }

        /// <summary>
        /// Builds the fallback triplicate layout in code: title, header, item-column, footer and
        /// pay-type paragraphs plus a member-balance paragraph, on an overall width of 800. Each
        /// cell comes from GetText with a data key, a width, a font size and an optional constant
        /// caption.
        /// </summary>
        private TriplicateModelEntity GetDefaultTripModel(string memberid = "")
        {
            TriplicateModelEntity ds = new TriplicateModelEntity();
            // The branch name takes the full 780 width at font size 20, and its last argument
            // allows up to 2 lines.
            DriveTextEntity branchNameText = this.GetText("branchname", "780", "20", "", "宋体", "0", "1", "1", "0", "#000000", "#000000", "1", "2");
            ParagraphEntity titleParagraph = new ParagraphEntity()
            {
                list = new List<DriveTextEntity>() { branchNameText },
                modeltype = "0",
                autopos = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0"
            };
            // Header cells pass "0" as the alignment argument, while item and footer cells keep
            // GetText's default of "1".
            DriveTextEntity saleTimeText = this.GetText("saletime", "220", "10", "销售日期：", "宋体", "0", "0");
            DriveTextEntity memberNameText = this.GetText("membername", "185", "10", "顾客：", "宋体", "0", "0");
            DriveTextEntity accountText = this.GetText("account", "180", "10", "账户余额：", "宋体", "0", "0");
            DriveTextEntity pointsBalanceText = this.GetText("pointsBalance", "200", "10", "积分余额：", "宋体", "0", "0");
            DriveTextEntity tradeNameText = this.GetText("tradename", "115", "10", "交易类型：", "宋体", "0", "0");
            DriveTextEntity cashierNameText = this.GetText("cashiername", "190", "10", "收银员：", "宋体", "0", "0");
            DriveTextEntity assistantNameText = this.GetText("assistantname", "225", "10", "导购员：", "宋体", "0", "0");
            DriveTextEntity ticketCodeText = this.GetText("ticketcode", "260", "10", "订单号：", "宋体", "0", "0");
            List<DriveTextEntity> headerTexts = new List<DriveTextEntity>();
            headerTexts.Add(saleTimeText);
            headerTexts.Add(memberNameText);
            // Without a member some header widths change: sale time goes from 220 to 270, member
            // name from 185 to 225, cashier from 190 to 170 and order number from 260 to 560.
            // Trade name and assistant keep 115 and 225.
            if (string.IsNullOrEmpty(memberid))
            {
                saleTimeText.width = "270";
                memberNameText.width = "225";
                tradeNameText.width = "115";
                cashierNameText.width = "170";
                assistantNameText.width = "225";
                ticketCodeText.width = "560";
            }
            headerTexts.Add(tradeNameText);
            headerTexts.Add(cashierNameText);
            headerTexts.Add(assistantNameText);
            headerTexts.Add(ticketCodeText);
            ParagraphEntity headerParagraph = new ParagraphEntity()
            {
                list = headerTexts,
                modeltype = "0",
                autopos = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0"
            };
            // Item columns pass "15" as drawline. Their widths sum to
            // 110+130+175+80+55+60+60+50+60 = 780, the same width as the title.
            DriveTextEntity spuCodeText = this.GetText("spucode", "110", "10", "货号", "宋体", "15");
            DriveTextEntity barcodeText = this.GetText("barcode", "130", "10", "条形码", "宋体", "15");
            DriveTextEntity commodityNameText = this.GetText("commodityname", "175", "10", "商品名称", "宋体", "15");
            DriveTextEntity specValueText = this.GetText("specvalue", "80", "10", "规格", "宋体", "15");
            DriveTextEntity unitNameText = this.GetText("unitname", "55", "10", "单位", "宋体", "15");
            DriveTextEntity salePriceText = this.GetText("saleprice", "60", "10", "原价(元)", "宋体", "15");
            DriveTextEntity discountSalePriceText = this.GetText("discountsaleprice", "60", "10", "折后价(元)", "宋体", "15");
            DriveTextEntity saleNumsText = this.GetText("salenums", "50", "10", "数量", "宋体", "15");
            DriveTextEntity paySalePriceText = this.GetText("paysaleprice", "60", "10", "小计(元)", "宋体", "15");
            List<DriveTextEntity> itemColumnTexts = new List<DriveTextEntity>()
            {
                spuCodeText,
                barcodeText,
                commodityNameText,
                specValueText,
                unitNameText,
                salePriceText,
                discountSalePriceText,
                saleNumsText,
                paySalePriceText
            };
            ParagraphEntity itemParagraph = new ParagraphEntity()
            {
                list = itemColumnTexts,
                modeltype = "0",
                autopos = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0"
            };
            DriveTextEntity spaceText = this.GetText("space", "110", "10", " ", "宋体", "15");
            DriveTextEntity countDescText = this.GetText("countdesc", "130", "10", "合计", "宋体", "15");
            // 430 equals the name, spec, unit, price and discounted-price columns
            // (175+80+55+60+60). The footer's 110, 130, 430, 50 and 60 therefore also total 780,
            // and the quantity and subtotal totals match the 50 and 60 widths of the item columns
            // above them.
            DriveTextEntity totalPriceStrText = this.GetText("totalpricestr", "430", "10", "", "宋体", "15");
            DriveTextEntity totalNumText = this.GetText("totalnum", "50", "10", "", "宋体", "15");
            DriveTextEntity totalPriceText = this.GetText("totalprice", "60", "10", "", "宋体", "15");
            // The remark spans the full 780 width and allows up to 4 lines; total and paytotal
            // below take 390 each, half of 780.
            DriveTextEntity remarkText = this.GetText("remark", "780", "10", "备注：", "宋体", "0", "0", "1", "0", "#000000", "#000000", "1", "4");
            DriveTextEntity totalText = this.GetText("total", "390", "10", "应收：", "宋体", "0", "0");
            DriveTextEntity payTotalText = this.GetText("paytotal", "390", "10", "实收：", "宋体", "0", "0");
            List<DriveTextEntity> footerTexts = new List<DriveTextEntity>
            {
                spaceText,
                countDescText,
                totalPriceStrText,
                totalNumText,
                totalPriceText,
                remarkText,
                totalText,
                payTotalText
            };
            ParagraphEntity footerParagraph = new ParagraphEntity()
            {
                list = footerTexts,
                modeltype = "0",
                autopos = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0"
            };
            DriveTextEntity payTypeDescText = this.GetText("paytypedesc", "80", "10", "收款方式：", "宋体", "0", "0");
            DriveTextEntity payTypeText = this.GetText("paytype", "240", "10", "", "宋体", "0", "0");
            List<DriveTextEntity> payTypeTexts = new List<DriveTextEntity>
            {
                payTypeDescText,
                payTypeText
            };
            // The pay-type and member-balance paragraphs use alignment "0", while the other
            // paragraphs use "1".
            ParagraphEntity payTypeParagraph = new ParagraphEntity()
            {
                list = payTypeTexts,
                modeltype = "0",
                autopos = "1",
                alignment = "0",
                linealignment = "1",
                angle = "0"
            };
            ds.title = titleParagraph;
            ds.ticketheader = headerParagraph;
            ds.orderinfoticket = itemParagraph;
            ds.ticketfooter = footerParagraph;
            ds.paytype = payTypeParagraph;
            ds.width = "800";
            //会员
            DriveTextEntity memberAccountDescText = this.GetText("memberaccountdesc", "80", "10", "会员余额：", "宋体", "0", "0");
            DriveTextEntity memberAccountText = this.GetText("memberaccount", "240", "10", "", "宋体", "0", "0");
            List<DriveTextEntity> memberstta = new List<DriveTextEntity>
            {
                memberAccountDescText,
                memberAccountText
            };
            ParagraphEntity memberAccountParagraph = new ParagraphEntity()
            {
                list = memberstta,
                modeltype = "0",
                autopos = "1",
                alignment = "0",
                linealignment = "1",
                angle = "0"
            };
            ds.memberaccount = memberAccountParagraph;
            return ds;
        }

        /// <summary>
        /// Factory for one text cell. Every value is a string, and callers that omit them get 宋体 as
        /// the font, black brush and pen, pen width 1 and up to 2 lines.
        /// </summary>
        private DriveTextEntity GetText(string type, string width, string fontsize, string consttext = "", string fontname = "宋体", string drawline = "0", string alignment = "1", string linealignment = "1", string fontstyle = "0", string brushcolor = "#000000", string pencolor = "#000000", string penwidth = "1", string maxline = "2")
        {
            return new DriveTextEntity()
            {
                type = type,
                width = width,
                drawline = drawline,
                fontname = fontname,
                alignment = alignment,
                brushcolor = brushcolor,
                consttext = consttext,
                fontsize = fontsize,
                fontstyle = fontstyle,
                linealignment = linealignment,
                maxline = maxline,
                pencolor = pencolor,
                penwidth = penwidth
            };
        }

        //批量删除
        public int DeleteModelByIds(List<string> ids)
        {
            // Passes the id list to the manager and returns its integer result unchanged.
            NewPrintModelManager manager = new NewPrintModelManager();
            return manager.DeleteModelByIds(ids);
        }
    }
}
