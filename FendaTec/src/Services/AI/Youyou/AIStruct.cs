/*
 * Declares result codes and plain value structs whose fields are ints and pointer-sized nint
 * values. Structs default to sequential layout, so each struct's field order is its memory order,
 * and reordering fields changes the offsets. Each of ByteArray, CameraAreaParams and
 * AIMatchingOutput opens with the same pair, an int code then an nint err_msg, before its own
 * data.
 */
using System;
using System.ComponentModel;

namespace FendaTec.Services.AI.Youyou
{
    /// <summary>
    /// Success is 1 rather than 0, because 0 is Unkown. So default(AIResponseCodeEnums), a zeroed
    /// code, reads as unknown, not success.
    /// </summary>
    public enum AIResponseCodeEnums
    {
        /// <summary>
        ///  未知 未定义
        /// </summary>
        [Description("未知 未定义")]
        Unkown = 0,
        /// <summary>
        /// 　成功 success
        /// </summary>
        [Description("成功")]
        Success = 1,
        /// <summary>
        /// go sdk 未定义错误
        /// </summary>
        [Description("GO SDK 未定义错误")]
        ErrUnknown = 1000,
        /// <summary>
        /// 参数错误
        /// </summary>
        [Description("参数错误")]
        ErrParams = 1001,
        /// <summary>
        /// 无操作
        /// </summary>
        [Description("无操作")]
        ErrNoAction = 1002,
        /// <summary>
        /// 服务繁忙
        /// </summary>
        [Description("服务繁忙")]
        ErrBusy = 1003,
        /// <summary>
        /// Codes 1000 to 1028 run without gaps, and 9998 and 9999 follow as separate error and
        /// timeout codes.
        /// </summary>
        [Description("新旧SN替换失败")]
        ErrReplaceSN = 1004,

        [Description("设备未激活")]
        ErrNotActivate = 1005,

        [Description("激活失败")]
        ErrActivate = 1006,

        [Description("初始化配置失败")]
        ErrInitConfig = 1007,

        [Description("加载dll失败")]
        ErrLoadSo = 1008,

        [Description("摄像头异常")]
        ErrCamera = 1009,

        [Description("图片处理失败")]
        ErrImage = 1010,

        [Description("AI识别失败")]
        ErrAi = 1011,

        [Description("设备信息获取失败")]
        ErrDeviceInfo = 1012,
        [Description("版本信息获取失败")]
        ErrVersionInfo = 1013,

        [Description("设置失败")]
        ErrSetConfig = 1014,

        [Description("重置演示数据失败")]
        ErrResetDemo = 1015,

        [Description("初始化商品数据失败")]
        ErrInitPluData = 1016,

        [Description("ICON匹配失败")]
        ErrIconMatch = 1017,

        [Description("文件操作失败")]
        ErrFile = 1018,

        [Description("初始化SO失败")]
        ErrInitSo = 1019,

        [Description("初始化ICON服务失败")]
        ErrInitIconMatch = 1020,

        [Description("文件夹操作失败")]
        ErrDir = 1021,

        [Description("日志引擎初始化失败")]
        ErrInitLog = 1022,

        [Description("SDK未初始化")]
        ErrNotInit = 1023, // 未初始化

        [Description("网络错误")]
        ErrNetwork = 1024,

        [Description("SO库未加载")]
        ErrNotLoadSo = 1025,

        [Description("不支持")]
        ErrNotSupport = 1026,

        [Description("禁止重复配置")]
        ErrRepeatSet = 1027,

        [Description("回调函数未注册")]
        ErrNotCallback = 1028, //未注册回调函数

        /// <summary>
        /// 出错
        /// </summary>
        [Description("异常")]
        Error = 9998,

        ///  超时
        [Description("超时")]
        TimeOut = 9999
    }

    /// <summary>
    /// On 64-bit, 4 padding bytes follow code and again follow length, so each nint lands on 8
    /// bytes: 4+4+8+4+4+8 = 32 bytes. On 32-bit the size is 16.
    /// </summary>
    public struct ByteArray
    {
        public  int  code;
        public nint err_msg;
        public int   length;
        public nint  data;
    }
    /// <summary>
    /// The corners run left_top, right_top, right_bottom, left_bottom as x/y pairs. On 64-bit the
    /// size is 4 + 4 padding + 8 + ten ints of 40 = 56 bytes.
    /// </summary>
    public struct CameraAreaParams
    {
        public int  code;
        public nint err_msg;
        public int  left_top_x;
        public int  left_top_y;
        public int  right_top_x;
        public int  right_top_y;
        public int  right_bottom_x;
        public int  right_bottom_y;
        public int  left_bottom_x;
        public int  left_bottom_y;
        public int  total_width;
        public int  total_height;

    }

    /// <summary>
    /// Two nint fields: 16 bytes on 64-bit, 8 on 32-bit.
    /// </summary>
    public struct PluItem
    {
        public nint plu_code;
        public nint plu_name;
    }
    /// <summary>
    /// Padding matches ByteArray, giving 32 bytes on 64-bit, with plu_total sitting between the two
    /// pointers.
    /// </summary>
    public struct  AIMatchingOutput
    {
        public int code;
        public nint err_msg;
        public int plu_total;
        public nint plu_list;
    }
}
