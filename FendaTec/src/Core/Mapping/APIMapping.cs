/*
 * Groups the service endpoint paths as const strings. Most are relative paths made of a dotted
 * service name, a /1.0.0 version folder and a final /action segment, but a few break that shape:
 * several have no leading slash, a few lack the /1.0.0/action tail, one ends in .v5.action, and
 * two are complete http addresses. Because these are const, C# copies each value into every
 * assembly that reads it, so those assemblies must be rebuilt after a value changes.
 */
using System;

namespace FendaTec.Core.Mapping
{
    /// <summary>
    /// Contains only constants, so no instance is needed to read them; they are referred to as
    /// APIMapping followed by the constant name.
    /// </summary>
    public class APIMapping
    {
        /// <summary>
        /// The constant name does not match the path: the action segment is getdeviceserve, and the
        /// service name ends in v5r rather than the plain v5 most paths here use.
        /// </summary>
        public const string devicecanlogin = "/zl.bs.zl.pos.urms.getdeviceserve.v5r/1.0.0/action";
        /// <summary>
        /// Same getreciperelations action as getreciperelationsV2 further down, but under a
        /// different service prefix. The two constants are separate endpoints, so choose by the
        /// path each holds and not by the word their names share.
        /// </summary>
        public const string getreciperelations = "/zl.bs.zl.pos.data.getreciperelations.v5/1.0.0/action";
        /// <summary>
        /// Sits under the same data-service prefix as the relation path above; its action segment
        /// is getallreciperelationuid.
        /// </summary>
        public const string getallreciperelationuid = "/zl.bs.zl.pos.data.getallreciperelationuid.v5/1.0.0/action";
        /// <summary>
        /// Another recipe path in the same data service; compare queryrecipe below, which lives
        /// under a dcms.recipe prefix instead.
        /// </summary>
        public const string getrecipes = "/zl.bs.zl.pos.data.getrecipes.v5/1.0.0/action";
        /// <summary>
        /// getspus and getskus two lines down sit under a dcms.yxlpos data section, not the zl.pos
        /// data section used by getuids, getpropertys and the recipe paths.
        /// </summary>
        public const string getspus = "/zl.bs.pos.dcms.yxlpos.data.getspus.v5/1.0.0/action";
        public const string queryapplicationexpirestime = "/zl.bs.zl.pos.user.queryapplicationexpirestime.v5/1.0.0/action";
        public const string getskus = "/zl.bs.pos.dcms.yxlpos.data.getskus.v5/1.0.0/action";
        /// <summary>
        /// General uid action in the zl.pos data service; getpackageuids further down is a separate
        /// path under another prefix.
        /// </summary>
        public const string getuids = "/zl.bs.zl.pos.data.getuids.v5/1.0.0/action";
        /// <summary>
        /// Shares the getpropertys action with getpropertys_only_groups below, which uses a
        /// dcms.pos data prefix; only the prefix tells the two endpoints apart.
        /// </summary>
        public const string getpropertys = "/zl.bs.zl.pos.data.getpropertys.v5/1.0.0/action";
        public const string getmbstmssalemsdatas = "/zl.bs.zl.pos.data.getmbstmssalemsdatas.v5/1.0.0/action";
        /// <summary>
        /// Member-level data under the mbms.member service; compare getMemberLevelInfo further
        /// down, which uses a separate mbms.memberlevel prefix.
        /// </summary>
        public const string getLoadingMemberlevelsData = "/zl.bs.zl.pos.mbms.member.getLoadingMemberlevelsData.v5/1.0.0/action";
        public const string queryMemberPayList = "/zl.bs.stablepos.paymemberlevel.queryMemberPayList.v5/1.0.0/action";
        public const string getuserdata = "/zl.bs.pos.cash.getuserdata.v5/1.0.0/action";
        /// <summary>
        /// The only path under newestData and the only one ending in .v5.action, with no 1.0.0
        /// version folder, instead of the /1.0.0/action tail most others share.
        /// </summary>
        public const string getLoadingURMSDatas = "/newestData/getLoadingURMSDatas.v5.action";
        public const string getpaysdatas = "/zl.bs.stablepos.data.getpaysdatas.v5/1.0.0/action";
        /// <summary>
        /// Sale bill save path; salebilloffset and salebilloffsetposms further down are two other
        /// salebill paths, each under its own prefix.
        /// </summary>
        public const string salebillsave = "/zl.bs.zl.pos.salebill.save.v5/1.0.0/action";
        /// <summary>
        /// The constant name is miletConfig, while the action segment under the pays service reads
        /// savemiletconfig.
        /// </summary>
        public const string miletConfig = "/zl.bs.pos.pays.miletconfig.savemiletconfig.v5/1.0.0/action";
        /// <summary>
        /// Has no leading slash, unlike the paths around it; keep the string exactly as written,
        /// since adding or dropping a slash changes the text produced wherever it is appended.
        /// </summary>
        public const string savechangedutynew = "zl.bs.zl.pos.bill.savechangedutynew.v5/1.0.0/action";
        /// <summary>
        /// Like savechangedutynew above, its action segment contains changeduty, but it sits under
        /// a separate pos.changeduty prefix and keeps the leading slash.
        /// </summary>
        public const string querychangedutydata = "/zl.bs.pos.changeduty.querychangedutydata.v5/1.0.0/action";
        /// <summary>
        /// This and uploadconfig share the posms.config prefix; get_device_config below reaches
        /// device configuration through a pos.posms prefix and a different action.
        /// </summary>
        public const string getposrelateddeviceconfigs = "/zl.bs.posms.config.getposrelateddeviceconfigs.v5/1.0.0/action";
        public const string uploadconfig = "/zl.bs.posms.config.upload.v5/1.0.0/action";
        public const string queryservicetel = "/zl.bs.srv.queryservicetel.v5/1.0.0/action";
        /// <summary>
        /// The constant name is snake case, while the action segment is queryPosDeviceConfig; both
        /// name this single path.
        /// </summary>
        public const string get_device_config = "/zl.bs.pos.posms.queryPosDeviceConfig.v5/1.0.0/action";
        /// <summary>
        /// The path behind query_by_modellist ends in datadownload.modellist under the urmsv5
        /// prefix.
        /// </summary>
        public const string query_by_modellist = "/zl.bs.pos.urmsv5.datadownload.modellist.v5/1.0.0/action";
        /// <summary>
        /// This and posmodeldatalist on the next line have no leading slash; distributetoken sits
        /// under the pos.file service.
        /// </summary>
        public const string distributetoken = "zl.bs.pos.file.distributetoken.v5/1.0.0/action";
        public const string posmodeldatalist = "zl.cs.zl.cs.mt.model.posmodeldatalist.v5/1.0.0/action";
        /// <summary>
        /// Counterpart of getpropertys above: same action word, but under a dcms.pos data prefix.
        /// </summary>
        public const string getpropertys_only_groups = "/zl.bs.pos.dcms.pos.data.getpropertys.v5/1.0.0/action";
        /// <summary>
        /// The action segment is checkcommodity.change, so the constant name leaves out the last
        /// word of the path.
        /// </summary>
        public const string checkcommodity = "/zl.bs.pos.checkcommodity.change.v5/1.0.0/action";
        /// <summary>
        /// Five storage sell-out paths follow, all under stms.storagesellout and differing only in
        /// the last word before the version: queryall, create, update, deleteall and delete. The
        /// constant names for the last four add the word stock.
        /// </summary>
        public const string queryall = "/zl.bs.pos.stms.storagesellout.queryall.v5/1.0.0/action";
        public const string createstock = "/zl.bs.pos.stms.storagesellout.create.v5/1.0.0/action";
        public const string updatestock = "/zl.bs.pos.stms.storagesellout.update.v5/1.0.0/action";
        public const string deleteallstock = "/zl.bs.pos.stms.storagesellout.deleteall.v5/1.0.0/action";
        public const string deleteonestock = "/zl.bs.pos.stms.storagesellout.delete.v5/1.0.0/action";
        /// <summary>
        /// The package group list and, on the next line, its detail list share the
        /// pos.mt.dcms.package.group prefix.
        /// </summary>
        public const string getpackagegroups = "/zl.bs.pos.mt.dcms.package.group.list.v5/1.0.0/action";
        public const string getpackagegroupdetail = "/zl.bs.pos.mt.dcms.package.group.detail.list.v5/1.0.0/action";
        /// <summary>
        /// Recipe query under dcms.recipe; the other recipe paths above use data-service prefixes.
        /// </summary>
        public const string queryrecipe = "/zl.bs.pos.dcms.recipe.queryrecipe.v5/1.0.0/action";
        /// <summary>
        /// The V2 suffix is only in the constant name; the path itself still carries the v5 tag,
        /// under a stablepos data prefix.
        /// </summary>
        public const string getreciperelationsV2 = "/zl.bs.pos.stablepos.data.getreciperelations.v5/1.0.0/action";
        public const string getpackageuids = "/zl.bs.pos.dcms.pos.data.getpackageuids.v5/1.0.0/action";
        /// <summary>
        /// This and the next entry are the only complete http addresses in the class. They point at
        /// a config host, and neither ends in /action: the first names a yml file and the second a
        /// json file.
        /// </summary>
        public const string getpreconfig = "http://config.example/windows/yml/preload.yml";
        public const string getaiconfig = "http://config.example/windows/ai/aidownloadconfig.json";
        /// <summary>
        /// Login paths follow. doLogin uses a unite.user service, while login, getshoplist,
        /// getbranchlist and selectbranch use urms.yxlpos; selectshop uses a urms.yxl prefix
        /// instead.
        /// </summary>
        public const string doLogin = "/zl.bs.unite.user.doLogin.v5/1.0.0/action";
        public const string login = "/zl.bs.pos.urms.yxlpos.username.login.v5/1.0.0/action";
        public const string getshoplist = "/zl.bs.pos.urms.yxlpos.getshoplist.v5/1.0.0/action";
        /// <summary>
        /// The constant says selectshop, but the action segment is judgesinglebranch.login. This
        /// line and the next two lack a leading slash.
        /// </summary>
        public const string selectshop = "zl.bs.pos.urms.yxl.judgesinglebranch.login.v5/1.0.0/action";
        public const string getbranchlist = "zl.bs.pos.urms.yxlpos.getbranchlist.v5/1.0.0/action";
        public const string selectbranch = "zl.bs.pos.urms.yxlpos.selectbranch.login.v5/1.0.0/action";
        public const string checkIsdownload = "/zl.bs.pos.dcms.commodity.checkIsdownload.v5/1.0.0/action";
        /// <summary>
        /// generateqrcode and checklogin on the next line share the urms.yxlpos prefix used by the
        /// login paths above.
        /// </summary>
        public const string generateqrcode = "/zl.bs.pos.urms.yxlpos.generateqrcode.v5/1.0.0/action";
        public const string checklogin = "/zl.bs.pos.urms.yxlpos.checklogin.v5/1.0.0/action";
        /// <summary>
        /// The constant says querytemplate, while the path's action segment is modelinfo under
        /// mt.model.
        /// </summary>
        public const string querytemplate = "/zl.bs.pos.mt.model.modelinfo.v5/1.0.0/action";
        public const string queryantiplugininfo = "/zl.bs.pos.pays.download.queryantiplugininfo.v5/1.0.0/action";
        /// <summary>
        /// The path for querypackfeemanage splits the name as packfeemanage.query under
        /// dcms.common.
        /// </summary>
        public const string querypackfeemanage = "/zl.bs.pos.dcms.common.packfeemanage.query.v5/1.0.0/action";
        /// <summary>
        /// This and getLoadingSaleActivityData on the next line share the salems.increment prefix
        /// and differ only in the Ids or Data ending of the action.
        /// </summary>
        public const string getLoadingSaleActivityIds = "/zl.bs.pos.salems.increment.getLoadingSaleActivityIds.v5/1.0.0/action";
        public const string getLoadingSaleActivityData = "/zl.bs.pos.salems.increment.getLoadingSaleActivityData.v5/1.0.0/action";
        /// <summary>
        /// The constant name is getBlackList, while the action segment is querySoftwareBlackList
        /// under posmsv5.config.
        /// </summary>
        public const string getBlackList = "/zl.bs.pos.posmsv5.config.querySoftwareBlackList.v5/1.0.0/action";
        public const string equipmentai = "/zl.bs.pos.equipmentai.detail.v5/1.0.0/action";
        /// <summary>
        /// The constant name ends in Info, while the action segment is queryOemStatus.
        /// </summary>
        public const string queryOemInfo = "/zl.bs.yxl.queryOemStatus.v5/1.0.0/action";
        public const string onlinecheck = "/zl.bs.pos.urmsv5.device.onlinecheck.v5/1.0.0/action";

