using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Hikvision
{
    /// <summary>
    /// 车牌识别/道闸主机,经设备网络 SDK(HCNetSDK.dll)。按设备 ip 记下登录号和布防句柄
    /// </summary>
    public static class HikvisionService
    {
        private const uint NET_DVR_BARRIERGATE_CTRL = 3128;

        [StructLayout(LayoutKind.Sequential)]
        private struct NET_DVR_BARRIERGATE_CFG
        {
            public uint dwSize;
            public uint dwChannel;
            public byte byLaneNo;
            public byte byBarrierGateCtrl;
            public byte byEntranceNo;
            public byte byUnlock;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] byRes;
        }

        [DllImport("HCNetSDK.dll")]
        private static extern bool NET_DVR_Init();

        [DllImport("HCNetSDK.dll")]
        private static extern uint NET_DVR_GetLastError();

        /// <summary>
        /// lpDeviceInfo 接收设备信息(NET_DVR_DEVICEINFO_V30),此处不读
        /// </summary>
        [DllImport("HCNetSDK.dll")]
        private static extern int NET_DVR_Login_V30(string sDVRIP, ushort wDVRPort, string sUserName, string sPassword, [MarshalAs(UnmanagedType.LPArray)] byte[] lpDeviceInfo);

        [DllImport("HCNetSDK.dll")]
        private static extern int NET_DVR_SetupAlarmChan_V30(int lUserID);

        [DllImport("HCNetSDK.dll")]
        private static extern bool NET_DVR_CloseAlarmChan_V30(int lAlarmHandle);

        [DllImport("HCNetSDK.dll")]
        private static extern bool NET_DVR_RemoteControl(int lUserID, uint dwCommand, ref NET_DVR_BARRIERGATE_CFG lpInBuffer, uint dwInBufferSize);

        private static readonly ConcurrentDictionary<string, int> _UserIds = new ConcurrentDictionary<string, int>();

        private static readonly ConcurrentDictionary<string, int> _AlarmHandles = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// 道闸控制码:0 关闸 1 开闸 3 锁定;保持开/关为开/关后锁定
        /// </summary>
        private static readonly Dictionary<string, byte[]> _GateOrders = new Dictionary<string, byte[]>
        {
            { "open", new byte[] { 1 } },
            { "close", new byte[] { 0 } },
            { "stayOpen", new byte[] { 1, 3 } },
            { "stayClose", new byte[] { 0, 3 } },
        };

        public static ServiceResult Init()
        {
            if (!NET_DVR_Init())
            {
                return Fail("初始化失败");
            }
            return new ServiceResult { IsSuccess = true };
        }

        public static ServiceResult Login(string ip, string port, string username, string password)
        {
            int userId = NET_DVR_Login_V30(ip, ushort.Parse(port), username, password, new byte[256]);
            if (userId < 0)
            {
                return Fail("登录失败");
            }
            _UserIds[ip] = userId;
            return new ServiceResult { IsSuccess = true };
        }

        /// <summary>
        /// 布防,接收该设备的报警(车牌识别)上传
        /// </summary>
        public static ServiceResult SetAlarm(string ip)
        {
            int userId;
            if (!_UserIds.TryGetValue(ip, out userId))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "设备未登录:" + ip };
            }
            int handle = NET_DVR_SetupAlarmChan_V30(userId);
            if (handle < 0)
            {
                return Fail("布防失败");
            }
            _AlarmHandles[ip] = handle;
            return new ServiceResult { IsSuccess = true };
        }

        /// <summary>
        /// 撤防(未布防时不做事)
        /// </summary>
        public static void CloseAlarm(string ip)
        {
            int handle;
            if (_AlarmHandles.TryRemove(ip, out handle))
            {
                NET_DVR_CloseAlarmChan_V30(handle);
            }
        }

        public static ServiceResult BarrierGateCtrl(BarrierControlRequest request)
        {
            int userId;
            if (!_UserIds.TryGetValue(request.deviceIp, out userId))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "设备未登录:" + request.deviceIp };
            }
            byte[] orders;
            if (!_GateOrders.TryGetValue(request.barrierGateCtrl ?? "", out orders))
            {
                return new ServiceResult { IsSuccess = false, ErrorMessge = "不支持的道闸控制:" + request.barrierGateCtrl };
            }
            foreach (var order in orders)
            {
                var cfg = new NET_DVR_BARRIERGATE_CFG { dwChannel = 1, byLaneNo = 1, byBarrierGateCtrl = order, byEntranceNo = 1, byRes = new byte[12] };
                cfg.dwSize = (uint)Marshal.SizeOf(cfg);
                if (!NET_DVR_RemoteControl(userId, NET_DVR_BARRIERGATE_CTRL, ref cfg, cfg.dwSize))
                {
                    return Fail("道闸控制失败");
                }
            }
            return new ServiceResult { IsSuccess = true };
        }

        private static ServiceResult Fail(string msg)
        {
            uint code = NET_DVR_GetLastError();
            LogHelper.Info($"Hikvision {msg},错误码:{code}");
            return new ServiceResult { IsSuccess = false, ErrorMessge = $"{msg},错误码:{code}" };
        }
    }
}
