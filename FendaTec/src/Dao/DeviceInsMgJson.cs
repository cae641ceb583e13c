/*
 * Keeps device settings as one JSON array in the file at DeviceContext.Instance.DeviceFilePath,
 * with no cache between calls. Every operation first reads and deserializes the whole file through
 * Load. Queries then filter that list in memory, and changes edit it and write the whole list back
 * through Save. Load opens the file without creating it, so the instance constructor must run
 * before any static member if the file may not exist yet. The constructor creates an empty file,
 * which Load reads as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FendaTec.Models;
using FendaTec.Common;
using Newtonsoft.Json;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class DeviceInsMgJson
    {
        /// <summary>
        /// Creates the file with no content, and disposes the handle at once so later reads and
        /// writes can open the file.
        /// </summary>
        public DeviceInsMgJson()
        {
            if (!System.IO.File.Exists(DeviceContext.Instance.DeviceFilePath))
            {
                System.IO.File.Create(DeviceContext.Instance.DeviceFilePath).Dispose();
            }
        }

        /// <summary>
        /// Returns true when some other stored device matches every non-empty field of the given
        /// one, for example to catch a clash of link type, port or IP address. For example, take
        /// device g with linktype "1" and port "COM3": it clashes if another record with a
        /// different guid has the same linktype and port. A null device returns false.
        /// </summary>
        public static bool CheckDeviceByType(DeviceInstance device)
        {
            bool exist = false;
            if (device != null)
            {
                // Records whose isopen is "2" never count as a clash.
                List<DeviceInstance> deviceList = Load().Where(i => i.isopen != "2").ToList();

                if (!string.IsNullOrEmpty(device.devicetype))//设备类型
                {
                    // Any devicetype other than "0", "1" or "2" leaves the list unfiltered by
                    // type.
                    if (device.devicetype == "0" || device.devicetype == "1" || device.devicetype == "2")
                    {
                        deviceList = deviceList.Where(it => it.devicetype == device.devicetype).ToList();
                    }
                }
                if (!string.IsNullOrEmpty(device.linktype))//连接方式
                {
                    deviceList = deviceList.Where(it => it.linktype == device.linktype).ToList();
                }

                if (!string.IsNullOrEmpty(device.devicename))//设备名称
                {
                    deviceList = deviceList.Where(it => it.devicename == device.devicename).ToList();
                }
                if (!string.IsNullOrEmpty(device.port))//端口号
                {
                    deviceList = deviceList.Where(it => it.port == device.port).ToList();
                }
                if (!string.IsNullOrEmpty(device.ipaddress))//IP地址
                {
                    deviceList = deviceList.Where(it => it.ipaddress == device.ipaddress).ToList();
                }
                // Leaves out the record with the same guid, so checking a device that is being
                // edited never matches itself.
                if (!string.IsNullOrEmpty(device.guid))
                {
                    deviceList = deviceList.Where(it => it.guid != device.guid).ToList();
                }
                exist = deviceList.Count > 0;
            }
            return exist;
        }

        /// <summary>
        /// Removes the first record with the same guid and rewrites the file. When there is no
        /// match the file is not touched. The return value is always 0.
        /// </summary>
        public static int DeleteDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load();
            DeviceInstance existDevice = devices.Where(i => i.guid == device.guid).FirstOrDefault();
            if (existDevice != null)
            {
                devices.Remove(existDevice);
                Save(devices);
            }
            return 0;
        }

        /// <summary>
        /// Replaces a stored record with the passed object but keeps the stored createtime.
        /// updatetime is not changed here. An unknown guid saves nothing.
        /// </summary>
        public static int EditDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load();
            DeviceInstance existDevice = devices.Where(i => i.guid == device.guid).FirstOrDefault();
            if (existDevice != null)
            {
                device.createtime = existDevice.createtime;
                devices.Remove(existDevice);
                devices.Add(device);
                Save(devices);
            }
            return 0;
        }

        /// <summary>
        /// Inserts or replaces by guid. A replaced record keeps its stored createtime, and
        /// updatetime is always set to now.
        /// </summary>
        public static int AddorEditDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load();
            DeviceInstance existDevice = devices.Where(i => i.guid == device.guid).FirstOrDefault();
            if (existDevice != null)
            {
                device.createtime = existDevice.createtime;
                devices.Remove(existDevice);
            }
            device.updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            // A new device that already has a createtime keeps it. Only a null createtime is set
            // to now.
            if (device.createtime == null) device.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            devices.Add(device);
            Save(devices);
            return 0;
        }


        /// <summary>
        /// 根据类型查询设备列表
        /// </summary>
        /// <param name="devicetype">设备类型  多个类型用分隔</param>
        /// <returns></returns>
        public static List<DeviceInstance> GetDeviceByType(string devicetype)
        {
            List<DeviceInstance> deviceList = Load();
            // "100" returns every device. Otherwise a comma list such as "0,2" keeps the types "0"
            // and "2". A null or empty argument gives an empty list.
            if (!"100".Equals(devicetype))
            {
                devicetype = devicetype ?? "";
                string[] devicelst = devicetype.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => devicelst.Contains(i.devicetype)).ToList();
            }
            return deviceList;
        }


        /// <summary>
        /// 根据guid 查询设备设置对象
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static DeviceInstance GetDeviceInstanceByGuid(string guid)
        {
            // List.Find returns null when no guid matches.
            return Load().Find((i) => i.guid == guid);
        }

        /// <summary>
        /// 根据设备类型 ， 启用状态查询设备列表
        /// </summary>
        /// <param name="devicetype">设备类型</param>
        /// <param name="isopen">启用状态</param>
        /// <returns></returns>
        public List<DeviceInstance> GetDeviceList(string devicetype, string isopen, string usescene, string barcodestyle = "", string brand="")
        {
            List<DeviceInstance> deviceList = Load();
            if (!"100".Equals(devicetype) && !string.IsNullOrEmpty(devicetype))
            {
                string[] devicelst = devicetype.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => devicelst.Contains(i.devicetype)).ToList();
            }
            if (!string.IsNullOrEmpty(isopen))
            {
                string[] isopenlst = isopen.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => isopenlst.Contains(i.isopen)).ToList();
            }
            if (!string.IsNullOrEmpty(usescene))
            {
                string[] uselst = usescene.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => i.usescene == usescene).ToList();
            }
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                string[] barlst = barcodestyle.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => i.barcodestyle == barcodestyle).ToList();
            }
            if (!string.IsNullOrEmpty(brand))
            {
                string[] brandlst = brand.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => brandlst.Contains(i.brand)).ToList();
            }
            // Sorts by string, so the order matches time order only while the stored values have
            // the same number of digits.
            return deviceList.OrderBy(i => i.updatetime).ToList();
        }

        public static List<DeviceInstance> GetAllDevice()
        {
            return Load();
        }


        /// <summary>
        /// 根据设备类型 ， 启用状态查询设备列表倒序
        /// </summary>
        /// <param name="devicetype">设备类型</param>
        /// <param name="isopen">启用状态</param>
        /// <returns></returns>
        public static List<DeviceInstance> GetDeviceListDesc(string devicetype, string isopen, string usescene, string barcodestyle = "", string brand="")
        {
            List<DeviceInstance> deviceList = Load();
            if (!"100".Equals(devicetype) && !string.IsNullOrEmpty(devicetype))
            {
                string[] devicelst = devicetype.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => devicelst.Contains(i.devicetype)).ToList();
            }
            if (!string.IsNullOrEmpty(isopen))
            {
                string[] isopenlst = isopen.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => isopenlst.Contains(i.isopen)).ToList();
            }
            if (!string.IsNullOrEmpty(usescene))
            {
                string[] uselst = usescene.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => i.usescene == usescene).ToList();
            }
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                string[] barlst = barcodestyle.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => i.barcodestyle == barcodestyle).ToList();
            }
            if (!string.IsNullOrEmpty(brand))
            {
                string[] brandlst = brand.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceList = deviceList.FindAll(i => brandlst.Contains(i.brand)).ToList();
            }
            return deviceList.OrderByDescending(i => i.updatetime).ToList();
        }

        /// <summary>
        /// Appends without checking for an existing guid, so calling it twice with one guid stores
        /// two records. Both createtime and updatetime are set to now.
        /// </summary>
        public static int InsertDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load() ?? new List<DeviceInstance>();
            device.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            device.updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            devices.Add(device);
            Save(devices);
            return 0;
        }

        /// <summary>
        /// Reads the full file text. An empty file or literal null deserializes to null, which
        /// becomes an empty list. A missing file makes OpenText throw.
        /// </summary>
        private static List<DeviceInstance> Load()
        {
            string json = string.Empty;
            using (StreamReader sr = System.IO.File.OpenText(DeviceContext.Instance.DeviceFilePath))
            {
                json = sr.ReadToEnd();
            }
            List<DeviceInstance> devices = JsonConvert.DeserializeObject<List<DeviceInstance>>(json) ?? new List<DeviceInstance>();
            return devices;
        }

        private static void Save(List<DeviceInstance> devices)
        {
            // Orders by createtime text, so the file keeps records in creation order whatever
            // order the list was edited in.
            devices = devices.OrderBy(i => i.createtime).ToList();
            // The false argument overwrites the file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(DeviceContext.Instance.DeviceFilePath, false, Encoding.UTF8))
            {
                sw.Write(JsonConvert.SerializeObject(devices));
            }
        }
    }

}
