/*
 * Sets up a target scale by IP, port, department prefix and barcode style, then sends a commodity
 * list to it. SyncCommodity converts the input object into CommodityEntity records and has
 * FileUtils write them as a comma-separated file under a new temp folder. It then hands that file
 * to a native Taihang download call. A ClearCommodity call beforehand makes the next sync replace
 * every item on the scale instead of adding, and the flag resets after each sync attempt.
 * SetDevice must run first, because syncing needs the IP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
namespace Device.ACS_TM_TaihangDll
{
    public class ACS_TM_Taihang
    {
        bool clearcommodity = false;
        IPAddress ipaddress;
        /// <summary>
        /// Default port, replaced only when SetDevice receives a non-empty value.
        /// </summary>
        int portnum = 4001;
        string barcodestyle = BarcodeStyleEnums.W500E520C100.ToString();
        /// <summary>
        /// Prefix that FileUtils places in front of every barcode it writes.
        /// </summary>
        string departmentnum = "24";

        int _intervaltime = 100;

        public virtual bool SetDevice(string ipadress, string department, string barcodestyle, string portnum)
        {
            if (!string.IsNullOrEmpty(portnum))
                this.portnum = int.Parse(portnum);
            if (!string.IsNullOrEmpty(department))
                this.departmentnum = department;
            // Port, department and IP are stored before the style check, so a false return still
            // leaves them updated; a malformed IP or port throws.
            this.ipaddress = IPAddress.Parse(ipadress);
            // The style must match an enum member name exactly, such as "W500N530C100"; otherwise
            // the previous style stays and the method returns false.
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                this.barcodestyle = barcodestyle;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 重置设备标志
        /// </summary>
        public virtual void ClearCommodity(CancellationToken token)
        {
            // The token is not used; the flag only affects the next SyncCommodity call.
            clearcommodity = true;
        }

        public virtual void CancelSync()
        {
        }

        /// <summary>
        /// 同步商品信息
        /// </summary>
        public virtual bool SyncCommodity(object obj, System.Threading.CancellationToken token, Action<object> fail)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            try
            {
                // Resolved at runtime, so obj must expose a generic ToObject method that yields
                // the commodity list.
                List<CommodityEntity> entities = ((dynamic)obj).ToObject<List<CommodityEntity>>();
                string id = Guid.NewGuid().ToString();
                // Each call gets its own GUID folder, and AddData appends, so the file holds only
                // this batch.
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", id);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string path = Path.Combine(dir, id + ".txt");
                FileUtils file = new FileUtils();
                file.AddData(entities, barcodestyle, this.departmentnum, path, token, fail);
                Boolean issucesse = false;
                // Cancellation noticed after writing returns true without contacting the scale;
                // cancellation during writing throws out of AddData instead.
                if (token.IsCancellationRequested) return true;
                issucesse = Sync(path);
                return issucesse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Reset even when syncing throws, so a full replace is attempted only once per
                // ClearCommodity.
                clearcommodity = false;
            }
        }
        private Boolean Sync(string filename)
        {
            int result = 0;
            if (clearcommodity)
            {
                // Both native calls get identical arguments, with ',' matching the separator
                // FileUtils writes; only the replace-versus-add behaviour differs.
                result = TaihangUtils.DownAllPLU(1, 1, ipaddress.ToString(), filename, 0, ',', 0, 2);
            }
            else
            {
                result = TaihangUtils.DownAddPLU(1, 1, ipaddress.ToString(), filename, 0, ',', 0, 2);
            }
            Trace.WriteLine("Sync result:" + result.ToString());
            // Any non-negative native result counts as success.
            return result >= 0;
        }

        #region standard method

        public virtual IPAddress GetIpaddress()
        {
            return this.ipaddress;
        }

        protected void SetIpaddress(IPAddress value)
        {
            this.ipaddress = value;
        }

        public virtual int GetPortnum()
        {
            return this.portnum;
        }

        protected void SetPortnum(int value)
        {
            this.portnum = value;
        }

        public virtual string GetBarcodestyle()
        {
            return this.barcodestyle;
        }

        protected void SetBarcodestyle(string value)
        {
            this.barcodestyle = value;
        }

        public virtual string GetDepartmentnum()
        {
            return this.departmentnum;
        }

        protected void SetDepartmentnum(string value)
        {
            this.departmentnum = value;
        }
        #endregion
        public bool IsSortSync()
        {
            return true;
        }

        public Action<object> ProcessListener { get; set; }
        public int intervaltime
        {
            get
            {
                return _intervaltime;
            }
            set
            {
                _intervaltime = value;
            }
        }
    }
}
