namespace FendaTec.Dao.ConfigDbManagers
{
    /// <summary>
    /// Kind of a configuration row as the upload to the cloud names it, stored as the number's text
    /// in ConfigurationEntity.type: SERVER is the settings, SERVER_THEME the theme, REMARK the
    /// bill remarks. The numbers are those of ConfigTypeEnums.
    /// </summary>
    public enum CONFIGURATION_TYPES
    {
        DEVICE = 0,
        REMARK = 1,
        SERVER = 3,
        SERVER_THEME = 4
    }
}
