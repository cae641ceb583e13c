namespace FendaTec.Bizlogic
{
    interface IHTMLUpdater
    {
        /// <summary>
        /// 升级H5包(HTML5\html5.zip)到 Html
        /// </summary>
        bool UpdateH5(string md5, string dowloadurl);

        /// <summary>
        /// 升级OEM包(HTML5\oem.zip)到 Html
        /// </summary>
        bool UpdateOEM(string md5, string dowloadurl);
    }
}
