using System.Collections.Generic;

namespace FendaTec.Services.AI.YouyouV2
{
    /// <summary>
    /// 公共返回参数
    /// </summary>
    public class YouyouV2BaseResponse
    {
        /// <summary>
        /// 返回码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// 返回消息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("msg")]
        public string Msg { get; set; }
    }

    /// <summary>
    /// 公共数据返回
    /// </summary>
    public class YouyouV2BaseDataResponse<T>
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public YouyouV2BaseResponse Status { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }
    }

    /// <summary>
    /// Request body for activation, pairing the card key with the shop details. It has no status
    /// field and does not derive from the base response types. Both nested objects are plain
    /// references: whichever one is left unset is handed to the serializer as null, and the request
    /// carries no default shop or key of its own.
    /// </summary>
    public class YouyouV2ActivateRequest
    {
        /// <summary>
        /// 激活信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activateInfo")]
        public Activate ActivateInfo { get; set; }
        /// <summary>
        /// 门店信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("shopInfo")]
        public Shop ShopInfo { get; set; }

    }

    /// <summary>
    /// 激活信息
    /// </summary>
    public class Activate
    {
        /// <summary>
        /// 卡密
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cdKey")]
        public string CdKey { get; set; }
    }

    /// <summary>
    /// 门店信息
    /// </summary>
    public class Shop
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 门店联系人
        /// </summary>
        [Newtonsoft.Json.JsonProperty("contact")]
        public string Contact { get; set; }
        /// <summary>
        /// 门店联系手机
        /// </summary>
        [Newtonsoft.Json.JsonProperty("phone")]
        public string Phone { get; set; }
    }

    /// <summary>
    /// 获取识别区域
    /// </summary>
    public class YouyouV2CameraAreaResponse
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public YouyouV2BaseResponse Status { get; set; }

        /// <summary>
        /// 识别区域信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cameraAreaInfo")]
        public YouyouV2CameraArea CameraAreaInfo { get; set; }

        /// <summary>
        /// 获取图片的总宽度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("totalWidth")]
        public int TotalWidth { get; set; }

        /// <summary>
        /// 获取图片的总高度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("totalHeight")]
        public int TotalHeight { get; set; }

        /// <summary>
        /// 识别区域上下文描述
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cameradescription")]
        public string Cameradescription { get; set; }
    }

    /// <summary>
    /// 识别区域信息
    /// </summary>
    public class YouyouV2CameraArea
    {
         /// <summary>
         /// 左上角X
         /// </summary>
        [Newtonsoft.Json.JsonProperty("leftTopX")]
        public int LeftTopX { get; set; }
        /// <summary>
        /// 左上角Y
        /// </summary>
        [Newtonsoft.Json.JsonProperty("leftTopY")]
        public int LeftTopY { get; set; }
        /// <summary>
        /// 右上角X
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rightTopX")]
        public int RightTopX { get; set; }
        /// <summary>
        /// 右上角Y
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rightTopY")]
        public int RightTopY { get; set; }
        /// <summary>
        /// 右下角X
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rightBottomX")]
        public int RightBottomX { get; set; }
        /// <summary>
        /// 右下角Y
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rightBottomY")]
        public int RightBottomY { get; set; }
        /// <summary>
        /// 左下角X
        /// </summary>
        [Newtonsoft.Json.JsonProperty("leftBottomX")]
        public int LeftBottomX { get; set; }
        /// <summary>
        /// 左下角Y
        /// </summary>
        [Newtonsoft.Json.JsonProperty("leftBottomY")]
        public int LeftBottomY { get; set; }
    }

    /// <summary>
    /// 设置识别区域
    /// </summary>
    public class YouyouV2SetCameraAreaRequest
    {
        /// <summary>
        /// 设置区域信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cameraAreaInfo")]
        public Response.GetCameraAreaResponse CameraAreaInfo { get; set; }
    }

    /// <summary>
    /// 获取图片
    /// </summary>
    public class YouyouV2GetImageResponse
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public YouyouV2BaseResponse Status { get; set; }

        /// <summary>
        /// 图片base64编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("imgData")]
        public string ImgData { get; set; }
    }

    /// <summary>
    /// Result of one matching round. IdentifyID names the round, and a later YouyouV2MarkRequest
    /// must carry the same value so the mark is applied to that round. PluList holds the candidate
    /// products as code and name pairs. If the response omits pluList, Newtonsoft leaves the list
    /// null rather than empty, so callers check for null before iterating or picking the first
    /// entry.
    /// </summary>
    public class YouyouV2MatchingResponse
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public YouyouV2BaseResponse Status { get; set; }

        /// <summary>
        /// 本轮标记编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("identifyID")]
        public string IdentifyID { get; set; }
        /// <summary>
        /// 最可能的P_Code列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pluList")]
        public List<YouyouV2MatchingPluListResponse> PluList { get; set; }

    }

    /// <summary>
    /// 最可能的P_Code列表
    /// </summary>
    public class YouyouV2MatchingPluListResponse
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }


    /// <summary>
    /// Marks the outcome of a matching round identified by IdentifyID. MarkType is a plain int, so
    /// a request built without setting it is sent as 0 rather than being omitted. The nested
    /// comment says Plu.Code may be left out for one mark type, so Plu can carry a null code. In
    /// PluSaleInfo, Sales flags a special price: with Sales set to 1, SalePrice is the price in
    /// effect, and with 0 the regular Price applies. Price, SalePrice and Amount are all ints, so
    /// any fractional value must be converted by the caller before it is set here.
    /// </summary>
    public class YouyouV2MarkRequest
    {
        /// <summary>
        /// 本轮标记编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("identifyID")]
        public string IdentifyID { get; set; }
        /// <summary>
        /// 标记类型, -1 标记为非本店商品, 1 已标记商品
        /// </summary>
        [Newtonsoft.Json.JsonProperty("markType")]
        public int MarkType { get; set; }
        /// <summary>
        /// 标记商品信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("plu")]
        public YouyouV2MarkPluRequest Plu { get; set; }

        /// <summary>
        /// 销售信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pluSaleInfo")]
        public YouyouV2MarkPluSaleInfoRequest PluSaleInfo { get; set; }

    }

    /// <summary>
    /// 标记商品信息
    /// </summary>
    public class YouyouV2MarkPluRequest
    {
        /// <summary>
        /// 商品编码,标记类型为2 可以不传
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get; set; }
    }

    /// <summary>
    /// 销售信息
    /// </summary>
    public class YouyouV2MarkPluSaleInfoRequest
    {
        /// <summary>
        /// 是否特价. 0 不是特价 1 是特价
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sales")]
        public int Sales { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Newtonsoft.Json.JsonProperty("priceUnit")]
        public int PriceUnit { get; set; }
        /// <summary>
        /// 商品单价
        /// </summary>
        [Newtonsoft.Json.JsonProperty("price")]
        public int Price { get; set; }
        /// <summary>
        /// 商品特价
        /// </summary>
        [Newtonsoft.Json.JsonProperty("salePrice")]
        public int SalePrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount")]
        public int Amount { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("barCode")]
        public string BarCode { get; set; }

    }

    /// <summary>
    /// 学习数据
    /// </summary>
    public class YouyouV2GetStudyDataResponse
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public YouyouV2BaseResponse Status { get; set; }

        /// <summary>
        /// 学习数据base64编码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("studyData")]
        public string StudyData { get; set; }
        /// <summary>
        /// 学习数据md5
        /// </summary>
        [Newtonsoft.Json.JsonProperty("studyDataMd5")]
        public string StudyDataMd5 { get; set; }
    }


}
