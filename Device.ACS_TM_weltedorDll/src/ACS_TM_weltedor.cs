/*
 * Drives a networked device through one of two transports chosen by typeName. An empty name or
 * "TBS-15/30" uses a raw TCP socket on portnum; any other name goes through the native MBLSDRV.dll
 * calls in WeltedorUtils. SetDevice must run first, because it stores the address that
 * ClearCommodity, SyncCommodity and SetBarcodestyle check for and throw without. Commodity data is
 * converted to CommodityEntity items. On the TCP path ResolveCommodity encodes them into text
 * frames; on the native path each item is marshalled field by field into a TPlu struct. Progress
 * goes to ProcessListener and rejected items go to the caller's fail callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace Device.ACS_TM_weltedorDll
{
    public class ACS_TM_weltedor
    {
        /// <summary>
        /// Stays null until SetDevice or SetIpaddress assigns it, and the public operations throw
        /// with a message pointing to SetDevice while it is null.
        /// </summary>
        private IPAddress ipaddress;
        /// <summary>
        /// Used by the connection probe in SetDevice and by the raw TCP path. The native path
        /// passes only the four address octets, so this port never reaches it.
        /// </summary>
        private int portnum = 4001;
        /// <summary>
        /// Department code written into every record. ResolveCommodity inserts it as text twice,
        /// while the native path converts it with Convert.ToInt32, so it must be integer text
        /// there.
        /// </summary>
        private string departmentnum = "22";
        /// <summary>
        /// Must name a BarcodeStyleEnums member. Only the native path reads it, turning it into the
        /// member's number, e.g. W500E520C100 gives 2.
        /// </summary>
        private string barcodestyle = "W500E520C100";
        /// <summary>
        /// Receives anonymous objects whose msg is the zero-based item position and whose data is
        /// the total item count.
        /// </summary>
        private Action<Object> _ProcessListener;
        /// <summary>
        /// Empty selects the raw TCP path, as "TBS-15/30" does. SetDevice overwrites it only with a
        /// non-empty value, so a later call cannot switch back to empty.
        /// </summary>
        private string typeName = "";

        /// <summary>
        /// 进度条监听
        /// </summary>
        public Action<Object> ProcessListener
        {
            get { return _ProcessListener; }
            set { _ProcessListener = value; }
        }

        /// <summary>
        /// 发送时间间隔
        /// </summary>
        public int intervaltime
        {
            get => _intervaltime;
            set => _intervaltime = value;
        }
        private int _intervaltime = 100;

        /// <summary>
        /// Order matters: the address is parsed before SetBarcodestyle runs, because that method
        /// throws while ipaddress is null. The port, address, typeName and a non-empty department
        /// are all stored even when the style name is rejected and false is returned. A true result
        /// also means a TCP connect succeeded. An unreachable endpoint throws from Connect, and
        /// malformed port or address text throws from int.Parse or IPAddress.Parse, rather than
        /// returning false.
        /// </summary>
        public virtual bool SetDevice(string ipadress, string department, string barcodestyle, string portnum, string typeName)
        {
            if (!string.IsNullOrEmpty(portnum)) this.portnum = int.Parse(portnum);


            ipaddress = IPAddress.Parse(ipadress);
            if (!string.IsNullOrEmpty(typeName))
                this.typeName = typeName;
            if (SetBarcodestyle(barcodestyle, department))
            {
                // The socket is connected and disposed at once; it only probes reachability.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.Connect(new IPEndPoint(ipaddress, this.portnum));
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Does nothing and reports success, since the class keeps no sync state to reset.
        /// </summary>
        public virtual bool CancelSync()
        {
            return true;
        }

        /// <summary>
        /// Empties the device's commodity table over whichever transport typeName selects.
        /// </summary>
        public virtual void ClearCommodity(CancellationToken token)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            if (string.IsNullOrEmpty(typeName) || typeName == "TBS-15/30")
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.Connect(new IPEndPoint(ipaddress, this.portnum));

                    // Fixed command frame, sent as-is on the raw TCP path.
                    var data = new byte[] { 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x0A, 0x90, 0x0A, 00, 00, 00, 00, 00, 00, 0xA4, 0x04 };
                    socket.Send(data);

                    // Holds the connection open for twenty one-second sleeps, about 20 seconds.
                    // The token is checked before each sleep, so cancellation ends the wait within
                    // a second and disposes the socket.
                    for (int i = 0; i < 20; i++)
                    {
                        token.ThrowIfCancellationRequested();
                        Thread.Sleep(1000);
                    }
                }
            }
            else
            {
                string[] azIP = ipaddress.ToString().Split(new char[] { '.' });
                var SocketHandle = WeltedorUtils.PMbsConnectEx(new byte[] { Convert.ToByte(azIP[0]), Convert.ToByte(azIP[1]), Convert.ToByte(azIP[2]), Convert.ToByte(azIP[3]) });

                // A handle of zero or less counts as a failed connection; the clear is then
                // skipped without any error.
                if ((int)SocketHandle > 0)
                {
                    long result = WeltedorUtils.PMbsClearPLUData(SocketHandle);
                    // Closes the handle opened above once the clear has run.
                    WeltedorUtils.PMbsDisConnectEx(SocketHandle);
                }
            }
        }

        /// <summary>
        /// obj must be a dynamic object with ToObject, such as a JSON array. Rejected items reach
        /// fail once, as a single list, on both paths. Both paths return true unless the call
        /// throws.
        /// </summary>
        public virtual bool SyncCommodity(object obj, CancellationToken token, Action<Object> fail)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            List<CommodityEntity> list = ((dynamic)obj).ToObject<List<CommodityEntity>>();

            if (string.IsNullOrEmpty(typeName) || typeName == "TBS-15/30")
            {
                var ResolveCommodity = new ResolveCommodity();


                // The lambda lets fail be null. Frames come back in input order with rejected
                // items left out, so datalst indices need not match positions in list.
                var datalst = ResolveCommodity.Resolve(list, departmentnum, (o) => fail?.Invoke(o));

                // When nothing could be encoded, the device is not contacted at all.
                if (datalst.Count > 0)
                {
                    using (Socket sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        var count = datalst.Count();

                        sendSocket.Connect(new IPEndPoint(ipaddress, this.portnum));

                        for (var i = 0; i < count; i++)
                        {
                            // Checked before each frame, so frames already sent stay on the device
                            // after cancellation.
                            token.ThrowIfCancellationRequested();

                            sendSocket.Send(datalst[i]);
                            // Reported after each send, e.g. the last of 5 frames reports msg 4
                            // and data 5.
                            ProcessListener?.Invoke(new { msg = i, data = count });
                            // Fixed 200 ms pause between frames, with one socket open for the
                            // whole batch.
                            Thread.Sleep(200);
                        }
                    }
                }
                return true;
            }
            else
            {
                string[] azIP = ipaddress.ToString().Split(new char[] { '.' });
                var SocketHandle = WeltedorUtils.PMbsConnectEx(new byte[] { Convert.ToByte(azIP[0]), Convert.ToByte(azIP[1]), Convert.ToByte(azIP[2]), Convert.ToByte(azIP[3]) });

                if ((int)SocketHandle > 0)
                {
                    var count = list.Count();
                    var index = 0;
                    List<Object> failed = new List<Object>();
                    // Items are handled one at a time. An exception affects only its own item,
                    // which moves to failed, and the loop goes on.
                    list.ForEach(i =>
                    {
                        token.ThrowIfCancellationRequested();
                        // Lock is static, so native transfers from every instance of this class in
                        // the process run one at a time.
                        lock (Lock)
                        {
                            WeltedorUtils.TPlu tplu = new WeltedorUtils.TPlu();

                            // The cluster array has four slots, but only slot 0 is filled; the
                            // others stay default structs.
                            var lst = new WeltedorUtils.TPlu[4];
                            try
                            {
                                tplu.Name = new byte[60];
                                // Name and Code are fixed at 60 and 10 bytes. Longer text makes
                                // Array.Copy throw, and that item is then handed to fail.
                                var nbts = Encoding.Default.GetBytes(i.commodityName);
                                Array.Copy(nbts, 0, tplu.Name, 0, nbts.Length);
                                tplu.Code = new byte[10];
                                var cbts = Encoding.Default.GetBytes(i.barcode);
                                Array.Copy(cbts, 0, tplu.Code, 0, cbts.Length);
                                // plu, type, tare and indate must be integer text. Convert.ToInt32
                                // throws otherwise, and the item lands in failed.
                                tplu.LFCode = Convert.ToInt32(i.plu);
                                // Enum.Parse finds the member and the cast gives its number, e.g.
                                // W500N530C100 gives 7.
                                tplu.BarCode = (int)Enum.Parse(typeof(BarcodeStyleEnums), barcodestyle);
                                // The price is sent in cents: "12.50" gives 1250. Convert.ToInt32
                                // on a decimal rounds ties to even, so "0.125" becomes 12.5 and
                                // then 12.
                                tplu.UnitPrice = Convert.ToInt32((Convert.ToDecimal(i.price) * 100));
                                tplu.WeightUnit = Convert.ToInt32((i.type));
                                tplu.Deptment = Convert.ToInt32((departmentnum));
                                tplu.Tare = Convert.ToInt32((i.tare));
                                tplu.ShlefTime = Convert.ToInt32((i.indate));
                                tplu.PackageType = 0;
                                tplu.PackageWeight = 0;
                                tplu.Overprice = 0;
                                tplu.Tolerance = 0;
                                tplu.Message1 = 0;
                                tplu.Reserved = 0;
                                tplu.Reserved1 = 0;
                                tplu.Message2 = 0;
                                tplu.Reserved2 = 0;
                                tplu.MultiLabel = 0;
                                tplu.Rebate = 0;
                                tplu.Account = 0;

                                lst[0] = tplu;

                                long result = WeltedorUtils.PMbsTransferPLUCluster(SocketHandle, lst);
                                // Progress is reported only when the native call returns a
                                // positive value, but index advances either way, so the reported
                                // positions can skip numbers.
                                if (result > 0)
                                {
                                    ProcessListener?.Invoke(new { msg = index, data = count });
                                }

                                index++;
                            }
                            catch (Exception)
                            {
                                failed.Add(i);
                            }
                        }
                    });
                    // Disconnect and the fail callback run only after the whole list; fail gets
                    // the list even when it is empty.
                    WeltedorUtils.PMbsDisConnectEx(SocketHandle);
                    fail?.Invoke(failed);
                }
                return true;
            }
        }

        /// <summary>
        /// Throws while no address is set. A non-empty department is stored before the style is
        /// checked, so it is kept even when the style is rejected. The match is exact and
        /// case-sensitive against the enum member names, e.g. "w500e520c100" returns false and
        /// leaves the previous style in place.
        /// </summary>
        public virtual bool SetBarcodestyle(string barcodestyle, string department)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");
            if (!string.IsNullOrEmpty(department)) departmentnum = department;
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                this.barcodestyle = barcodestyle;
                return true;
            }
            else
                return false;
        }

        public virtual IPAddress GetIpaddress()
        {
            return ipaddress;
        }

        /// <summary>
        /// Assigns directly, without the parsing and connection probe that SetDevice performs.
        /// </summary>
        protected virtual void SetIpaddress(IPAddress value)
        {
            ipaddress = value;
        }

        public virtual int GetPortnum()
        {
            return portnum;
        }

        protected virtual void SetPortnum(int value)
        {
            portnum = value;
        }

        public virtual string GetDepartmentnum()
        {
            return departmentnum;
        }

        protected virtual void SetDepartmentnum(string value)
        {
            departmentnum = value;
        }

        public virtual string GetBarcodestyle()
        {
            return barcodestyle;
        }

        private static readonly object Lock = new object();
    }
}
