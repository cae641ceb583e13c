using System.Collections.Concurrent;

namespace FendaTec.Cache
{
    /// <summary>
    /// 服务结果缓存:设备缓存和其他缓存分开清除
    /// </summary>
    public class Cacher
    {
        private readonly ConcurrentDictionary<string, object> cache = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, object> devicesCache = new ConcurrentDictionary<string, object>();

        public object GetCache(string key)
        {
            cache.TryGetValue(key, out object value);
            return value;
        }

        public void SetCache(string key, object value)
        {
            cache[key] = value;
        }

        public void ClearAllCache()
        {
            cache.Clear();
        }

        public object GetDevicesCache(string key)
        {
            devicesCache.TryGetValue(key, out object value);
            return value;
        }

        public void SetDevicesCache(string key, object value)
        {
            devicesCache[key] = value;
        }

        public void ClearDevicesAllCache()
        {
            devicesCache.Clear();
        }
    }
}
