namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 桌台编辑
    /// </summary>
    public class UpdateTableConfigByNoRequest
    {
        /// <summary>
        /// 桌台编码(要修改哪个桌台，就传哪个回去)
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 修改后的名称
        /// </summary>
        public string keyword { get; set; }

        /// <summary>
        /// 修改后表位状态 未占用0，占用1，已到店2
        /// </summary>
        public string appointmentStatus { get; set; }
    }
}
