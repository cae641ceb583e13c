/*
 * Obsolete version response: success as text plus a ResultBean whose id, version, package, type,
 * changelog, status and publish time are all strings.
 */
using System;


namespace FendaTec.ModelsOld
{
    [Obsolete]
    class VersionVM
    {
        public ResultBean result { get; set; }
        public String success { get; set; }
    }
    class ResultBean
    {
        public String id { get; set; }
        public String version { get; set; }
        public String packageX { get; set; }
        public String type { get; set; }
        public String changelog { get; set; }
        public String status { get; set; }
        public String publishtime { get; set; }
    }
}
