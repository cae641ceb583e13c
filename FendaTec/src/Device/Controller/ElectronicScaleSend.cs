/*
 * Wraps a brand-specific electronic scale component, loaded by name, and adds software
 * post-processing to its readings. SetDevice opens the component over a serial port and stores a
 * multiplier and a stability time. GetWeight then registers a callback that the component calls
 * for each reading. In that callback the reading is normalised, checked for stability, reduced by
 * tare and zero, and scaled. Tare and zero go to the component when it implements them; otherwise
 * they are kept in the cache that the callback reads.
 */
using System;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Device.Controller
{
    public class ElectronicScaleSend : IElectronicScale
    {
        /// <summary>
        /// Assigned only after a successful SetDevice. GetWeight, SetScaleTare and SetScaleZero
        /// need this and the cache to be set first.
        /// </summary>
        private DeviceDllServices _Device = null;

        /// <summary>
        /// 增后处理
        /// </summary>
        private EScaleReceiveCacheEntity cache; // 增后处理数据缓存
        /// <summary>
        /// Multiplier applied to net weight and tare after tare and zero are subtracted. Settings
        /// that are not numbers fall back to 1.
        /// </summary>
        private float _Multiple = 1;            // 增后处理倍率
        /// <summary>
        /// How long, in milliseconds, the weight must stay unchanged before CheckStable reports
        /// "1"; non-numeric settings fall back to 500.
        /// </summary>
        private int _Stabletime = 500;          // 增后处理稳定时间 ms

        private DeviceInstance _DeviceInfo;
        public DeviceInstance DeviceInfo { get => _DeviceInfo; set => _DeviceInfo = value; }

        public ElectronicScaleSend()
        {
        }

        /// <summary>
        /// 设置设备
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool SetDevice(DeviceInstance device)
        {
            object obj = null;
            // One exact brand/brandtype pair loads a class named after the brandtype. Every other
            // device loads "Device.{brand}Dll.{brand}Send" from "Device.{brand}Dll.dll".
            if ("QuanotraOS2X".Equals(device.brand) && "OS2".Equals(device.brandtype))
                obj = DeviceLoadUtils.CreateInstance($"Device.{device.brand}Dll.dll", $"Device.{device.brand}Dll.{device.brandtype}Send");
            else
                obj = DeviceLoadUtils.CreateInstance($"Device.{device.brand}Dll.dll", $"Device.{device.brand}Dll.{device.brand}Send");
            if (obj != null)
            {
                DeviceDllServices deviceDllServices = new DeviceDllServices(obj);
                // The component's SetDevice receives the serial settings and must return a bool;
                // the cast throws if it returns anything else.
                bool ret = (bool)deviceDllServices.Operation("SetDevice", device.port, device.baudrate, device.parity, device.databits, device.stopbite, "50");
                if (ret)
                {
                    if (!float.TryParse(device.multiple, out this._Multiple))
                        this._Multiple = 1;
                    if (!int.TryParse(device.stabletime, out this._Stabletime))
                        this._Stabletime = 500;
                    this.DeviceInfo = device;
                    // A new cache on each successful setup clears any earlier software tare, zero
                    // and stability state.
                    this.cache = new Models.EScaleReceiveCacheEntity();
                    this.DeviceInfo = device;

                    _Device = deviceDllServices;
                }
                return ret;
            }
            else
            {
                LogHelper.Info($"SetDevice 组件不存在", "");
                return false;
            }
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <returns></returns>
        public bool CloseDevice()
        {
            if (_Device != null)
                _Device.Operation("CloseCom");
            return true;
        }

        /// <summary>
        /// 获取重量
        /// </summary>
        public bool GetWeight(Action<EScaleReceiveEntity> listener)
        {
            Action<object> func = (receive) =>
            {
                if (receive == null) return;
                // Round-trips the component's object through JSON, so any object with matching
                // property names maps onto EScaleReceiveEntity.
                EScaleReceiveEntity item = JsonConvert.DeserializeObject<EScaleReceiveEntity>(JsonConvert.SerializeObject(receive));
                // Readings whose weight is not an integer are dropped without calling the
                // listener.
                if (!int.TryParse(item.weight, out int weight)) return;
                // 适应稳定性判断
                if (string.IsNullOrEmpty(item.stable))
                    item.stable = CheckStable(weight);
                else
                    this.cache.weight = weight;

                // 扣除皮重
                weight -= this.cache.tare;
                // 置零
                weight -= this.cache.zero;
                // rareweight holds the net value before scaling. Example: a reading of 1250 with
                // tare 200 and zero 50 gives 1000 here; with a multiple of 0.5, weight then
                // becomes "500".
                item.rareweight = weight.ToString();
                item.weight = ((int)Math.Round(weight * this._Multiple)).ToString();

                // 重量在增后处理后再判断去皮状态
                if (string.IsNullOrEmpty(item.tarestatus))
                    item.tarestatus = this.cache.tare > 0 ? "1" : "0";
                // A tare reported by the component takes precedence over the cached software tare.
                // Either value is parsed as an integer two lines below.
                if (string.IsNullOrEmpty(item.tare))
                    item.raretareweight = this.cache.tare.ToString();
                else
                    item.raretareweight = item.tare;
                // Tare is scaled the same way as weight, so the listener gets both in the same
                // units.
                item.tare = ((int)Math.Round(int.Parse(item.raretareweight) * this._Multiple)).ToString();

                if (listener != null) listener(item);
            };
            // The callback is handed to the component before the loop starts, so the listener
            // receives readings from the first one.
            this._Device.SetValue("Listener", func);
            this._Device.Operation("GetWeightLoop");
            return true;
        }

        /// <summary>
        /// 判断重量 是否稳定
        /// </summary>
        /// <param name="weight"></param>
        /// <returns></returns>
        private string CheckStable(int weight)
        {
            string res = "0";
            // Example with the 500 ms default: a new value of 800 stores the current time.
            // Repeated 800 readings stay "0" until more than 500 ms have passed, then report "1".
            // Any different value restarts the timer.
            if (weight == this.cache.weight)
            {
                if ((DateTime.Now - this.cache.time).TotalMilliseconds > this._Stabletime) //稳定
                    res = "1";
            }
            else
            {
                this.cache.weight = weight;
                this.cache.time = DateTime.Now;
            }
            return res;
        }

        /// <summary>
        /// 设置重量去皮
        /// </summary>
        public void SetScaleTare()
        {
            // The component's own tare is used when it has one. Otherwise this toggles: an
            // existing tare is cleared, or else a positive net weight becomes the tare. For
            // example, weight 300 and zero 50 give a tare of 250.
            if (this._Device.HasMethod("SetScaleTare"))
                this._Device.Operation("SetScaleTare");
            else
                if (this.cache.tare != 0)
                this.cache.tare = 0;
            else
                if ((this.cache.weight - this.cache.zero) > 0)
                this.cache.tare = this.cache.weight - this.cache.zero;
        }
        /// <summary>
        /// 设置重量置零
        /// </summary>
        public void SetScaleZero()
        {
            // Software zero records the last cached raw weight, which the callback subtracts from
            // later readings.
            if (this._Device.HasMethod("SetScaleZero"))
                this._Device.Operation("SetScaleZero");
            else
                this.cache.zero = this.cache.weight;
        }
        /// <summary>
        /// 打开检查柜
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool OpenBox(byte[] order)
        {
            // Forwards the raw command to the component. Returns true whether or not a component
            // is loaded.
            if (_Device != null)
                _Device.Operation("OpenBox", order);
            return true;
        }
    }
}
