/*
 * Request carrying a table number, plus the base request's login-derived shop fields.
 */
namespace FendaTec.Services.Restaurant.Request
{
    public class AdvanceJoinTableRequest : RestaurantBaseRequest
    {
        public string tableno { get; set; }
    }
}
