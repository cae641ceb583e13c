// Stand-in for InTheHand 32feet (InTheHand.Net.Personal.dll), the Bluetooth library the POS uses to list
// Bluetooth printers and to send ticket bytes to one over RFCOMM. It stands for a machine with no Bluetooth
// radio: the primary radio only keeps the mode it is given, a device search finds nothing, and connecting
// fails the way it does when the device is not there.
using System;
using System.Net.Sockets;

namespace InTheHand.Net
{
    /// <summary>
    /// Address of a Bluetooth device. The POS compares its text form with the 12 hex digits it stored.
    /// </summary>
    public sealed class BluetoothAddress
    {
    }
}

namespace InTheHand.Net.Bluetooth
{
    /// <summary>
    /// How the radio shows itself to other devices.
    /// </summary>
    public enum RadioMode
    {
        Connectable
    }

    /// <summary>
    /// The local Bluetooth radio.
    /// </summary>
    public sealed class BluetoothRadio
    {
        private static readonly BluetoothRadio _Primary = new BluetoothRadio();

        /// <summary>
        /// The one radio of this machine; the mode set on it is kept, no hardware is switched.
        /// </summary>
        public static BluetoothRadio PrimaryRadio
        {
            get { return _Primary; }
        }

        public RadioMode Mode { get; set; }
    }

    /// <summary>
    /// Service class ids.
    /// </summary>
    public static class BluetoothService
    {
        /// <summary>
        /// Serial Port Profile (RFCOMM), 00001101-0000-1000-8000-00805F9B34FB.
        /// </summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    /// <summary>
    /// A device found by a search.
    /// </summary>
    public sealed class BluetoothDeviceInfo
    {
        public string DeviceName { get; }

        public BluetoothAddress DeviceAddress { get; }
    }

    /// <summary>
    /// RFCOMM client.
    /// </summary>
    public class BluetoothClient
    {
        /// <summary>
        /// The connected socket; null while not connected.
        /// </summary>
        public Socket Client { get; private set; }

        public bool Connected
        {
            get { return Client != null && Client.Connected; }
        }

        /// <summary>
        /// Searches for devices in range. Without a radio none answer, so the list is empty.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            return new BluetoothDeviceInfo[0];
        }

        /// <summary>
        /// Opens an RFCOMM connection to the service on the device. No device can be reached here,
        /// so this throws as for a device that is switched off or out of range.
        /// </summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            throw new SocketException((int)SocketError.HostDown);
        }

        public void Close()
        {
            Client?.Close();
            Client = null;
        }
    }
}
