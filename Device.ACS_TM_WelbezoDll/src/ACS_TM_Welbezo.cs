/*
 * Drives a network barcode scale through an external helper program. State set by SetDevice
 * (address, port, department) goes into a per-address folder under the application's
 * Library\Welbezo directory. Each operation writes a data file and ScaleAddress.ini there, then
 * starts WelbezoScale.exe with an "Operation-address-file" argument; the waiting operations poll
 * that INI's RESULT key through WelbezoUtils.QueryTask. SetDevice must come first: it calls
 * SetBarcodestyle, which creates the folder, fills the INI and downloads the helper if it is
 * absent, and the other operations throw while no address is set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;

namespace Device.ACS_TM_WelbezoDll
{
    /// <summary>
    /// The member names are compared as plain strings against the style text passed to SetDevice,
    /// so a caller must spell one exactly, case included.
    /// </summary>
    public enum BarcodeStyleEnums
    {
        W500E520C100,
        W500N530C100,
        W500E520N530C100,
        W500N530E520C100,

    }
    /// <summary>
    /// Holds one scale's connection settings; its working folder is named by the text of the
    /// address last given to SetDevice.
    /// </summary>
    public class ACS_TM_Welbezo
    {
        Action<object> _ProcessListener;

        /// <summary>
        /// The port is parsed only when given, otherwise it keeps the default 3001; IPAddress.Parse
        /// throws on text that is not an address. An unknown style returns false before any folder,
        /// file or process is touched, and a known one returns SetBarcodestyle's result.
        /// </summary>
        public bool SetDevice(string ipadress, string department, string barcodestyle, string portnum)
        {
            if (!string.IsNullOrEmpty(portnum))
                this.portnum = int.Parse(portnum); 
            this.ipaddress = IPAddress.Parse(ipadress);

            if (BarcodeStyleEnums.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                return this.SetBarcodestyle(barcodestyle, department);
            }
            return false;

        }

        public bool CancelSync()
        {
            return true;
        }

        /// <summary>
        /// obj must expose ToObject&lt;List&lt;CommodityEntity&gt;&gt;(), as a Json.NET token does.
        /// Waits until the helper writes RESULT, the helper exits or token is cancelled, and
        /// returns true only for RESULT "0".
        /// </summary>
        public bool SyncCommodity(dynamic obj, CancellationToken token, Action<dynamic> fail)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");
            List<CommodityEntity> list = obj.ToObject<List<CommodityEntity>>();
            System.Text.StringBuilder sbr = new System.Text.StringBuilder();
            // Each commodity becomes one comma-separated line ending in CRLF: PLU, barcode, name,
            // price and type sit at fixed positions among constant fields, so adding or removing
            // an append shifts every later column the helper reads.
            foreach (var item in list)
            {
                sbr.AppendFormat("{0},", item.plu);
                sbr.AppendFormat("{0},", item.barcode);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", item.commodityName);
                sbr.AppendFormat("{0},", item.price);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", item.type);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 1);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 1);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                // Appending a bare comma emits an empty field rather than a value.
                sbr.AppendFormat("{0}", ',');
                // Any indate other than the text "0" writes flag 1; "0" writes 0.
                sbr.AppendFormat("{0},", item.indate != "0" ? 1 : 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0}", ',');
                sbr.AppendFormat("{0},", 1);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0}", ',');
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0}", ',');
                sbr.AppendFormat("{0}", ',');
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0},", 0);
                sbr.AppendFormat("{0}", "");
                sbr.AppendFormat("{0}", "\r\n");
            }
            
            string welbezopath =  AppDomain.CurrentDomain.BaseDirectory + WelbezoUtils.WelbezoPath;
            // The folder is created by SetBarcodestyle; writing plu.txt here expects it to exist
            // already.
            string folderpath = welbezopath + "\\" +ipaddress;
            string file = "plu.txt";
            string filepath = folderpath + "\\" + file;

            // The text reaches disk in the encoding Encoding.Default selects and replaces any
            // previous plu.txt.
            using (StreamWriter sw = new StreamWriter(filepath, false, Encoding.Default))
            {
                var bts = Encoding.UTF8.GetBytes(sbr.ToString());
                sw.Write(Encoding.UTF8.GetString(bts));
            }
            // RESULT is blanked before the helper starts so QueryTask cannot take a result left by
            // an earlier run as this one's.
            WelbezoUtils.WritePrivateProfileString("1", "RESULT", "", folderpath + "\\ScaleAddress.ini");
            var tool = Process.Start(welbezopath + "\\" + WelbezoUtils.WelbezoExeName, string.Format("SyncCommodity-{0}-{1}", ipaddress, file));

            return WelbezoUtils.QueryTask(folderpath, token, tool);
        }

        /// <summary>
        /// Returns as soon as the helper process starts, without clearing or polling RESULT, so
        /// neither completion nor failure is reported.
        /// </summary>
        public void ClearCommodity(CancellationToken token)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            string welbezopath =  AppDomain.CurrentDomain.BaseDirectory + WelbezoUtils.WelbezoPath;
            Process.Start(welbezopath + "\\" + WelbezoUtils.WelbezoExeName, string.Format("ClearCommodity-{0}-", ipaddress));

        }

        /// <summary>
        /// Can also be called directly after SetDevice; a null or empty department keeps the
        /// current one, which starts as "21".
        /// </summary>
        public bool SetBarcodestyle(string barcodestyle, string department)
        {
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            if (!string.IsNullOrEmpty(department))
                departmentnum = department;
            string welbezopath =  AppDomain.CurrentDomain.BaseDirectory + WelbezoUtils.WelbezoPath;

            string folderpath = welbezopath + "\\" + ipaddress;
            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }

            var address = folderpath + "\\ScaleAddress.ini";
            // Section "1" of ScaleAddress.ini carries the connection the helper uses; RESULT is
            // cleared for the same reason as in SyncCommodity.
            WelbezoUtils.WritePrivateProfileString("1", "NAME", "1", address);
            WelbezoUtils.WritePrivateProfileString("1", "IP", ipaddress.ToString(), address);
            WelbezoUtils.WritePrivateProfileString("1", "PORT", portnum.ToString(), address);
            WelbezoUtils.WritePrivateProfileString("1", "RESULT", "", address);

            BarcodeResolve barcodeRe = new BarcodeResolve();
            var bar = barcodeRe.Resolvestyle(barcodestyle);
            // Example: department "21" and a resolved barcode 16 characters long give
            // "1,3,0,0,0,0,0,21" followed by the barcode; any other length keeps the "1,1,"
            // prefix.
            string sbr = "1,1,0,0,0,0,0," + departmentnum + bar.barcode;
            if (bar.barcode.Length == 16)
            {
                sbr = "1,3,0,0,0,0,0," + departmentnum + bar.barcode;
            }

            string file = "barcodestyle.txt";
            string filepath = folderpath + "\\" + file;

            using (StreamWriter sw = new StreamWriter(filepath, false, Encoding.Default))
            {
                var bts = Encoding.UTF8.GetBytes(sbr.ToString());
                sw.Write(Encoding.UTF8.GetString(bts));
            }

            var exeName = WelbezoUtils.WelbezoExeName.Replace(".exe", "");
            // Every running process named WelbezoScale is killed before a new one starts,
            // including one started for another address or by another instance.
            var process=Process.GetProcessesByName(exeName);
            if (process != null && process.Length>0)
            {
                foreach (var item in process)
                {
                    item.Kill();
                }
            }


            string http = "http://downloads.example/windows/BarcodeScale/Welbezo/WelbezoScale.exe";
            string exepath = Path.Combine(welbezopath, WelbezoUtils.WelbezoExeName);
            // The helper is downloaded only when missing; a failed download throws instead of
            // returning false.
            if (!File.Exists(exepath))
            {
                if (!WelbezoUtils.HttpDownload(http, exepath))
                {
                    throw new Exception("下载" + WelbezoUtils.WelbezoExeName + "异常");
                }

            }

            var tool = Process.Start(exepath, string.Format("SetBarcodestyle-{0}-{1}", ipaddress, file));

            // With the default token nothing can cancel the wait, so this blocks until RESULT
            // appears or the helper exits.
            return WelbezoUtils.QueryTask(folderpath, default(CancellationToken), tool);

        }

        public Action<object> ProcessListener
        {
            get { return _ProcessListener; }
            set { _ProcessListener = value; }
        }
       
        


        /// <summary>
        /// Written to the INI as PORT; changed only by SetDevice or SetPortnum.
        /// </summary>
        private int portnum = 3001;
        private string _Quantile = "00";
        public string Quantile
        {
            get { return _Quantile; }
            set { _Quantile = value; }
        }


        /// <summary>
        /// Prefixed to the barcode style line written by SetBarcodestyle.
        /// </summary>
        private string departmentnum = "21";
        private string branchname = string.Empty;
        private string barcodestyle = "W500E520C100";
        private int _intervaltime = 100;
        /// <summary>
        /// Null until SetDevice; methods that build the folder path or the helper argument throw
        /// while it is null.
        /// </summary>
        private IPAddress ipaddress;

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


        public string GetBranchname()
        {
            return this.branchname;
        }

        public void SetBranchname(string value)
        {

            // Rejects a call made before SetDevice has set the address, like the scale operations
            // do.
            if (ipaddress == null) throw new Exception("请先初始化设备，先调用SetDevice方法");

            this.branchname = value;
        }

        public string GetBarcodestyle()
        {
            return this.barcodestyle;
        }

        public int intervaltime
        {
            get { return _intervaltime; }
            set { _intervaltime = value; }
        }

    }
}
