/*
 * Declares full and incremental installs from a path, returning success.
 */
namespace CloudPosUpdate.Interface
{
    interface IInstall
    {
        bool FullInstall(string path);
        bool InInstall(string path);
    }
}
