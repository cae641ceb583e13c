using System.Runtime.InteropServices;

namespace Device.ACS_TM_TaihangDll
{
    public class TaihangUtils
    {
        /// <summary>
        /// Path is relative to the process's DLL search, so the library must ship under
        /// Library\Taihang beside the program.
        /// </summary>
        const string LibraryName = @"Library\Taihang\ACS_FBd200.dll";
        /// <summary>
        /// 清空后重新下载所有商品信息
        /// </summary>
        /// <param name="chenhao">1：通信协议（1：标准格式 3：扩展格式）</param>
        /// <param name="addr">秤的IP地址、COM口（FK_CASH_910::23)</param>
        /// <param name="FileName">要下载的文件</param>
        /// <param name="ComStyle">传输方式(默认串口)。</param>
        /// <param name="Flag">分隔符</param>
        /// <param name="sm">执行指令(App没有用到)</param>
        /// <param name="iFB">秤类型(FK_SCALE_910_2 ACS_FB200 CA_D20)</param>
        [DllImport(LibraryName)]
        public static extern int DownAllPLU(int apphandle, int chenhao, string addr, string FileName, int ComStyle, char Flag, int sm, int iFB);
        /// <summary>
        /// 不清空，直接添加更新
        /// </summary>
        [DllImport(LibraryName)]
        public static extern int DownAddPLU(int apphandle, int chenhao, string addr, string FileName, int ComStyle, char Flag, int sm, int iFB);
    }
}
