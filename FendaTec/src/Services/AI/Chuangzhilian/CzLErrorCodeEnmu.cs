/*
 * Lists error codes with explicit, non-contiguous integer values. Each carries a Chinese message
 * in a System.ComponentModel Description attribute that reflection can read back. Because the
 * values are fixed, member order does not matter. An integer that is not listed still casts to the
 * enum, but it has no name or message.
 */
using System.ComponentModel;

namespace FendaTec.Services.AI.Chuangzhilian
{
    public enum CzLErrorCodeEnmu
    {
        [Description("调用参数解析失败")]
        BadArgument = 1,

        [Description("启动异常")]
        StartError = 2,

        [Description("已经有实例启动, 无需再次调用")]
        DuplicateInstance = 3,

        /// <summary>
        /// Values 4 and 5 are skipped between DuplicateInstance and FileNotFound.
        /// </summary>
        [Description("文件不存在")]
        FileNotFound = 6,

        [Description("下载失败")]
        DownloadError = 7,

        [Description("目录创建失败")]
        FailToCreateDir =8,

        [Description("文件解压失败")]
        FileExtractError = 9,

        [Description("初始化服务器失败")]
        ServicePathError = 10,

        [Description("文件写入失败")]
        FileWriteError = 11,

        /// <summary>
        /// Codes 10001 to 10012 form a contiguous block whose messages concern trial periods,
        /// activation codes and device registration.
        /// </summary>
        [Description("展示试用结束")]
        TrialExpired = 10001,

        [Description("设备已经注册")]
        Registered=10002,

        [Description("展示试用上限已到达")]
        TrialHardLimited = 10003,

        [Description("激活码渠道不匹配")]
        ChannelMismatched = 10004,

        [Description("激活请求被拒绝")]
        RegisterForbidden = 10005,

        [Description("激活码为空")]
        EmptyPassphrase = 10006,

        [Description("体验码已过期")]
        ExperiencePassphrase = 10007,

        [Description("SDK版本过于老旧")]
        OutdatedSdk = 10008,

        [Description("注册设备信息不存在")]
        RegisterNotFound = 10009,

        [Description("注册设备信息保存失败")]
        RegisterSaveError = 10010,

        [Description("体验码，体验时间未开始")]
        TrialNotBeginError = 10011,

        [Description("激活码无效")]
        PassphraseInvalid = 10012,

        /// <summary>
        /// Codes 30001 to 30005 cover image capture, model loading and authorization states.
        /// </summary>
        [Description("图片拉取失败")]
        CaptureError = 30001,

        [Description("模型未载入")]
        ModelNotLoade = 30002,

        [Description("授权已过期")]
        AuthorizationExpired = 30003,

        [Description("图像晃动过大")]
        CameraInMotion = 30004,

        [Description("无相机图像")]
        NoImageProduced = 30005,

        /// <summary>
        /// Codes 50001 to 50003 concern cropping, and InsufficientPoints expects four coordinate
        /// points.
        /// </summary>
        [Description("裁剪需要4个坐标点")]
        InsufficientPoints = 50001,

        [Description("坐标点超出范围")]
        PointOutOfRange = 50002,

        [Description("图片裁剪过小")]
        ImageCropTooSmall = 50003,


        /// <summary>
        /// 99999 stands apart from every block above.
        /// </summary>
        [Description("激活码错误或联系技术排查")]
        PassphraseError = 99999,

    }
}
