/*
 * Lazy singleton: the private constructor blocks outside creation, and Instance takes a lock on
 * every read, so concurrent first calls still create exactly one object.
 */
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.Manager
{
    public class DataCache
    {
        private DataCache() { }

        public static DataCache Instance
        {
            get
            {
                lock (obj)
                {
                    if (_DataCache == null)
                    {
                        _DataCache = new DataCache();
                    }
                    return _DataCache;
                }
            }
        }
        private static DataCache _DataCache = null;


        private static readonly object obj = new object();
    }
}
