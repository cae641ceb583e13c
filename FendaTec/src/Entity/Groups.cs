/*
 * Describes one group, with every value, including counts and order, held as a string. childgroup
 * holds nested Groups, so a list of them forms a tree of any depth.
 */
using System.Collections.Generic;

namespace FendaTec.Entity
{
    public class Groups
    {
        public string id { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public string required { get; set; }
        public string parentgroupcode { get; set; }

        public string parentgroupname { get; set; }
        public string groupcode { get; set; }
        public string groupname { get; set; }
        public string grouplevel { get; set; }
        public string ordernum { get; set; }
        public string isshow { get; set; }
        public string commoditynum { get; set; }
        public string createtime { get; set; }
        public List<Groups> childgroup { get; set; }
    }
}
