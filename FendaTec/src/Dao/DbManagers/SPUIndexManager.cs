/*
 * Searches, lists and updates a commodity index table, always limited to the logged-in user's shop
 * and branch, which are read from LoginUserManager each time a query is built. The two search
 * methods build an OR filter from a keyword, an optional pricing list and flags. They then add the
 * shop and branch scope and leave out spucode "dbh-0000-0001". Results are grouped by spucode,
 * ordered, and returned as one page in an anonymous object. GetExactBasicCommodityByIndex matches
 * whole codes, while GetBasicCommodityByIndex matches substrings. The update methods set
 * selloutnum by skucode and add to clickcount by spucode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;
using SqlSugar;

namespace FendaTec.Dao.DbManagers
{
    public class SPUIndexManager : DbContext<SPUIndexEntity>
    {
        /// <summary>
        /// Returns every row of the current shop and branch without paging; the two chained Where
        /// calls combine as AND.
        /// </summary>
        public List<SPUIndexEntity> GetList()
        {
            return Db.Queryable<SPUIndexEntity>().Where(it => it.shopcode == LoginUserManager.Instance.UserEntity.shopcode)
                .Where(it => it.branchcode == LoginUserManager.Instance.UserEntity.branchcode).ToList();
        }

        /// <summary>
        /// Finds items of the current shop and branch by keyword. pricing is a comma list, codetype
        /// narrows which code is matched, and sorttype picks the order.
        /// </summary>
        public object GetExactBasicCommodityByIndex(int pageindex, int pagesize, string keyword, string pricing, bool showDefaultRequired = true, string ismodifyprice = "0",
            string codetype = "0", string transmaingoods = "0", string sorttype = "0")
        {
            // extbarcodes holds comma-separated codes. These patterns match the keyword only as a
            // whole entry, so "12" matches "5,12,7" and "7,12" but not "5,123".
            var containsStr = $",{keyword},";
            var endsWithStr = $",{keyword}";
            var startsWithStr = $"{keyword},";
            // Empty entries are dropped, so "P1,,P2" gives two values and an empty pricing string
            // gives none, which switches the mnemonic branch below to its unrestricted form.
            var priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // The branches are ORed, so a row passes on any code match, or on a mnemonic match,
            // or, with showDefaultRequired, on required "1" whatever the keyword. Example: keyword
            // "ab" with pricing "P1" admits mnemonic "ab" rows only when their pricing is "P1".
            var queryFun = new Expressionable<SPUIndexEntity>()
                            .Or(p =>   //通用查询
                                p.barcode == keyword || p.spucode == keyword || p.extbarcodes.Contains(containsStr)
                                || SqlFunc.EndsWith(p.extbarcodes, endsWithStr)
                                || SqlFunc.StartsWith(p.extbarcodes, startsWithStr)
                                || p.extbarcodes == keyword
                            )
                            .OrIF(priclist.Count() <= 0, p => p.mnemonic == keyword)           //通过助记码查询，需要做会员条码判断
                            .OrIF(priclist.Count() > 0, p => p.mnemonic == keyword && priclist.Contains(p.pricing))
                            .OrIF(showDefaultRequired, p => p.required == "1")                 //必备查询
                            .ToExpression();
            // Any codetype other than "0" replaces the general filter, so required items are no
            // longer added: "1" matches barcodes, "2" matches spucode and "3" matches mnemonic.
            if (!string.IsNullOrEmpty(codetype) && codetype != "0")
            {
                queryFun = new Expressionable<SPUIndexEntity>()
                            .OrIF((codetype == "1"), p =>
                                p.barcode == keyword || p.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(p.extbarcodes, endsWithStr) ||
                                SqlFunc.StartsWith(p.extbarcodes, startsWithStr) || p.extbarcodes == keyword)
                            .OrIF((codetype == "2"), p => p.spucode == keyword)
                            .OrIF((codetype == "3" && priclist.Count() <= 0), p => p.mnemonic == keyword)           //通过助记码查询，需要做会员条码判断
                            .OrIF((codetype == "3" && priclist.Count() > 0), p => p.mnemonic == keyword && priclist.Contains(p.pricing))
                            .ToExpression();
            }
            // ToPageList fills total through ref with the count of all matching rows, not just the
            // rows of the returned page.
            var total = 0;
            // Unless transmaingoods is "1", rows with commodityclassify "3" and combineexptype "1"
            // are dropped. Grouping by spucode yields one row per spucode. The orderings stack, so
            // codetype "1" with sorttype "0" sorts by barcode first and then by cashordernum
            // descending. A sorttype other than "0" or "1" adds no popularity order.
            var comlist = Db.Queryable<SPUIndexEntity>()
                .Where(p => p.shopcode == LoginUserManager.Instance.UserEntity.shopcode && p.branchcode == LoginUserManager.Instance.UserEntity.branchcode && p.spucode != "dbh-0000-0001")
                .Where(queryFun)
                .WhereIF(transmaingoods != "1", p => p.commodityclassify != "3" || (p.commodityclassify == "3" && p.combineexptype != "1"))  //是否可以转换主商品
                .GroupBy(p => p.spucode)
                .OrderByIF(codetype == "1", p => p.barcode)
                .OrderByIF(codetype == "2", p => p.spucode)
                .OrderByIF(sorttype == "0", p => p.cashordernum, OrderByType.Desc)
                .OrderByIF(sorttype == "1", p => p.clickcount, OrderByType.Desc)
                .ToPageList(pageindex, pagesize, ref total);

            // Echoes the paging inputs and the keyword next to total and the page rows so the
            // caller can render paging without keeping its own state.
            var result = new
            {
                total,
                rows = comlist,
                pageindex,
                pagesize,
                keyword
            };
            return result;

        }

        /// <summary>
        /// Same as GetExactBasicCommodityByIndex, but every code and the name only have to contain the keyword.
        /// With ismodifyprice "1", items with required, speclevel or unitlevel "1" are left out.
        /// </summary>
        public object GetBasicCommodityByIndex(int pageindex, int pagesize, string keyword, string pricing, bool showDefaultRequired = true, string ismodifyprice = "0",
            string codetype = "0", string transmaingoods = "0", string sorttype = "0")
        {
            var priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Unlike the exact search, the name is searched as well, and keyword "12" also matches
            // extbarcodes "5,123" because any substring counts.
            var queryFun = new Expressionable<SPUIndexEntity>()
                            .Or(p => SqlFunc.Contains(p.barcode, keyword) || SqlFunc.Contains(p.extbarcodes, keyword)
                                || SqlFunc.Contains(p.spucode, keyword) || SqlFunc.Contains(p.commodityname, keyword))
                            .OrIF(priclist.Count() <= 0, p => SqlFunc.Contains(p.mnemonic, keyword))
                            .OrIF(priclist.Count() > 0, p => SqlFunc.Contains(p.mnemonic, keyword) && priclist.Contains(p.pricing))
                            .OrIF(showDefaultRequired, p => p.required == "1")
                            .ToExpression();
            if (!string.IsNullOrEmpty(codetype) && codetype != "0")
            {
                // As in the exact search, a codetype other than "0" drops both the name match and
                // the required-item branch.
                queryFun = new Expressionable<SPUIndexEntity>()
                            .OrIF((codetype == "1"), p => SqlFunc.Contains(p.barcode, keyword) || SqlFunc.Contains(p.extbarcodes, keyword))
                            .OrIF((codetype == "2"), p => SqlFunc.Contains(p.spucode, keyword))
                            .OrIF((codetype == "3" && priclist.Count() <= 0), p => SqlFunc.Contains(p.mnemonic, keyword))
                            .OrIF((codetype == "3" && priclist.Count() > 0), p => SqlFunc.Contains(p.mnemonic, keyword) && priclist.Contains(p.pricing))
                            .ToExpression();
            }
            var total = 0;
            // Uses the same scope, exclusions, grouping, ordering and paging as the exact search,
            // plus the ismodifyprice filter before grouping.
            var comlist = Db.Queryable<SPUIndexEntity>()
                .Where(p => p.shopcode == LoginUserManager.Instance.UserEntity.shopcode && p.branchcode == LoginUserManager.Instance.UserEntity.branchcode && p.spucode != "dbh-0000-0001")
                .Where(queryFun)
                .WhereIF(transmaingoods != "1", p => p.commodityclassify != "3" || (p.commodityclassify == "3" && p.combineexptype != "1"))
                .WhereIF(ismodifyprice == "1", p => p.required != "1" && p.speclevel != "1" && p.unitlevel != "1")
                .GroupBy(p => p.spucode)
                .OrderByIF(codetype == "1", p => p.barcode)
                .OrderByIF(codetype == "2", p => p.spucode)
                .OrderByIF(sorttype == "0", p => p.cashordernum, OrderByType.Desc)
                .OrderByIF(sorttype == "1", p => p.clickcount, OrderByType.Desc)
                .ToPageList(pageindex, pagesize, ref total);

            return new
            {
                total,
                rows = comlist,
                pageindex,
                pagesize,
                keyword
            };
        }

        /// <summary>
        /// Stores the given string as is on every row with this skucode; rows are matched by
        /// skucode here, not by spucode.
        /// </summary>
        public void UpdateSellOutNum(string skucode, string selloutnum)
        {
            Db.Updateable<SPUIndexEntity>().SetColumns(it => it.selloutnum == selloutnum)
           .Where(it => it.skucode == skucode).ExecuteCommand();
        }

        /// <summary>
        /// The argument is a delta: a stored 5 with clickcount 2 becomes 7. The result drives the
        /// sorttype "1" ordering of both searches.
        /// </summary>
        public void UpdateClickCount(string spucode, int clickcount)
        {
            // The addition runs in SQL on the stored value, and applies to every row with this
            // spucode.
            Db.Updateable<SPUIndexEntity>().SetColumns(it => it.clickcount == it.clickcount + clickcount)
           .Where(it => it.spucode == spucode).ExecuteCommand();
        }
    }
}
