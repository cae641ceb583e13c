/*
 * Reads weights from a serial scale whose protocol lives in a brand-specific DLL loaded at
 * runtime, and passes each parsed frame to a listener. SetDevice loads the DLL and configures the
 * port from the device settings. It opens the port briefly to send the DLL's init and frequency
 * commands, then closes it again. GetWeight reopens the port and registers the listener. Each
 * DataReceived event goes to the DLL for parsing; DoReceive then applies the software zero and
 * tare from the shared cache, local stability detection and the multiplier. Zero and tare use the
 * DLL's own commands when it has them and fall back to the cache otherwise.
 */
using System;
using System.Linq;
using System.Threading;
using FendaTec.ElectronicBalances;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using FendaTec.Enums;
using System.IO.Ports;
using Newtonsoft.Json;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 被动式电子称控制器
    /// </summary>
    public class ElectronicScaleReceive : IElectronicScale
    {
        private DeviceInstance _DeviceInfo;
        public DeviceInstance DeviceInfo
        {
            get
            {
                return _DeviceInfo;
            }
            set
            {
                _DeviceInfo = value;
            }
        }

        private DeviceDllServices _Device;

        /// <summary>
        /// Holds the last gross weight, the time that weight last changed, and the software tare
        /// and zero; SetDevice replaces it.
        /// </summary>
        private EScaleReceiveCacheEntity cache = new EScaleReceiveCacheEntity();

        internal Action<EScaleReceiveEntity> Listener;
        /// <summary>
        /// _Multiple scales the reported weight and tare. _Stabletime is the number of milliseconds
        /// a weight must stay unchanged before it counts as stable.
        /// </summary>
        private float _Multiple = 1f;
        private int _Stabletime = 500;
        private SerialPortProvider _SerialPort;
        /// <summary>
        /// Throws, rather than returning false, when the port is not present. The brand DLL is
        /// found by name: "Device.{brand}Dll.dll" with class "Device.{brand}Dll.{brand}Receive".
        /// For ACS_A, and for QuanotraOS2X with brandtype OS2, the class is named after brandtype
        /// instead, e.g. Device.QuanotraOS2XDll.OS2Receive.
        /// </summary>
        public virtual bool SetDevice(DeviceInstance device)
        {
            if (!SerialPort.GetPortNames().ToList().Contains(device.port))
            {
                throw new Exception("找不到串口");
            }

            object factory = null;
            if(device.brand == "ACS_A" || (device.brand =="QuanotraOS2X" && device.brandtype=="OS2"))
            {
                factory = DeviceLoadUtils.CreateInstance("Device." + device.brand + "Dll.dll", ("Device." + device.brand + "Dll." + device.brandtype + "Receive"));
            }else {
                factory = DeviceLoadUtils.CreateInstance("Device." + device.brand + "Dll.dll", ("Device." + device.brand + "Dll." + device.brand + "Receive"));
            }
            
            // A null factory is reported as false rather than thrown.
            if (factory != null)
            {
                // baudrate and databits must be integer strings, and parity and stopbite must be
                // enum names such as "None" and "One"; anything else throws out of SetDevice.
                _SerialPort = new SerialPortProvider(device.port,
                    int.Parse(device.baudrate),
                    (Parity)Enum.Parse(typeof(Parity), device.parity),
                    int.Parse(device.databits),
                    (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));
                _Device = new DeviceDllServices(factory);
                //根据缓存接收数据量将事件阔值设定为64
                if (!float.TryParse(device.multiple, out _Multiple))
                {
                    _Multiple = 1;
                }
                if (!int.TryParse(device.stabletime, out _Stabletime))
                {
                    _Stabletime = 500;
                }
                // Each DLL query may return null, in which case the defaults apply: 64 bytes, and
                // 5000 ms for read and write timeouts. A non-null result is unboxed as int, so the
                // DLL must return int values.
                var recvcount = _Device.Operation("GetReceiveBufferSize", null) ?? 64;
                _SerialPort.ReceivedBytesThreshold = (int)recvcount;
                var readtimeout = _Device.Operation("GetReadTimeOut", null) ?? 5000;
                _SerialPort.ReadTimeout = (int)readtimeout;
                var writetimeout = _Device.Operation("GetWriteTimeOut", null) ?? 5000;
                _SerialPort.WriteTimeout = (int)writetimeout;
                _SerialPort.DataReceived += DoReceive;
                var initorder = _Device.Operation("GetInitOrder", null);
                var frequencyorder = _Device.Operation("GetFrequencyOrder", null);
                _SerialPort.Open();
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    return false;
                }
                // The init command is sent first, then the frequency command after a 50 ms pause.
                // The port is then closed again until GetWeight opens it.
                if (initorder != null)
                {
                    Write(initorder as byte[]);
                } if (frequencyorder != null)
                {
                    Thread.Sleep(50);
                    Write(frequencyorder as byte[]);
                }
                _SerialPort.Close();
                // DeviceInfo and a fresh cache are set only when setup succeeds, so a failed call
                // keeps the previous values of these two.
                DeviceInfo = device;
                cache = new EScaleReceiveCacheEntity();
                return true;
            }
            else
            {
                LogHelper.Info("SetDevice 组件不存在");
                return false;
            }
        }

        public void DoReceive(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Runs on the serial port's event thread. The DLL's result goes through a JSON
                // round trip into EScaleReceiveEntity, so any object with matching property names
                // works.
                var result = _Device.Operation("DataReceived", new[] { sender, e });
                if (result != null)
                {
                    var lastdata = JsonConvert.DeserializeObject<EScaleReceiveEntity>(JsonConvert.SerializeObject(result));
                    int weight;
                    // A weight that is not a whole number drops the frame without notifying the
                    // listener.
                    if (!int.TryParse(lastdata.weight, out weight))
                    {
                        return;
                    }
                    //获取毛重 和稳定状态
                    if (string.IsNullOrEmpty(lastdata.stable))
                    {
                        // When the DLL gives no stable flag, CheckStable derives one and also
                        // records the weight; otherwise only the weight is recorded. Either way,
                        // zero and tare use the latest gross value.
                        lastdata.stable = CheckStable(weight);
                    }
                    else
                    {
                        cache.weight = weight;
                    }
                    //毛重 - 皮重-扣重
                    weight -= cache.tare;
                    // Example: gross 1250, software tare 200 and zero 50 give a net of 1000,
                    // stored unscaled in rareweight. With a multiple of 0.1, the reported weight
                    // is "100".
                    weight -= cache.zero;
                    lastdata.rareweight = weight.ToString();
                    //倍数
                    lastdata.weight = ((int)Math.Round(weight * _Multiple)).ToString();
                    if (string.IsNullOrEmpty(lastdata.tarestatus))
                    {
                        // When the DLL gives no tare status, "1" is reported only while a software
                        // tare is set.
                        lastdata.tarestatus = cache.tare > 0 ? "1" : "0";
                    }
                    // A tare supplied by the DLL replaces the software tare in the output. Either
                    // way, the unscaled value goes to raretareweight and the scaled value to tare.
                    // int.Parse throws into the catch if the DLL's tare is not a whole number.
                    if (string.IsNullOrEmpty(lastdata.tare))
                    {
                        lastdata.raretareweight = cache.tare.ToString();
                    }
                    else
                    {
                        lastdata.raretareweight = lastdata.tare;
                    }
                    lastdata.tare = ((int)Math.Round(int.Parse(lastdata.raretareweight) * _Multiple)).ToString();
                    // Without a listener the frame is processed and then discarded.
                    if (Listener != null)
                    {
                        Listener(lastdata);
                    }
                }
                else
                {
                    LogHelper.Info("DataReceived is null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("getweight err", ex);
                // For these brands, a timeout found as the inner exception closes the port, so no
                // more frames arrive until GetWeight opens it again.
                if (ex.InnerException is TimeoutException)
                {
                    if ("ACS_30".Equals(DeviceInfo.brand) || "ACS_A".Equals(DeviceInfo.brand) || "WINTECS363".Equals(DeviceInfo.brand) || "privenia".Equals(DeviceInfo.brand))
                    {
                        _SerialPort.Close();
                        LogHelper.Info("ACS_30||ACS_A||WINTECS363||qihua超时");
                    }
                }
            }
        }
        /// <summary>
        /// 检查是否稳定
        /// </summary>
        /// <param name="weight">当前重量</param>
        /// <returns>0：不稳定  1：稳定</returns>
        private string CheckStable(int weight)
        {
           
            // Example with _Stabletime 500: a weight of 500 arriving at time t differs from the
            // cache, so it is stored with time t and gives "0". 500 again at t+300 gives "0", and
            // 500 at t+600 gives "1". Any different weight restarts the wait.
            if (weight == cache.weight)
            {
                if ((DateTime.Now - cache.time).TotalMilliseconds > _Stabletime)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            //不相等则更新缓存重量和时间
            cache.weight = weight;
            cache.time = DateTime.Now;
            return "0";
        }
        /// <summary>
        /// 获取称体数据
        /// </summary>
        /// <param name="listener"></param>
        public virtual bool GetWeight(Action<EScaleReceiveEntity> listener)
        {
            // SetDevice must have succeeded first, because the port and the DLL it set up are used
            // directly here.
            Listener = listener;
            // The port is opened only when it is currently present.
            if (SerialPort.GetPortNames().Contains(_SerialPort.PortName))
            {
                _SerialPort.Open();
                if (!_SerialPort.IsOpen)
                {
                    return false;
                }
                var init = _Device.Operation("GetInitOrder", null);
                var frequency = _Device.Operation("GetFrequencyOrder", null);
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    return false;
                }
                if (init != null)
                {
                    Write(init as byte[]);
                }
                if (frequency != null)
                {
                    Thread.Sleep(50);
                    Write(frequency as byte[]);
                }
                // The DLL is asked to clear its cache, and the stability timer restarts from now.
                _Device.Operation("ClearCache", null);
                cache.time = DateTime.Now;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        public virtual bool CloseDevice()
        {
            if (_SerialPort != null)
            {
                // Nothing is closed if no port was created; true is returned either way.
                _SerialPort.Close();
            }
            return true;
        }
        /// <summary>
        /// 称体归零
        /// </summary>
        public virtual void SetScaleZero()
        {
            // Without a zero command from the DLL, zeroing is done in software: the last gross
            // weight becomes the offset. For example, a stored 30 makes a later gross of 530
            // report 500 before the multiplier.
            var zero = _Device.Operation("GetZeroOrder", null);
            if (zero != null)
            {
                Write(zero as byte[]);
            }
            else
            {
                cache.zero = cache.weight;
            }
        }
        /// <summary>
        /// 去皮
        /// </summary>
        public virtual void SetScaleTare()
        {
            // Without a tare command the software tare toggles: a set tare is cleared, otherwise
            // gross minus zero becomes the tare when it is positive. For example, gross 700 and
            // zero 100 give a tare of 600, and a second call resets it to 0. A reading at or below
            // zero leaves the tare at 0.
            var tare = _Device.Operation("GetTareOrder", null);
            if (tare != null)
            {
                Write(tare as byte[]);
            }
            else
            {
                //存在去皮则清除
                if (cache.tare != 0)
                {
                    cache.tare = 0;
                }
                else
                {
                    if (cache.weight - cache.zero > 0)
                    {
                        cache.tare = cache.weight - cache.zero;
                    }
                }
            }
        }

        public virtual bool OpenBox(byte[] order)
        {
            // The caller's bytes go to the port unchanged, and true is returned whatever Write
            // reports.
            Write(order);
            return true;
        }

        private bool Write(byte[] buffer)
        {
            // Returns false before SetDevice has created a port; otherwise the whole buffer is
            // written.
            if (_SerialPort == null)
            {
                return false;
            }
            _SerialPort.Write(buffer, 0, buffer.Length);
            return true;
        }
    }
}
