namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// One table on a bill: its table code and diner count, both as strings.
    /// </summary>
    public class BillTableDetailsEntity
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }

        /// <summary>
        ///用餐人数
        /// </summary>
        public string eatnum { get; set; }
    }
}
