/*
 * Enumerates the cashier's shortcut-key actions. Each member has a ConfigCenter attribute carrying
 * a Chinese display name and a default key string, such as "F4", "Del", "Ctrl+W", "+" or an empty
 * string. No member sets an explicit value, so each one's integer is its position, counting from
 * sckey_editrefund as 0. Inserting a member anywhere but the end therefore shifts every later
 * value. Default keys and some display names repeat between members, so only the member name is
 * unique.
 */
namespace FendaTec.Enums
{
    /// <summary>
    ///       Shortkey
    /// </summary>
    public enum ShortcutKeyCodeEnums
    {
        /// <summary>
        /// F4 is also the default of sckey_modifymoney, sckey_changeprice and sckey_wholediscount,
        /// so one key text sits on several members here.
        /// </summary>
        [Actions.ConfigCenter(name = "改应退", value = "F4")]
        sckey_editrefund, // 改应退

        /// <summary>
        /// This member and the next two, through sckey_member_editpassword, carry an empty string
        /// instead of a key name.
        /// </summary>
        [Actions.ConfigCenter(name = "更换手机", value = "")]
        sckey_member_editmobile, // 更换手机

        [Actions.ConfigCenter(name = "储值红冲", value = "")]
        sckey_member_rechargenegative, // 储值红冲

        [Actions.ConfigCenter(name = "修改密码", value = "")]
        sckey_member_editpassword, // 修改密码

        [Actions.ConfigCenter(name = "修改金额", value = "F4")]
        sckey_modifymoney, // 修改金额

        /// <summary>
        /// F5 is shared with sckey_assistant and sckey_batch_guiders.
        /// </summary>
        [Actions.ConfigCenter(name = "订单查询", value = "F5")]
        sckey_order_qury, // 订单查询

        /// <summary>
        /// F11 is also the default of sckey_goods_guider.
        /// </summary>
        [Actions.ConfigCenter(name = "退货退款", value = "F11")]
        sckey_order_refund, // 退货退款

        /// <summary>
        /// F6 is also the default of sckey_member.
        /// </summary>
        [Actions.ConfigCenter(name = "整单全退", value = "F6")]
        sckey_whole_refund, // 整单全退

        /// <summary>
        /// F1 is shared by four members: this one, sckey_cancelreturn, sckey_wholeinvalid and
        /// sckey_wholecancel.
        /// </summary>
        [Actions.ConfigCenter(name = "放弃退货", value = "F1")]
        sckey_waiverreturn, // 放弃退货

        /// <summary>
        /// The "+" default repeats on sckey_receipt and sckey_fastpayment. It is a single
        /// character, not a key name like "Enter".
        /// </summary>
        [Actions.ConfigCenter(name = "去退款", value = "+")]
        sckey_refund, // 去退款

        /// <summary>
        /// The display name differs from sckey_refund only by the (新) suffix. "Enter" is also the
        /// default of sckey_changeduty_and_turnout and sckey_dashboard_pay.
        /// </summary>
        [Actions.ConfigCenter(name = "去退款(新)", value = "Enter")]
        sckey_confirm_refund, // 去退款(新)

        [Actions.ConfigCenter(name = "取消退货", value = "F1")]
        sckey_cancelreturn, // 取消退货

        /// <summary>
        /// F8 is also the default of sckey_itemdiscount and sckey_coupon.
        /// </summary>
        [Actions.ConfigCenter(name = "全退现金 ", value ="F8")]
        sckey_refund_cash, // 全退现金
        /// <summary>
        /// F12 repeats on sckey_registorder and sckey_openorder.
        /// </summary>
        [Actions.ConfigCenter(name = "重打订单", value ="F12")]
        sckey_reprint_order, // 重打订单

        [Actions.ConfigCenter(name = "会员", value = "F6")]
        sckey_member, // 会员

        [Actions.ConfigCenter(name = "导购员", value = "F5")]
        sckey_assistant, // 导购员

        /// <summary>
        /// The "*" default is shared with sckey_goods_process.
        /// </summary>
        [Actions.ConfigCenter(name = "数量", value ="*")]
        sckey_num, // 数量

