/*
 * Wraps the scale driver rtscaledrv.dll through P/Invoke and turns commodity records into the
 * driver's PLU structs. The driver calls are static and name the scale by its IP text, so a caller
 * sets ip, calls ConnectEx, then ClearPLU or ExecTask, and finally CloseConnect. Both ExecTask
 * overloads fill a four-slot PLU array and advance the slot only for items that convert. They send
 * the array whenever four slots are full or the last item has been seen. The list overload gathers
 * failures and reports them once at the end, while the XML overload reports each failure to its
 * listener as it happens.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Threading;

namespace Device.ACS_TM_RLSscaleDll
{

    public class RLSscaleUtils
    {
        /// <summary>
        /// Layout is sequential with 1-byte packing, so the order and types of these fields must
        /// match what the driver reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PLU
        {
            public string Name;
            public int LFCode;
            public string Code;
            public int BarCode;
            public int UnitPrice;
            public int WeightUnit;
            public int Deptment;
            public Double Tare;
            public int ShlefTime;
            public int PackageType;
            public Double PackageWeight;
            public int Tolerance;
            public int Message1;
            public byte Reserved;
            public Int16 Reserved1;
            public byte Message2;
            public byte Reserved2;
            public byte MultiLabel;
            public byte Rebate;
            public int Account;
        }

        [DllImport(@"Library\RLS\rtscaledrv.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int rtscaleConnectEx(string RefLFZKFileName, string RefCFGFileName, string IPAddr);

        [DllImport(@"Library\RLS\rtscaledrv.dll")]
        public static extern int rtscaleClearPLUData();

        [DllImport(@"Library\RLS\rtscaledrv.dll")]
        public static extern int rtscaleTransferPLUCluster(PLU[] plu);

        [DllImport(@"Library\RLS\rtscaledrv.dll")]
        public static extern int rtscaleDisConnectEx(string IPAddr);

        public string ip { set; get; }

        public bool ConnectEx()
        {
            int ret;
            // The first driver argument is passed empty, and the configuration file is looked up
            // relative to the current directory.
            string filename = "";
            string filename1 = ".\\system.cfg";
            string ipport = this.ip;
            ret = rtscaleConnectEx(filename, filename1, ipport);
            // Any negative result counts as failure; zero and positive results count as success.
            return ret < 0 ? false : true;
        }

        public void ClearPLU()
        { 
          // The driver's result is discarded, so callers are not told whether the clear worked.
          rtscaleClearPLUData();
        }

        public void CloseConnect()
        {
            rtscaleDisConnectEx(this.ip);
        }

        /// <summary>
        /// XML variant: like the list variant, i advances only for an item that parsed, so a
        /// failed item's slot is reused by the next item.
        /// </summary>
        public void ExecTask(XElement element, int barcodeStyle, int departmentnum, Action<XElement> listener)
        {
            try
            {
                // Only direct children named PluMessageEntity are read. A missing child element
                // throws NullReferenceException, which sends that item to listener.
                List<XElement> lst = element.Elements("PluMessageEntity").ToList();
                PLU[] plu = new PLU[4];
                int i = 0, count = 0;
                List<XElement> batch = new List<XElement>();
                lst.ForEach(p =>
                {
                    try
                    {
                        plu[i].Name = p.Element("commodityName").Value;
                        plu[i].LFCode = int.Parse(p.Element("plu").Value);
                        plu[i].Code = p.Element("barcode").Value;
                        plu[i].BarCode = barcodeStyle;      //2：电子秤电子标签传输格式	
                        // Price becomes hundredths, e.g. "12.5" becomes 1250. float.Parse uses the
                        // current culture.
                        plu[i].UnitPrice = Convert.ToInt32(float.Parse(p.Element("price").Value) * 100);
                        // A type of "0" gives weight unit 4; any other value gives 9.
                        plu[i].WeightUnit = "0".Equals(p.Element("type").Value) ? 4 : 9;
                        plu[i].Deptment = departmentnum;
                        plu[i].Tare = Convert.ToDouble(p.Element("tare").Value);// 去皮装置
                        // indate may carry a fraction, which is rounded, e.g. "3.6" becomes 4.
                        plu[i].ShlefTime = Convert.ToInt32(float.Parse(p.Element("indate").Value));
                        plu[i].PackageType = 0;
                        plu[i].PackageWeight = 0.00;
                        plu[i].Tolerance = 0;
                        plu[i].Message1 = 0;
                        plu[i].Reserved = 0;
                        plu[i].Reserved1 = 0;
                        plu[i].Message2 = 0;
                        plu[i].Reserved2 = 0;
                        plu[i].MultiLabel = 0;
                        plu[i].Rebate = 0;
                        plu[i].Account = 0;
                        i++;
                        batch.Add(p);
                    }
                    catch (Exception)
                    {
                        listener?.Invoke(p);
                    }
                    finally
                    {
                        count++;
                    }
                    // For example, with 6 items where the third fails, items 1, 2, 4 and 5 are
                    // sent at count 4. Item 6 then goes out alone when count reaches 6.
                    if (i == 4 || count == lst.Count)
                    {
                        // A batch the scale rejects goes to listener item by item, as a failed
                        // item does.
                        if (i > 0 && rtscaleTransferPLUCluster(plu) < 0) batch.ForEach(b => listener?.Invoke(b));
                        batch.Clear();
                        i = 0;
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors outside the per-item handler, such as a null element, reach the caller.
                throw ex;
            }
        }

        public void ExecTask(List<CommodityEntity> list, int barcodeStyle, int departmentnum,
            CancellationToken token, Action<object> failac, Action<object> listener)
        {
            PLU[] plu = new PLU[4];
            // lstcount is fixed before the loop and reported as the total in each progress call.
            int i = 0, count = 0,lstcount= list.Count;
            List<object> fail = new List<object>();
            // The items placed in the current batch, handed to failac when the scale rejects it.
            List<object> batch = new List<object>();
            list.ForEach(p =>
            {
                // Cancellation throws out of ForEach, so the pending batch is not sent and failac
                // is not called.
                token.ThrowIfCancellationRequested();
                try
                {
                    plu[i].Name = p.commodityName;
                    plu[i].LFCode = int.Parse(p.plu);
                    plu[i].Code = p.barcode;
                    plu[i].BarCode = barcodeStyle;      //2：电子秤电子标签传输格式	
                    plu[i].UnitPrice = Convert.ToInt32(float.Parse(p.price) * 100);
                    plu[i].WeightUnit = "0".Equals(p.type) ? 4 : 9;
                    plu[i].Deptment = departmentnum;
                    plu[i].Tare = Convert.ToDouble(p.tare);// 去皮装置
                    plu[i].ShlefTime = Convert.ToInt32(float.Parse(p.indate));
                    plu[i].PackageType = 0;
                    plu[i].PackageWeight = 0.00;
                    plu[i].Tolerance = 0;
                    plu[i].Message1 = 0;
                    plu[i].Reserved = 0;
                    plu[i].Reserved1 = 0;
                    plu[i].Message2 = 0;
                    plu[i].Reserved2 = 0;
                    plu[i].MultiLabel = 0;
                    plu[i].Rebate = 0;
                    plu[i].Account = 0;
                    i++;
                    batch.Add(p);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("ExecTask err", ex);
                    fail.Add(p);
                }
                finally
                {
                    count++;
                }
                // When the last item fails and no slot is filled (i is 0), the transfer is
                // skipped.
                if (i == 4 || count == list.Count)
                {
                    // A negative driver result (rejected, or the connection is gone) fails the
                    // whole batch.
                    if (i > 0 && rtscaleTransferPLUCluster(plu) < 0) fail.AddRange(batch);
                    batch.Clear();
                    i = 0;
                    // success is the count of items processed so far, failed ones included. For
                    // example, 10 items with no failures report 4, 8 and 10.
                    listener?.Invoke(new { success = count, total = lstcount });
                }
            });
            // failac gets the whole failure list once, as an empty list when nothing failed.
            failac?.Invoke(fail);
        }
    }
}