        /// <summary>
        /// 发送消息给客控端
        /// </summary>
        public const String sendmessage = "zl.bs.pos.mcms.channel.senddingmessage.v5/1.0.0/action";
        /// <summary>
        /// 发送配置消息到云控
        /// </summary>
        public const String saveconfigList = "/zl.bs.pos.configcloud.saveconfigList.v5/1.0.0/action";
        /// <summary>
        /// 查询云控配置
        /// </summary>
        public const string queryConfigList = "/zl.bs.pos.configcloud.queryConfigList.v5/1.0.0/action";
        /// <summary>
        /// 查询包间费
        /// </summary>
        public const String privateroom = "/zl.bs.pos.dcms.privateroom.fee.v5/1.0.0/action";
        /// <summary>
        /// 查询餐具费
        /// </summary>
        public const string cutlerycommoditycee = "/zl.bs.pos.dcms.cutlerycommodity.fee.v5/1.0.0/action";
        /// <summary>
        /// 查询助手指定分类
        /// </summary>
        public const String getassistantlist = "/zl.bs.zl.pos.mbms.assistant.getassistantlistforapp.v5/1.0.0/action";
        /// <summary>
        /// The constant name ends in list, while the action segment under the pos.com service is
        /// queryPosChargesSetPage.
        /// </summary>
        public const string getposchargeslist = "/zl.bs.pos.com.queryPosChargesSetPage.v5/1.0.0/action";
        /// <summary>
        /// 查询商品列表
        /// </summary>
        public const String skucommoditybyspu = "/zl.bs.pos.dcms.pos.print.skucommoditybyspu.v5/1.0.0/action";
        /// <summary>
        /// 查询桌台就餐数据
        /// </summary>
        public const String getTableRequiredMenuListLoad = "/zl.bs.pos.table.getTableRequiredMenuListLoad.v5/1.0.0/action";
        /// <summary>
        /// 查询门店餐区区域列表数据
        /// </summary>
        public const String GetRestaurantTableAreaList = "/zl.bs.pos.com.queryPosRestaurantTableAreaList.v5/1.0.0/action";
        /// <summary>
        /// 查询桌台功能配置
        /// </summary>
        public const String queryselectcategory = "/zl.bs.wxmsv5.pos.queryselectcategory.v5/1.0.0/action";
        /// <summary>
        /// 查询门店餐区桌台配置
        /// </summary>
        public const String GeRestaurantTableConfigList = "/zl.bs.pos.com.queryPosRestaurantTableConfigListPage.v5/1.0.0/action";
        /// <summary>
        /// 获取支付会员等级
        /// </summary>
        public const string getMemberLevelInfo = "/zl.bs.mbms.memberlevel.getMemberLevelInfo.v5/1.0.0/action";
        /// <summary>
        /// 发起支付
        /// </summary>
        public const string terminalpay = "/zl.bs.zl.pos.pay.terminalpay.v5/1.0.0/action";
        /// <summary>
        /// Shares the zl.pos.pay prefix with terminalpay above. The action segment is
        /// queryterminalstatus in lower case, while the constant name is camel case.
        /// </summary>
        public const string queryTerminalStatus = "/zl.bs.zl.pos.pay.queryterminalstatus.v5/1.0.0/action";
        /// <summary>
        /// 查询设备列表
        /// </summary>
        public const string queryDeviceList = "/zl.bs.urms.yxlpos.device.queryDeviceBranchList.v5/1.0.0/action";
        /// <summary>
        /// 修改设备
        /// </summary>
        public const string updateDevice = "/zl.bs.urms.yxlpos.device.updateDevice.v5/1.0.0/action";
        /// <summary>
        /// 占用商品并释放商品
        /// </summary>
        public const string occupationreleasestorage = "/zl.bs.posmsv5.stms.storage.occupationreleasestorage.v5/1.0.0/action";
        /// <summary>
        ///检查余量
        /// </summary>
        public const string checkquerysale = "/zl.bs.pos.stms.storage.checkquerysale.v5/1.0.0/action";
        /// <summary>
        /// 校验门店是否已经设置巡检库
        /// </summary>
        public const string salecommodityquerybybranch = "/zl.bs.pos.stms.storage.salecommodity.querybybranch.v5/1.0.0/action";
        /// <summary>
        /// 销售单冲正
        /// </summary>
        public const string salebilloffset = "/zl.bs.posmsv5.salebill.offset.v5/1.0.0/action";
        /// <summary>
        /// 查询退货方式列表
        /// </summary>
        public const string returnreason = "/zl.bs.pos.dcms.return.reason.query.v5/1.0.0/action";
        /// <summary>
        /// 插入pos设备
        /// </summary>
        public const string insertPosDeviceData = "/zl.bs.posmsv5.device.insertPosDeviceData/1.0.0/action";
        /// <summary>
        /// 获取pos设备
        /// </summary>
        public const string getPosDeviceData = "/zl.bs.posmsv5.device.getPosDeviceData/1.0.0/action";
        /// <summary>
        /// 合并订单
        /// </summary>
        public const string storagemergeorder = "/zl.bs.stms.storage.mergeorder/1.0.0/action";
        /// <summary>
        /// 分离订单
        /// </summary>
        public const string storagesplitorder = "/zl.bs.stms.storage.splitorder/1.0.0/action";
        /// <summary>
        /// 保存并发送订单
        /// </summary>
        public const string saveTableOrder = "/zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action";
        /// <summary>
        /// 保存操作记录
        /// </summary>
        public const string saveOperationRecords = "/zl.bs.posmsv5.table.saveOperationRecords.v5/1.0.0/action";
        /// <summary>
        /// 结算根据时间
        /// </summary>
        public const string PausesTime = "/zl.bs.posmsv5.table.suspend.reckon.by.time.v5/1.0.0/action";
        /// <summary>
        /// 保存前台预定通知桌台页面
        /// </summary>
        public const string savePosAdvanceTable = "/zl.bs.pos.com.savePosAdvanceTable.v5/1.0.0/action";
        /// <summary>
        /// 修改前台预定通知桌台页面（取消）
        /// </summary>
        public const string updatePosAdvanceTableById = "/zl.bs.pos.com.updatePosAdvanceTableById.v5/1.0.0/action";
        /// <summary>
        /// 修改桌台状态
        /// </summary>
        public const string updateTableStatus = "/zl.bs.pos.com.updatePosTableConfigByNo.v5/1.0.0/action";
        /// <summary>
        /// 查询桌台信息
        /// </summary>
        public const string getPosAllTableData = "/zl.bs.posmsv5.table.getPosAllTableData/1.0.0/action";
        /// <summary>
        /// 修改订单状态
        /// </summary>
        public const string updateMianOrderStatus = "/zl.bs.posmsv5.order.updateMianOrderStatus/1.0.0/action";
        /// <summary>
        /// 保存购物车
        /// </summary>
        public const string saveShopCart = "/zl.bs.pos.chashe.saveShopCart.v5/1.0.0/action";
        /// <summary>
        /// 保存更换桌台
        /// </summary>
        public const string savePosAdvanceJoinTable = "/zl.bs.pos.com.savePosAdvanceJoinTable.v5/1.0.0/action";
        /// <summary>
        /// 修改更换桌台(取消)
        /// </summary>
        public const string updatePosAdvanceJoinTableCancel = "/zl.bs.pos.com.updatePosAdvanceJoinTableCancel.v5/1.0.0/action";
        /// <summary>
        /// 查询台班列表
        /// </summary>
        public const string queryPosAdvanceTablePage = "/zl.bs.pos.com.queryPosAdvanceTablePage.v5/1.0.0/action";
        /// <summary>
        /// 查询桌台详细信息
        /// </summary>
        public const string getPosAdvanceTableDetail = "/zl.bs.pos.com.getPosAdvanceTableList.v5";
        /// <summary>
        /// 查询桌台基本信息
        /// </summary>
        public const string getMainTableDetail = "/zl.bs.pos.com.getMainTableDetail.v5/1.0.0/action";
        /// <summary>
        /// 锁定订单
        /// </summary>
        public const string locktablorder = "/zl.bs.pos.pomsv5.tableorder.locktablorder/1.0.0/action";
        /// <summary>
        /// 解锁订单
        /// </summary>
        public const string unlocktableorder = "/zl.bs.pos.posmsv5.tableorder.unlocktableorder/1.0.0/action";
        /// <summary>
        /// 取消挂单
        /// </summary>
        public const string cancelBilling = "/zl.bs.pos.chashe.service.cancelBilling.v5/1.0.0/action";
        /// <summary>
        /// 批量结算根据时间
        /// </summary>
        public const string batchPausesTime = "/zl.bs.posmsv5.table.suspend.reckon.by.all.v5/1.0.0/action";
        /// <summary>
        /// 转台
        /// </summary>
        public const string updatePosAdvanceTurnTable = "/zl.bs.pos.com.updatePosAdvanceTurnTable.v5/1.0.0/action";

