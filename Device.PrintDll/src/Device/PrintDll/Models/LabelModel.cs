/*
 * Shapes that label data is mapped into through ToObject. A label sheet carries width and height
 * strings and a list of templates. Each template has a copy count and element entries that
 * describe text or barcode data, position, angle and sizing as strings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Device.PrintDll.Models
{
    internal class LabelModel
    {

        public List<LabelTemplate> content { get; set; }
        public string width { get; set; }
        public string height { get; set; }
        public string labelrow { get; set; }
        public string labelinterval { get; set; }
    }
    internal class LabelTemplate
    {
        public List<LabelModelEntity> labelTemplate { get; set; }
        public string printTicketNums { get; set; }
    }
    internal class LabelModelEntity
    {
        public string text { get; set; }
        public int isBarCode { get; set; }
        /// <summary>
        /// Comma-separated pair such as "2,3"; printers read the first two parts as numbers.
        /// </summary>
        public string font { get; set; }
        public string height { get; set; }
        public string angle { get; set; }
        public string barcodesize { get; set; }
        public string directionX { get; set; }
        public string directionY { get; set; }
    }

}
