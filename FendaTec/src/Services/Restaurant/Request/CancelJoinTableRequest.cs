/*
 * Request carrying a join code, plus the base request's login-derived shop fields.
 */
namespace FendaTec.Services.Restaurant.Request
{
    public class CancelJoinTableRequest : RestaurantBaseRequest
    {
        public string joincode { get; set; }
    }

}
