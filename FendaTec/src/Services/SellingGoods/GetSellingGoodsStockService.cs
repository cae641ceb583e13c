/*
 * Returns the stock detail rows for one shop and branch. GetSellingGoodsStockList reads shopcode
 * and branchcode from the request JSON and passes them to StockDetailManager.GetStockListEntity.
 * The rows go into ServiceResult.Data, with missing codes sent as empty strings; any exception
 * returns IsSuccess false with errorCode "1".
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.SellingGoods
{
    /// <summary>
    /// 获取沽清商品集合
    /// </summary>
    [ServiceMapper(Mapper = "GetSellingGoodsStockList")]
    public class GetSellingGoodsStockService 
    {
        [ServiceMethodExecuter]
        public ServiceResult GetSellingGoodsStockList(dynamic  dyc)
        {
            ServiceResult result = new ServiceResult();//返回结果给中台

            try
            {
                string  jsonstr= dyc.ToString();
                GetSellingGoodsStockListReqest listReqest  = JsonConvert.DeserializeObject<GetSellingGoodsStockListReqest>(jsonstr);
                // A request of JSON null leaves listReqest null, so this line throws and the catch
                // returns the failure result.
                string shopCode = listReqest.shopcode ?? "";
                string branchCode = listReqest.branchcode ?? "";

                StockDetailManager stockDal = new StockDetailManager();

                var stockList = stockDal.GetStockListEntity(shopCode, branchCode);

                result.IsSuccess = true;
                result.ErrorMessge = "查询成功";
                result.errorCode = "0";
                // Whatever GetStockListEntity returns is passed on as is; no null or empty check
                // is made before reporting success.
                result.Data = stockList;

                return result;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error($"GetSellingGoodsStockList响应： {JsonConvert.SerializeObject(ex )} ", "【获取沽清商品集合】");
                result.ErrorMessge = "获取沽清商品集合异常";
                result.errorCode = "1";
                result.IsSuccess = false;
                return result;
            }

        }

    }




    public class GetSellingGoodsStockListReqest
    {
        public string shopcode { get; set; }
        public string branchcode { get; set; }
  
    }
}
