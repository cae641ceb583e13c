namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 合桌更新桌台库存
    /// </summary>
    public class UpdateMergerTableStorageRequest
    {
        /// <summary>
        /// 桌台交易单号
        /// </summary>
        public string ticketcode { get; set; }
        
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }
    }
}
