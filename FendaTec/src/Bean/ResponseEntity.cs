namespace FendaTec.Bean
{
    /// <summary>
    /// The reply of the older device and AI helpers: code is ResponseCode.SUCCESS or
    /// ResponseCode.Failed (the AI engines also use their own error numbers), msg the message,
    /// data the result of any type and obj a second result, e.g. the scale's tare and stable flag.
    /// </summary>
    public class ResponseEntity
    {
        public int code { get; set; }

        public string msg { get; set; }

        public object data { get; set; }

        public object obj { get; set; }
    }
}