        /// <summary>
        /// 挂单
        /// </summary>
        public const string saveSuspendMainPos = "/zl.bs.posmsv5.pauses.saveSuspendMainPos/1.0.0/action";

        /// <summary>
        /// 保存AI学习数据
        /// </summary>
        public const string saveAIStudyData = "zl.bs.posmsv5.ai.setting.save.v5/1.0.0/action";

        /// <summary>
        /// 上传订单状态
        /// </summary>
        public const string updatePosSendStatus = "zl.bs.posmsv5.order.updatePosSendStatus.v5/1.0.0/action";
        /// <summary>
        /// 更新桌台订单数据
        /// </summary>
        public const string updateOrderForComTab = "zl.bs.pays.billing.updateOrderForComTab.v5/1.0.0/action";

        /// <summary>
        /// 获取发送订单详细信息
        /// </summary>
        public const string getSendMainPosOrderDetail = "zl.bs.posmsv5.order.getSendMainPosOrderDetail.v5/1.0.0/action";
        /// <summary>
        /// 冲正银联支付
        /// </summary>
        public const string terminalcancelorder = "zl.bs.posmsv5.pay.terminalcancelorder.v5/1.0.0/action";

        /// <summary>
        /// 冲正订单
        /// </summary>
        public const string salebilloffsetposms = "/zl.bs.pos.salebill.offset.v5/1.0.0/action";
    }
}
