/*
 * Pairs a guid string with a free-text remark; both are null until assigned.
 */
namespace FendaTec.Models
{
    public class BillRemarkEntity
    {
        public string guid { get; set; }
        public string remark { get; set; }
    }
}
