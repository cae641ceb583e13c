namespace FendaTec.Utils
{
    /// <summary>
    /// Process-wide upload progress and cancel flag. Every member is static and unsynchronized, so
    /// all readers and writers share one set of values.
    /// </summary>
    public class UploadCachedSaleBillConfig
    {
        public static bool IsUpdating { get; set; }
        /// <summary>
        /// 总要上传的数量
        /// </summary>
        public static int TotalCount { get; set; }
        /// <summary>
        /// 成功的数量
        /// </summary>
        public static int SuccessCount { get; set; }
        /// <summary>
        /// 失败的数量
        /// </summary>
        public static int FailedCount { get; set; }
        /// <summary>
        /// 当前的数量
        /// </summary>
        public static int CurrentNum { get; set; }
        /// <summary>
        /// 取消
        /// </summary>
        public static bool IsCancel { get; set; }
    }
}
