/*
 * Accumulates shift payment totals for one payment type in memory and then persists them. Each
 * Save*Info call bumps a set of string counters by one and adds the amount to the matching string
 * totals. SavePayType then writes the entity through DBUtils.Instance.DbManager.SaveOrUpdate, and
 * nothing is stored before that call.
 */
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class DutyPayTotalManager
    {
        private DutyPayTotalEntity _Paytype;
        public DutyPayTotalManager(DutyPayTotalEntity paytype)
        {
            _Paytype = paytype;
        }
        /// <summary>
        /// 处理销售信息
        /// </summary>
        /// <param name="paytotal"></param>
        public void SaveCommoditySaleInfo(float paytotal)
        {
            // Updates four count/total pairs: sale, commodity sale, commodity total and overall
            // total. Example: salenum "3" and saletotal "10.5" with paytotal 2.25 become "4" and
            // the formatted form of 12.75.
            _Paytype.salenum = (int.Parse(_Paytype.salenum) + 1).ToString();
            // float.Parse and ToString follow the current culture, and the sum is passed through
            // StringFloatFormat(2) before being stored back as text.
            _Paytype.saletotal = (float.Parse(_Paytype.saletotal) + paytotal).ToString().StringFloatFormat(2);
            // Every field read must hold numeric text: int.Parse and float.Parse throw on null,
            // empty or non-numeric values, and a throw partway through leaves the earlier fields
            // already changed.
            _Paytype.commoditysalenum = (int.Parse(_Paytype.commoditysalenum) + 1).ToString();
            _Paytype.commoditysaletotal = (float.Parse(_Paytype.commoditysaletotal) + paytotal).ToString().StringFloatFormat(2);
            _Paytype.commoditytotalnum = (int.Parse(_Paytype.commoditytotalnum) + 1).ToString();
            _Paytype.commoditytotalpay = (float.Parse(_Paytype.commoditytotalpay) + paytotal).ToString().StringFloatFormat(2);
            _Paytype.totalnum = (int.Parse(_Paytype.totalnum) + 1).ToString();
            _Paytype.totalpay = (float.Parse(_Paytype.totalpay) + paytotal).ToString().StringFloatFormat(2);
        }

        /// <summary>
        /// 处理商品退货信息
        /// </summary>
        /// <param name="paytotal"></param>
        public void SaveCommodityReturnInfo(float paytotal)
        {         
            // Returns add paytotal as given, so the sign of the amount is up to the caller;
            // commoditytotalnum and totalnum count returns along with sales.
            _Paytype.returnnum = (int.Parse(_Paytype.returnnum) + 1).ToString();
            _Paytype.returntotal = (float.Parse(_Paytype.returntotal) + paytotal).ToString().StringFloatFormat(2);

            _Paytype.commodityreturnnum = (int.Parse(_Paytype.commodityreturnnum) + 1).ToString();
            _Paytype.commodityreturntotal = (float.Parse(_Paytype.commodityreturntotal) + paytotal).ToString().StringFloatFormat(2);

            _Paytype.commoditytotalnum = (int.Parse(_Paytype.commoditytotalnum) + 1).ToString();
            _Paytype.commoditytotalpay = (float.Parse(_Paytype.commoditytotalpay) + paytotal).ToString().StringFloatFormat(2);

            _Paytype.totalnum = (int.Parse(_Paytype.totalnum) + 1).ToString();
            _Paytype.totalpay = (float.Parse(_Paytype.totalpay) + paytotal).ToString().StringFloatFormat(2);
        }
        /// <summary>
        /// 处理储值销售信息 
        /// </summary>
        /// <param name="paytotal"></param>
        public void SaveCardSaleInfo(float paytotal)
        {
            // Card sales update sale, card sale, card total and overall total; the commodity
            // fields are untouched.
            _Paytype.salenum = (int.Parse(_Paytype.salenum) + 1).ToString();
            _Paytype.saletotal = (float.Parse(_Paytype.saletotal) + paytotal).ToString().StringFloatFormat(2);
            _Paytype.cardsalenum = (int.Parse(_Paytype.cardsalenum) + 1).ToString();
            _Paytype.cardsaletotal = (float.Parse(_Paytype.cardsaletotal) + paytotal).ToString().StringFloatFormat(2);
            _Paytype.cardtotalnum = (int.Parse(_Paytype.cardtotalnum) + 1).ToString();
            _Paytype.cardtotalpay = (float.Parse(_Paytype.cardtotalpay) + paytotal).ToString().StringFloatFormat(2);
            _Paytype.totalnum = (int.Parse(_Paytype.totalnum) + 1).ToString();
            _Paytype.totalpay = (float.Parse(_Paytype.totalpay) + paytotal).ToString().StringFloatFormat(2);
        }
        /// <summary>
        /// 处理账户退货
        /// </summary>
        /// <param name="paytotal"></param>
        public void SaveCardReturnInfo(float paytotal)
        {
            // Card returns update return, card return, card total and overall total, again adding
            // paytotal unchanged.
            _Paytype.returnnum = (int.Parse(_Paytype.returnnum) + 1).ToString();
            _Paytype.returntotal = (float.Parse(_Paytype.returntotal) + paytotal).ToString().StringFloatFormat(2);
           
            _Paytype.cardreturnnum = (int.Parse(_Paytype.cardreturnnum) + 1).ToString();
            _Paytype.cardreturntotal = (float.Parse(_Paytype.cardreturntotal) + paytotal).ToString().StringFloatFormat(2);
            
            _Paytype.cardtotalnum = (int.Parse(_Paytype.cardtotalnum) + 1).ToString();
            _Paytype.cardtotalpay = (float.Parse(_Paytype.cardtotalpay) + paytotal).ToString().StringFloatFormat(2);
          
            _Paytype.totalnum = (int.Parse(_Paytype.totalnum) + 1).ToString();
            _Paytype.totalpay = (float.Parse(_Paytype.totalpay) + paytotal).ToString().StringFloatFormat(2);
        }

        /// <summary>
        /// Persists the in-memory counters; call it after the Save*Info updates, since those only
        /// change fields on the entity.
        /// </summary>
        public void SavePayType()
        {
            DBUtils.Instance.DbManager.SaveOrUpdate(_Paytype);            
        }
    }
}
