namespace FendaTec.Enums
{
    /// <summary>
    /// Bit values without [Flags]. Combine them with |, for example ConnectedWifi |
    /// WifiWithThreeBars | ServicesPingSuccess = 0x8044.
    /// </summary>
    public enum NetworkStatusEnums
    {
        None = 0x0000, //未连接
        ServicesPingFail = 0x0001,// 已连接，但PING不通
        ConnectedLine = 0x0002, //网线连接
        ConnectedWifi = 0x0004, //连接WIFI网络
        WifiWithErro = 0x0008, //WIFI信号强度极弱
        WifiWithOneBar = 0x0010,//WIFI信号强度一格
        WifiWithTwoBars = 0x0020,  //WIFI信号强度两格
        WifiWithThreeBars = 0x0040, //WIFI信号强度三格
        WifiWithFourBars = 0x0080, //WIFI信号强度四格
        ServicesPingSuccess= 0x8000 //服务连通
        
    }
}
