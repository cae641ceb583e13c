using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao.DbManagers;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json.Linq;

namespace FendaTec.Services
{
    /// <summary>
    /// 向条码秤下发商品
    /// </summary>
    public class SyncCommodityUtils
    {
        /// <summary>
        /// 返回重复 PLU 的提示,没有重复时返回空串(没有 PLU 的商品不算重复)
        /// </summary>
        public string CheckRepeat(List<PluMessageEntity> plus)
        {
            var repeat = plus.Where(i => !string.IsNullOrEmpty(i.plu)).GroupBy(i => i.plu).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            if (repeat.Count == 0)
            {
                return "";
            }
            return "PLU重复:" + string.Join(",", repeat);
        }

        /// <summary>
        /// 取出所选的已连接条码秤,有一台未连接即失败。Data 为两组:[0] 要求商品按 PLU 顺序下发的秤
        /// (IsSortSync),[1] 其它秤
        /// </summary>
        public ServiceResult CheckDevice(List<SyncToScaleDeviceRequest> list)
        {
            var linkMaps = RootFac.Root.GetService<ILinkMaps>();
            var groups = new List<List<BarcodeScaleController>> { new List<BarcodeScaleController>(), new List<BarcodeScaleController>() };
            foreach (var item in list)
            {
                var scale = linkMaps.SearchByGuid(item.guid) as BarcodeScaleController;
                if (scale == null)
                {
                    var name = linkMaps.GetDeviceInfoByGuid(item.guid)?.name ?? item.guid;
                    return new ServiceResult { IsSuccess = false, ErrorMessge = $"条码秤[{name}]未连接" };
                }
                groups[scale.IsSortSync() ? 0 : 1].Add(scale);
            }
            return new ServiceResult { Data = groups };
        }

        /// <summary>
        /// 逐台下发商品(plus 为商品 JSON 数组),第 0 组的秤收到按 PLU 排序的商品;clean 为 1 时先清空秤内商品。
        /// 进度和每台的结果经 callback 报告。record 为 true 时,下发成功的商品(uid)记为该秤已同步,商品更新时
        /// 据此自动再下发。全部成功时 ErrorMessge 为空,否则为各台的失败信息
        /// </summary>
        public ServiceResult SyncCommoditySort(dynamic plus, List<List<BarcodeScaleController>> lists, int clean, Action<SyncToScaleResponse> callback, CancellationToken token, bool record = false)
        {
            JArray goods = plus;
            var sorted = new JArray(goods.OrderBy(i => int.TryParse((string)i["plu"], out int plu) ? plu : int.MaxValue));
            var errors = new StringBuilder();
            for (int g = 0; g < lists.Count; g++)
            {
                foreach (var scale in lists[g])
                {
                    var items = g == 0 ? sorted : goods;
                    var info = scale.DeviceInfo;
                    try
                    {
                        Report(callback, info, 0, items.Count, "0", "");
                        bool ok = scale.SyncCommodity(items, token, clean, i => Report(callback, info, i, items.Count, "0", ""));
                        if (ok)
                        {
                            if (record)
                            {
                                Record(info.guid, items, clean);
                            }
                            Report(callback, info, items.Count, items.Count, "1", "下发成功");
                        }
                        else
                        {
                            errors.Append($"条码秤[{info.name}]下发失败;");
                            Report(callback, info, 0, items.Count, "2", "下发失败");
                        }
                    }
                    catch (Exception ex)
                    {
                        // 经反射调用的驱动异常包在 TargetInvocationException 中
                        LogHelper.Error("SyncCommoditySort err", ex);
                        string msg = token.IsCancellationRequested ? "已取消" : (ex.InnerException ?? ex).Message;
                        errors.Append($"条码秤[{info.name}]{msg};");
                        Report(callback, info, 0, items.Count, "2", msg);
                    }
                }
            }
            return new ServiceResult { IsSuccess = errors.Length == 0, ErrorMessge = errors.ToString() };
        }

        private void Report(Action<SyncToScaleResponse> callback, DeviceInstance info, int index, int total, string status, string msg)
        {
            callback?.Invoke(new SyncToScaleResponse { guid = info.guid, name = info.name, index = index, total = total, status = status, msg = msg });
        }

        /// <summary>
        /// 记下该秤已同步的商品 uid;清空过的秤先删去原有记录
        /// </summary>
        private void Record(string guid, JArray items, int clean)
        {
            var user = LoginUserManager.Instance.UserEntity;
            var manager = new SyncBarcodeScaleManger(user);
            if (clean == 1)
            {
                manager.Delete(guid);
            }
            var uids = items.Select(i => (string)i["uid"]).Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList();
            var recorded = manager.GetListByDeviceCode(guid, uids).Select(i => i.uid).ToList();
            var rows = uids.Except(recorded)
                .Select(u => new SyncBarcodeScaleEntity { shopCode = user.shopcode, branchCode = user.branchcode, deviceCode = guid, uid = u })
                .ToList();
            if (rows.Count > 0)
            {
                manager.BulkAdd(rows);
            }
        }
    }
}
