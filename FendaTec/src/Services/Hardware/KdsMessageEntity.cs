/*
 * Carries a target device guid and the message text to print.
 */
namespace FendaTec.Services.Hardware
{
    public class KdsMessageEntity
    {
        public string guid { get; set; }

        public string message { get; set; }
    }
}
