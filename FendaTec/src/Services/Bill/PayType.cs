/*
 * Data holder pairing a payment type code with its name and real income.
 */
namespace FendaTec.Services.Bill
{
    public class PayType
    {
        public string paytypecode { get; set; }

        public string realincome { get; set; }
        public string name { get; set; }
    }
}
