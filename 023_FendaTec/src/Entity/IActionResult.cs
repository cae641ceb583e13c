namespace FendaTec.Entity
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public interface IActionResult
    {
    }
}
