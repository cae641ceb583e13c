namespace FendaTec.Enums
{
    /// <summary>
    /// Values are explicit from LightMeal on, and 5 and 9 to 12 have no member. Inserting before
    /// LightMeal renumbers only Normal through Fresh.
    /// </summary>
    public enum IndustryEnums
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,
        /// <summary>
        /// 农贸
        /// </summary>
        Farmers,
        /// <summary>
        /// 岗亭
        /// </summary>
        SentryBox,
        /// <summary>
        /// 集中收银
        /// </summary>
        ConcentrateCashier,
        /// <summary>
        /// 生鲜
        /// </summary>
        Fresh,
        /// <summary>
        /// 简餐
        /// </summary>
        LightMeal = 6,
        /// <summary>
        /// 茶楼
        /// </summary>
        TeaHouse,
        /// <summary>
        /// 正餐
        /// </summary>
        Meal,
        /// <summary>
        /// 商业银行
        /// </summary>
        ATM = 13
    }
}
