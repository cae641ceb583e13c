/*
 * Static pass-throughs that forward device add, edit, lookup, init and barcode-scale calls
 * unchanged to DeviceManager, so all device storage and rules live there.
 */
using System;
using System.Collections.Generic;
using FendaTec.Bizlogic;
using FendaTec.Models;

namespace FendaTec.Utils
{
    class DeviceUtils
    {
        /// <summary>
        /// 新增外设
        /// </summary>
        /// <param name="deviceInstance"></param>
        public static void InsertDevice(DeviceInstance deviceInstance)
        {
            DeviceManager.setDevice(deviceInstance);
        }

        /// <summary>
        /// 编辑外设
        /// </summary>
        /// <param name="deviceInstance"></param>
        public static void EditDevice(DeviceInstance deviceInstance,int uid)
        {
            // The uid is forwarded as is together with the device; this wrapper neither checks nor
            // changes either of them.
            DeviceManager.editDevice(deviceInstance, uid);
        }

        /// <summary>
        /// 检测是否已经存在
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool CheckDeviceByType(DeviceInstance device)
        {
            // Returns DeviceManager's answer directly; this wrapper adds no checks of its own.
            return DeviceManager.checkDeviceByType(device);
        }

        public static string GetTempleteByType(string printerType)
        {
            return DeviceManager.getTempleteByType(printerType);
        }

        public static List<DeviceInstance> getDeviceByType(string devicetype)
        {
            return DeviceManager.getDeviceByType(devicetype);
        }

        //初始化外设
        public static void InitDevice(DeviceInstance deviceInstance)
        {
            DeviceManager.initDevice(deviceInstance);
        }

        public static void InsertBarcodeScale(Object configObject)
        {
            // The as cast yields null for any non-string argument, so such a config reaches
            // DeviceManager as null instead of throwing here.
            DeviceManager.setBarcodeScale(configObject as string);
        }

        public static void EditBarcodeScale(string configObject, string guid, int uid)
        {
            // Unlike InsertBarcodeScale, this takes the config already typed as a string and
            // forwards the guid and uid alongside it.
            DeviceManager.editBarcodeScale(configObject, guid, uid);
        }
    }
}
