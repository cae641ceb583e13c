namespace FendaTec.Models
{
    /// <summary>
    /// 页面提交的一项设置(快捷键、基本设置、支付设置等)
    /// </summary>
    public class SckeyRev
    {
        public string configcode { get; set; }

        public string configvalue { get; set; }
    }
}
