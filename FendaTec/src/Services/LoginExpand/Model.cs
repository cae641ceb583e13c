namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 注册设备模型
    /// </summary>
    public class SelectBranchModel
    {
        /// <summary>
        /// 租户
        /// </summary>
        public string toshopcode { get; set; }

        /// <summary>
        /// 分店编号
        /// </summary>
        public string branchcode { get; set; }

        /// <summary>
        /// 设备唯一编号 只使用mac地址
        /// </summary>
        public string deviceuniquecode { get; set; }

        /// <summary>
        /// 设备类型(平板手机)
        /// </summary>
        public string devicetype { get; set; } 

        /// <summary>
        /// 用户账号
        /// </summary>
        public string account_id { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        public string uid { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string mt_shop_id { get; set; }

        /// <summary>
        /// 操作授权码
        /// </summary>
        public string access_code { get; set; }
        /// <summary>
        /// //设备授权编码 
        /// </summary>
        public string deviceid { get; set; }
        /// <summary>
        /// 收银角色 员工、整单打折优惠，零售盘点管理
        /// </summary>
        public string cashierrole { get; set; }

        /// <summary>
        /// 主收银标识1是0不是
        /// </summary>
        public string maincashierflag { get; set; }
        /// <summary>
        ///  主收银的ip地址
        /// </summary>
        public string maincashierip { get; set; }
        /// <summary>
        /// 连接主收银编码
        /// </summary>
        public string connectedmainip { get; set; }

    }
    /// <summary>
    /// 注册设备数据
    /// </summary>
    public class SelectBranchData
    {
     
        /// <summary>
        /// 操作授权码
        /// </summary>
        public string access_code { get; set; }
        /// <summary>
        /// 设备信息
        /// </summary>
        public string regiesterinfo { get; set; }
        /// <summary>
        /// 账户拥有的分店信息 JSON
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 是否为单门店
        /// </summary>
        public string singlebranch { get; set; }

    }
    /// <summary>
    /// 注册设备返回结果
    /// </summary>
    public class SelectBranchResult
    {
        /// <summary>
        /// 响应数据
        /// </summary>
        public SelectBranchData data { get; set; }

        /// <summary>
        /// 成功标记 “1”值表示成功，否则表示失败
        /// </summary>
        public string success { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public string errorCode { get; set; }

        /// <summary>
        /// 错误消息提示
        /// </summary>
        public string errorMsg { get; set; }
    }
}
