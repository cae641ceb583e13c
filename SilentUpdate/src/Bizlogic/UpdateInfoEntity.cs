/*
 * Carries one update's data: the fields read from the update info XML, the local folders derived
 * from the install directory, and a flag for a failing update server. Every value is a string
 * except that flag.
 */
namespace SilentUpdate.Bizlogic
{
    public class UpdateInfoEntity
    {
        public string url { get; set; }                 //url  
        public string isforce { get; set; }             //isforce
        public string versionno { get; set; }           //versionno
        public string upgradetype { get; set; }         //upgradetype
        public string key { get; set; }                 //key
        public string packagename { get; set; }         //packagename
        public string versiondesc { get; set; }         //versiondesc
        /// <summary>
        /// Window handle as decimal text; Communication parses it with Convert.ToInt32.
        /// </summary>
        public string hWnd { get; set; }                //窗体标识
        public string rootPath { get; set; }            //安装根目录
        public string tempPath { get; set; }            //下载包保存目录
        public string zipPath { get; set; }             //压缩包核心路径
        public string unzipPath { get; set; }           //临时解压包路径
        public bool isServerErr { get; set; }           //升级服务器异常
    }
}
