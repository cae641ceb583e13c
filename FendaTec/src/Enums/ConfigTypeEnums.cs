namespace FendaTec.Enums
{
    /// <summary>
    /// Kind of a configuration row, stored as the number's text in ConfigurationEntity.type. The
    /// numbers follow the legacy keys of ConfigurationTypeEnums (device, billramarksmg,
    /// device_configinfomg, setconfigmg, theme_setconfigmg) and must stay equal to those of
    /// ConfigurationEnums and CONFIGURATION_TYPES, which are written to the same column.
    /// </summary>
    public enum ConfigTypeEnums
    {
        Device = 0,
        BillRemarks = 1,
        DeviceConfig = 2,
        Settings = 3,
        Theme = 4
    }
}