        [Actions.ConfigCenter(name = "改价", value = "F4")]
        sckey_changeprice, // 改价
        [Actions.ConfigCenter(name = "单品优惠", value = "F8")]
        sckey_itemdiscount, // 单品优惠
        /// <summary>
        /// "Del" is written as a key name, while letter defaults further down, such as "C" or "G",
        /// are single characters.
        /// </summary>
        [Actions.ConfigCenter(name = "删行", value = "Del")]
        sckey_deleteline, // 删行
        /// <summary>
        /// 整单作废 is the display name of both this member and sckey_wholecancel, and both default to
        /// F1. The attribute data alone therefore cannot tell them apart.
        /// </summary>
        [Actions.ConfigCenter(name = "整单作废", value = "F1")]
        sckey_wholeinvalid, // 整单作废

        [Actions.ConfigCenter(name = "挂单/取单", value = "F12")]
        sckey_registorder, // 挂单/取单
        [Actions.ConfigCenter(name = "开单", value = "F12")]
        sckey_openorder, // 开单

        /// <summary>
        /// F7 appears on no other member.
        /// </summary>
        [Actions.ConfigCenter(name = "钱箱", value = "F7")]
        sckey_cashbox, // 钱箱

        /// <summary>
        /// F10 is also the default of sckey_moling.
        /// </summary>
        [Actions.ConfigCenter(name = "重打上单", value = "F10")]
        sckey_reprint_lastorder, // 重打上单

        /// <summary>
        /// The default "C" repeats on sckey_membercard_pay. Letter defaults overlap the same way
        /// for G, Q, J, Y, I, O, P, D, H and Z, each shared by two or three members.
        /// </summary>
        [Actions.ConfigCenter(name = "储值充值", value = "C")]
        sckey_member_recharge,//储值充值

        /// <summary>
        /// F2 is also the default of sckey_returngoods.
        /// </summary>
        [Actions.ConfigCenter(name = "ic读卡", value = "F2")]
        sckey_ic_card, // ic读卡
        [Actions.ConfigCenter(name = "收款", value = "+")]
        sckey_receipt, // 收款
        [Actions.ConfigCenter(name = "退货", value = "F2")]
        sckey_returngoods,//退货

        [Actions.ConfigCenter(name = "现金闪付", value = "space")]
        sckey_fastcashpay, // 现金闪付

        [Actions.ConfigCenter(name = "快速收款", value = "+")]
        sckey_fastpayment, // 快速收款

        [Actions.ConfigCenter(name = "更换会员", value = "G")]
        sckey_replacemember, // 更换会员

        [Actions.ConfigCenter(name = "取消会员", value = "Q")]
        sckey_cancelmember,//取消会员

        [Actions.ConfigCenter(name = "整单作废", value = "F1")]
        sckey_wholecancel, // 整单作废

        [Actions.ConfigCenter(name = "整单备注", value = "B")]
        sckey_wholeremark, // 整单备注

        [Actions.ConfigCenter(name = "优惠券", value = "F8")]
        sckey_coupon, // 快捷优惠券
        [Actions.ConfigCenter(name = "整单折扣", value = "F4")]
        sckey_wholediscount, // 整单折扣
        [Actions.ConfigCenter(name = "抹零", value = "F10")]
        sckey_moling, // 抹零

        [Actions.ConfigCenter(name = "储值卡", value = "C")]
        sckey_membercard_pay, // 储值卡

        /// <summary>
        /// This "F" is the bare letter, distinct from the function keys written "F1" to "F12".
        /// sckey_downloader has the same default.
        /// </summary>
        [Actions.ConfigCenter(name = "预付卡", value = "F")]
        sckey_prepaycard_pay, // 预付卡

        [Actions.ConfigCenter(name = "积分支付", value = "J")]
        sckey_credit_pay, // 积分支付

        /// <summary>
        /// Both this member and sckey_wechat_pay have an empty default key.
        /// </summary>
        [Actions.ConfigCenter(name = "支付宝", value = "")]
        sckey_ali_pay, // 支付宝
        [Actions.ConfigCenter(name = "微信支付", value = "")]
        sckey_wechat_pay, // 微信
        [Actions.ConfigCenter(name = "银享付", value = "Y")]
        sckey_scan_pay, // 银享付

