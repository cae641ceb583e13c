namespace FendaTec.Config
{
    /// <summary>
    /// Values of ResponseEntity.code. SUCCESS is 200, the value the network check also writes as a
    /// literal for a good line status.
    /// </summary>
    public class ResponseCode
    {
        public const int SUCCESS = 200;

        public const int Failed = 500;
    }
}
