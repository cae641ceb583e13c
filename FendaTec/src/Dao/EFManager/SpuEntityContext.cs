using System.Data.Entity;
namespace FendaTec.Dao.EFManager
{
    /// <summary>
    /// 上下架商品上下文检索器
    /// </summary>
    public class SpuEntityContext : DbContext
    {
        /// <summary>
        /// 商品上下文初始化
        /// </summary>
        public SpuEntityContext()
            : base("name=SpuEntityContext")
        {
        }
    }
}
