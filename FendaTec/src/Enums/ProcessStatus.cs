namespace FendaTec.Enums
{
    /// <summary>
    /// Step of a page update, sent to the page as a number with the progress: download, then unzip,
    /// then checking, then installing.
    /// </summary>
    public enum ProcessStatus
    {
        download,
        unzip,
        checking,
        installing
    }
}
