/*
 * Groups the initialization data into one object: combos and promotions, payment types, specs,
 * suppliers, units, the category tree, member levels, user, branch and shop records, several
 * config sections, menus, cashier grants, templates, groups and device rules. Every property is
 * typed object, so it accepts any value, whether an entity, a list or a prebuilt string, without
 * conversion or checks.
 */
using FendaTec.Entity;
using FendaTec.Config;

namespace FendaTec.Services.BasicCommodityData
{
    public class InitConfig
    {
        public object comboActivity { get; set; }
        public object promotion { get; set; }
        public object payTypePos { get; set; }
        public object links { get; set; }
        public object specList { get; set; }
        public object supplierList { get; set; }
        public object units { get; set; }
        public object categoryTree { get; set; }
        public object memberLevelList { get; set; }
        public object memberPayList { get; set; }
        public object user { get; set; }
        public object branch { get; set; }
        public object shop { get; set; }
        public object branchPayWay { get; set; }
        public object branchConfig { get; set; }
        public object branchTemplate { get; set; }
        public object mbmsConfig { get; set; }
        public object shopConfig { get; set; }
        public object posConfig { get; set; }
        public object deviceConfig { get; set; }
        public object cashierGrantStr { get; set; }
        public object menuListStr { get; set; }
        public object ssoInfo { get; set; }
        public object menuList { get; set; }
        public object cashiergrantlist { get; set; }
        public object expirestime { get; set; }
        public object changedutycode { get; set; }
        public object publicmember { get; set; }
        public object printTemplate { get; set; }
        public object groups { get; set; }
        public object branchtemplatemodelmap { get; set; }
        public object pos_device_act_rule { get; set; }
    }
}
