/*
 * Contract for updating H5 content from a download URL and an MD5.
 */
namespace SelleVan.Interface
{
    interface IHTMLUpdater
    {
        bool UpdateH5(string md5, string dowloadurl);
    }
}
