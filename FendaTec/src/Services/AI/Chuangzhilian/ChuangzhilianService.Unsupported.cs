using FendaTec.Entity;

namespace FendaTec.Services.AI.Chuangzhilian
{
    /// <summary>
    /// 创智链服务没有导入和学习数据接口(导出见AiExport)
    /// </summary>
    public partial class ChuangzhilianService
    {
        private const string NotSupport = "创智链AI不支持该操作";

        public ServiceResult AiImport(string resourcePath)
        {
            return new ServiceResult { IsSuccess = false, ErrorMessge = NotSupport };
        }

        public ServiceResult GetStudyData(int mode, string lastTimestamp)
        {
            return new ServiceResult { IsSuccess = false, ErrorMessge = NotSupport };
        }

        public ServiceResult SetStudyData(int mode, string studyData, string studyDataMd5)
        {
            return new ServiceResult { IsSuccess = false, ErrorMessge = NotSupport };
        }
    }
}
