/*
 * Lowercase identifiers for five configuration kinds, with implicit ordinals zero through four.
 */
namespace FendaTec.Enums
{
    public enum ConfigurationTypeEnums
    {
        device,
        billramarksmg,
        device_configinfomg,
        setconfigmg,
        theme_setconfigmg,
    }
}
