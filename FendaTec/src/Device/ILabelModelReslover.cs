using FendaTec.Models;

namespace FendaTec.Device
{
    /// <summary>
    /// 标签模板解析器(按品牌、规格注入)
    /// </summary>
    public interface ILabelModelReslover
    {
        object Reslover(LabelTemplate temp);
    }
}
