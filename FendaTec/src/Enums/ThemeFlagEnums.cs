/*
 * Lists theme and layout settings as enum members. Each has a ConfigCenter attribute holding a
 * Chinese display name and a default value kept as a string, even where it is numeric, such as
 * "0", "1" or "30". None has an explicit value, so each member's integer is its position, counting
 * from theme_cashier_layout as 0.
 */
namespace FendaTec.Enums
{
    /// <summary>
    /// 主题与布局设置
    /// </summary>
   public enum ThemeFlagEnums
    {
        /// <summary>
        /// Shares the display name 收银台布局 with theme_shopping_layout further down, which differs by
        /// defaulting to "1" instead of an empty string.
        /// </summary>
        [Actions.ConfigCenter(name = "收银台布局", value = "")]
        theme_cashier_layout, // 收银台布局
        /// <summary>
        /// 主题色 is also the display name of theme_style, whose default is "style-light". Only the
        /// member name separates the two.
        /// </summary>
        [Actions.ConfigCenter(name = "主题色", value = "")]
        theme_primary_color, // 主题颜色
        [Actions.ConfigCenter(name = "字号", value = "")]
        theme_fontsize, // 文本字号
        /// <summary>
        /// The default here is a style token, "gs-small", unlike the numeric strings used by most
        /// later members.
        /// </summary>
        [Actions.ConfigCenter(name = "商品大小", value = "gs-small")]
        theme_goodsstyle, // 商品区商品布局
        [Actions.ConfigCenter(name = "触摸屏", value = "0")]
        theme_screen, // 触摸屏
        [Actions.ConfigCenter(name = "主题色", value = "style-light")]
        theme_style, // 样式

        [Actions.ConfigCenter(name = "收银台快捷操作", value = "")]
        smenu_quick_operation, // 收银台快捷操作
        [Actions.ConfigCenter(name = "商品区背景颜色设置", value = "")]
        cashier_goods_background, // 商品区背景颜色设置

        [Actions.ConfigCenter(name = "收银台布局", value = "1")]
        theme_shopping_layout, // 收银台布局
        [Actions.ConfigCenter(name = "收银台键盘", value = "1")]
        theme_cashier_keyborad, // 收银台键盘
        [Actions.ConfigCenter(name = "商品区的商品布局", value = "1")]
        theme_goods_layout, // 商品区商品布局
        [Actions.ConfigCenter(name = "商品分组布局", value = "1")]
        theme_group_layout,// 商品分组布局
        [Actions.ConfigCenter(name = "检索结果布局", value = "0")]
        theme_search_layout,//检索结果布局

        [Actions.ConfigCenter(name = "购物车的商品展示内容", value = "3")]
        theme_shopcart_row,// 购物车的商品行数
        [Actions.ConfigCenter(name = "称重模式布局", value = "1")]
        theme_weight_layout,// 称重模式布局

        [Actions.ConfigCenter(name = "规格/做法布局", value = "1")]
        theme_attrs_layout,// 规格/做法选择界面布局
        [Actions.ConfigCenter(name = "商品区字体大小", value = "0")]
        goods_zone_fontsize,  // 商品区字体大小
        [Actions.ConfigCenter(name = "自定义字体大小", value = "30")]
        theme_custom_fontsize,  // 自定义字体大小
        [Actions.ConfigCenter(name = "商品区是否展示单位", value = "0")]
        goods_zone_unitname, // 商品区是否展示单位

        [Actions.ConfigCenter(name = "是否展示商品明细", value = "1")]
        theme_display_goodsdetail, // 是否展示商品明细
        [Actions.ConfigCenter(name = "商品区的商品名称行数", value = "2")]
        goods_zone_nameline, // 商品区的商品名称行数
        [Actions.ConfigCenter(name = "商品区时价商品是否展示价格", value = "0")]
        goods_zone_currentprice, // 商品区时价商品是否展示价格

        /// <summary>
        /// The default "0,2" holds two comma-separated entries in one string, so reading it needs a
        /// split rather than a single number parse.
        /// </summary>
        [Actions.ConfigCenter(name = "购物车的小计展示内容", value = "0,2")]
        theme_shopcart_orderpayment, // 购物车的小计展示内容
        [Actions.ConfigCenter(name = "商品卡是否展示商品的规格说明", value = "0")]
        goods_zone_spec, // 商品卡是否展示商品的规格说明
        [Actions.ConfigCenter(name = "商品备注", value = "1")]
        shopcart_spu_remark, // 商品备注
        [Actions.ConfigCenter(name = "单品备注", value = "1")]
        shopcart_sku_remark, // 单品备注
        [Actions.ConfigCenter(name = "商品库存数量是否展示在商品卡中", value = "0")]
        goods_zone_storage, // 商品库存数量是否展示在商品卡中
    
        [Actions.ConfigCenter(name = "捆绑商品-子商品明细", value = "0")]
        theme_shopcart_bundlesales_subdetails,  // 捆绑商品-子商品明细
    
        /// <summary>
        /// This is the last member and has no trailing comma, so a member appended after it needs a
        /// comma added here. Appending keeps every earlier ordinal.
        /// </summary>
        [Actions.ConfigCenter(name = "固定键盘样式", value= "0")]
        theme_keyborad_layout// 固定键盘样式

    }
}
