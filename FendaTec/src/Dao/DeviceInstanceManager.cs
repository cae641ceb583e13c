/*
 * Stores and queries DeviceInstance records in a database table through the SqlSugar client Db
 * inherited from DbContext, and the parameterless constructor creates that table on first use. The
 * list methods add each filter only when its argument is non-empty, and a devicetype of "100"
 * means every type. The check and count methods look for other records, with a different guid and
 * an isopen other than "2", that share a port, IP address or other settings. Writes go straight to
 * the table, and Test sends one device through the JSON and XML stores resolved from ContainerFac.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Core.Container;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /**
     * Device管理类
     */
    public class DeviceInstanceManager : DbContext<DeviceInstance>, IDeviceInstanceManager
    {
        private UserEntity _UserEntity;

        public DeviceInstanceManager()
        {
            // The table name is the type name and the table cache is not consulted; the table is
            // built from the DeviceInstance mapping only when absent, so existing rows are kept.
            if (!Db.DbMaintenance.IsAnyTable(typeof(DeviceInstance).Name, false))
            {
                Db.CodeFirst.InitTables<DeviceInstance>();
            }
        }

        public DeviceInstanceManager(UserEntity userEntity)
        {
            // This constructor does not run the table check above and only keeps the given user.
            _UserEntity = userEntity;
        }

        /**
         * 根据查询条件的值查询设备列表
         */
        public List<DeviceInstance> GetDeviceList(string devicetype, string isopen, string usescene, string barcodestyle, string brand)
        {
            // With devicetype "100" the first condition compares guid with itself, and the third
            // condition excludes "100", so no type filter is added; null or empty arguments add
            // nothing. Example: ("100", "1", null, null, null) returns every row whose isopen is
            // "1", in no set order.
            var result = Db.Queryable<DeviceInstance>()
                .WhereIF("100".Equals(devicetype), d => d.guid == d.guid)
                .WhereIF(!string.IsNullOrEmpty(isopen), d => d.isopen == isopen)
                .WhereIF(!string.IsNullOrEmpty(devicetype) && !("100".Equals(devicetype)), d => d.devicetype == devicetype)
                .WhereIF(!string.IsNullOrEmpty(usescene), d => d.usescene == usescene)
                .WhereIF(!string.IsNullOrEmpty(barcodestyle), d => d.barcodestyle == barcodestyle)
                .WhereIF(!string.IsNullOrEmpty(brand), d => d.brand == brand).ToList();

            return result;
        }

        /**
         * 根据查询条件的值查询设备列表，默认按时间倒序排序
         */
        public List<DeviceInstance> GetDeviceListDesc(string devicetype, string isopen, string usescene, string barcodestyle, string brand)
        {
            // Same filters as GetDeviceList, with the rows sorted by updatetime descending so the
            // most recently updated come first.
            var result = Db.Queryable<DeviceInstance>()
                .WhereIF("100".Equals(devicetype), d => d.guid == d.guid)
                .WhereIF(!string.IsNullOrEmpty(isopen), d => d.isopen == isopen)
                .WhereIF(!string.IsNullOrEmpty(devicetype) && !("100".Equals(devicetype)), d => d.devicetype == devicetype)
                .WhereIF(!string.IsNullOrEmpty(usescene), d => d.usescene == usescene)
                .WhereIF(!string.IsNullOrEmpty(barcodestyle), d => d.barcodestyle == barcodestyle)
                .WhereIF(!string.IsNullOrEmpty(brand), d => d.brand == brand)
                .OrderBy(i => i.updatetime, OrderByType.Desc).ToList();

            return result;
        }

        /**
         * 判断设备类型是否可用
         */
        public bool CheckDeviceByType(DeviceInstance device)
        {
            // A null device gives false without querying.
            bool result = false;
            if (device != null)
            {
                // True when some other record that is not closed (isopen not "2") matches every
                // non-empty field of device. The type is only matched for "0", "1" or "2", and
                // pagewidth only narrows the search when device asks for "large". Example:
                // devicetype "3", port "9100", guid "a" ignores the type and is true if any record
                // with another guid uses port 9100.
                result = (Db.Queryable<DeviceInstance>().Where(it => it.isopen != "2")
                    .WhereIF(!string.IsNullOrEmpty(device.devicetype) &&
                             (device.devicetype == "0" || device.devicetype == "1" || device.devicetype == "2"),
                        it => it.devicetype == device.devicetype)
                    .WhereIF(!string.IsNullOrEmpty(device.linktype), it => it.linktype == device.linktype)
                    .WhereIF(!string.IsNullOrEmpty(device.devicename), it => it.devicename == device.devicename)
                    .WhereIF(!string.IsNullOrEmpty(device.port), it => it.port == device.port)
                    .WhereIF(!string.IsNullOrEmpty(device.ipaddress), it => it.ipaddress == device.ipaddress)
                    .WhereIF(!string.IsNullOrEmpty(device.guid), it => it.guid != device.guid)
                    .WhereIF(!string.IsNullOrEmpty(device.pagewidth) && device.pagewidth.Equals("large"),
                        it => it.pagewidth.Equals("large"))
                    .Count() > 0 ? 1 : 0) != 0;
            }

            return result;
        }

        /**
        * 根据guid获取DeviceInstance
        */
        public DeviceInstance GetDeviceInstanceByGuid(string guid)
        {
            return Db.Queryable<DeviceInstance>().Where(it => it.guid == guid).First();
        }

        /**
         * 根据端口获取设备端口数量
         */
        public int GetCountPort(DeviceInstance device)
        {
            // Counts other open rows on the same port; the rows are fetched into a list before
            // counting.
            return Db.Queryable<DeviceInstance>().Where(it => it.port == device.port && it.isopen != "2" && it.guid != device.guid).ToList().Count;
        }

        /**
         * 根据设备类型获取设备
         */
        public List<DeviceInstance> GetDeviceByType(string devicetype)
        {
            return Db.Queryable<DeviceInstance>().Where(it => it.devicetype == devicetype).ToList();
        }

        /**
         * 根据品牌集合和条码风格获取对应设备
         */
        public List<DeviceInstance> GetDevicesByBrandsAndBarcodestyle(List<string> brands,string barcodestyle)
        {
         // Matches any brand in brands together with the exact barcodestyle.
         return Db.Queryable<DeviceInstance>().In(d => d.brand, brands).Where(d=>d.barcodestyle== barcodestyle).ToList();
        }

        /**
         * 根据ip查询设备使用数量
         */
        public int GetIPCount(DeviceInstance device)
        {
            // Only other devices of type "0" with linktype "5", or of type "4", count towards this
            // IP's use; the device's own record is excluded by guid.
            return Db.Queryable<DeviceInstance>().Where(it => it.ipaddress == device.ipaddress && it.guid != device.guid &&((it.devicetype=="0"&&it.linktype=="5")||it.devicetype=="4")).Count();
        }

        /**
          * 修改设备
          */
        public int EditDevice(DeviceInstance device)
        {
            // Saveable inserts or updates by primary key and returns the affected row count;
            // updatetime is not refreshed here.
            return Db.Saveable(device).ExecuteCommand();
        }

        /**
         * 添加设备
         */
        public int InsertDevice(DeviceInstance device)
        {
            // Both timestamps are written onto the passed object itself, so the caller sees them
            // after the insert.
            device.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            device.updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
            return Db.Insertable(device).ExecuteCommand();
        }

        /**
         * 删除设备
         */
        public int DeleteDevice(DeviceInstance device)
        {
            // Deletes the row matching the entity's primary key and returns the affected row
            // count.
            return Db.Deleteable(device).ExecuteCommand();
        }

        /**
         * 数据库转换测试
         */
        public void Test(DeviceInstance device)
        {
            // Each block registers one store behind IDeviceInstanceManager, resolves it and
            // inserts the same device; using disposes each container before the next is built.
            using (ContainerFac con = new ContainerFac().Register<IDeviceInstanceManager, DeviceInstanceManagerJson>())
            {
                con.GetService<IDeviceInstanceManager>().InsertDevice(device);
            }

            using (ContainerFac con = new ContainerFac().Register<IDeviceInstanceManager, DeviceInstanceManagerXml>())
            {
                con.GetService<IDeviceInstanceManager>().InsertDevice(device);
            }
        }
    }
}
