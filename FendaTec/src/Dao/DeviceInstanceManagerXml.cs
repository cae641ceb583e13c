/*
 * Stores device records in an XML file next to the application and answers lookups on them. Every
 * public method reads the whole file through Load and filters or changes the list in memory.
 * Methods that change data write the full list back through Save, which sorts it by createtime
 * first. Nothing is cached between calls, so each call sees the file as it is on disk. The
 * constructor creates an empty file if none exists, and Load treats that empty file as holding no
 * devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class DeviceInstanceManagerXml : IDeviceInstanceManager
    {
        /// <summary>
        /// The path is resolved against the application base directory, not the current working
        /// directory, so every read and write goes to the same file.
        /// </summary>
        private string filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.xml");

        public DeviceInstanceManagerXml()
        {
            if (!File.Exists(filepath))
            {
                // Close releases the handle that File.Create returns, so later reads and writes
                // are not blocked by it.
                File.Create(filepath).Close();
            }
        }

        /// <summary>
        /// Returns true when some other stored device that is not marked with isopen "2" matches
        /// every non-empty field of the given device. The guid test leaves the device's own record
        /// out, so an edit does not clash with itself. A null device gives false.
        /// </summary>
        public bool CheckDeviceByType(DeviceInstance device)
        {
            bool result = false;
            if (device != null)
            {
                List<DeviceInstance> devices = Load().Where(i => i.isopen != "2").ToList();
                if (!string.IsNullOrEmpty(device.devicetype))
                {
                    // A type other than "0", "1" or "2" does not narrow the search. For example,
                    // type "4" with port "9100" matches any active device on that port.
                    if (device.devicetype == "0" || device.devicetype == "1" || device.devicetype == "2")
                    {
                        devices = devices.Where(it => it.devicetype == device.devicetype).ToList();
                    }
                }
                if (!string.IsNullOrEmpty(device.linktype))
                {
                    devices = devices.Where(it => it.linktype == device.linktype).ToList();
                }
                if (!string.IsNullOrEmpty(device.devicename))
                {
                    devices = devices.Where(it => it.devicename == device.devicename).ToList();
                }
                if (!string.IsNullOrEmpty(device.port))
                {
                    devices = devices.Where(it => it.port == device.port).ToList();
                }
                if (!string.IsNullOrEmpty(device.ipaddress))
                {
                    devices = devices.Where(it => it.ipaddress == device.ipaddress).ToList();
                }
                if (!string.IsNullOrEmpty(device.guid))
                {
                    devices = devices.Where(it => it.guid != device.guid).ToList();
                }
                // Page width narrows the match only when it is "large"; any other value is
                // ignored.
                if (!string.IsNullOrEmpty(device.pagewidth) && device.pagewidth.Equals("large"))
                {
                    devices = devices.Where(it => "large".Equals(it.pagewidth)).ToList();
                }
                result = devices.Count() > 0;
            }
            return result;
        }

        /// <summary>
        /// Removes the first record with the same guid and rewrites the file. When no record
        /// matches, the file is left untouched. The result is 0 either way.
        /// </summary>
        public int DeleteDevice(DeviceInstance device)
        {
            var list = Load();
            var entity = list.Where(i => i.guid == device.guid).FirstOrDefault();
            if (entity != null)
            {
                list.Remove(entity);
                Save(list);
            }
            return 0;
        }

        public int EditDevice(DeviceInstance device)
        {
            var list = Load();
            var entity = list.Where(i => i.guid == device.guid).FirstOrDefault();
            if (entity != null)
            {
                // The stored createtime is carried over so that Save, which orders by createtime,
                // puts the edited record back in its old place even though it is added at the end
                // here.
                device.createtime = entity.createtime;
                list.Remove(entity);
                list.Add(device);
                Save(list);
            }
            return 0;
        }

        /// <summary>
        /// Counts devices other than this one that use the same port string and are not marked with
        /// isopen "2".
        /// </summary>
        public int GetCountPort(DeviceInstance device)
        {
            var list = Load().Where(it => it.port == device.port && it.isopen != "2" && it.guid != device.guid).ToList();
            return list.Count;
        }

        public List<DeviceInstance> GetDeviceByType(string devicetype)
        {
            var list = Load().Where(it => it.devicetype == devicetype).ToList();
            return list;
        }

        public DeviceInstance GetDeviceInstanceByGuid(string guid)
        {
            // First throws InvalidOperationException when no record has this guid, rather than
            // returning null.
            var entity = Load().Where(it => it.guid == guid).First();
            return entity;
        }

        public List<DeviceInstance> GetDeviceList(
            string devicetype,
            string isopen,
            string usescene,
            string barcodestyle,
            string brand)
        {
            var list = Load() ?? new List<DeviceInstance>();
            // Type "100" acts like an empty type and applies no type filter. Each other non-empty
            // argument must match exactly.
            if (!string.IsNullOrEmpty(devicetype) && !"100".Equals(devicetype))
            {
                list = list.Where(i => i.devicetype == devicetype).ToList();
            }
            if (!string.IsNullOrEmpty(isopen))
            {
                list = list.Where(i => i.isopen == isopen).ToList();
            }
            if (!string.IsNullOrEmpty(usescene))
            {
                list = list.Where(i => i.usescene == usescene).ToList();
            }
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                list = list.Where(i => i.barcodestyle == barcodestyle).ToList();
            }
            if (!string.IsNullOrEmpty(brand))
            {
                list = list.Where(i => i.brand == brand).ToList();
            }
            return list.OrderBy(i => i.createtime).ToList();
        }

        /// <summary>
        /// Applies the same filters as GetDeviceList and differs only in returning the newest
        /// createtime first.
        /// </summary>
        public List<DeviceInstance> GetDeviceListDesc(
            string devicetype,
            string isopen,
            string usescene,
            string barcodestyle,
            string brand)
        {
            var list = Load() ?? new List<DeviceInstance>();
            if (!string.IsNullOrEmpty(devicetype) && !"100".Equals(devicetype))
            {
                list = list.Where(i => i.devicetype == devicetype).ToList();
            }
            if (!string.IsNullOrEmpty(isopen))
            {
                list = list.Where(i => i.isopen == isopen).ToList();
            }
            if (!string.IsNullOrEmpty(usescene))
            {
                list = list.Where(i => i.usescene == usescene).ToList();
            }
            if (!string.IsNullOrEmpty(barcodestyle))
            {
                list = list.Where(i => i.barcodestyle == barcodestyle).ToList();
            }
            if (!string.IsNullOrEmpty(brand))
            {
                list = list.Where(i => i.brand == brand).ToList();
            }
            return list.OrderByDescending(i => i.createtime).ToList();
        }

        public int GetIPCount(DeviceInstance device)
        {
            // Only devices of type "0" with link type "5", or devices of type "4", count toward
            // the IP total, and the device's own record is excluded.
            var list = Load().Where(it => it.ipaddress == device.ipaddress && it.guid != device.guid
                && ((it.devicetype == "0" && it.linktype == "5") || it.devicetype == "4")).ToList();
            return list.Count;
        }

        public int InsertDevice(DeviceInstance device)
        {
            var list = Load() ?? new List<DeviceInstance>();
            // The createtime set here also fixes the record's place in the file, since Save sorts
            // on it. The two stamps come from separate DateTime.Now reads.
            device.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            device.updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            list.Add(device);
            Save(list);
            // The result is always 0.
            return 0;
        }

        /// <summary>
        /// 保存设备信息
        /// </summary>
        /// <param name="devices"></param>
        private void Save(List<DeviceInstance> devices)
        {
            XmlDocument doc = new XmlDocument();
            // Sorting here keeps the file in createtime order no matter where callers added or
            // moved records in the list.
            devices = devices.OrderBy(i => i.createtime).ToList();
            using (StringUTF8Writer sw = new StringUTF8Writer())
            {
                XmlSerializer xz = new XmlSerializer(devices.GetType());
                xz.Serialize(sw, devices);
                // The serialized text is loaded into an XmlDocument and saved from there,
                // replacing the whole file.
                doc.LoadXml(sw.ToString());
                doc.Save(filepath);
            }
        }

        /// <summary>
        /// 读取设备信息
        /// </summary>
        /// <returns></returns>
        private List<DeviceInstance> Load()
        {
            // This list is what gets returned when the read fails on an empty file, so callers get
            // an empty list in that case.
            List<DeviceInstance> list = new List<DeviceInstance>();
            try
            {
                using (XmlReader dr = XmlReader.Create(filepath))
                {
                    XmlSerializer xz = new XmlSerializer(list.GetType());
                    list = xz.Deserialize(dr) as List<DeviceInstance>;
                }
            }
            catch (Exception)
            {
                // An empty file holds no devices yet; any other read failure is not an empty list.
                if (File.Exists(filepath) && new FileInfo(filepath).Length > 0)
                {
                    throw;
                }
            }
            return list;
        }
    }
}
