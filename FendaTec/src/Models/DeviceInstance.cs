using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One configured device. Nearly every setting is a string, including port, baud rate and copy
    /// counts, so readers must parse them. The codes listed in the summaries are stored as their
    /// digit text.
    /// </summary>
    public  class DeviceInstance 
    {
        /// <summary>
        /// Identity assigned by the database. guid and isopen are the only settings marked
        /// non-nullable, so an insert must supply both. weightmode and stabletime carry no column
        /// attribute and use the default mapping.
        /// </summary>
        [SugarColumn (IsPrimaryKey=true,IsIdentity =true)]
        public int uid { get; set; }

        ///<summary>
        ///设备guid 
        ///</summary>
        [SugarColumn (IsNullable = false)]
        public string guid { get; set; }

        ///<summary>
        ///是否开启设备
        ///</summary>
        [SugarColumn (IsNullable = false)]
        public string isopen { get; set; }

        ///<summary>
        ///设备名称，用户定义
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string name { get; set; }

        ///<summary>
        ///设备类型：0小票打印机1电子秤2标签打印机3称重打印一体机4称重打印标签一体机5金额投币箱 6厨房打印机 7话筒
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string devicetype { get; set; }

        ///<summary>
        ///连接类型：0串口1网口2USB
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string linktype { get; set; }

        ///<summary>
        ///ip地址
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string ipaddress { get; set; }

        ///<summary>
        ///设备名，USB用到，串口也用到
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string devicename { get; set; }

        ///<summary>
        ///端口
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string port { get; set; }

        ///<summary>
        ///打印份数,仅小票和标签打印机
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string printnumber { get; set; }

        ///<summary>
        ///设备品牌
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string brand { get; set; }

        ///<summary>
        ///品牌为大华时需要重新初始化
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string autoSync { get; set; }

        ///<summary>
        ///串口波特率
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string baudrate { get; set; }

        ///<summary>
        ///奇偶效检
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string parity { get; set; }

        ///<summary>
        ///数据位
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string databits { get; set; }

        ///<summary>
        ///停止位
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string stopbite { get; set; }

        ///<summary>
        ///硬件流控
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string flowcontrol { get; set; }
        /// <summary>
        /// 称重模式
        /// </summary>
        public string weightmode { get; set; }

        /// <summary>
        /// 稳定时间
        /// </summary>
        public string stabletime { get; set; }

        ///<summary>
        ///用途:1消费终端2小票打印机3标签打印机
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string usescene { get; set; }

        ///<summary>
        ///排序
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string order { get; set; }

        ///<summary>
        ///打印页宽：58/76/...76以上
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string pagewidth { get; set; }

        ///<summary>
        ///打印机走纸的行数
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string linefeednumber { get; set; }

        ///<summary>
        ///打印机打印后是否切纸[1-步打印切纸，2每次打印切纸，3不切纸]
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string iscut { get; set; }

        ///<summary>
        ///网口端口号
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string portnum { get; set; }

        ///<summary>
        ///打印分类编码集，如果设备为标签，且从出口打印和入口打印，这里就会为入口商品编码集和出口商品编码集；如果为厨房打印机，那么就为厨房对应的打印出品分类
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string categorycodes { get; set; }

        ///<summary>
        ///蜂鸣器[1不蜂鸣2蜂鸣一次3上传中蜂鸣三次]
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string beep { get; set; }

        ///<summary>
        ///打印标题
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string printtitle { get; set; }

        ///<summary>
        ///复合头 1 开启 0关闭
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string multiple { get; set; }

        ///<summary>
        ///投币箱类型:1金额2积分
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string cashboxtype { get; set; }

        ///<summary>
        ///投币箱口链接小票打印机guid
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string cashboxlinkguid { get; set; }
        ///<summary>
        ///投币箱开箱业务类型:1表示按比例
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string ordertype { get; set; }
        ///<summary>
        ///条码类型1编码，2条码
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string barcodestyle { get; set; }

        ///<summary>
        ///条码名称
        ///</summary>
        [SugarColumn(IsNullable = true)]
        public string barcodename { get; set; }

        /// <summary>
        /// 是否量化只打印整数部份
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string quantile { get; set; }
        /// <summary>
        /// 购物车小票打印机打印出品分类编码集,用英文逗号分开
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string cartcategorycodes { get; set; }
        /// <summary>
        /// 0单独打印 1 合并打印
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string istogether { get; set; }

        /// <summary>
        /// 标签打印排数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string labelrow { get; set; }

        /// <summary>
        /// 标签间距
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string spacing { get; set; }
		
		/// <summary>
		/// Runtime handle only. It is ignored by the mapper, so it is null after every load and
		/// must be acquired again.
		/// </summary>
		[SugarColumn(IsIgnore = true)]
        public string devicehandle { get; set; }
        /// <summary>
        /// Times stored as text. Sorting on them compares strings, which matches time order only if
        /// every writer uses one fixed-width format.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
        /// <summary>
        /// Same text form as createtime.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string updatetime { get; set; }

        /// <summary>
        /// 采集系统顺丰打印定时间隔
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string intervaltime { get; set; }
        /// <summary>
        /// 采集系统顺丰打印使用场景集合 1环境2食品3药品4部门5宠物 用逗号分隔
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string usescenesetting { get; set; }

        /// <summary>
        /// 标签打印一行几个标签
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string labelline { get; set; }
        /// <summary>
        /// 标签打印纵向间距
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string linespacing { get; set; }

        /// <summary>
        /// Optional columns. Nothing in this class ties them to a particular devicetype.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string username { get; set; }
        [SugarColumn(IsNullable = true)]
        public string password { get; set; }

        /// <summary>
        /// Stored apart from brand, and nothing here keeps the two consistent.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string brandtype { get; set; }

        /// <summary>
        /// 是否小号主打印机
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string printbymain { get; set; }

        /// <summary>
        /// The "0" initializer applies only to objects created in code. A loaded row takes whatever
        /// the column holds.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unittype { get; set; } = "0";
    }
}
