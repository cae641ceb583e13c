/*
 * Holds two download values: the file length reported by the server and whether a server
 * connection exists.
 */
namespace CloudPosUpdate.Models
{
    class DownloadEntity
    {
        /// <summary>
        /// 服务器上文件的长度
        /// </summary>
        public                  long    serverFileLength {get;set;}

        /// <summary>
        /// 是否连接服务器
        /// </summary>
        public                  bool    isConnect{ get; set; }
        
    }
}
