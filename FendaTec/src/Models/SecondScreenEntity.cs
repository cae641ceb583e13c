using System;

namespace FendaTec.Models
{
    /// <summary>
    /// 第二屏的数据
    /// </summary>
   public class SecondScreenEntity
    {
        public String id { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public String path { get; set; }
        /// <summary>
        /// 文件名称  带有后缀
        /// </summary>
        public string name { get; set; }
    }

    /// <summary>
    /// 批量导出标签模板的实体
    /// </summary>
    public class PrintModelTypeEntity
    {
        /// <summary>
        /// json 模板内容
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 模板类型  SPBQ-商品标签，DDBQ-订单标签，BJQ-标价签，YBZBQ-预包装标签
        /// </summary>
        public string type { get; set; }
    }
}
