/*
 * Holds one ticket print template string, identified by guid.
 */
namespace FendaTec.Models
{
    public class TicketTemplate
    {
        public string guid { get; set; }

        public string template { get; set; }
    }
}
