namespace SilentUpdate.Models
{
    /// <summary>
    /// 解压包内文件
    /// </summary>
    public class InFileEntity
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
    }
}
