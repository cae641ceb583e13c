/*
 * Defines configuration data in two forms. ConfigurationEntity is a SqlSugar row holding a
 * configuration string per type, range code, shop and branch, with version and upload-state
 * fields. DeviceConfigEntity, together with DeviceConfigInfoEntity, describes options per device
 * type as text and value nodes. DeviceConfigInfoEntity nests lists of itself for weight modes,
 * brands, barcode styles and brand models, so options can branch to any depth.
 */
using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and usable only inside its own
    /// assembly.
    /// </summary>
    class ConfigurationEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        [SugarColumn(IsNullable = true)]
        public string type { get; set; }
        [SugarColumn(IsNullable = true)]
        public string rangecode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string configuration { get; set; }
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// version starts as an empty string and uploadstate as "0" on every new instance, so
        /// neither is null when an instance is first created.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string version { get; set; } = "";
        [SugarColumn(IsNullable = true)]
        public string uploadstate { get; set; } = "0";
    }

    public class DeviceConfigEntity
    {

        public string devicetype { get; set; }

        public string configcode { get; set; }

        public string configname { get; set; }

        /// <summary>
        /// configvalue is a list here, unlike the string configvalue of ConfigCenterEntity, and it
        /// is null until assigned.
        /// </summary>
        public List<DeviceConfigInfoEntity> configvalue { get; set; }

        public string iswindows { get; set; }
    }

    public class DeviceConfigInfoEntity
    {
        public string text { get; set; }

        public string value { get; set; }
        /// <summary>
        /// iswindows and isandroid are strings, so the platform flags are compared as text.
        /// </summary>
        public string iswindows { get; set; }
        public string requiredstyle { get; set; }

        public string requireddpmnum { get; set; }
        /// <summary>
        /// The four child lists refer back to this same type and each is null until assigned, so
        /// code walking the tree must check before descending.
        /// </summary>
        public List<DeviceConfigInfoEntity> weightmode { get; set; }

        public List<DeviceConfigInfoEntity> brand { get; set; }

        public List<DeviceConfigInfoEntity> barcodestyle { get; set; }
        public List<DeviceConfigInfoEntity> brandmodel { get; set; }



        public string isandroid { get; set; }
    }
}
