using System;
using System.Runtime.InteropServices;

namespace FendaTec.Services.AI.Youyou
{
    /// <summary>
    /// 优优AI SDK接口(youyou.zip解压到程序目录的本地库)。
    /// 返回IntPtr的接口指向SDK内的结构体(CameraAreaParams、ByteArray、AIMatchingOutput),返回int的为AIResponseCodeEnums
    /// </summary>
    public static class YouyouAiUtils
    {
        private const string DllName = "youyou.dll";

        /// <summary>
        /// 初始化(硬件类型,厂家密钥,厂家唯一码)
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Init(int deviceType, byte[] vendorKey, byte[] vendorCode);

        /// <summary>
        /// 设备激活(硬件类型,激活码,门店名称,联系人,联系电话)
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Active(int deviceType, byte[] activateCode, byte[] shopName, byte[] shopContact, byte[] shopContactPhone);

        /// <summary>
        /// 获取摄像头识别区域,返回CameraAreaParams
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCameraArea();

        /// <summary>
        /// 设置摄像头识别区域,参数为CameraAreaParams
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCameraArea(IntPtr cameraArea);

        /// <summary>
        /// 获取摄像头画面,返回ByteArray
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCameraImage();

        /// <summary>
        /// 同步商品,每行"名称,编码,价格,数量"
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SyncPluByData(byte[] pluData);

        /// <summary>
        /// 识别(返回个数,重量,模式,类型),返回AIMatchingOutput
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AIMatching(int count, int weight, int mode, int type);

        /// <summary>
        /// 学习标记(商品编码,硬件类型,重量g,价格分,设备码,条码,操作人)
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AIMark(byte[] pluCode, int deviceType, int weight, int price, byte[] deviceCode, byte[] barCode, byte[] operatorName);

        /// <summary>
        /// 释放
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInit();
    }
}
