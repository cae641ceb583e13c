/*
 * Drives a networked barcode device over TCP. SetDevice stores the IPv4 address, department and
 * print style, then checks that a connection can be opened. After that, ClearCommodity sends a
 * two-byte clear command, and SyncCommodity turns a commodity list into packets through
 * ResolveCommodity and sends them one by one. The address, port, department and style live in
 * fields shared by these methods. ClearCommodity, SyncCommodity and SetBarcodestyle throw until an
 * address has been set, and each operation opens its own short-lived socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Device.ACS_TM_sigangDll;

namespace Device.ACS_TM_sigangDll
{
    /// <summary>
    /// 磁力感应条码打印机
    /// </summary>
    public class ACS_TM_sigang
    {
        /// <summary>
        /// IP地址
        /// </summary>
        IPAddress ipaddress;

        /// <summary>
        /// 端口号 依据ip地址设置
        /// </summary>
        private int portnum = 4001;

        /// <summary>
        /// 部门号
        /// </summary>
        private string departmentnum = "22";

        /// <summary>
        /// 打印样式
        /// </summary>
        private string barcodestyle = BarcodeStyleEnums.W500E520C100.ToString();

        /// <summary>
        /// 发送内容回调函数
        /// </summary>
        private Action<object> _ProcessListener;

        /// <summary>
        /// 间隔时间
        /// </summary>
        private int _intervaltime = 100;

        /// <summary>
        /// 设置设备IP地址
        /// </summary>
        /// <param name="ipadress"></param>
        /// <param name="department"></param>
        /// <param name="barcodestyle"></param>
        /// <param name="portnum"></param>
        /// <returns></returns>
        public virtual bool SetDevice(string ipadress, string department, string barcodestyle,string portnum)
        {
            // The address must be stored first, because SetBarcodestyle throws while it is null;
            // it stays set even when this method later returns false.
            this.ipaddress = IPAddress.Parse(ipadress);
            // SetBarcodestyle replaces a non-empty department and derives the port before it
            // checks the style, so both change even when false is returned.
            if (SetBarcodestyle(barcodestyle, department))
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    // Connects and closes at once as a reachability check; a refused or
                    // unreachable device throws out of SetDevice instead of returning false.
                    socket.Connect(new IPEndPoint(ipaddress, this.portnum));
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 清除设备所有商品
        /// </summary>
        /// <param name="token"></param>
        public virtual void ClearCommodity(CancellationToken token)
        {
            if (this.ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(new IPEndPoint(this.ipaddress, this.portnum));
                socket.SendTimeout = 5000;
                socket.ReceiveTimeout = 5000;
                // Two-byte clear command; no reply is read.
                byte[] sendbytes = new byte[] { 0xF2, 0x25 };
                socket.Send(sendbytes);
            }
        }

        /// <summary>
        /// 取消同步
        /// </summary>
        /// <returns></returns>
        public virtual bool CancelSync()
        {
            return true;
        }

        /// <summary>
        /// 传入CommodityEntity列表进行商品同步
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="token"></param>
        /// <param name="fail"></param>
        /// <returns></returns>
        public virtual bool SyncCommodity(object obj, CancellationToken token, Action<object> fail)
        {
            if (this.ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");
            // obj is bound dynamically, so it must have a generic ToObject method that yields the
            // list (as a JSON token does); otherwise a runtime binder exception is thrown.
            List<CommodityEntity> list = ((dynamic)obj).ToObject<List<CommodityEntity>>();
            string commoditystate = "0";
            string commoditytype = "0";
            var barcodeStyle = "05";
            // The enum value packs three fields by digit position: W500N530C100 = 50004 gives
            // 50004/10000 = 5 → "05", type 50004%10000/100 = 0 and state 50004%10 = 4, while
            // W500E520N30C100 = 50900 gives "05", 9 and 0. An unknown style keeps the defaults
            // "05", "0" and "0".
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                var style = (int)Enum.Parse(typeof(BarcodeStyleEnums), barcodestyle);
                barcodeStyle = FormatUtils.FormatCode((style / 10000).ToString() ?? "",2);
                commoditytype = (style % 10000 / 100).ToString();
                commoditystate = (style % 10).ToString();
            }
            // Items that fail conversion are left out of the result and passed together to fail as
            // one list.
            var sendbyteslist = new ResolveCommodity().CommodityToPLUSiGang(list, this.departmentnum, barcodeStyle, commoditytype, commoditystate, fail);
            // An empty result means no connection is opened at all.
            if (sendbyteslist.Count > 0)
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    var number = sendbyteslist.Count();//总发送次数
                    // All packets go over this single connection in list order.
                    socket.Connect(new IPEndPoint(this.ipaddress, this.portnum));
                    for (int index = 0; index < number; index++)
                    {
                        // Cancellation is checked before each packet, so a cancel throws
                        // OperationCanceledException with the earlier packets already sent.
                        token.ThrowIfCancellationRequested();

                        socket.Send(sendbyteslist[index]);
                        // CurrentIndex is zero-based, so the last report carries TotalNum - 1.
                        ProcessListener?.Invoke(new { CurrentIndex = index,TotalNum = number});
                        // Fixed 50 ms pause between packets.
                        Thread.Sleep(50);
                    }
                }
            }
            // True whenever no exception escapes; per-item failures are reported only through
            // fail.
            return true;
        }

        /// <summary>
        /// 设置条码样式
        /// </summary>
        /// <param name="barcodestyle"></param>
        /// <param name="department"></param>
        /// <returns></returns>
        public bool SetBarcodestyle(string barcodestyle, string department)
        {
            if (this.ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");
            // A null or empty department keeps the current one.
            if (!string.IsNullOrEmpty(department))
                this.departmentnum = department;

            this.portnum = Convert.ToInt32(this.ipaddress.ToString().Split('.')[3]) + 2000;

            // The name match is case-sensitive, because List<string>.Contains uses ordinal string
            // equality.
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))//如果不包含则不变

            {
                this.barcodestyle = barcodestyle;
                return true;
            }
            else
            {
                return false;
            }
        }


        public IPAddress GetIpaddress()
        {
            return this.ipaddress;
        }

        protected void SetIpaddress(IPAddress value)
        {
            this.ipaddress = value;
        }

        public int GetPortnum()
        {
            return this.portnum;
        }

        protected void SetPortnum(int value)
        {
            this.portnum = value;
        }

        public string GetDepartmentnum()
        {
            return this.departmentnum;
        }

        protected void SetDepartmentnum(string value)
        {
            this.departmentnum = value;
        }

        public string GetBarcodestyle()
        {
            return this.barcodestyle;
        }

        /// <summary>
        /// SyncCommodity calls this after each packet is sent, passing an anonymous object with
        /// CurrentIndex and TotalNum; it may be left null.
        /// </summary>
        public Action<object> ProcessListener
        {
            get => _ProcessListener;
            set => _ProcessListener = value;
        }

        public int intervaltime
        {
            get => _intervaltime;
            set => _intervaltime = value;
        }
    }
}
