/*
 * Finds a Bluetooth printer by name through discovery and checks that a serial-port-profile
 * connection to it can be opened. SetDevice runs GetBluetoothDevices and keeps the first device
 * whose name matches. It then calls OpenConnect and CloseConnect as a probe and reports the
 * outcome to the listener. The stored address and the Blueclient field are shared by OpenConnect
 * and CloseConnect, so SetDevice must run before either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Net.Sockets;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class BlueToothPrinterDevice : PrinterDevice
    {
        BluetoothAddress bluetoothAddress;
        BluetoothDeviceInfo bluetoothDevice;
        /// <summary>
        /// The field initializer gives CloseConnect a client to close even before any OpenConnect
        /// has run.
        /// </summary>
        public BluetoothClient Blueclient = new BluetoothClient();

        public override void SetDevice(DeviceInstance deviceInstance, Action<Object> listener)
        {
            bool istate = false;
            try
            {
                this.deviceInstance = deviceInstance;

                var btdevices = GetBluetoothDevices();

                if (btdevices != null)
                {
                    // The match on DeviceName is exact and case-sensitive; with duplicate names
                    // the first discovered device wins, and no match leaves istate false.
                    var bluedevice = btdevices.FirstOrDefault(i => i.DeviceName == deviceInstance.devicename);
                    if (bluedevice != null)
                    {
                        bluetoothDevice = bluedevice;
                        bluetoothAddress = bluedevice.DeviceAddress;

                        istate = OpenConnect();
                        // Only the probe result is kept; the connection is closed at once.
                        CloseConnect();
                    }
                }
            }
            catch (Exception ex)
            {
                istate = false;
                logger.Error("BlueToothPrinterDevice SetDevice err", ex);
            }
            finally
            {
                // This runs on success, on no match and after an exception, so the listener gets
                // exactly one bool per call.
                if (listener != null)
                    listener(istate);
            }
        }

        public override bool OpenConnect()
        {
            try
            {
                // Each call makes a new client, because CloseConnect closes the previous one.
                Blueclient = new BluetoothClient();
                Blueclient.Connect(bluetoothAddress, InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
               
                return Blueclient.Connected;
            }
            catch
            {
                // Any connect failure becomes false without logging.
                return false;
            }
        }

        public override void CloseConnect()
        {
            Blueclient.Close();
        }

        private List<BluetoothDeviceInfo> GetBluetoothDevices()
        {
            var devices = new List<BluetoothDeviceInfo>();
            try
            {
                // The radio mode is set before discovery. If this or discovery throws, the empty
                // catch below leaves the list empty instead of failing SetDevice.
                InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.Mode = InTheHand.Net.Bluetooth.RadioMode.Connectable; //可连接模式
                BluetoothClient device = new BluetoothClient();
                Dictionary<string, BluetoothAddress> deviceDicinfo = new Dictionary<string, BluetoothAddress>();
                devices = new List<BluetoothDeviceInfo>(device.DiscoverDevices());
            }
            catch (Exception) { }

            return devices;
        }
    }
}
