namespace FendaTec.Config
{
    /// <summary>
    /// Values of ResponseEntity.code.
    /// </summary>
    public class ResponseCode
    {
        public const int SUCCESS = 200;

        public const int Failed = 500;
    }
}