        [Actions.ConfigCenter(name = "银行卡", value = "I")]
        sckey_bankcard_pay, // 银行卡

        [Actions.ConfigCenter(name = "支付宝转账", value = "O")]
        sckey_alipay_transfer, // 支付宝转账

        [Actions.ConfigCenter(name = "微信转账", value = "P")]
        sckey_wechatpay_transfer, // 微信转账

        [Actions.ConfigCenter(name = "交接班并登出", value = "Enter")]
        sckey_changeduty_and_turnout, // 交接班并登出

        [Actions.ConfigCenter(name = "打印结算单", value = "D")]
        sckey_printstatement, // 打印结算单

        [Actions.ConfigCenter(name = "打印明细单", value = "P")]
        sckey_printdetails, // 打印明细单

        /// <summary>
        /// Esc is the default of this member only.
        /// </summary>
        [Actions.ConfigCenter(name = "返回", value = "Esc")]
        sckey_return, // 返回

        [Actions.ConfigCenter(name = "商品销售报表", value = "H")]
        sckey_commodity_salesreport, // 商品销售报表

        [Actions.ConfigCenter(name = "商品销售报表-打印小票", value = "D")]
        sckey_commodity_salesreport_print, // 商品销售报表-打印小票
        /// <summary>
        /// F9 here and F3 at sckey_order are each the default of a single member.
        /// </summary>
        [Actions.ConfigCenter(name = "收银", value = "F9")]
        sckey_cash, // 收银 
        [Actions.ConfigCenter(name = "订单", value = "F3")]
        sckey_order, // 订单
        [Actions.ConfigCenter(name = "快捷支付收款", value = "Space")]
        sckey_quick_pay, // 快捷支付收款 
        [Actions.ConfigCenter(name = "付款结算", value = "Enter")]
        sckey_dashboard_pay, // 付款结算 
        [Actions.ConfigCenter(name = "单品备注", value = "D")]
        sckey_goods_remark, // 单品备注 
        /// <summary>
        /// Modifier combinations are one string joined by "+", as in "Ctrl+W" here and "Ctrl+G" at
        /// sckey_more. So "+" appears both as a whole default key and as a joiner inside others.
        /// </summary>
        [Actions.ConfigCenter(name = "无码商品", value = "Ctrl+W")]
        sckey_goodsuncode, // 无码商品 
        [Actions.ConfigCenter(name = "赠送", value = "Z")]
        sckey_goods_free, // 赠送 
        [Actions.ConfigCenter(name = "新增商品", value = "X")]
        sckey_add_goods, // 新增商品 
        [Actions.ConfigCenter(name = "商品调价", value = "T")]
        sckey_adjustpriced, // 商品调价 
        [Actions.ConfigCenter(name = "商品出库", value = "K")]
        sckey_storage_out, // 商品出库
        [Actions.ConfigCenter(name = "商品入库", value = "R")]
        sckey_storage_in,
        [Actions.ConfigCenter(name = "购买预付卡", value = "Y")]
        sckey_prepaycard, // 购买预付卡 
        [Actions.ConfigCenter(name = "打印", value = "Q")]
        sckey_print, // 打印 
        [Actions.ConfigCenter(name = "同步条码秤", value = "M")]
        sckey_sync_weighter, // 同步条码秤 
        [Actions.ConfigCenter(name = "交接班", value = "J")]
        sckey_handover, // 交接班
        [Actions.ConfigCenter(name = "数据修复", value = "S")]
        sckey_repair_database, // 数据修复 
        [Actions.ConfigCenter(name = "上传日志", value = "E")]
        sckey_upload_log, // 上传日志 
        [Actions.ConfigCenter(name = "下载器", value = "F")]
        sckey_downloader, // 下载器
        [Actions.ConfigCenter(name = "清理缓存", value = "H")]
        sckey_cache_clear, // 清理缓存 
        [Actions.ConfigCenter(name = "更多", value = "Ctrl+G")]
        sckey_more, // 更多 
        [Actions.ConfigCenter(name = "第三方支付", value = "")]
        sckey_tppayment, // 第三方支付 
        [Actions.ConfigCenter(name = "规格", value = "G")]
        sckey_cashier_attrs, // 规格 
        /// <summary>
        /// 整单折扣 is also the display name of sckey_wholediscount, which defaults to F4 rather than
        /// L.
        /// </summary>
        [Actions.ConfigCenter(name = "整单折扣", value = "L")]
        sckey_orderdiscount, // 整单折扣 
        /// <summary>
        /// 优惠券 is shared with sckey_coupon, which defaults to F8 rather than N.
        /// </summary>
        [Actions.ConfigCenter(name = "优惠券", value = "N")]
        sckey_ordercoupon, // 快捷优惠券 
        [Actions.ConfigCenter(name = "批量导购员", value = "F5")]
        sckey_batch_guiders, // 批量导购员 
        [Actions.ConfigCenter(name = "单品导购员", value = "F11")]
        sckey_goods_guider, // 单品导购员
        /// <summary>
        /// This member has no sckey_ prefix. Its display name 日结对账 is repeated on sckey_daily_bill,
        /// which defaults to "I" instead of an empty string.
        /// </summary>
        [Actions.ConfigCenter(name ="日结对账",value="")]
        cashier_daily_bill,
        [Actions.ConfigCenter(name = "商品加工", value = "*")]
        sckey_goods_process, // 商品加工

