using System.Collections.Generic;
using System.Threading.Tasks;
using FendaTec.Device.Controller;
using FendaTec.Models;
using FendaTec.Services.Common;

namespace FendaTec.Core.InterFaces
{
    /// <summary>
    /// 终端配置缓存:设备、条码格式、备注、设置(登录后注册)
    /// </summary>
    public interface ILinkMaps
    {
        void Init(UserEntity entity);

        #region 条码格式
        void AddBarcodestyle(BarcodeStyleEntity b);

        BarcodeStyleEntity GetBarcodeStyle(string barcode);

        void DeleteBarStyle(string barcode);

        List<BarcodeStyleEntity> GetBarcodeStyles();

        void EditBarcodestyle(BarcodeStyleEntity b, string oldstyle);

        bool HasBarcodeStyle(string barcode);

        bool HasSimilarStyle(string length, string depnum);
        #endregion

        #region 设备
        void AddOrUpdate(string guid, IDeviceProperty device);

        void AddOrUpdateInstance(DeviceInstance device);

        void DeleteByGuid(string guid);

        void DeleteInstance(string guid);

        DeviceInstance GetDeviceInfoByGuid(string guid);

        List<DeviceInstance> GetDeviceList();

        IDeviceProperty SearchByGuid(string guid);

        Task<bool> InitPhyicsServices();

        List<DeviceConfigEntity> GetDeviceConfig();

        void SaveDeviceConfig(List<DeviceConfigEntity> lst);
        #endregion

        #region 备注
        void DeleteRemark(string guid);

        List<BillRemarkEntity> GetBillRemarks();

        string SaveBillRemark(BillRemarkEntity remark);
        #endregion

        #region 设置
        List<ConfigCenterEntity> GetSettings();

        void ResetSetting(string type);

        void ResetShortcutKeyPart(List<string> edits);

        bool UpdateSettings(string code, string value);

        string GetCommonCodeEnumsValue(string code);

        string GetPaymentCodeEnumsValue(string code);
        #endregion

        void GetApiInfo();

        void MainPosConfig();

        void SaveMainPosConfig(List<ConfigDataItem> list);
    }
}
