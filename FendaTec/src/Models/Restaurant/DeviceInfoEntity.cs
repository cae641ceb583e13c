/*
 * Registers a device used for scan-to-order for a shop and branch, with its IP, name, unique code,
 * permission level, status, source and last heartbeat time. The device code appears twice:
 * uniquecode is the stored column, while devicecode is excluded from mapping. Any devicecode value
 * therefore exists only in memory, filled by whichever code returns the device.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 扫码点餐的设备表
    /// 
    /// 备注：设备的编码devicecode统一用uniquecode这个字段返回
    /// 
    /// </summary>
    public class DeviceInfoEntity
    {
        /// <summary>
        /// The database generates this identity key on insert.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string clientip { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string devicename { get; set; }

        /// <summary>
        /// 扫码点餐的设备唯一编码 其实就是devicecode
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string uniquecode { get; set; }

        /// <summary>
        /// 管理权限：0-没有 1-安全管理权限
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string cashierrole { get; set; }

        /// <summary>
        /// 设备状态：0-正常；1-异常 2-决定升级 3-升级中
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }

        /// <summary>
        /// 数据来源：0-全部（非POS设备都用这个） 1-自助点餐机 2-手持APP
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string source { get; set; } = "1";

        /// <summary>
        /// The creation and update times are text, like beattime, so checks on heartbeat age need
        /// to parse them.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string updatetime { get; set; }

        /// <summary>
        /// 设备最后心跳时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string beattime { get; set; }


        /// <summary>
        /// IsIgnore keeps this property out of inserts, updates and queries, so a device loaded
        /// from the table has a null devicecode until code copies uniquecode into it.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string devicecode { get; set; }
       
    }
}
