/*
 * Declares a class with a static BuildDeviceList method whose body is empty, so calling it changes
 * nothing.
 */
using FendaTec.Bean;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Core.CoreServices
{
    /// <summary>
    /// 创建设备实例
    /// </summary>
    public class BuildDeviceInstance
    {
        public static void BuildDeviceList()
        {
           
        }
    }
}
