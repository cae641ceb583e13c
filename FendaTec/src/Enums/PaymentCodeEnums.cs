/*
 * Defines the cashier's configurable settings as enum members, each carrying one ConfigCenter
 * attribute per industry. Each attribute gives the setting's display name, whether it is shown for
 * that industry, and its default value as a string. Most defaults are "0" or "1" switches, but
 * some are numbers such as "80", "30" or "5", single letters such as "L", "X" or "G", or empty
 * strings. An industry that has no attribute on a member has no entry for that setting, so the set
 * of industries varies by member. For example, SentryBox appears on only a few members, and some
 * members list only TeaHouse and Meal.
 */
using FendaTec.Actions;

namespace FendaTec.Enums
{
    /// <summary>
    /// Members are numbered explicitly from 0 through 56 with no gaps, so a new setting would take
    /// 57. Because each member carries several ConfigCenter attributes, that attribute type must
    /// allow multiple uses. Defaults can differ by industry on the same member. For example,
    /// print_kitchenreceipt_when_settle defaults to "2" for TeaHouse and Meal but "1" elsewhere.
    /// whether_getlastedit_currentprice defaults to "0" only for Normal. Farmers has show set to
    /// false on several members. cashier_f8_port is shown only for Normal.
    /// </summary>
    public enum PaymentCodeEnums
    {
        /// <summary>
        /// 购物车合并商品
        /// </summary>
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "购物车合并商品", show = false, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "购物车合并商品", show = true, value = "0", industry = IndustryEnums.Meal)]
        shopping_cart_merge = 0,

        /// <summary>
        /// 展示市斤(1KG=2斤)
        /// </summary>
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "展示市斤(1KG=2斤)", show = true, value = "0", industry = IndustryEnums.Meal)]
        show_jin = 1,

        /// <summary>
        /// 展示重量编辑页面
        /// </summary>
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "展示重量编辑页面", show = false, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "展示重量编辑页面", show = true, value = "1", industry = IndustryEnums.Meal)]
        show_weight_editpage = 2,

        /// <summary>
        /// 收银台显示称重
        /// </summary>
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台显示称重", show = false, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台显示称重", show = true, value = "1", industry = IndustryEnums.Meal)]
        show_weighing = 3,

        /// <summary>
        /// 自动扣除商品皮重
        /// </summary>
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "自动扣除商品皮重", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_goods_auto_tare = 4,

        /// <summary>
        /// 开启连称
        /// </summary>
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "开启连称", show = false, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.SentryBox)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "开启连称", show = true, value = "0", industry = IndustryEnums.Meal)]
        open_even_said = 5,

        /// <summary>
        /// 结账时打印后厨小票
        /// </summary>
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "结账时打印后厨小票", show = false, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "2", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "结账时打印后厨小票", show = true, value = "2", industry = IndustryEnums.Meal)]
        print_kitchenreceipt_when_settle = 6,

        /// <summary>
        /// 提示选择导购员
        /// </summary>
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "提示选择导购员", show = false, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "提示选择导购员", show = true, value = "0", industry = IndustryEnums.Meal)]
        notice_purchasing_guide = 7,

        /// <summary>
        /// 收银台选择会员后展示详情
        /// </summary>
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台选择会员后展示详情", show = true, value = "0", industry = IndustryEnums.Meal)]
        displaysdetails_after_selectmember = 8,

        /// <summary>
        /// 提示寄存
        /// </summary>
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "提示寄存", show = false, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "提示寄存", show = true, value = "0", industry = IndustryEnums.Meal)]
        prompt_deposite = 9,

        /// <summary>
        /// 开启AI商品识别
        /// </summary>
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "开启AI商品识别", show = true, value = "0", industry = IndustryEnums.Meal)]
        AI_distinguish_goods = 10,

        /// <summary>
        /// 无码商品是否开启称重
        /// </summary>
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "无码商品是否开启称重", show = false, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "无码商品是否开启称重", show = true, value = "0", industry = IndustryEnums.Meal)]
        open_uncodegoods_weight = 11,

        /// <summary>
        /// 反结账退菜打印退菜后厨小票
        /// </summary>
        [ConfigCenter(name = "反结账退菜打印退菜后厨小票", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "反结账退菜打印退菜后厨小票", show = true, value = "0", industry = IndustryEnums.Meal)]
        print_inverseorder_refund_keitchen = 12,

        /// <summary>
        /// 反结账退菜打印退菜下单小票
        /// </summary>
        [ConfigCenter(name = "反结账退菜打印退菜下单小票", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "反结账退菜打印退菜下单小票", show = true, value = "0", industry = IndustryEnums.Meal)]
        print_inverseorder_refund_ticket = 13,

        /// <summary>
        /// 时价商品获取上次编辑的时价
        /// </summary>
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "时价商品获取上次编辑的时价", show = true, value = "1", industry = IndustryEnums.Meal)]
        whether_getlastedit_currentprice = 14,

        /// <summary>
        /// 选择会员后默认使用储值卡支付
        /// </summary>
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "选择会员后默认使用储值卡支付", show = true, value = "0", industry = IndustryEnums.Meal)]
        default_use_membercard_pay = 15,

        /// <summary>
        /// 购物车是否展示规格属性
        /// </summary>
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "购物车是否展示规格属性", show = true, value = "1", industry = IndustryEnums.Meal)]
        shopping_cart_show_spec = 16,

        /// <summary>
        /// 是否启用快捷键
        /// </summary>
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "是否启用快捷键", show = true, value = "1", industry = IndustryEnums.Meal)]
        open_sckey = 17,

        /// <summary>
        /// 是否隐藏非称重商品
        /// </summary>
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "是否隐藏非称重商品", show = true, value = "0", industry = IndustryEnums.Meal)]
        hide_unweight_commodity = 18,

        /// <summary>
        /// 扫码识别时间设置
        /// </summary>
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "扫码识别时间设置", show = true, value = "80", industry = IndustryEnums.Meal)]
        sckey_scancode_speed = 19,

        /// <summary>
        /// 快捷收款设置
        /// </summary>
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.SentryBox)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "快捷收款设置", show = true, value = "", industry = IndustryEnums.Meal)]
        sckey_quick_paytypecode = 20,

        /// <summary>
        /// 全部零转储
        /// </summary>
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "全部零转储", show = true, value = "L", industry = IndustryEnums.Meal)]
        sckey_storemoney_all = 21,

        /// <summary>
        /// 包间费免减
        /// </summary>
        [ConfigCenter(name = "包间费免减", show = true, value = "", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "包间费免减", show = true, value = "", industry = IndustryEnums.Meal)]
        sckey_roomfee = 22,

        /// <summary>
        /// 修改零转储
        /// </summary>
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "修改零转储", show = true, value = "X", industry = IndustryEnums.Meal)]
        sckey_storemoney_edit = 23,

        /// <summary>
        /// 支付撤销（仅现金和自定义）
        /// </summary>
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "支付撤销（仅现金和自定义）", show = true, value = "", industry = IndustryEnums.Meal)]
        sckey_cancel_payamount = 24,

        /// <summary>
        /// 勾选/取消勾选打印小票
        /// </summary>
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "勾选/取消勾选打印小票", show = true, value = "G", industry = IndustryEnums.Meal)]
        sckey_printorder = 25,

        /// <summary>
        /// 副屏仅展示数量和折后小计
        /// </summary>
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "副屏仅展示数量和折后小计", show = true, value = "1", industry = IndustryEnums.Meal)]
        subscreen_onlyshow_nums = 26,

        /// <summary>
        /// 收银台手动搜索助记码仅显示称重、计数商品
        /// </summary>
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台手动搜索助记码仅显示称重、计数商品", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_search_mnemonic = 27,

        /// <summary>
        /// 商品分组展开
        /// </summary>
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "商品分组展开", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_group_expand = 28,

        /// <summary>
        /// 接到网店订单自动打印小票
        /// </summary>
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "接到网店订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Meal)]
        eshop_auto_print = 29,

        /// <summary>
        /// 购物车信息展示样式
        /// </summary>
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "购物车信息展示样式", show = true, value = "0", industry = IndustryEnums.Meal)]
        theme_cashier_shopcart = 30,

        /// <summary>
        /// 收银台是否开启快捷扫码支付
        /// </summary>
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台是否开启快捷扫码支付", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_open_fastpay = 31,

        /// <summary>
        /// 整单折扣常用折扣
        /// </summary>
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "整单折扣常用折扣", show = true, value = "", industry = IndustryEnums.Meal)]
        cashier_default_discount = 32,

        /// <summary>
        /// 接到扫码订单自动打印小票
        /// </summary>
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "接到扫码订单自动打印小票", show = true, value = "1", industry = IndustryEnums.Meal)]
        printticket_when_scan = 33,

        /// <summary>
        /// 接到扫码订单自动打印标签
        /// </summary>
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "接到扫码订单自动打印标签", show = true, value = "1", industry = IndustryEnums.Meal)]
        printlabel_when_scan = 34,

        /// <summary>
        /// 会员结账提示寄存
        /// </summary>
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "会员结账提示寄存", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_member_deposit = 35,

        /// <summary>
        /// 主屏商品行优惠展示原价小计
        /// </summary>
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "主屏商品行优惠展示原价小计", show = true, value = "1", industry = IndustryEnums.Meal)]
        mainscreen_show_subtotal = 36,

        /// <summary>
        /// 支付等待时长
        /// </summary>
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.SentryBox)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "支付等待时长", show = true, value = "30", industry = IndustryEnums.Meal)]
        cashier_pay_timout = 37,

        /// <summary>
        /// 收银台搜索模式
        /// </summary>
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台搜索模式", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_search_mode = 38,

        /// <summary>
        /// 退单时知否提示打印后厨小票
        /// </summary>
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "退单时知否提示打印后厨小票", show = true, value = "1", industry = IndustryEnums.Meal)]
        print_kitchenreceipt_when_refund = 39,

        /// <summary>
        /// AI识别展示设置
        /// </summary>
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "AI识别展示设置", show = true, value = "1", industry = IndustryEnums.Meal)]
        ai_display_mode = 40,

        /// <summary>
        /// 开启学习模式
        /// </summary>
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "开启学习模式", show = true, value = "0", industry = IndustryEnums.Meal)]
        ai_learn_mode = 41,

        /// <summary>
        /// 收银台新建商品后直接加入购物车
        /// </summary>
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收银台新建商品后直接加入购物车", show = true, value = "0", industry = IndustryEnums.Meal)]
        goods_add_shopcart = 42,

        /// <summary>
        /// 收款金额自动填入结算金额输入框
        /// </summary>
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.SentryBox)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "收款金额自动填入结算金额输入框", show = true, value = "1", industry = IndustryEnums.Meal)]
        dashborad_payment_autofill = 43,

        /// <summary>
        /// 时价编辑框记住上次的价格
        /// </summary>
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "时价编辑框记住上次的价格", show = true, value = "0", industry = IndustryEnums.Meal)]
        goods_store_currentprice = 44,

        /// <summary>
        /// AI商品加入购物车时语音播报
        /// </summary>
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "AI商品加入购物车时语音播报", show = true, value = "1", industry = IndustryEnums.Meal)]
        ai_open_voice = 45,

        /// <summary>
        /// 开启纠错模式
        /// </summary>
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "开启纠错模式", show = true, value = "0", industry = IndustryEnums.Meal)]
        ai_open_repair = 46,

        /// <summary>
        /// 现金和自定义作为快捷收款时，不再需要二次确认结算金额
        /// </summary>
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "现金和自定义作为快捷收款时，不再需要二次确认结算金额", show = true, value = "0", industry = IndustryEnums.Meal)]
        quickpay_auto_complete = 47,

        /// <summary>
        /// 快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）
        /// </summary>
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "快捷提示零转储（开启后，找零金额存在角位分位时自动提示是否零转储）", show = true, value = "0", industry = IndustryEnums.Meal)]
        confirm_trun_changemoney = 48,

        /// <summary>
        /// 快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）
        /// </summary>
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "快捷提示使用会员余额支付应收零头（开启后，如已选择会员且余额足够，自动）", show = true, value = "0", industry = IndustryEnums.Meal)]
        confirm_pay_memberaccount = 49,

        /// <summary>
        /// 会员储值卡支付时，不再二次确认结算金额，直接支付 
        /// </summary>
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "会员储值卡支付时，不再二次确认结算金额，直接支付 ", show = true, value = "0", industry = IndustryEnums.Meal)]
        member_cardpay_quickpay = 50,

        /// <summary>
        /// 预缴费金额计算自动抬杆进场
        /// </summary>
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.SentryBox)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "预缴费金额计算自动抬杆进场", show = true, value = "0", industry = IndustryEnums.Meal)]
        prepay_auto_entry = 51,

        /// <summary>
        /// 接到网店售后订单自动打印售后小票
        /// </summary>
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "接到网店售后订单自动打印售后小票", show = true, value = "0", industry = IndustryEnums.Meal)]
        print_auto_aftersaleorder = 52,

        /// <summary>
        /// 储值充值后提示是否选择该会员继续收款
        /// </summary>
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "储值充值后提示是否选择该会员继续收款", show = true, value = "0", industry = IndustryEnums.Meal)]
        member_storedAfter_gopay = 53,

        /// <summary>
        /// AI识别触发
        /// </summary>
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "AI识别触发", show = true, value = "5", industry = IndustryEnums.Meal)]
        ai_trigger_mode = 54,

        /// <summary>
        /// F8支付终端串口号 
        /// </summary>
        [ConfigCenter(name = "F8支付终端串口号 ", show = true, value = "", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "F8支付终端串口号 ", show = false, value = "", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "F8支付终端串口号 ", show = false, value = "", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "F8支付终端串口号 ", show = false, value = "", industry = IndustryEnums.Fresh)]
        cashier_f8_port = 55,

        /// <summary>
        /// 商品检索编码类型
        /// </summary>
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.Normal)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.Farmers)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.ConcentrateCashier)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.Fresh)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.LightMeal)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.TeaHouse)]
        [ConfigCenter(name = "商品检索编码类型", show = true, value = "0", industry = IndustryEnums.Meal)]
        cashier_search_goodscode = 56,
    }
}
