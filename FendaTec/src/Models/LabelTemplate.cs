/*
 * Label template settings keyed by guid; every size, count and rate is a string, so callers parse
 * them before using them for layout.
 */
namespace FendaTec.Models
{
    public class LabelTemplate
    {
        public string guid { get; set; }

        public string content { get; set; }

        public string printerType { get; set; }

        public string width { get; set; }

        public string height { get; set; }

        public string number { get; set; }

        public string labelrow { get; set; }

        public string labelinterval { get; set; }

        public string rate { get; set; }

    }
}
