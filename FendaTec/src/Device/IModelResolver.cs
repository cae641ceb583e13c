namespace FendaTec.Device
{
    /// <summary>
    /// 打印模板解析器(ModelResolver)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IModelResolver
    {
    }
}
