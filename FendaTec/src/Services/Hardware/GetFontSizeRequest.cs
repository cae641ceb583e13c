/*
 * Input for text measurement: the text plus its font family, size and style, all as strings.
 */
namespace FendaTec.Services.Hardware
{
    public class GetFontSizeRequest
    {
        public string content { get; set; }
        public string fontFamily { get; set; }
        public string fontSize { get; set; }
        public string fontStyle { get; set; }
    }
}
