/*
 * Request holding only a table number; it inherits no base request fields.
 */
namespace FendaTec.Services.Restaurant.Request
{
    public class QueryTableRequiredMenuRequest
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }
    }
}
