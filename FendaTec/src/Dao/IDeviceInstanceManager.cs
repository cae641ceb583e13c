using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Dao
{
    /// <summary>
    /// Where the till's devices are kept: the main database (DeviceInstanceManager), a JSON file or
    /// an XML file. A null or empty filter of GetDeviceList adds no condition, so callers may name
    /// only the type and the open flag.
    /// </summary>
    public interface IDeviceInstanceManager
    {
        List<DeviceInstance> GetDeviceList(string devicetype, string isopen, string usescene = null, string barcodestyle = null, string brand = null);

        List<DeviceInstance> GetDeviceListDesc(string devicetype, string isopen, string usescene, string barcodestyle, string brand);

        DeviceInstance GetDeviceInstanceByGuid(string guid);

        List<DeviceInstance> GetDeviceByType(string devicetype);

        bool CheckDeviceByType(DeviceInstance device);

        int GetCountPort(DeviceInstance device);

        int GetIPCount(DeviceInstance device);

        int InsertDevice(DeviceInstance device);

        int EditDevice(DeviceInstance device);

        int DeleteDevice(DeviceInstance device);
    }
}
