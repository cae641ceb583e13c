/*
 * Declares nine message and voice settings for the POS, each tagged with one ConfigCenter
 * attribute per industry that carries a Chinese display name, a default value string and a show
 * flag. Because every member repeats that attribute, ConfigCenter must allow multiple uses on one
 * target. Seven industries appear on every member: Normal, Farmers, ConcentrateCashier, Fresh,
 * LightMeal, TeaHouse and Meal. SentryBox appears only on msgflag_voice_broadcast, and ATM appears
 * on none. The Farmers entry is shown only for msgflag_voice_broadcast and is hidden for the other
 * eight settings, so adding an industry means adding one attribute line to each member.
 */
using FendaTec.Actions;

namespace FendaTec.Enums
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageFlagEnums
    {
        /// <summary>
        /// POS是否开启语音播报
        /// </summary>
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.Farmers, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.SentryBox, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "语音播报", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_voice_broadcast,
        
        /// <summary>
        /// 行业商品变动推送
        /// </summary>
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "接收商品变动通知", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_goods_change,
        
        /// <summary>
        /// 系统通知消息
        /// </summary>
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "接收系统通知", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_system_notice,
        
        /// <summary>
        /// 库存预警通知
        /// </summary>
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "接收库存预警通知", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_inventory_warning,
        
        /// <summary>
        /// 订单消息信息
        /// </summary>
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "接收订单消息信息", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_order,
        
        //语音-------------
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "扫码加购语音提示", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_voice_scancode,
        
        /// <summary>
        /// The display name of msgflag_voice_times refers to how many times an online order is
        /// announced, so its value string is a count rather than an on/off switch. Its default is
        /// "1" in all seven industries. As with every setting after msgflag_voice_broadcast, the
        /// Farmers entry is hidden while the other six industries show it.
        /// </summary>
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "线上订单语音播报次数", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_voice_times,
        
        /// <summary>
        /// msgflag_voice_by_success is the only setting whose default value is "0", and it is "0"
        /// in all seven industries. It is a separate key from msgflag_voice_scancode, whose display
        /// name also covers the voice prompt for scan-to-add. That means the two can hold different
        /// values for the same industry.
        /// </summary>
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.Normal, value = "0", show = true)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.Farmers, value = "0", show = false)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.ConcentrateCashier, value = "0", show = true)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.Fresh, value = "0", show = true)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.LightMeal, value = "0", show = true)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.TeaHouse, value = "0", show = true)]
        [ConfigCenter(name = "扫码加购商品成功时，语音播报", industry = IndustryEnums.Meal, value = "0", show = true)]
        msgflag_voice_by_success,
        
        /// <summary>
        /// The display name of msgflag_voice_engine refers to a choice of speech engine rather than
        /// an on/off switch. Its default of "1" is the same in all seven industries. As the last
        /// member it has ordinal 8, so appending a new setting after it leaves every existing
        /// ordinal unchanged.
        /// </summary>
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.Normal, value = "1", show = true)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.Farmers, value = "1", show = false)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.ConcentrateCashier, value = "1", show = true)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.Fresh, value = "1", show = true)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.LightMeal, value = "1", show = true)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.TeaHouse, value = "1", show = true)]
        [ConfigCenter(name = "语音播报引擎", industry = IndustryEnums.Meal, value = "1", show = true)]
        msgflag_voice_engine
    }
}
