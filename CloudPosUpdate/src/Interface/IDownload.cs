/*
 * Declares download operations that each report success as a bool.
 */
namespace CloudPosUpdate.Interface
{
    interface IDownload
    {
        bool DownloadFile();
        bool DownloadFileLoad();
    }
}
