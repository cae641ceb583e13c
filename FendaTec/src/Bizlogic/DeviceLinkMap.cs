/*
 * Keeps this store's device list and the controllers for the devices that opened. Init builds a
 * range code from the user and the machine, closes any open controllers, loads barcode styles and
 * reads the device file, and then returns while a background task opens the devices. The device
 * file is one JSON object mapping each range code to its device list, so saves rewrite every range
 * code's entry. _DeviceList is this range code's list: UpdateDeviceList sorts it, puts it back
 * into _DeviceDic and writes the file. _dic maps a device guid to its open controller, and the
 * lookup and add/delete methods share one lock with the background task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.InterFaces;
using FendaTec.Dao.DbManagers;
using FendaTec.Device.Controller;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 当前门店设备列表及已打开设备的映射
    /// </summary>
    public class DeviceLinkMap
    {
        /// <summary>
        /// Key into _DeviceDic for this store and machine; set by Init or SetRangecode.
        /// </summary>
        private string rangecode = string.Empty;
        /// <summary>
        /// Whole device file as read from disk, keyed by range code; null after a failed load.
        /// </summary>
        private Dictionary<string, List<DeviceInstance>> _DeviceDic = new Dictionary<string, List<DeviceInstance>>();
        /// <summary>
        /// Device guid to opened controller; a device with no entry is not open.
        /// </summary>
        private Dictionary<string, IDeviceProperty> _dic = new Dictionary<string, IDeviceProperty>();
        /// <summary>
        /// This range code's devices, reassigned to a new sorted list on every save.
        /// </summary>
        private List<DeviceInstance> _DeviceList = new List<DeviceInstance>();
        /// <summary>
        /// Filled by LoadBarcodeStyles from BarcodeStyleManager for the current range code.
        /// </summary>
        private List<BarcodeStyleEntity> _BarcodeStyleList = new List<BarcodeStyleEntity>();
        /// <summary>
        /// Guards _dic and _DeviceList, which the background open task also changes.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Must be called before the device lookups are useful; it returns before the background
        /// open task ends, so _dic fills in afterwards.
        /// </summary>
        public void Init(UserEntity user)
        {
            // With servercode "S1", shopcode "P2" and unique code "U", the key is
            // "default_S1_P2_U".
            rangecode = "default_" + user.servercode + "_" + user.shopcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode;
            _BarcodeStyleList.Clear();
            _DeviceList.Clear();
            // Open controllers are closed before the lists are reloaded, so a second Init does not
            // leave the previous devices held.
            ClearDevivce();
            LoadBarcodeStyles();
            LoadDevice();
        }

        public string GetRangecode()
        {
            return rangecode;
        }

        /// <summary>
        /// Changes only the key used by later saves; nothing is reloaded here.
        /// </summary>
        public void SetRangecode(string value)
        {
            rangecode = value;
        }

        /// <summary>
        /// Closes each open controller and then empties the map under the lock.
        /// </summary>
        private void ClearDevivce()
        {
            lock (_lock)
            {
                foreach (KeyValuePair<string, IDeviceProperty> pair in _dic)
                {
                    pair.Value.CloseDevice();
                }
                _dic.Clear();
            }
        }

        /// <summary>
        /// Returns null when the guid has no open controller.
        /// </summary>
        public IDeviceProperty SearchByGuid(string guid)
        {
            lock (_lock)
            {
                if (_dic.ContainsKey(guid))
                {
                    return _dic[guid];
                }
            }
            return null;
        }

        /// <summary>
        /// Replacing an entry does not call CloseDevice on the controller it replaces.
        /// </summary>
        public void AddOrUpdate(string guid, IDeviceProperty device)
        {
            lock (_lock)
            {
                if (_dic.ContainsKey(guid))
                {
                    _dic[guid] = device;
                    return;
                }
                _dic.Add(guid, device);
            }
        }

        /// <summary>
        /// Removes only the mapping; the controller is not closed here.
        /// </summary>
        public void DeleteByGuid(string guid)
        {
            lock (_lock)
            {
                if (_dic.ContainsKey(guid))
                {
                    _dic.Remove(guid);
                }
            }
        }

        /// <summary>
        /// Matches on guid, so a device's stored settings are replaced as a whole.
        /// </summary>
        public void AddOrUpdateInstance(DeviceInstance device)
        {
            lock (_lock)
            {
                DeviceInstance existing = _DeviceList.Find(i => i.guid == device.guid);
                if (existing != null)
                {
                    // Keeping the first createtime keeps the device in its place after the
                    // createtime sort in UpdateDeviceList.
                    device.createtime = existing.createtime;
                    _DeviceList.Remove(existing);
                }
                _DeviceList.Add(device);
                // Each change is saved to the device file at once.
                UpdateDeviceList();
            }
        }

        public void DeleteInstance(string guid)
        {
            lock (_lock)
            {
                DeviceInstance existing = _DeviceList.Find(i => i.guid == guid);
                if (existing != null)
                {
                    _DeviceList.Remove(existing);
                    UpdateDeviceList();
                }
            }
        }

        /// <summary>
        /// Returns the live list; a later save replaces _DeviceList, so a list taken earlier stops
        /// tracking changes.
        /// </summary>
        public List<DeviceInstance> GetDeviceList()
        {
            return _DeviceList;
        }

        public DeviceInstance GetDeviceInfoByGuid(string guid)
        {
            lock (_lock)
            {
                return _DeviceList.Find(i => i.guid == guid);
            }
        }

        /// <summary>
        /// Runs on the caller's thread up to StartNew; opening the devices happens on the
        /// background task.
        /// </summary>
        private void LoadDevice()
        {
            try
            {
                if (!File.Exists(DeviceContext.Instance.DeviceFilePath))
                {
                    // An empty file reads as "" and deserializes to null, which the line after the
                    // read turns into an empty map.
                    File.Create(DeviceContext.Instance.DeviceFilePath).Close();
                }
                string json = string.Empty;
                using (StreamReader reader = File.OpenText(DeviceContext.Instance.DeviceFilePath))
                {
                    json = reader.ReadToEnd();
                }
                // Entries for other range codes are kept in the map so a save writes them back
                // unchanged.
                _DeviceDic = JsonConvert.DeserializeObject<Dictionary<string, List<DeviceInstance>>>(json) ?? new Dictionary<string, List<DeviceInstance>>();
                if (_DeviceDic.ContainsKey(rangecode))
                {
                    _DeviceList = _DeviceDic[rangecode];
                }
                else
                {
                    _DeviceList = new List<DeviceInstance>();
                }
            }
            catch (Exception)
            {
                // Any read or parse failure starts from an empty list. The map is left null, so a
                // save fails and is logged instead of rewriting the file with only this range
                // code's list.
                LogHelper.Error("LoadDevice err");
                _DeviceDic = null;
                _DeviceList = new List<DeviceInstance>();
            }
            // Devices open in devicetype order, compared as strings, so "10" sorts before "2".
            Task.Factory.StartNew(() =>
            {
                // isopen "2" marks a device whose last open threw, and such devices are not tried
                // again. ToList copies the list but not the items, so setting i.isopen changes the
                // entry in _DeviceList.
                _DeviceList.Where(i => i.isopen != "2").OrderBy(i => i.devicetype).ToList().ForEach(i =>
                {
                    try
                    {
                        string state = string.Empty;
                        IDeviceProperty controller = null;
                        // devicetype must parse as an int; a value that does not throws into the
                        // outer catch, which sets isopen to "2". A type with no case leaves
                        // controller null and the entry unchanged.
                        switch ((DeviceEnums)int.Parse(i.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                            case DeviceEnums.LabelPrinter:
                            case DeviceEnums.PricePrinter:
                            case DeviceEnums.triplicate:
                                controller = new PrinterController();
                                break;
                            case DeviceEnums.ElectronicScale:
                                controller = new ElectronicScaleController();
                                break;
                            case DeviceEnums.BarcodeScale:
                                controller = new BarcodeScaleController();
                                break;
                            case DeviceEnums.Display:
                                controller = new DisplayController();
                                break;
                            case DeviceEnums.Cashbox:
                                controller = new CashBoxController();
                                break;
                            case DeviceEnums.VehicleIdentify:
                                controller = new VehicleIdentifyController();
                                break;
                            case DeviceEnums.IDCard:
                                controller = new ICCardController();
                                break;
                        }
                        if (controller != null)
                        {
                            try
                            {
                                // State "1" means SetDevice returned true, "0" that it returned
                                // false, and "2" that it threw.
                                state = controller.SetDevice(i) ? "1" : "0";
                            }
                            catch (Exception ex)
                            {
                                controller.CloseDevice();
                                LogHelper.Error("LoadDevice err", ex);
                                state = "2";
                            }
                            // Only a device that opened is added to _dic; any other state closes
                            // the controller again.
                            if ("1".Equals(state))
                            {
                                lock (_lock)
                                {
                                    _dic.Add(i.guid, controller);
                                }
                            }
                            else
                            {
                                controller.CloseDevice();
                            }
                            // The stored isopen is updated only when the new state differs.
                            if (!i.isopen.Equals(state))
                            {
                                lock (_lock)
                                {
                                    _DeviceList.Find(d => d.guid == i.guid).isopen = state;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("LoadDevice err", ex);
                        i.isopen = "2";
                    }
                });
                // One save after all devices are tried writes every new isopen state.
                lock (_lock)
                {
                    UpdateDeviceList();
                }
            });
        }

        /// <summary>
        /// Callers hold _lock. A failure, including a null _DeviceDic after a failed load, is
        /// logged and the file is left as it was.
        /// </summary>
        private void UpdateDeviceList()
        {
            try
            {
                // Sorting by createtime gives a stable file order whatever order the entries were
                // added.
                _DeviceList = _DeviceList.OrderBy(i => i.createtime).ToList();
                if (_DeviceDic.ContainsKey(rangecode))
                {
                    _DeviceDic[rangecode] = _DeviceList;
                }
                else
                {
                    _DeviceDic.Add(rangecode, _DeviceList);
                }
                // Null properties are left out of the JSON.
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                // The file is truncated and rewritten with the whole map.
                using (StreamWriter writer = new StreamWriter(DeviceContext.Instance.DeviceFilePath, false, Encoding.UTF8))
                {
                    writer.Write(JsonConvert.SerializeObject(_DeviceDic, Formatting.None, settings));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateDeviceList err", ex);
            }
        }

        /// <summary>
        /// A failed query leaves an empty style list rather than null.
        /// </summary>
        private void LoadBarcodeStyles()
        {
            try
            {
                BarcodeStyleManager manager = new BarcodeStyleManager();
                _BarcodeStyleList = manager.GetBarcodeStyles(rangecode);
            }
            catch (Exception ex)
            {
                _BarcodeStyleList = new List<BarcodeStyleEntity>();
                LogHelper.Error("LoadBarcodeStyles err", ex);
            }
        }
    }
}