        [Actions.ConfigCenter(name = "改打包费", value = "A")]
        sckey_dinnerpack_bill, // 改打包费
        /// <summary>
        /// This member and the three after it, through member_pickup, also lack the sckey_ prefix,
        /// so any match on that prefix would miss them.
        /// </summary>
        [Actions.ConfigCenter(name = "积分兑换", value = "O")]
        member_exchange,// 积分兑换
        [Actions.ConfigCenter(name = "沽清", value = "P")]
        salenums_limit,// 沽清
        [Actions.ConfigCenter(name = "寄件", value = "U")]
        member_deposit,// 寄存包裹
        [Actions.ConfigCenter(name = "取件", value = "V")]
        member_pickup,// 取件
        [Actions.ConfigCenter(name = "自提码", value = "W")]
        sckey_goods_takeoff,// 自提码
        [Actions.ConfigCenter(name = "日结对账", value = "I")]
        sckey_daily_bill, //日结对账daiy-bill

        [Actions.ConfigCenter(name = "挂账支付", value = "Z")]
        sckey_on_account, // 挂账支付account-pay

        /// <summary>
        /// Every member from here through sckey_exchange_actgoods has an empty default key. The
        /// next non-empty one is "ctrl+S" at sckey_lock_fullscreen.
        /// </summary>
        [Actions.ConfigCenter(name = "美团团购", value = "")]
        sckey_meituan_groupcoupon, // 美团团购
        [Actions.ConfigCenter(name = "营销活动", value = "")]
        sckey_marketing_modfiy, // 营销活动
        [Actions.ConfigCenter(name = "预付卡查询", value = "")]
        sckey_prepaycard_account, // 预付卡查询
        [Actions.ConfigCenter(name = "称重", value = "")]
        sckey_sync_weight, // 称重
        [Actions.ConfigCenter(name = "去皮", value = "")]
        sckey_weighter_tare, // 去皮 
        [Actions.ConfigCenter(name = "置零", value = "")]
        sckey_weigher_zero, // 置零
        [Actions.ConfigCenter(name = "注册会员", value = "")]
        sckey_member_register, // 注册会员

        [Actions.ConfigCenter(name = "积分", value = "")]
        sckey_member_credits, // 积分
        [Actions.ConfigCenter(name = "变更积分", value = "")]
        sckey_member_changecredits, // 变更积分
        [Actions.ConfigCenter(name = "购买次卡", value = "")]
        sckey_member_buytimescard, // 购买次卡
        [Actions.ConfigCenter(name = "次卡消费", value = "")]
        sckey_member_usetimescard, // 次卡消费
        [Actions.ConfigCenter(name = "次卡延期", value = "")]
        sckey_member_renewtimescard, // 次卡延期
        [Actions.ConfigCenter(name = "切换权益", value = "")]
        sckey_member_rights, // 切换权益
        [Actions.ConfigCenter(name = "查看特权", value = "")]
        sckey_member_rightdetail, // 查看特权
        [Actions.ConfigCenter(name = "办付费会员", value = "")]
        sckey_member_paymember, // 办付费会员
        [Actions.ConfigCenter(name = "购买权益卡", value = "")]
        sckey_member_rightscard, // 购买权益卡
        [Actions.ConfigCenter(name = "核销权益卡", value = "")]
        sckey_member_userightscard, // 核销权益卡

