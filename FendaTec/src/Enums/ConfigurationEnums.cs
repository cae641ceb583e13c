namespace FendaTec.Enums
{
    /// <summary>
    /// Kind of a configuration row, stored as the number's text in ConfigurationEntity.type; the
    /// numbers are those of ConfigTypeEnums (device configuration, "2", is saved as a literal).
    /// </summary>
    public enum ConfigurationEnums
    {
        Device = 0,
        Remarks = 1,
        Settings = 3,
        Theme = 4
    }
}
