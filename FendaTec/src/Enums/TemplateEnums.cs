/*
 * Two parallel template enums that pair only by position: Ticket and 小票模板 share 0.
 */
namespace FendaTec.Enums
{
    public enum TemplateEnums
    {
        Ticket,
        SPBQ,
        DDBQ,
        YBZBQ,
        BJQ

    }
    public enum TemplateEnumsCN {
        小票模板,
        商品标签模板,
        订单标签模板,
        预包装标签模板,
        标价签模板
    }
}
