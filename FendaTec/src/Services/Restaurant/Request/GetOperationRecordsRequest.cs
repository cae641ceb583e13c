/*
 * Request with a detail code and an offset flag, plus the inherited shop fields.
 */
namespace FendaTec.Services.Restaurant.Request
{
    public class GetOperationRecordsRequest : RestaurantBaseRequest
    {
        public string detailcode { get; set; }
        public string salebilloffsetflag { get; set; }
    }
}
