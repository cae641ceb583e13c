/*
 * Fronts a networked label scale. SetDevice stores the address and settings and checks that the
 * scale answers by connecting and disconnecting once. Every later operation opens its own
 * RLSscaleUtils connection to that address and closes it in a finally block. The stored barcode
 * style name and department string are turned into numbers only when SyncCommodity hands a
 * commodity list to RLSscaleUtils.ExecTask, with ProcessListener as the progress callback.
 * SetDevice must run first, because the other operations throw while no address is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.Diagnostics;

namespace Device.ACS_TM_RLSscaleDll
{
    public class ACS_TM_RLSscale
    {
        private int portnum = 4001;

        private string departmentnum = "20";

        /// <summary>
        /// Must stay the name of a BarcodeStyleEnums member, because SyncCommodity converts it with
        /// Enum.Parse.
        /// </summary>
        private string barcodestyle = "W500E520C100";

        /// <summary>
        /// Holds a connection only while SyncCommodity runs, so CancelSync can reach it from
        /// another thread.
        /// </summary>
        private RLSscaleUtils rls;

        private IPAddress ipaddress;

        private Action<object> _ProcessListener;

        public virtual bool SetDevice(string ipadress, string department, string barcodestyle, string portnum)
        {
            if (!string.IsNullOrEmpty(portnum))
                this.portnum = int.Parse(portnum);
            // IPAddress.Parse throws on text that is not an address. The address is stored before
            // SetBarcodestyle runs, because that method throws while it is null.
            this.ipaddress = IPAddress.Parse(ipadress);
            if (this.SetBarcodestyle(barcodestyle, department))
            {
                RLSscaleUtils scaleUtil = new RLSscaleUtils();
                scaleUtil.ip = this.ipaddress.ToString();
                try
                {
                    // Opens a connection only to prove the scale answers; the finally block closes
                    // it again.
                    if (scaleUtil.ConnectEx())
                        return true;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("SetDevice err", ex);
                }
                finally
                {
                    scaleUtil.CloseConnect();
                }
            }
            // Reached when the style name is rejected, when the driver refuses the connection, or
            // when connecting throws.
            return false;
        }

        public virtual bool SetBarcodestyle(string barcodestyle, string department)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            // The department is stored even when the style is rejected below.
            if (!string.IsNullOrEmpty(department))
                departmentnum = department;
            // Matches member names exactly, case included, so "69" is rejected even though it is a
            // member's value.
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList<string>().Contains(barcodestyle))
            {
                this.barcodestyle = barcodestyle;
                return true;
            }
            else
                return false;
        }

        public virtual void ClearCommodity(CancellationToken token)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            RLSscaleUtils scaleUtil = new RLSscaleUtils();
            try
            {
                scaleUtil.ip = this.ipaddress.ToString();
                // If the connection fails, the scale is left untouched and no error is raised.
                if (scaleUtil.ConnectEx())
                {
                    scaleUtil.ClearPLU();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                scaleUtil.CloseConnect();
            }
        }

        public virtual bool CancelSync()
        {
            // Closing the sync connection lets a running SyncCommodity end; the method reports
            // true either way.
            if (this.rls != null)
                this.rls.CloseConnect();
            return true;
        }

        public virtual bool SyncCommodity(dynamic obj, CancellationToken token, Action<object> fail)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            // obj must offer ToObject<List<CommodityEntity>>(), which is bound at run time through
            // dynamic.
            List<CommodityEntity> Commoditylist = obj.ToObject<List<CommodityEntity>>();
            this.rls = new RLSscaleUtils();
            try
            {
                rls.ip = this.ipaddress.ToString();
                if (rls.ConnectEx())
                {
                    // The style name becomes its enum value, e.g. "W500E520N533C100" becomes 69.
                    // The department string is parsed the same way, so "20" becomes 20, and
                    // non-numeric text throws.
                    int barcodeStyle = (int)Enum.Parse(typeof(BarcodeStyleEnums), this.barcodestyle);
                    rls.ExecTask(Commoditylist, barcodeStyle, int.Parse(this.departmentnum), token, fail, this.ProcessListener);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success, on failure and on cancellation, and clears rls so that
                // CancelSync no longer sees a connection.
                this.rls.CloseConnect();
                this.rls = null;
            }
            // Reached only when ConnectEx reports failure.
            return false;
        }

        public bool IsSortSync()
        {
            return true;
        }

        public virtual IPAddress GetIpaddress()
        {
            return ipaddress;
        }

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
        public Action<object> ProcessListener
        {
            get
            {
                return _ProcessListener;
            }

            set
            {
                _ProcessListener = value;
            }
        }

        private int _intervaltime = 100;
        public int intervaltime
        {
            get
            {
                return _intervaltime;
            }

            set
            {
                _intervaltime = value;
            }
        }
    }

    /// <summary>
    /// Each value is written into every PLU's BarCode field during a sync.
    /// </summary>
    public enum BarcodeStyleEnums
    {
        W500E520C100 = 2,
        W500E520N533C100 = 69
    }

}
