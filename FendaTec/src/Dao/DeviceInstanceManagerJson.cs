/*
 * Keeps DeviceInstance records in device.json beside the application, with the same queries and
 * writes as the database store. Every call reads and parses the whole file through Load and
 * filters in memory. Write methods change that list and hand it to Save, which sorts by createtime
 * and rewrites the file. Load and Save share the loadFailed flag, so a write only goes through
 * when the read just before it on the same instance succeeded. The write methods return 0 instead
 * of a row count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class DeviceInstanceManagerJson : IDeviceInstanceManager
    {
        /// <summary>
        /// Resolved against the application's base directory, not the current working directory.
        /// </summary>
        private string filepath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "device.json");

        /// <summary>
        /// Set by every Load and read by Save, so it reflects only the most recent Load on this
        /// instance.
        /// </summary>
        private bool loadFailed;

        public DeviceInstanceManagerJson()
        {
            // An empty file made here parses to null, which Load turns into an empty list, so a
            // fresh store reads as having no devices.
            if (!File.Exists(filepath))
            {
                File.Create(filepath).Close();
            }
        }

        /**
         * 根据查询条件的值查询设备列表，默认按时间正序显示
         */
        public List<DeviceInstance> GetDeviceList(string devicetype, string isopen, string usescene, string barcodestyle, string brand)
        {
            // Filters run one after another, each only for a non-empty argument, and devicetype
            // "100" means any type. Example: devicetype "1" and brand "X" keep records having both
            // values, oldest createtime first.
            List<DeviceInstance> result = Load() ?? new List<DeviceInstance>();

            //设备类型
            if (!string.IsNullOrEmpty(devicetype) && !("100".Equals(devicetype)))
            {
                result = result.Where(i => i.devicetype == devicetype).ToList();
            }

            //开启状态
            if (!string.IsNullOrEmpty(isopen))
            {
                result = result.Where(i => i.isopen == isopen).ToList();
            }

            //使用场景
            if (!string.IsNullOrEmpty(usescene))
            {
                result = result.Where(i => i.usescene == usescene).ToList();
            }

            //条码风格
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                result = result.Where(i => i.barcodestyle == barcodestyle).ToList();
            }

            //品牌
            if (!string.IsNullOrEmpty(brand))
            {
                result = result.Where(i => i.brand == brand).ToList();
            }

            // Ordered by the createtime strings, oldest first, whereas the database GetDeviceList
            // sets no order.
            return result.OrderBy(i => i.createtime).ToList();
        }

        /**
         * 根据查询条件的值查询设备列表，默认按时间倒序排序
         */
        public List<DeviceInstance> GetDeviceListDesc(string devicetype, string isopen, string usescene, string barcodestyle, string brand)
        {
            List<DeviceInstance> result = Load() ?? new List<DeviceInstance>();

            //设备类型
            if (!string.IsNullOrEmpty(devicetype) && !("100".Equals(devicetype)))
            {
                result = result.Where(i => i.devicetype == devicetype).ToList();
            }

            //开启状态
            if (!string.IsNullOrEmpty(isopen))
            {
                result = result.Where(i => i.isopen == isopen).ToList();
            }

            //使用场景
            if (!string.IsNullOrEmpty(usescene))
            {
                result = result.Where(i => i.usescene == usescene).ToList();
            }

            //条码风格
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                result = result.Where(i => i.barcodestyle == barcodestyle).ToList();
            }

            //品牌
            if (!string.IsNullOrEmpty(brand))
            {
                result = result.Where(i => i.brand == brand).ToList();
            }

            // Newest updatetime first, compared as strings.
            return result.OrderByDescending(i => i.updatetime).ToList();
        }

        /*
         * 根据guid获取DeviceInstance
         */
        public DeviceInstance GetDeviceInstanceByGuid(string guid)
        {
            // Returns null when no record has this guid; with duplicate guids the first in file
            // order is returned.
            return (Load().Where(it => it.guid == guid)).FirstOrDefault();
        }

        /**
         * 根据端口获取设备端口数量
         */
        public int GetCountPort(DeviceInstance device)
        {
            // Counts other open devices (isopen not "2") on the same port; the device itself is
            // skipped by guid.
            return Load().Where(it => it.port == device.port && it.isopen != "2" && it.guid != device.guid).ToList().Count;
        }

        /**
         * 根据设备类型获取设备
         */
        public List<DeviceInstance> GetDeviceByType(string devicetype)
        {
            return Load().Where(it => it.devicetype == devicetype).ToList();
        }

        /**
         * 根据ip查询设备使用数量
         */
        public int GetIPCount(DeviceInstance device)
        {
            // Same rule as the database store: only other type "0" devices with linktype "5", or
            // type "4" devices, count.
            return Load().Where(it => it.ipaddress == device.ipaddress && it.guid != device.guid && ((it.devicetype == "0" && it.linktype == "5") || it.devicetype == "4")).Count();
        }

        /*
         * 判断设备类型是否可用
         */
        public bool CheckDeviceByType(DeviceInstance device)
        {
            bool result = false;
            if (device != null)
            {
                // Records with isopen "2" never count as in use.
                List<DeviceInstance> list = Load().Where(i => i.isopen != "2").ToList();
                if (!string.IsNullOrEmpty(device.devicetype))
                {
                    // Other type values, such as "3", leave the list unfiltered by type.
                    if (device.devicetype == "0" || device.devicetype == "1" || device.devicetype == "2")
                    {
                        list = list.Where(it => it.devicetype == device.devicetype).ToList();
                    }
                }

                if (!string.IsNullOrEmpty(device.linktype))
                {
                    list = list.Where(it => it.linktype == device.linktype).ToList();
                }

                if (!string.IsNullOrEmpty(device.devicename))
                {
                    list = list.Where(it => it.devicename == device.devicename).ToList();
                }

                if (!string.IsNullOrEmpty(device.port))
                {
                    list = list.Where(it => it.port == device.port).ToList();
                }

                if (!string.IsNullOrEmpty(device.ipaddress))
                {
                    list = list.Where(it => it.ipaddress == device.ipaddress).ToList();
                }

                if (!string.IsNullOrEmpty(device.guid))
                {
                    // Excludes the device's own record, so re-checking a saved device does not
                    // match itself.
                    list = list.Where(it => it.guid != device.guid).ToList();
                }

                if (!string.IsNullOrEmpty(device.pagewidth) && device.pagewidth.Equals("large"))
                {
                    // Calling Equals on the literal avoids a NullReferenceException for records
                    // whose pagewidth is null.
                    list = list.Where(it => "large".Equals(it.pagewidth)).ToList();
                }


                // True when any record remains after all filters.
                result = (list.Count() > 0 ? 1 : 0) != 0;
            }
            return result;

        }

        /**
         * 添加设备
         */
        public int InsertDevice(DeviceInstance device)
        {
            // If this Load fails, Save throws InvalidDataException and the new device is not
            // stored.
            List<DeviceInstance> devices = Load() ?? new List<DeviceInstance>();
            device.createtime = DateUtils.ConvertDataTimeToLong(System.DateTime.Now).ToString();
            device.updatetime = DateUtils.ConvertDataTimeToLong(System.DateTime.Now).ToString();
            devices.Add(device);
            Save(devices);
            // Returns 0 even on success, unlike the database store's affected row count.
            return 0;
        }

        /**
         * 修改设备
         */
        public int EditDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load();
            // Matches by guid only; with duplicate guids only the first is replaced.
            DeviceInstance di = devices.Where(i => i.guid == device.guid).FirstOrDefault();
            if (di != null)
            {
                // Keeps the stored createtime so the record holds its place in the createtime
                // order Save writes; updatetime is taken from the passed device unchanged.
                device.createtime = di.createtime;
                devices.Remove(di);
                devices.Add(device);
                Save(devices);
            }
            // Nothing is written when no record has this guid.
            return 0;
        }

        /**
         * 删除设备
         */
        public int DeleteDevice(DeviceInstance device)
        {
            List<DeviceInstance> devices = Load();
            // Deletes by guid only; other fields of device are ignored.
            DeviceInstance di = devices.Where(i => i.guid == device.guid).FirstOrDefault();
            if (di != null)
            {
                devices.Remove(di);
                Save(devices);
            }
            return 0;
        }

        /**
         * 加载设备配置
         */
        private List<DeviceInstance> Load()
        {
            // Any read or parse error is swallowed and gives an empty list, and a later Save then
            // refuses to rewrite the file from that list.
            List<DeviceInstance> lista = new List<DeviceInstance>();
            loadFailed = false;
            try
            {
                string json = string.Empty;
                using (var reait = File.OpenText(filepath))
                {
                    json = reait.ReadToEnd();
                }
                lista = JsonConvert.DeserializeObject<List<DeviceInstance>>(json) ?? new List<DeviceInstance>();
            }
            catch (System.Exception)
            {
                loadFailed = true;
            }

            return lista;
        }

        /**
         * 保存设备配置
         */
        private void Save(List<DeviceInstance> devices)
        {
            if (loadFailed)
            {
                throw new InvalidDataException("device.json could not be read and was left unchanged.");
            }
            // Sorting by createtime keeps the file in the order GetDeviceList returns.
            devices = devices.OrderBy(i => i.createtime).ToList();
            // The false argument overwrites rather than appends, so the whole list replaces the
            // old content.
            using (var writer = new StreamWriter(filepath, false, UTF8Encoding.UTF8))
            {
                writer.Write(JsonConvert.SerializeObject(devices));
            }
        }
    }
}
