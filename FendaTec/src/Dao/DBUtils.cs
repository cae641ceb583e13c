namespace FendaTec.Dao
{
    /// <summary>
    /// Holds the one DbManager that writes to the main database.
    /// </summary>
    public class DBUtils
    {
        public static DBUtils Instance { get; } = new DBUtils();

        private DBUtils()
        { }

        public DbManager DbManager { get; } = new DbManager();
    }
}
