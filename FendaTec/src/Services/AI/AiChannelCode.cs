namespace FendaTec.Services.AI
{
    /// <summary>
    /// AI通道编码(后台下发的aichannelcode)
    /// </summary>
    public enum AiChannelCode
    {
        //优优
        Youyou = 1001,
        //优优V2
        YouyouV2 = 1002,
        //元芒
        Yuanmang = 2001,
        //创智链
        Chuangzhilian = 4001,
        //通道有误(优优旧通道已停用)
        Error = 1001
    }
}
