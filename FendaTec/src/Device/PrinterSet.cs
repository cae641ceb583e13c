/*
 * Each dispatch method follows the same steps: it stores the print count on the shared
 * PrinterManager, replaces responseEntity, turns the numeric linktype into a PrinterTypeEnum
 * member name, and switches on that name, then, for USB, Bluetooth and driver links, on
 * devicetype, to build a setter and hand it the device and the callback. Only object creation in
 * Instance is under the lock; SetPrinter, InitPrinter and EditPrinter run without it while sharing
 * responseEntity and PrintNumber. Failures found here reach webCallback in only some branches; the
 * others just record the failure on responseEntity.
 */
using System;
using FendaTec.Models;
using FendaTec.Enums;
using FendaTec.Utils;
using FendaTec.PrintServices;
using FendaTec.Bean;
using System.Windows.Forms;
using FendaTec.Config;

namespace FendaTec.Device
{
    /// <summary>
    /// Routes set, init and edit requests for a printer to the setter that matches its link type
    /// and, for USB, Bluetooth and driver links, its device type. One shared instance is used
    /// through Instance.
    /// </summary>
    internal class PrinterSet
    {
        /// <summary>
        /// The constructor is public, so code can build separate instances besides the shared one
        /// from Instance, each with its own responseEntity.
        /// </summary>
        public PrinterSet() { }
        /// <summary>
        /// Stays null until the first read of Instance.
        /// </summary>
        private static PrinterSet _PrinterSet = null;
        /// <summary>
        /// Static lock object, so every thread locks on the same object when it reads Instance.
        /// </summary>
        private static Object obj = new object();

        /// <summary>
        /// Created on first access. The lock makes two threads that arrive together get the same
        /// object.
        /// </summary>
        public static PrinterSet Instance
        {
            // The lock is taken on every read, not only the first, so each access pays for it even
            // after the object exists.
            get
            {
                lock (obj)
                {
                    { if (_PrinterSet == null) { _PrinterSet = new PrinterSet(); } return _PrinterSet; }
                }
            }
        }

        /// <summary>
        /// Replaced with a new ResponseEntity at the start of each dispatch, so a failure from an
        /// earlier call does not carry into the next one.
        /// </summary>
        ResponseEntity responseEntity;

        /// <summary>
        /// Applies a printer configuration. Nothing happens when device is null. linktype and
        /// devicetype must be integer strings: int.Parse throws FormatException on empty or
        /// non-numeric text before any setter runs.
        /// </summary>
        internal void SetPrinter(DeviceInstance device, Action<object> webCallback)
        {
            // When device is null, webCallback is not called either, so the caller gets no
            // response at all.
            if (device != null)
            {
                // An empty or null printnumber counts as "1", and "3" gives 3. Any other
                // non-numeric text throws here, before routing. It is set before dispatch so the
                // setter already sees the new value.
                PrinterManager.Instance.PrintNumber = int.Parse(string.IsNullOrEmpty(device.printnumber) ? "1" : device.printnumber);
                // From here on, the failure branches fill in this fresh object.
                responseEntity = new ResponseEntity();
                // Enum.GetName returns null for a number with no PrinterTypeEnum member, and such
                // a value falls to the default branch. The case labels must match the member names
                // exactly.
                string linktype = Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype));
                switch (linktype)
                {
                    case "USB":
                        // devicetype is parsed only inside the USB, Bluetooth and Drive branches,
                        // so bad devicetype text throws only for those link types. Casting a
                        // number with no DeviceEnums member does not throw; it reaches the default
                        // case.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                // A new setter object is made on each call and given the same
                                // device and callback.
                                USBPrinterSetter usbPrinterSetter = new USBPrinterSetter();
                                usbPrinterSetter.setUSBPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                // The brand comparison is exact and case-sensitive. Any other
                                // brand, including null or empty, uses the generic label setter.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    // Only the exact brand text "HANYIN" picks this setter;
                                    // "hanyin" or " HANYIN" goes to the generic one below.
                                    UsbBQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.SetUsbBQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBQPrinterSetter usbPrinterSetterBQ = new UsbBQPrinterSetter();
                                    usbPrinterSetterBQ.SetUsbBQPrinter(device, webCallback);
                                }
                         

