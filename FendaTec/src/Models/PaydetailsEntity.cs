namespace FendaTec.Models
{
    /// <summary>
    /// 三联单支付明细
    /// </summary>
    public class PaydetailsEntity
    {
        public string payname { get; set; }

        public string payamount { get; set; }
    }
}
