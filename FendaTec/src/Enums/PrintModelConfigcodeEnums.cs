/*
 * Pairs two enums listing the same 13 print templates in the same order. The first holds code
 * names whose ConfigCenter attributes give a display name and a max. The second holds bare Chinese
 * names. Every tt_ member has max 3 and every lt_ member has max 20.
 */
namespace FendaTec.Enums
{
    public enum PrintModelConfigcodeEnums
    {
        [Actions.ConfigCenter(name = "购物小票", max = 3)]
        tt_shopping_ticket, // 购物小票

        [Actions.ConfigCenter(name = "商品标签", max = 20)]
        lt_commodity_label, // 商品标签

        [Actions.ConfigCenter(name = "订单标签", max = 20)]
        lt_order_label,  // 订单标签

        [Actions.ConfigCenter(name = "预包装标签", max = 20)]
        lt_prepackaged_label,   // 预包装

        [Actions.ConfigCenter(name = "标价签", max = 20)]
        lt_price_label,  // 标价签

        [Actions.ConfigCenter(name = "退货小票", max = 3)]
        tt_returngoods_ticket, // 退货小票

        [Actions.ConfigCenter(name = "后厨小票", max = 3)]
        tt_kitchen_ticket, //  后厨小票

        [Actions.ConfigCenter(name = "充值小票", max = 3)]
        tt_recharge_ticket, // 充值小票

        [Actions.ConfigCenter(name = "充值退款小票", max = 3)]
        tt_recharge_return_ticket, // 充值退款小票

        [Actions.ConfigCenter(name = "次卡购买小票", max = 3)]
        tt_countcard_buy_ticket,  // 次卡购买小票

        [Actions.ConfigCenter(name = "预付卡购买小票", max = 3)]
        tt_prepaycard_buy_ticket, // 预付卡购买小票

        [Actions.ConfigCenter(name = "三联单小票", max = 3)]
        tt_triple_ticket, // 三联单小票

        [Actions.ConfigCenter(name = "会员购买小票", max = 3)]
        tt_member_buy_ticket, // 会员购买小票
    }
    /// <summary>
    /// Members match PrintModelConfigcodeEnums only by position, and both run from 0 to 12.
    /// Inserting or reordering a member in one list alone breaks that pairing of ordinals.
    /// </summary>
    public enum PrintModelConfignameEnums
    {
        购物小票,
        商品标签,
        订单标签,
        预包装标签,
        标价签,
        退货小票,
        后厨小票,
        充值小票,
        充值退款小票,
        次卡购买小票,
        预付卡购买小票,
        三联单小票,
        会员购买小票,
    }
}
