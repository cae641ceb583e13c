/*
 * Holds one configuration entry as a code, a name and a value, all strings.
 */
namespace FendaTec.Models
{
    public class ConfigCenterEntity
    {
        public string configcode { get; set; }

         public string configname { get; set; }

         public string configvalue { get; set; } 
    }
}
