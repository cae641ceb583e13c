namespace FendaTec.Entity
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public interface IActionResult
    {
        /// <summary>
        /// 返回内容
        /// </summary>
        string Result { get; set; }
    }
}
