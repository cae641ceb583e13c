namespace FendaTec.Dao.LogDbContexts
{
    /// <summary>
    /// A log table that takes one entry of text under a key.
    /// </summary>
    public interface ILogger
    {
        void SaveLog(string content, string key);
    }
}
