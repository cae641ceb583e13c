/*
 * Drives a networked scale over UDP. The caller first sets the target address with SetDevice;
 * after that it can send a fixed pair of clearing commands, or turn commodity records into hex
 * packets through ResolveCommodity and send them one datagram at a time. The IP address also marks
 * the device as set up: the clear, sync and barcode-style methods throw while it is null. Each
 * send opens its own UdpClient on an ephemeral local port and disposes it afterwards, so no socket
 * lives between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Device.ACS_TM_zalrivanDll
{

    /// <summary>
    /// 电子秤对接
    /// </summary>
    public class ACS_TM_zalrivan
    {
        /// <summary>
        /// 端口号
        /// </summary>
        private int portnum = 4001;

        /// <summary>
        /// 科室编号
        /// </summary>
        private string departmentnum = "29";

        /// <summary>
        /// 条码格式
        /// </summary>
        private string barcodestyle = "W500E520C100";

        /// <summary>
        /// Null until SetDevice or SetIpaddress assigns it; ClearCommodity, SyncCommodity and
        /// SetBarcodestyle check it and throw while it is unset.
        /// </summary>
        private IPAddress ipaddress;

        private Action<object> _ProcessListener;

        /// <summary>
        /// Milliseconds slept after each sync packet; zero or a negative value skips the pause.
        /// </summary>
        private int _intervaltime = 100;

        /// <summary>
        /// 设置设备信息
        /// </summary>
        /// <param name="ipadress">设备IP</param>
        /// <param name="department">科室编号：2位字符串；默认是29</param>
        /// <param name="barcodestyle">条码格式</param>
        /// <param name="portnum">端口号</param>
        public bool SetDevice(string ipadress, string department, string barcodestyle, string portnum)
        {
            // A null or empty port keeps the current value, 4001 unless changed. A non-numeric
            // string makes int.Parse throw before the address is touched.
            if (!string.IsNullOrEmpty(portnum))
                this.portnum = int.Parse(portnum);
            // This must be assigned before SetBarcodestyle runs, because that method throws while
            // the address is null. An invalid address throws here, but a port parsed above stays
            // changed.
            ipaddress = IPAddress.Parse(ipadress);
            // Only names of BarcodeStyleEnums pass, which with the shown enum is just
            // W500E520C100. On false, the address and port stay set, but the department and style
            // are left as they were.
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                SetBarcodestyle(barcodestyle, department);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 清空所有PLU资料。
        /// </summary>
        public void ClearCommodity(CancellationToken token)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");

            //实例化UDP客户端对象，随机分配本地端口。
            using (UdpClient udpClient = new UdpClient(0))
            {
                //将udpClient与主机的某个端口进行绑定。
                udpClient.Connect(new IPEndPoint(ipaddress, this.portnum));

                // Both fixed commands go out back to back, with no reply read and no wait between
                // them.
                udpClient.Send(ResolveCommodity.String2Byte("03ff30ff0000000000003300"), ResolveCommodity.String2Byte("03ff30ff0000000000003300").Length);
                udpClient.Send(ResolveCommodity.String2Byte("03ff42ff010000000000000100004100"), ResolveCommodity.String2Byte("03ff42ff010000000000000100004100").Length);
            }
        }

        public bool CancelSync()
        {
            return true;
        }

        /// <summary>
        /// 将商品信息与指令信息进行拼装并下发给电子秤
        /// </summary>
        /// <param name="obj">数据源</param>
        /// <param name="token"></param>
        /// <param name="fail">转换失败信息回调（有些必要数据缺少，则会下发失败）</param>
        public bool SyncCommodity(object obj, CancellationToken token, Action<object> fail)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");

            // obj is bound at run time: it must expose a generic ToObject method, otherwise the
            // runtime binder throws.
            List<CommodityEntity> list = ((dynamic)obj).ToObject<List<CommodityEntity>>();

            // Packet numbering starts at 1. Passing an Action<object> selects the overload that
            // puts four records in each packet and hands records that failed to convert to fail
            // before anything is sent.
            var PLUCommandList = new ResolveCommodity().Commodity2PLUCommand(list, 1, fail);

            int ListCount = PLUCommandList.Count;
            // With no convertible records, nothing is sent, not even the leading fixed command,
            // and the method still returns true.
            if (ListCount > 0)
            {
                using (UdpClient udpClient = new UdpClient(0))
                {
                    udpClient.Connect(new IPEndPoint(ipaddress, this.portnum));

                    udpClient.Send(ResolveCommodity.String2Byte("03ff30ff0000000000003300"), ResolveCommodity.String2Byte("03ff30ff0000000000003300").Length);

                    for (int i = 0; i < ListCount; i++)
                    {
                        // Cancellation is checked before each packet, so packets already sent stay
                        // sent. The exception leaves the using block, which disposes the client.
                        token.ThrowIfCancellationRequested();
                        byte[] bytes = ResolveCommodity.String2Byte(PLUCommandList[i]);

                        udpClient.Send(bytes, bytes.Length);
                        // The current value is zero-based, so the last report carries total minus
                        // one. Each packet is followed by a pause of intervaltime milliseconds.
                        ProcessListener?.Invoke(new
                        {
                            current = i,
                            total = ListCount,
                        });
                        if (intervaltime > 0)
                            Thread.Sleep(intervaltime);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取条码格式
        /// </summary>
        /// <returns></returns>
        public string GetBarcodestyle()
        {
            return barcodestyle;
        }

        /// <summary>
        /// 设置条码格式
        /// </summary>
        /// <param name="barcodestyle">条码格式</param>
        /// <param name="department">科室编号:不能超过2位；没有给的话，默认是29</param>
        public bool SetBarcodestyle(string barcodestyle, string department)
        {
            // Unlike SetDevice, this throws when called before an address is set, even for a valid
            // style.
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            // The department is stored before the style is checked, so it changes even when the
            // method returns false.
            if (!string.IsNullOrEmpty(department))
                departmentnum = department;

            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                this.barcodestyle = barcodestyle;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取设备IP
        /// </summary>
        /// <returns></returns>
        public IPAddress GetIpaddress()
        {
            return ipaddress;
        }

        /// <summary>
        /// 设置设备IP
        /// </summary>
        /// <param name="value"></param>
        protected void SetIpaddress(IPAddress value)
        {
            ipaddress = value;
        }

        /// <summary>
        /// 获取设备端口号
        /// </summary>
        /// <returns></returns>
        public int GetPortnum()
        {
            return portnum;
        }

        /// <summary>
        /// 设置设备端口号
        /// </summary>
        /// <param name="value"></param>
        protected void SetPortnum(int value)
        {
            portnum = value;
        }

        /// <summary>
        /// 获取科室编号
        /// </summary>
        /// <returns></returns>
        public string GetDepartmentnum()
        {
            return departmentnum;
        }

        /// <summary>
        /// 设置科室编号
        /// </summary>
        /// <param name="value"></param>
        protected void SetDepartmentnum(string value)
        {
            departmentnum = value;
        }

        /// <summary>
        /// 进度监听
        /// </summary>
        public Action<object> ProcessListener { get => _ProcessListener; set => _ProcessListener = value; }
        /// <summary>
        /// 指令下发间隔时间
        /// </summary>
        public int intervaltime { get => _intervaltime; set => _intervaltime = value; }
    }
}
