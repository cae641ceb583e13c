/*
 * Chinese device names matching DeviceConfigcodeEnums by position, so a shared ordinal pairs each
 * name with its code.
 */
namespace FendaTec.Enums
{
    public enum DeviceConfignameEnums
    {
        小票打印机,
        标签打印机,
        标价签打印机,
        电子秤,
        条码秤,
        客显,
        钱箱,
        叫号大屏,
        三联单打印机,
        车辆识别,
        IC卡
    }
}
