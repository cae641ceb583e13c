/*
 * Drives an electronic scale through the native rtscaledrv.dll driver. ConnectEx opens a
 * connection to the address in ip, and ClearPLU wipes the scale's PLU data. ExecTask turns item
 * entities into the packed PLU struct and sends them four at a time, and CloseConnect disconnects
 * from the address in ip. Only ConnectEx reports the driver's result; the other wrappers ignore
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using FendaTec.Core.InterFaces;
using FendaTec.Models;

namespace FendaTec.Bizlogic
{
    class RLSscaleUtils
    {
        /// <summary>
        /// 电子秤IP
        /// </summary>
        public string ip { get; set; }
        /// <summary>
        /// 连接电子秤
        /// </summary>
        /// <returns></returns>
        public bool ConnectEx()
        {
            string lfName = "";
            string configName = ".\\system.cfg";
            string ipAddr = this.ip;
            int connectResult = rtscaleConnectEx(lfName, configName, ipAddr);
            // A driver result of 0 or any positive value counts as connected; only negative codes
            // give false.
            return connectResult >= 0;
        }
        [DllImport("Library\\RLS\\rtscaledrv.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "rtscaleConnectEx")]
        public static extern int rtscaleConnectEx(string RefLFZKFileName, string RefCFGFileName, string IPAddr);
        [DllImport("Library\\RLS\\rtscaledrv.dll", EntryPoint = "rtscaleClearPLUData")]
        public static extern int rtscaleClearPLUData();

        public void ClearPLU()
        {
            RLSscaleUtils.rtscaleClearPLUData();
        }

        /// <summary>
        /// The sequential layout with 1-byte packing makes field order and types the byte layout
        /// the driver reads, so fields cannot be reordered, added or retyped unless the driver
        /// matches.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PLU
        {
            /// <summary>
            /// 品名
            /// </summary>
            public string Name;
            /// <summary>
            /// PLU码
            /// </summary>
            public int LFCode;
            /// <summary>
            /// 条码
            /// </summary>
            public string Code;
            /// <summary>
            /// 条码格式 
            /// </summary>
            public int BarCode;
            /// <summary>
            /// 单价 单价都是以分为单位（在实际应用中输入的单价是以元为单位的，传给软件时要进行单位换算，乘以100）
            /// </summary>
            public int UnitPrice;
            /// <summary>
            /// ExecTask sets this to 4 when the entity's type is "0" and to 9 for any other type.
            /// </summary>
            public int WeightUnit;
            /// <summary>
            /// 部门号  固定值（20）
            /// </summary>
            public int Deptment;
            /// <summary>
            /// 风袋重量
            /// </summary>
            public double Tare;
            /// <summary>
            /// 保质期
            /// </summary>
            public int ShlefTime;
            /// <summary>
            /// 进位方式 0=不进位  1= 进位
            /// </summary>
            public int PackageType;
            /// <summary>
            /// 定值，0
            /// </summary>
            public double PackageWeight;
            /// <summary>
            /// 公差，非定值  0：非商品 1：公斤级  2：磅级
            /// </summary>
            public int Tolerance;
            /// <summary>
            /// 创建时间 0：不打印日前  1： 打印包装日期 2： 打印生产日期 
            /// 固定值（0 , 1）
            /// </summary>
            public int Message1;
            /// <summary>
            /// 备注1，固定值，0
            /// </summary>
            public byte Reserved;
            /// <summary>
            /// 备注2，固定值0
            /// </summary>
            public short Reserved1;
            /// <summary>
            /// 备注，创建时间值一致。取创建时间最后一位
            /// </summary>
            public byte Message2;
            /// <summary>
            /// 备注3，固定值，0
            /// </summary>
            public byte Reserved2;
            /// <summary>
            /// 打印模板编号
            /// </summary>
            public byte MultiLabel;
            /// <summary>
            /// 备注，固定值0
            /// </summary>
            public byte Rebate;
            /// <summary>
            /// 优惠价格额度
            /// </summary>
            public int Account;
        }
        [DllImport("Library\\RLS\\rtscaledrv.dll", EntryPoint = "rtscaleTransferPLUCluster")]
        public static extern int rtscaleTransferPLUCluster(RLSscaleUtils.PLU[] plu);

        public void ExecTask(List<PluMessageEntity> pluMessageEntities, int barcodeStyle)
        {
            // This consumes the caller's list, because each group is removed from
            // pluMessageEntities until it is empty. For example, 10 items give groups of 4, 4 and
            // 2, while exactly 4 items take the else branch and form a single group.
            List<List<PluMessageEntity>> lstp = new List<List<PluMessageEntity>>();
            while (pluMessageEntities.Count() > 0)
            {
                if (pluMessageEntities.Count() > 4)
                {
                    lstp.Add(pluMessageEntities.Take(4).ToList());
                    pluMessageEntities.RemoveRange(0, 4);
                }
                else
                {
                    lstp.Add(pluMessageEntities.Take(pluMessageEntities.Count()).ToList());
                    pluMessageEntities.RemoveRange(0, pluMessageEntities.Count());
                }
            }
            // One four-slot array is allocated once and refilled for every group before it is
            // sent.
            RLSscaleUtils.PLU[] pLU = new RLSscaleUtils.PLU[4];
            lstp.ForEach(new Action<List<PluMessageEntity>>((List<PluMessageEntity> plulst) =>
            {
                for (int i = 0; i < plulst.Count(); i++)
                {
                    pLU[i].Name = plulst[i].commodityName;
                    // int.Parse throws on a non-numeric plu, which ends ExecTask: groups already
                    // sent stay on the scale and later groups are never sent.
                    pLU[i].LFCode = int.Parse(plulst[i].plu);
                    pLU[i].Code = plulst[i].barcode;
                    pLU[i].BarCode = barcodeStyle;
                    // Turns a price in yuan into an integer in fen: "12.34" times 100 gives about
                    // 1234.0, which Convert.ToInt32 rounds to 1234. float.Parse reads the decimal
                    // separator from the current culture.
                    pLU[i].UnitPrice = Convert.ToInt32(float.Parse(plulst[i].price) * 100f);
                    pLU[i].WeightUnit = ("0".Equals(plulst[i].type) ? 4 : 9);
                    pLU[i].Deptment = 20;
                    pLU[i].Tare = Convert.ToDouble(plulst[i].tare);
                    pLU[i].ShlefTime = Convert.ToInt32(float.Parse(plulst[i].indate));
                    pLU[i].PackageType = 0;
                    pLU[i].PackageWeight = 0;
                    pLU[i].Tolerance = 0; //公差
                    pLU[i].Message1 = 0; //时间 0 不打印日期  1 打印日期
                    pLU[i].Reserved = 0;
                    pLU[i].Reserved1 = 0;
                    pLU[i].Message2 = 0;
                    pLU[i].Reserved2 = 0;
                    pLU[i].MultiLabel = 0;
                    pLU[i].Rebate = 0;
                    pLU[i].Account = 0;
                }
                // Each group goes to the driver as one call that passes the whole four-element
                // array.
                rtscaleTransferPLUCluster(pLU);
            }));
        }

        [DllImport("Library\\RLS\\rtscaledrv.dll", EntryPoint = "rtscaleDisConnectEx")]
        public static extern int rtscaleDisConnectEx(string IPAddr);

        public void CloseConnect()
        {
            // This passes the current ip, which is the connected address only if ip has not
            // changed since ConnectEx.
            RLSscaleUtils.rtscaleDisConnectEx(this.ip);
        }
    }
}
