/*
 * Contract for writing the updater executable and preparing update files in a folder; both methods
 * return a path.
 */
namespace SelleVan.Bizlogic
{
    public interface IReleaser
    {
        string ReleaseEXE(string path);
        string ReleaseUpdateFiles(string path, bool isIncremental, string dynamicFormDllPath = "", string dynamicFormNameSpace = "", string findWindowsName = "FendaTec");
    }
}
