/*
 * Holds application settings; its only value is the application name.
 */
namespace FendaTec.Bizlogic
{
    public class AppSetting
    {
        /// <summary>
        /// 应用程序名称 
        /// </summary>
        public string AppName { get; set; }
    }
}