                                    break;
                            // Price-tag printers on USB get their own setters, separate from the
                            // label setters above.
                            case DeviceEnums.PricePrinter:
                                // The same brand rule as for label printers picks the HANYIN or
                                // the generic price-tag setter.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    UsbBJQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBJQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.SetUsbBJQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBJQPrinterSetter usbPrinterSetter = new UsbBJQPrinterSetter();
                                    usbPrinterSetter.SetUsbBJQPrinter(device, webCallback);
                                }
                                break;
                            // Here the failure is only recorded on responseEntity and webCallback
                            // is not called, unlike the Bluetooth and link-type defaults of this
                            // method.
                            default:
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "USB类型不可用";
                                break;
                        }
                        break;
                    // Bluetooth handles only ticket and label printers, so a price printer on
                    // Bluetooth ends in the default case below.
                    case "Bluetooth":
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                BluethoothPrinterSetter bluethoothPrinterSetter = new BluethoothPrinterSetter();
                                bluethoothPrinterSetter.setBluethoothPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                BluetoothBQPrinterSetter bluethoothPrinterSetterBQ = new BluetoothBQPrinterSetter();
                                bluethoothPrinterSetterBQ.setBluethoothPrinter(device, webCallback);
                                break;
                            default:
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "蓝牙类型不可用";
                                // The callback receives the ResponseEntity itself as its object
                                // argument, with code set to Failed and the message text.
                                if (webCallback != null)
                                {
                                    webCallback(responseEntity);
                                }
                                break;
                        }
                        break;
                    case "SerialPort":
                        // Serial and parallel links ignore devicetype and go to static setters.
                        SerialPortPrinterSetter.setSerialPort(device, webCallback);
                        break;
                    case "LPT":
                        // LPT also uses a static setter method, with the same device and callback.
                        LPTPrinterSetter.setLPT(device, webCallback);
                        break;
                    case "Drive":
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                // The comparison is case-sensitive, and a null pagewidth simply
                                // counts as not "large".
                                if ("large".Equals(device.pagewidth))
                                {
                                    // With pagewidth "large", the impact setter runs first on this
                                    // same device and callback.
                                    Printers.ImpactPrinterSetter isetter = new Printers.ImpactPrinterSetter(true);
                                    isetter.SetDrivePrinterSetter(device, webCallback);
                                }
                                // There is no else, so this driver setter runs for every ticket
                                // printer, including a "large" one that has already gone through
                                // the impact setter above; the callback may then be reached by
                                // both setters.
                                DrivePrinterSetter drivePrinterSetter = new DrivePrinterSetter();
                                drivePrinterSetter.SetDrivePrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                // Label printers on a driver link have no brand check, unlike USB.
                                DriveBQPrinterSetter drivePrinterSetterBQ = new DriveBQPrinterSetter();
                                drivePrinterSetterBQ.SetDriveBQPrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.PricePrinter:
                                // Price printers on a driver link likewise use one setter for
                                // every brand.
                                DriveBJQPrinterSetter drivePrinterSetterBJQ = new DriveBJQPrinterSetter();
                                drivePrinterSetterBJQ.SetDriveBJQPrinterSetter(device, webCallback);
                                break;
                            default:
                                // As with USB, this failure is recorded without calling
                                // webCallback.
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "驱动类型不可用";
                                break;
                        }
                        break;
                    // Network links ignore devicetype.
                    case "Network":
                        // One network setter covers ticket, label and price printers alike.
                        NetPrinterSetter netPrinterSetter = new NetPrinterSetter();
                        netPrinterSetter.SetNetPrinterSetter(device, webCallback);
                        break;
                    // For an unknown link type the failure is passed to webCallback, but only when
                    // one is given.
                    default:
                        // Reached when linktype is a number with no PrinterTypeEnum member, or one
                        // whose name is not among the cases above.
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "打印机类型不可用";
                        if (webCallback != null)
                        {
                            webCallback(responseEntity);
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Same routing and the same preconditions as SetPrinter, calling the init methods of each
        /// setter.
        /// </summary>
        internal void InitPrinter(DeviceInstance device, Action<object> webCallback)
        {
            // A null device returns without calling webCallback, as in SetPrinter.
            if (device != null)
            {
                // An empty printnumber counts as one. Non-numeric text throws before routing.
                PrinterManager.Instance.PrintNumber = int.Parse(string.IsNullOrEmpty(device.printnumber) ? "1" : device.printnumber);
                // Reset so this init call starts with no failure from an earlier dispatch.
                responseEntity = new ResponseEntity();
                // A number with no enum member gives null and ends in the default branch.
                string linktype = Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype));
                switch (linktype)
                {
                    case "USB":
                        // As in SetPrinter, devicetype is parsed only for USB, Bluetooth and Drive
                        // links.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                USBPrinterSetter usbPrinterSetter = new USBPrinterSetter();
                                usbPrinterSetter.initUSBPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                // HANYIN label printers get their own init; every other brand
                                // value uses the generic one.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    UsbBQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.InitUsbBQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBQPrinterSetter usbPrinterSetterBQ = new UsbBQPrinterSetter();
                                    usbPrinterSetterBQ.InitUsbBQPrinter(device, webCallback);
                                }
                                break;
                            case DeviceEnums.PricePrinter:
                                // The same exact, case-sensitive brand check picks the price-tag
                                // init.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    UsbBJQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBJQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.InitUsbBJQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBJQPrinterSetter usbPrinterSetter = new UsbBJQPrinterSetter();
                                    usbPrinterSetter.InitUsbBJQPrinter(device, webCallback);
                                }
                                break;
                            // The failure is only stored on responseEntity; webCallback is not
                            // called.
                            default:
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "USB类型不可用";
                                break;
                        }
                        break;
                    case "Bluetooth":
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                BluethoothPrinterSetter bluethoothPrinterSetter = new BluethoothPrinterSetter();
                                bluethoothPrinterSetter.initBluethoothPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                BluetoothBQPrinterSetter bluethoothPrinterSetterBQ = new BluetoothBQPrinterSetter();
                                bluethoothPrinterSetterBQ.initBluethoothPrinter(device, webCallback);
                                break;
                            default:
                                // Unlike the Bluetooth default in SetPrinter, this one does not
                                // pass the failure to webCallback.
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "蓝牙类型不可用";
                                break;
                        }
                        break;
                    case "SerialPort":
                        // Static init call; devicetype is not read for serial links.
                        SerialPortPrinterSetter.initSerialPort(device, webCallback);
                        break;
                    case "LPT":
                        // LPT init is static as well and ignores devicetype.
                        LPTPrinterSetter.initLPT(device, webCallback);
                        break;
                    case "Drive":
                        // This switch has no default case, so a devicetype that is not ticket,
                        // label or price does nothing, leaves responseEntity as freshly created
                        // and does not call webCallback.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                if ("large".Equals(device.pagewidth))
                                {
                                    // For a "large" ticket printer the impact init runs first,
                                    // then the driver init below runs as well.
                                    Printers.ImpactPrinterSetter isetter = new Printers.ImpactPrinterSetter(true);
                                    isetter.initDrivePrinterSetter(device, webCallback);
                                }
                                // Runs for every driver ticket printer, whatever pagewidth is.
                                DrivePrinterSetter drivePrinterSetter = new DrivePrinterSetter();
                                drivePrinterSetter.initDrivePrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                DriveBQPrinterSetter drivePrinterSetterBQ = new DriveBQPrinterSetter();
                                drivePrinterSetterBQ.InitDriveBQPrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.PricePrinter:
                                DriveBJQPrinterSetter drivePrinterSetterBJQ = new DriveBJQPrinterSetter();
                                drivePrinterSetterBJQ.InitDriveBJQPrinterSetter(device, webCallback);
                                break;
                        }
                        break;
                    case "Network":
                        // Network init likewise ignores devicetype.
                        NetPrinterSetter netPrinterSetter = new NetPrinterSetter();
                        netPrinterSetter.initNetPrinterSetter(device, webCallback);
                        break;
                    default:
                        // Passes the failure to webCallback only when one is given, the same as in
                        // SetPrinter.
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "打印机类型不可用";
                        if (webCallback != null)
                        {
                            webCallback(responseEntity);
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Same routing and the same preconditions as SetPrinter. The USB, serial and network
        /// branches call the edit methods.
        /// </summary>
        internal void EditPrinter(DeviceInstance device, Action<object> webCallback)
        {
            // A null device returns silently, with no callback.
            if (device != null)
            {
                // An empty printnumber counts as one. Non-numeric text throws before routing.
                PrinterManager.Instance.PrintNumber = int.Parse(string.IsNullOrEmpty(device.printnumber) ? "1" : device.printnumber);
                // Fresh response object, so earlier failures do not show in this edit.
                responseEntity = new ResponseEntity();
                // The same FormatException on empty or non-numeric linktype applies here, before
                // any edit runs.
                string linktype = Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype));
                switch (linktype)
                {
                    case "USB":
                        // devicetype is parsed here only because this is a USB link; bad text
                        // throws FormatException.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                USBPrinterSetter usbPrinterSetter = new USBPrinterSetter();
                                usbPrinterSetter.editUSBPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                // The same exact HANYIN check picks the HANYIN edit methods for
                                // label printers.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    UsbBQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.EditUsbBQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBQPrinterSetter usbPrinterSetterBQ = new UsbBQPrinterSetter();
                                    usbPrinterSetterBQ.EditUsbBQPrinter(device, webCallback);
                                }
                              
                                    break;
                            case DeviceEnums.PricePrinter:
                                // Price printers follow the same brand rule for their edit
                                // methods.
                                if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                                {
                                    UsbBJQPrinterSetterHANYIN usbPrinterSetterHY = new UsbBJQPrinterSetterHANYIN();
                                    usbPrinterSetterHY.EditUsbBJQPrinter(device, webCallback);
                                }
                                else
                                {
                                    UsbBJQPrinterSetter usbPrinterSetter = new UsbBJQPrinterSetter();
                                    usbPrinterSetter.EditUsbBJQPrinter(device, webCallback);
                                }
                                break;
                            // The failure is recorded but webCallback is not called.
                            default:
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "USB类型不可用";
                                break;
                        }
                        break;
                    case "Bluetooth":
                        // This Bluetooth branch calls the same set methods as SetPrinter, so
                        // editing a Bluetooth printer runs exactly what setting it does.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                BluethoothPrinterSetter bluethoothPrinterSetter = new BluethoothPrinterSetter();
                                bluethoothPrinterSetter.setBluethoothPrinter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                BluetoothBQPrinterSetter bluethoothPrinterSetterBQ = new BluetoothBQPrinterSetter();
                                bluethoothPrinterSetterBQ.setBluethoothPrinter(device, webCallback);
                                break;
                            // This failure is only stored; it is not passed to webCallback.
                            default:
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "蓝牙类型不可用";
                                break;
                        }
                        break;
                    case "SerialPort":
                        // Serial links use the static edit method and ignore devicetype.
                        SerialPortPrinterSetter.editSerialPort(device, webCallback);
                        break;
                    case "LPT":
                        // LPT calls setLPT, the same call SetPrinter makes for this link type.
                        LPTPrinterSetter.setLPT(device, webCallback);
                        break;
                    case "Drive":
                        // This Drive branch matches SetPrinter's: it calls the set methods and,
                        // like InitPrinter, has no default case, so an unknown devicetype does
                        // nothing.
                        switch ((DeviceEnums)int.Parse(device.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                                if ("large".Equals(device.pagewidth))
                                {
                                    // A "large" ticket printer goes through the impact setter
                                    // first and then the driver setter below.
                                    Printers.ImpactPrinterSetter isetter = new Printers.ImpactPrinterSetter(true);
                                    isetter.SetDrivePrinterSetter(device, webCallback);
                                }
                                DrivePrinterSetter drivePrinterSetter = new DrivePrinterSetter();
                                // Runs for every driver ticket printer, including "large" ones.
                                drivePrinterSetter.SetDrivePrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.LabelPrinter:
                                DriveBQPrinterSetter drivePrinterSetterBQ = new DriveBQPrinterSetter();
                                drivePrinterSetterBQ.SetDriveBQPrinterSetter(device, webCallback);
                                break;
                            case DeviceEnums.PricePrinter:
                                DriveBJQPrinterSetter drivePrinterSetterBJQ = new DriveBJQPrinterSetter();
                                drivePrinterSetterBJQ.SetDriveBJQPrinterSetter(device, webCallback);
                                break;
                        }
                        break;
                    case "Network":
                        NetPrinterSetter netPrinterSetter = new NetPrinterSetter();
                        // Network printers use the edit method whatever the devicetype.
                        netPrinterSetter.editNetPrinterSetter(device, webCallback);
                        break;
                    default:
                        // An unknown link type is reported to webCallback when one is given;
                        // otherwise the failure stays on responseEntity.
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "打印机类型不可用";
                        if (webCallback != null)
                        {
                            webCallback(responseEntity);
                        }
                        break;

                }
            }
        }
    }
}
