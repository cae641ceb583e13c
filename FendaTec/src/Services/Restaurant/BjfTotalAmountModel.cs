/*
 * Plain data holders that pair a list of BjfModel items with totals: decimal amounts and used free
 * minutes in one, total minutes and used free minutes in the other.
 */
using System.Collections.Generic;
using FendaTec.Services.Restaurant.Response;

namespace FendaTec.Services.Restaurant
{
    public class BjfTotalAmountModel
    {
        public List<BjfModel> bjfList { get; set; }
        public decimal totalAmount;
        public decimal discountTotalAmount;
        public decimal discounttotal;
        public int useFreeMinutes;

        public BjfTotalAmountModel()
        {
        }
    }

    public class BjfTotalMinutes
    {
        public List<BjfModel> bjfList { get; set; }
        public int totalMinutes;
        public int useFreeMinutes;

        public BjfTotalMinutes()
        {
        }
    }
}
