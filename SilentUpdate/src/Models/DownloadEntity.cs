/*
 * Carries a server file's length and a connection flag.
 */
namespace SilentUpdate.Models
{
    class DownloadEntity
    {
        public long serverFileLength;
        public bool isConnect;
    }

}