        [Actions.ConfigCenter(name = "副屏", value = "")]
        sckey_device_subscreen, // 副屏
        [Actions.ConfigCenter(name = "客显", value = "")]
        sckey_device_customerscreen, // 客显
        [Actions.ConfigCenter(name = "AI识别", value = "")]
        sckey_device_ai, // AI
        [Actions.ConfigCenter(name = "小票打印机", value = "")]
        sckey_device_reciept, // 小票打印机
        [Actions.ConfigCenter(name = "标签打印机", value = "")]
        sckey_device_label, // 标签打印机
        [Actions.ConfigCenter(name = "标价签打印机", value = "")]
        sckey_device_price, // 标价签打印机
        [Actions.ConfigCenter(name = "电子秤", value = "")]
        sckey_device_scale, // 电子秤
        [Actions.ConfigCenter(name = "条码秤", value = "")]
        sckey_device_barcode, // 条码秤
        [Actions.ConfigCenter(name = "三联单打印机", value = "")]
        sckey_device_triplicate, // 三联单打印机

        [Actions.ConfigCenter(name = "操作设置", value = "")]
        sckey_sys_setups, // 操作设置
        [Actions.ConfigCenter(name = "小票模板", value = "")]
        sckey_tpl_reciept, // 小票模板
        [Actions.ConfigCenter(name = "标签模板", value = "")]
        sckey_sys_label, // 标签设置
        [Actions.ConfigCenter(name = "三联单模板", value = "")]
        sckey_sys_triplicate,  // 三联单设置
        [Actions.ConfigCenter(name = "打印价签", value = "")]
        sckey_print_price,//打印价签 
        [Actions.ConfigCenter(name = "打印预包装", value = "")]
        sckey_print_pregoods,//打印预包装 
        [Actions.ConfigCenter(name = "库存查询", value = "")]
        sckey_storage_check,//库存查询 
        [Actions.ConfigCenter(name = "库存盘点", value = "")]
        sckey_storage_update,//库存盘点
        [Actions.ConfigCenter(name = "抖音团购", value = "")]
        sckey_douyin_groupcoupon,//抖音团购
        [Actions.ConfigCenter(name = "兑换硬币", value = "")]
        sckey_exchange_coin,//兑换硬币
        [Actions.ConfigCenter(name = "兑换换购", value = "")]
        sckey_exchange_actgoods,//兑换换购
        [Actions.ConfigCenter(name = "锁屏按钮", value = "ctrl+S")]
        sckey_lock_fullscreen,//锁屏
        [Actions.ConfigCenter(name = "单品补打后厨",value ="")]
        sckey_print_backup_kitchengoods,//打印后厨小票图
        [Actions.ConfigCenter(name = "打印客单",value="")]
        sckey_print_current_order,//打印当前单小票
        [Actions.ConfigCenter(name = "整单补打后厨",value ="")]
        sckey_print_backup_kitchenorder,//打印后厨小票图
        [Actions.ConfigCenter(name = "整单退菜",value ="")]
        sckey_refund_dishes,//退菜
        /// <summary>
        /// This is another member without the sckey_ prefix. The slash in its display name is just
        /// part of the text.
        /// </summary>
        [Actions.ConfigCenter(name = "暂停/恢复计时",value ="")]
        modify_calc_roomfee,//暂停恢复计时

        [Actions.ConfigCenter(name ="预结账",value ="")]
        sckey_order_endime,//预结账
        [Actions.ConfigCenter(name ="预付",value ="")]
        sckey_partpayment,//预付
        [Actions.ConfigCenter(name ="转菜",value ="")]
        sckey_transform_dish,//转菜
        [Actions.ConfigCenter(name ="整单全免",value ="")]
        sckey_wholeorder_free,//整单全免
    }
}
