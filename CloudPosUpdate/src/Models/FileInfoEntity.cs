namespace CloudPosUpdate.Models
{
    /// <summary>
    /// Pairs a download path with its local save path.
    /// </summary>
    public class FileInfoEntity
    {
        /// <summary>
        /// 下载路径
        /// </summary>
        public string filename { get; set; }

        /// <summary>
        /// 本地保存路径
        /// </summary>
        public string filepath { get; set; }
       
    }
}
