using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 驱动小票模板:页头每页重复,表体分页
    /// </summary>
    public class DriveTicketTemplate
    {
        public List<PrintModelEntity> header { get; set; }

        public List<PrintModelEntity> body { get; set; }

        public List<PrintModelEntity> footer { get; set; }
    }
}
