/*
 * Declares the data shapes shared by the AI service layer. The four structs use only int and
 * IntPtr fields, so any text, list or image bytes they carry sit behind raw pointers and must be
 * read from the memory those pointers address. AIResponseCodeEnums lists result codes, each with a
 * readable Description attribute: 0 is unknown, 1 is success, the 1000–1028 block covers SDK
 * failures, and 9998 and 9999 are kept apart. OsaiService reports every failure with the literal
 * 9998, which matches Error here.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using FendaTec.AIService.Osai;

namespace FendaTec.AIService
{
    /// <summary>
    /// Both fields are pointers rather than strings, so a reader has to copy the text out of the
    /// memory they point to.
    /// </summary>
    public struct PluItem
    {
        //Plu编码
        public IntPtr plu_code;
        //Plu名称
        public IntPtr plu_name;
    }

    /// <summary>
    /// code and err_msg follow the same pattern as the other structs; per the field comments,
    /// plu_total is the count of entries behind the plu_list pointer.
    /// </summary>
    public struct AIMatchingOutput
    {
        //错误码
        public int code;
        //错误信息
        public IntPtr err_msg;
        //识别总数
        public int plu_total;
        //识别列表
        public IntPtr plu_list;
    };

    /// <summary>
    /// length is the byte count to read from the data pointer; the struct holds no managed array.
    /// </summary>
    public struct ByteArray
    {
        //错误码
        public int code;
        //错误信息
        public IntPtr err_msg;
        //data数据长度
        public int length;
        //画面图片数据
        public IntPtr data;
    };

    /// <summary>
    /// Stores all four corners of the area as well as its width and height, so the two descriptions
    /// can drift apart if one is changed without the other.
    /// </summary>
    public struct CameraAreaParams
    {
        public int code;

        public IntPtr err_msg;

        /// <summary>
        /// 作用区域左上角X坐标
        /// </summary>
        public int left_top_x;

        /// <summary>
        /// 作用区域左上角Y坐标
        /// </summary>
        public int left_top_y;

        /// <summary>
        /// 作用区域右上角X坐标
        /// </summary>
        public int right_top_x;

        /// <summary>
        /// 作用区域右上角Y坐标
        /// </summary>
        public int right_top_y;

        /// <summary>
        /// 作用区域右下角X坐标
        /// </summary>
        public int right_bottom_x;

        /// <summary>
        /// 作用区域右下角Y坐标
        /// </summary>
        public int right_bottom_y;

        /// <summary>
        /// 作用区域左下角X坐标
        /// </summary>
        public int left_bottom_x;

        /// <summary>
        /// 作用区域左下角Y坐标
        /// </summary>
        public int left_bottom_y;

        /// <summary>
        /// 作用区域宽度
        /// </summary>
        public int total_width;

        /// <summary>
        /// 作用区域高度
        /// </summary>
        public int total_height;

    }

    /// <summary>
    /// Description text is read through reflection or TypeDescriptor, not through the enum's name.
    /// Unkown keeps its spelling, and code that looks members up by name relies on it.
    /// </summary>
    public enum AIResponseCodeEnums
    {
        [Description("未知 未定义")]
        Unkown = 0,

        [Description("成功")]
        Success = 1,

        /************** GO SDK ***************/
        [Description("GO SDK 未定义错误")]
        ErrUnknown = 1000,

        [Description("参数错误")]
        ErrParams = 1001,

        [Description("无操作")]
        ErrNoAction = 1002,

        [Description("服务繁忙")]
        ErrBusy = 1003,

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
        ErrNotInit = 1023,

        [Description("网络错误")]
        ErrNetwork = 1024,

        [Description("SO库未加载")]
        ErrNotLoadSo = 1025,

        [Description("不支持")]
        ErrNotSupport = 1026,

        [Description("禁止重复配置")]
        ErrRepeatSet = 1027,

        [Description("回调函数未注册")]
        ErrNotCallback = 1028,

        //傲视专用编码
        [Description("异常")]
        Error = 9998,

        [Description("超时")]
        TimeOut = 9999
    }
}
