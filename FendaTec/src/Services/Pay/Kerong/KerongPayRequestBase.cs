namespace FendaTec.Services.Pay.Kerong
{
    /// <summary>
    /// 发给支付终端的请求,Content 为各指令的内容
    /// </summary>
    public class KerongPayRequestBase<T>
    {
        public T Content { get; set; }
    }
}
