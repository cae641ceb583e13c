/*
 * Declares the keys of a local settings store as an enum, and attaches to each key one
 * `ConfigCenter` attribute per industry. Each attribute carries a display label, a default value
 * as text, the industry it applies to, and a show flag. The industries covered differ from key to
 * key, and so do the defaults and flags. Attribute data on enum fields can only be read through
 * reflection, so whatever consumes these entries must look up each field and filter its attributes
 * by industry.
 */
using FendaTec.Actions;

namespace FendaTec.Enums
{
    /// <summary>
    /// Every member has an explicit number, from 0 to 58 with no gaps, so moving lines around does
    /// not change any value. A new key needs its own explicit number. Renaming a member changes the
    /// text that `ToString` and `Enum.Parse` use even though the number stays the same. Every
    /// member carries at least two attributes. This only compiles because the attribute type allows
    /// multiple use.
    /// </summary>
    public enum CommonCodeEnums
    {
        #region 本地配置中心 1~1000
        /// <summary>
        /// Unlike every other key, this default is a JSON object with two string fields, `flag` and
        /// `flappertype`, both "0". A reader has to parse it as JSON, not as a single number. There
        /// is no SentryBox entry, and the Farmers entry has `show` set to false while the other six
        /// are shown.
        /// </summary>
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "开启号牌", value = "{\"flag\":\"0\",\"flappertype\":\"0\"}", industry = IndustryEnums.Meal, show = true)]
        open_plate = 0, //开启号牌

        /// <summary>
        /// This is the only key whose default changes with the industry. LightMeal, TeaHouse and
        /// Meal start at "1", while Normal, Farmers, ConcentrateCashier and Fresh start at "0". So
        /// a lookup for Meal yields "1" and a lookup for Fresh yields "0". Farmers is hidden here,
        /// and SentryBox has no entry.
        /// </summary>
        [ConfigCenter(name = "号牌", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "号牌", value = "0", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "号牌", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "号牌", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "号牌", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "号牌", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "号牌", value = "1", industry = IndustryEnums.Meal, show = true)]
        open_tag_no = 1,

        /// <summary>
        /// The default is "0" for all seven listed industries. As with the two keys above, Farmers
        /// is the only one marked hidden, and SentryBox is not listed at all.
        /// </summary>
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "开启备用金", value = "0", industry = IndustryEnums.Meal, show = true)]
        open_Imprest = 2,

        /// <summary>
        /// This is the first key with a SentryBox entry, and that entry is hidden, like the Farmers
        /// one. So eight industries are listed but only six are shown, each with default "0".
        /// </summary>
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.SentryBox, show = false)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "显示倍率", value = "0", industry = IndustryEnums.Meal, show = true)]
        show_rate = 3,

        /// <summary>
        /// All eight industries seen in this enum are listed here, every one shown, and each
        /// defaults to "0". Compare the key above, where the same set of industries hides two
        /// entries.
        /// </summary>
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "显示分页按钮", value = "0", industry = IndustryEnums.Meal, show = true)]
        show_page_button = 4,

        /// <summary>
        /// There is no SentryBox entry. The remaining seven industries are all shown and all
        /// default to "0", so this setting starts off everywhere it is defined.
        /// </summary>
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "小票展示敏感信息", value = "0", industry = IndustryEnums.Meal, show = true)]
        ticket_show_sensitive_info = 5,

        /// <summary>
        /// This key is listed for all eight industries, each shown, each with default "1". That
        /// makes it one of the few keys that start switched on for SentryBox.
        /// </summary>
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "展示快捷键图标", value = "1", industry = IndustryEnums.Meal, show = true)]
        show_shortcut_icon = 6,

        /// <summary>
        /// There is no SentryBox entry. The remaining seven industries are shown and default to
        /// "0". The label refers to face payment on the secondary screen.
        /// </summary>
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "刷脸支付副屏操作", value = "0", industry = IndustryEnums.Meal, show = true)]
        brushfacepay_for_secondscreen_opt = 7,

        /// <summary>
        /// There is no SentryBox entry. The default is "1" for all seven listed industries, all
        /// shown. The label refers to showing the unit price on the customer display.
        /// </summary>
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "客显展示单价", value = "1", industry = IndustryEnums.Meal, show = true)]
        customer_show_unitprice = 8,

        /// <summary>
        /// This key covers all eight industries, SentryBox included, with default "1" and shown for
        /// each. By its label it controls printing a shopping receipt at checkout.
        /// </summary>
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "收款时打印购物小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        printticket_when_cash = 9,

        /// <summary>
        /// This key covers eight industries, each shown with default "1". As with the other keys,
        /// the value is text, so a caller comparing it to a number must parse it first.
        /// </summary>
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "是否连接键盘", value = "1", industry = IndustryEnums.Meal, show = true)]
        connect_keyboard_flag = 10,

        /// <summary>
        /// This key covers eight industries, each shown with default "1". By its label it concerns
        /// printing a trace code on the receipt.
        /// </summary>
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "小票打印展示溯源码", value = "1", industry = IndustryEnums.Meal, show = true)]
        print_trace_code = 11,

        /// <summary>
        /// This is the last key in the file with a SentryBox entry. Its eight entries are all shown
        /// and all default to "1". The label refers to starting at boot.
        /// </summary>
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.SentryBox, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "是否开机自启动", value = "1", industry = IndustryEnums.Meal, show = true)]
        auto_launch = 12,

        /// <summary>
        /// There is no SentryBox entry. The seven listed industries are shown and default to "1".
        /// By its label, the cashier screen is the default page after login.
        /// </summary>
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "登录后默认进入收银台", value = "1", industry = IndustryEnums.Meal, show = true)]
        default_to_cashier = 13,

        /// <summary>
        /// This key, the two after it and `pages_goodscart_modify` carry an empty value text for
        /// every listed industry instead of a number. The label refers to the interval of a
        /// reservation board.
        /// </summary>
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "预约看板间隔", value = "", industry = IndustryEnums.Meal, show = true)]
        reserve_time_interval = 14,

        /// <summary>
        /// As with `reserve_time_interval`, each of the seven entries has an empty value text. The
        /// label refers to the width of the reservation board.
        /// </summary>
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "预约看板宽度", value = "", industry = IndustryEnums.Meal, show = true)]
        reserve_width_scale = 15,

        /// <summary>
        /// This is the third reservation-board key. It has the same seven industries and empty
        /// value text, and the label refers to height.
        /// </summary>
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "预约看板高度", value = "", industry = IndustryEnums.Meal, show = true)]
        reserve_height_scale = 16,

        /// <summary>
        /// This key covers seven industries, with no SentryBox, all shown, and default "0". By its
        /// label it prompts for a whole-order remark when an order is put on hold.
        /// </summary>
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "挂单时提示输入整单备注", value = "0", industry = IndustryEnums.Meal, show = true)]
        hangup_remark = 17,

        /// <summary>
        /// This is the first of a group of auto-print keys for an outside order platform: receipt,
        /// label, and later kitchen ticket. Each has seven shown entries with default "0".
        /// </summary>
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团自动打印小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        meituanAutoPrintTicket = 18,

        /// <summary>
        /// This is the label counterpart of `meituanAutoPrintTicket`. It has the same seven
        /// industries, all shown, with default "0".
        /// </summary>
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团自动打印标签", value = "0", industry = IndustryEnums.Meal, show = true)]
        meituanAutoPrintLabel = 19,

        /// <summary>
        /// This key starts the same receipt, label and kitchen trio for a second order platform.
        /// There are seven shown entries, each with default "0".
        /// </summary>
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "饿了么自动打印小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        eleAutoPrintTicket = 20,

        /// <summary>
        /// This is the label counterpart of `eleAutoPrintTicket`. It has seven shown entries with
        /// default "0".
        /// </summary>
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "饿了么自动打印标签", value = "0", industry = IndustryEnums.Meal, show = true)]
        eleAutoPrintLabel = 21,

        /// <summary>
        /// This is the first of a run of `subscreen_` keys. It covers seven industries, all shown,
        /// with default "0". The label refers to enabling goods pictures.
        /// </summary>
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "启用商品图片", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_goods_picture = 22,

        /// <summary>
        /// There are seven shown entries with default "1". By its label it decides whether
        /// shopping-cart information is displayed.
        /// </summary>
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "是否显示购物车信息", value = "1", industry = IndustryEnums.Meal, show = true)]
        subscreen_shopcart = 23,

        /// <summary>
        /// The scan-to-order label printing default is "1" in all seven listed industries. The
        /// matching outside-platform label keys default to "0".
        /// </summary>
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "扫码点单自动打印标签", value = "1", industry = IndustryEnums.Meal, show = true)]
        scanAutoPrintLabel = 24,

        /// <summary>
        /// This is the receipt counterpart of `scanAutoPrintLabel`. It has seven shown entries,
        /// each with default "1".
        /// </summary>
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "扫码点单自动打印小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        scanAutoPrintTicket = 25,

        /// <summary>
        /// This is a receipt auto-print key whose label names a further order source. There are
        /// seven shown entries with default "0", so it starts off, unlike the scan-order receipt
        /// key above.
        /// </summary>
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "大数收到订单自动打印小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        dashuAutoPrintTicket = 26,

        /// <summary>
        /// This key monitors the receipt printer status. There are seven shown entries with default
        /// "1". Its counterpart for the further order source,
        /// `dashuTicketPrintingStatusMonitoring`, starts at "0" instead.
        /// </summary>
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "监控小票打印状态", value = "1", industry = IndustryEnums.Meal, show = true)]
        ticketPrintingStatusMonitoring = 27,

        /// <summary>
        /// This is the monitoring key for the same order source as `dashuAutoPrintTicket`. There
        /// are seven shown entries with default "0".
        /// </summary>
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "大数监控小票打印状态", value = "0", industry = IndustryEnums.Meal, show = true)]
        dashuTicketPrintingStatusMonitoring = 28,

        /// <summary>
        /// This is the label-printer counterpart of `ticketPrintingStatusMonitoring`. It has seven
        /// shown entries, each with default "1".
        /// </summary>
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "监控标签打印状态", value = "1", industry = IndustryEnums.Meal, show = true)]
        labelPrintingStatusMonitoring = 29,

        /// <summary>
        /// This completes the scan-order trio of label, receipt and kitchen ticket. All three
        /// default to "1" across the seven listed industries.
        /// </summary>
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "扫码点单自动打印后厨", value = "1", industry = IndustryEnums.Meal, show = true)]
        scanAutoPrintBackKitchen = 30,

        /// <summary>
        /// Despite the `subscreen_` prefix, the label reads as a note that a logged-in member can
        /// get discounts. There are seven shown entries with default "1".
        /// </summary>
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "登录会员可优惠", value = "1", industry = IndustryEnums.Meal, show = true)]
        subscreen_showMember_discount = 31,

        /// <summary>
        /// This is the kitchen-ticket member of the first outside-platform trio. It has seven shown
        /// entries with default "0", matching its receipt and label siblings.
        /// </summary>
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团自动打印后厨", value = "0", industry = IndustryEnums.Meal, show = true)]
        meituanAutoPrintBackKitchen = 32,

        /// <summary>
        /// This is the kitchen-ticket member of the second platform trio. There are seven shown
        /// entries with default "0".
        /// </summary>
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "饿了么自动打印后厨", value = "0", industry = IndustryEnums.Meal, show = true)]
        eleAutoPrintBackKitchen = 33,

        /// <summary>
        /// This holds a count rather than an on/off flag. By its label it is the number of times a
        /// number is called, with default "1" for seven shown industries.
        /// </summary>
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "叫号次数", value = "1", industry = IndustryEnums.Meal, show = true)]
        callno_times = 34,

        /// <summary>
        /// The default "10" is the only two-digit default in the enum. By its label it is a
        /// page-size option for the stock distribution view, shown for seven industries.
        /// </summary>
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "库存分布分页配置", value = "10", industry = IndustryEnums.Meal, show = true)]
        storage_pageOptions = 35,

        /// <summary>
        /// There are seven shown entries with default "1". By its label it governs whether amount
        /// information appears on the three-part bill ticket.
        /// </summary>
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "三联单小票展示金额信息", value = "1", industry = IndustryEnums.Meal, show = true)]
        bill_show_amount = 36,

        /// <summary>
        /// This is the fourth key whose value text is empty for all seven listed industries. Its
        /// label refers to the input method setting.
        /// </summary>
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "录入方式设置", value = "", industry = IndustryEnums.Meal, show = true)]
        pages_goodscart_modify = 37,

        /// <summary>
        /// There are seven shown entries with default "0". By its label the secondary screen shows
        /// the logged-in member's balance and points.
        /// </summary>
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "副屏展示登录会员的余额及积分", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_order_member = 38,

        /// <summary>
        /// There are seven shown entries with default "0". The label refers to original-price and
        /// discount subtotals on the secondary screen.
        /// </summary>
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "副屏展示原价小计和优惠小计", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_shopcart_orderpayment = 39,

        /// <summary>
        /// The default is "0" for seven shown industries. The label refers to scaling of
        /// advertisement images on the secondary screen.
        /// </summary>
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "副屏广告图片样式缩放", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_bg_scale = 40,

        /// <summary>
        /// There are seven shown entries with default "0". By its label the shopping cart is kept
        /// on display permanently.
        /// </summary>
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "固定展示购物车", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_fixed_cart = 41,

        /// <summary>
        /// There are seven shown entries with default "0". The label refers to a weighing bar in
        /// the cart on the secondary screen.
        /// </summary>
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "购物车（副屏）展示称重栏", value = "0", industry = IndustryEnums.Meal, show = true)]
        subscreen_show_weightbar = 42,

        /// <summary>
        /// This is the master secondary-screen switch by its label. There are seven shown entries
        /// with default "1", so unlike most `subscreen_` keys it starts on.
        /// </summary>
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "副屏开关", value = "1", industry = IndustryEnums.Meal, show = true)]
        subscreen_display = 43,

        /// <summary>
        /// There are seven shown entries with default "0". By its label it lets each device set its
        /// own playback content locally.
        /// </summary>
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "允许每台设备授权本地自行设置播放内容", value = "0", industry = IndustryEnums.Meal, show = true)]
        device_auto_set = 44,

        /// <summary>
        /// There are seven shown entries with default "0". By its label a label is printed when
        /// goods are added to the cart.
        /// </summary>
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "商品加入购物车时打印标签", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_label_when_cart = 45,

        /// <summary>
        /// This is paired with `print_label_when_cart`. It has the same seven industries and
        /// default "0", and its label refers to printing after processing finishes.
        /// </summary>
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "商品加工完成后打印标签", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_label_when_process = 46,

        /// <summary>
        /// LightMeal and SentryBox both have no entry here, so only six industries are listed. Each
        /// is shown with default "1".
        /// </summary>
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "收银小票打印三联小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        print_ticket_triplicate = 47,

        /// <summary>
        /// This has the same six industries as `print_ticket_triplicate`, with LightMeal absent.
        /// Each is shown with default "1".
        /// </summary>
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "网店发货时自动打印网店发货小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        eshop_deliver_auto_print = 48,

        /// <summary>
        /// This has six entries, with no LightMeal. Only TeaHouse and Meal are shown, and the other
        /// four are hidden, yet every one defaults to "1".
        /// </summary>
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.Normal, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.Fresh, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印后厨小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        print_sync_scanorder_kitchen = 49,

        /// <summary>
        /// This has the same six industries and visibility pattern as
        /// `print_sync_scanorder_kitchen`, with only TeaHouse and Meal shown. The default is "0"
        /// instead of "1".
        /// </summary>
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.Normal, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.ConcentrateCashier, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.Fresh, show = false)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "扫码点单(先吃后付)下单时打印下单小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_sync_scanorder_order = 50,

        /// <summary>
        /// This is the first key defined for only two industries, TeaHouse and Meal. Both are shown
        /// with default "1". The next three keys use the same pair.
        /// </summary>
        [ConfigCenter(name = "APP下单时打印后厨小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "APP下单时打印后厨小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        print_sync_app_kitchen = 51,

        /// <summary>
        /// This is defined only for TeaHouse and Meal, both shown, with default "0". It is the
        /// order-ticket counterpart of `print_sync_app_kitchen`.
        /// </summary>
        [ConfigCenter(name = "APP桌台下单时打印下单小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "APP桌台下单时打印下单小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_sync_app_order = 52,

        /// <summary>
        /// This is defined only for TeaHouse and Meal, both shown, with default "0". By its label
        /// it prints a front-desk ticket after a dish is returned.
        /// </summary>
        [ConfigCenter(name = "退菜后自动打印前台退菜小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "退菜后自动打印前台退菜小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_pos_refunds_goods = 53,

        /// <summary>
        /// This is the same two-industry pattern with default "0". Its label differs from
        /// `print_pos_refunds_goods` only in naming APP as the source of the return.
        /// </summary>
        [ConfigCenter(name = "APP退菜后自动打印前台退菜小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "APP退菜后自动打印前台退菜小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_app_refunds_goods = 54,

        /// <summary>
        /// This has six entries, with no LightMeal or SentryBox, and default "0". As with the
        /// scan-order pair above, only TeaHouse and Meal are shown.
        /// </summary>
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.Normal, show = false)]
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.Farmers, show = false)]
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.ConcentrateCashier, show = false)]
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.Fresh, show = false)]
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "下单时自动打印下单小票", value = "0", industry = IndustryEnums.Meal, show = true)]
        print_orderreceipt_when_order = 55,

        /// <summary>
        /// This returns to the seven-industry pattern, all shown. The default is "1", whereas the
        /// receipt keys of the other outside platforms default to "0".
        /// </summary>
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团闪购自动打小票", value = "1", industry = IndustryEnums.Meal, show = true)]
        meitsgAutoPrintTicket = 56,

        /// <summary>
        /// This is the label counterpart of `meitsgAutoPrintTicket`. There are seven shown entries
        /// with default "1".
        /// </summary>
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团闪购自动打标签", value = "1", industry = IndustryEnums.Meal, show = true)]
        meitsgAutoPrintLabel = 57,

        /// <summary>
        /// This is the last key, with value 58. There are seven shown entries with default "0". A
        /// new key added after it would take the next free number, 59.
        /// </summary>
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.Normal, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.Farmers, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.ConcentrateCashier, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.Fresh, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.LightMeal, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.TeaHouse, show = true)]
        [ConfigCenter(name = "美团闪购自动打后厨", value = "0", industry = IndustryEnums.Meal, show = true)]
        meitsgAutoPrintBackKitchen = 58,
            #endregion
        }
}
