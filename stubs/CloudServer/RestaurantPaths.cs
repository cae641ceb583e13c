// Stands in for the cloud platform's restaurant paths (EvderiaManager: the table, area and table-category
// lists, bookings list, getPosAllTableData, getMainTableDetail; saveTableOrder, saveShopCart,
// saveOperationRecords, cancelBilling; table lock and unlock, turn, join and cancel join, pauses by time and
// all, saveSuspendMainPos, updatePosTableConfigByNo, updateMianOrderStatus; the stock checks and the stock
// occupation, merge and split of table orders; updateOrderForComTab; reservations, the member level's table
// price, the reversal of a completed order, the orders a mobile device sends to the main till). The tables and
// reservations are the seed shop's "tables" and "advancetables", changed in place; orders, locks, carts, records,
// pauses and stock occupation are kept in memory. standin/restaurant/sendorder plays the mobile device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>What a restaurant branch holds besides its seed lists.</summary>
    class RestaurantState
    {
        /// <summary>Table orders by ticketcode, as the POS sent them, with the token of their last save.</summary>
        public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>(StringComparer.Ordinal);
        /// <summary>The device that holds each locked table.</summary>
        public readonly Dictionary<string, string> Locks = new Dictionary<string, string>(StringComparer.Ordinal);
        public readonly List<JObject> Carts = new List<JObject>();
        public readonly List<JObject> Records = new List<JObject>();
        public readonly List<JObject> Pauses = new List<JObject>();
        /// <summary>Stock held by the open orders: ticketcode → skucode → amount.</summary>
        public readonly Dictionary<string, Dictionary<string, decimal>> Occupied = new Dictionary<string, Dictionary<string, decimal>>(StringComparer.Ordinal);
        public int Joins;
        /// <summary>Orders taken on a mobile device (4G) for the main till, by mainposorderid.</summary>
        public readonly Dictionary<string, JObject> SentOrders = new Dictionary<string, JObject>(StringComparer.Ordinal);
    }

    static class RestaurantPaths
    {
        static readonly Dictionary<string, RestaurantState> States = new Dictionary<string, RestaurantState>(StringComparer.Ordinal);

        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.pos.com.queryPosRestaurantTableConfigListPage.v5/1.0.0/action"] = r => Page(List(Branch(r, data), "tables"));
            paths["zl.bs.pos.com.queryPosRestaurantTableAreaList.v5/1.0.0/action"] = r => Page(List(Branch(r, data), "tableareas"));
            paths["zl.bs.wxmsv5.pos.queryselectcategory.v5/1.0.0/action"] = r => Page(List(Branch(r, data), "tablecategories"));
            paths["zl.bs.pos.com.queryPosAdvanceTablePage.v5/1.0.0/action"] = r => Page(List(Branch(r, data), "advancetables"));
            paths["zl.bs.pos.com.getMainTableDetail.v5/1.0.0/action"] = r => CloudData.Ok(Table(Branch(r, data), r.Value("tableno")));
            paths["zl.bs.posmsv5.table.getPosAllTableData/1.0.0/action"] = r => AllTableData(r, data);
            paths["zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action"] = r => SaveTableOrder(r, data);
            paths["zl.bs.pos.chashe.saveShopCart.v5/1.0.0/action"] = r => Keep(r, data, s => s.Carts, "ticketcode", "tableno", "orderdata");
            paths["zl.bs.posmsv5.table.saveOperationRecords.v5/1.0.0/action"] = r => Keep(r, data, s => s.Records, "ticketcode", "operatetype");
            paths["zl.bs.pos.chashe.service.cancelBilling.v5/1.0.0/action"] = r => CancelBilling(r, data);
            paths["zl.bs.pos.pomsv5.tableorder.locktablorder/1.0.0/action"] = r => Lock(r, data, true);
            paths["zl.bs.pos.posmsv5.tableorder.unlocktableorder/1.0.0/action"] = r => Lock(r, data, false);
            paths["zl.bs.pos.com.updatePosAdvanceTurnTable.v5/1.0.0/action"] = r => TurnTable(r, data);
            paths["zl.bs.pos.com.savePosAdvanceJoinTable.v5/1.0.0/action"] = r => JoinTable(r, data);
            paths["zl.bs.pos.com.updatePosAdvanceJoinTableCancel.v5/1.0.0/action"] = r => CancelJoin(r, data);
            paths["zl.bs.posmsv5.table.suspend.reckon.by.time.v5/1.0.0/action"] = r => Pause(r, data);
            paths["zl.bs.posmsv5.table.suspend.reckon.by.all.v5/1.0.0/action"] = r => BatchPauses(r, data);
            paths["zl.bs.posmsv5.pauses.saveSuspendMainPos/1.0.0/action"] = r => SuspendMainPos(r, data);
            paths["zl.bs.pos.com.updatePosTableConfigByNo.v5/1.0.0/action"] = r => TableStatus(r, data);
            paths["zl.bs.posmsv5.order.updateMianOrderStatus/1.0.0/action"] = r => MainOrderStatus(r, data);
            paths["zl.bs.pos.stms.storage.checkquerysale.v5/1.0.0/action"] = r => CheckSale(r, data);
            paths["zl.bs.pos.stms.storage.salecommodity.querybybranch.v5/1.0.0/action"] = r => QueryStorage(r, data);
            paths["zl.bs.posmsv5.stms.storage.occupationreleasestorage.v5/1.0.0/action"] = r => OccupyRelease(r, data);
            paths["zl.bs.stms.storage.mergeorder/1.0.0/action"] = r => MergeStorage(r, data);
            paths["zl.bs.stms.storage.splitorder/1.0.0/action"] = r => SplitStorage(r, data);
            paths["zl.bs.pays.billing.updateOrderForComTab.v5/1.0.0/action"] = r => OrderForComTab(r, data);
            paths["zl.bs.pos.com.savePosAdvanceTable.v5/1.0.0/action"] = r => Reserve(r, data);
            paths["zl.bs.pos.com.updatePosAdvanceTableById.v5/1.0.0/action"] = r => UpdateReservation(r, data);
            paths["zl.bs.pos.com.getPosAdvanceTableList.v5"] = r => CloudData.Ok(Reservations(Branch(r, data), r.Value("reservecode")).FirstOrDefault());
            paths["zl.bs.mbms.memberlevel.getMemberLevelInfo.v5/1.0.0/action"] = r => MemberLevel(r, data);
            paths["zl.bs.posmsv5.salebill.offset.v5/1.0.0/action"] = r => Offset(r, data, false);
            paths["zl.bs.pos.salebill.offset.v5/1.0.0/action"] = r => Offset(r, data, true);
            paths["zl.bs.posmsv5.order.getSendMainPosOrderDetail.v5/1.0.0/action"] = r => CloudData.Ok(SentOrder(r, data));
            paths["zl.bs.posmsv5.order.updatePosSendStatus.v5/1.0.0/action"] = r => { SentOrder(r, data)["sendstatus"] = "1"; return CloudData.Ok(null); };
            paths["standin/restaurant/sendorder"] = r => SendOrder(r, data);
        }

        /// <summary>The session's branch, from access_code and mt_shop_id (sent in the body or the form).</summary>
        public static Session Branch(CloudRequest req, CloudData data)
        {
            var s = data.SessionOf(req, "access_code", "mt_shop_id");
            if (!string.IsNullOrEmpty(req["mt_shop_id"]) && req["mt_shop_id"] != s.Token)
            {
                throw new CloudError("token.invalid", "mt_shop_id与access_code不符");
            }
            if (s.Branch == null)
            {
                throw new CloudError("branch.not.selected", "未选择门店");
            }
            return s;
        }

        public static RestaurantState State(Session s)
        {
            string key = (string)s.Shop["shopcode"] + "/" + (string)s.Branch["branchcode"];
            RestaurantState state;
            if (!States.TryGetValue(key, out state))
            {
                States[key] = state = new RestaurantState();
            }
            return state;
        }

        /// <summary>The shop's seed list of that name, the rows of the session's branch (rows without a branch count for all).</summary>
        public static List<JObject> List(Session s, string name)
        {
            var list = s.Shop[name] as JArray;
            if (list == null)
            {
                s.Shop[name] = list = new JArray();
            }
            return list.Children<JObject>().Where(x => string.IsNullOrEmpty((string)x["branchcode"]) || (string)x["branchcode"] == (string)s.Branch["branchcode"]).ToList();
        }

        public static JObject Page(List<JObject> rows)
        {
            return CloudData.Ok(new JObject { ["list"] = new JArray(rows), ["totalRecords"] = rows.Count });
        }

        public static JObject Table(Session s, string tableno)
        {
            var table = List(s, "tables").FirstOrDefault(t => (string)t["tableno"] == tableno);
            if (table == null)
            {
                throw new CloudError("table.not.exists", "桌台不存在:" + tableno);
            }
            return table;
        }

        static string Now()
        {
            return CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Frees a table: no order, no join, status 3 (free).</summary>
        static void Free(JObject table)
        {
            table["appointmentStatus"] = "3";
            table["tableTicketcode"] = "";
            table["joincode"] = "";
            table["joinno"] = "";
            table["diningTime"] = "";
            table["pausestatus"] = "";
        }

        /// <summary>The order and every table it stands on; a table with another order refuses it.</summary>
        static JObject SaveTableOrder(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "billInfo");
            var s = Branch(req, data);
            var state = State(s);
            var bill = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(req.Value("billInfo"))));
            string ticketcode = (string)bill["ticketcode"];
            if (string.IsNullOrEmpty(ticketcode))
            {
                throw new CloudError("param.missing", "缺少参数:ticketcode");
            }
            JObject old;
            state.Orders.TryGetValue(ticketcode, out old);
            if (old != null && (string)old["orderstatus"] == "10")
            {
                return CloudData.Fail("order.completed", "当前桌台已结算完成");
            }
            // The token is the time of a save (the platform's, or the POS's own for a save made offline): a bill
            // that knows of no save as late as the last one here was changed elsewhere meanwhile, unless the POS
            // skips the check.
            long known;
            if (old != null && (string)bill["skipchecktime"] != "1" && long.TryParse((string)bill["checksaletime"], out known) && known < (long)old["checksaletime"])
            {
                return CloudData.Fail("the.current.order.has.been.processed.on.another.device", "当前订单已在其他设备操作");
            }
            var tables = ((string)bill["tableno"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Table(s, t)).ToList();
            foreach (var table in tables)
            {
                string other = (string)table["tableTicketcode"];
                if (!string.IsNullOrEmpty(other) && other != ticketcode && string.IsNullOrEmpty((string)bill["joincode"]))
                {
                    return CloudData.Fail("table.occupied", "当前桌台已被开台:" + table["tableno"]);
                }
                string holder;
                if (state.Locks.TryGetValue((string)table["tableno"], out holder) && holder != (string)bill["deviceuniquecode"])
                {
                    return CloudData.Fail("dynamic.anomaly", "当前订单正在其他设备结算！");
                }
            }
            // The token is the save's time in milliseconds, later than the order's last one.
            long token = Math.Max(new DateTimeOffset(CloudData.Now).ToUnixTimeMilliseconds(), old == null ? 0 : (long)old["checksaletime"] + 1);
            bill["checksaletime"] = token.ToString(CultureInfo.InvariantCulture);
            state.Orders[ticketcode] = bill;
            foreach (var table in tables)
            {
                table["appointmentStatus"] = "1";
                table["tableTicketcode"] = ticketcode;
                table["diningTime"] = bill["orderStartTime"];
                table["orderPrice"] = bill["orderPrice"];
                table["eatnum"] = bill["eatnum"];
                if (!string.IsNullOrEmpty((string)bill["joincode"])) table["joincode"] = bill["joincode"];
            }
            data.Upload("tableorder", bill);
            return CloudData.Ok(token.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The orders asked for, with their lines, pays, carts, records and pauses.</summary>
        static JObject AllTableData(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "mt_shop_id");
            var state = State(Branch(req, data));
            var codes = new HashSet<string>(((JArray)req.Json["ticketcodes"] ?? new JArray()).Values<string>());
            var orders = codes.Where(state.Orders.ContainsKey).Select(c => state.Orders[c]).ToList();
            Func<JObject, string, JArray> lines = (o, name) => new JArray(((o[name] as JArray) ?? new JArray()).Children<JObject>().Select(l =>
            {
                var line = new JObject(l) { ["ticketcode"] = o["ticketcode"] };
                if (name == "paydetails") { line["paycode"] = l["paytypecode"]; line["payname"] = l["paytypename"]; }
                else line["barcodes"] = l["barcode"];
                return line;
            }));
            var list = new JArray(orders.Select(o => { var b = new JObject(o); b.Remove("commoditys"); b.Remove("paydetails"); return b; }));
            Func<List<JObject>, JArray> mine = rows => new JArray(rows.Where(x => codes.Contains((string)x["ticketcode"])));
            return CloudData.Ok(new JObject
            {
                ["orderlist"] = list,
                ["orderdetaillist"] = new JArray(orders.SelectMany(o => lines(o, "commoditys"))),
                ["orderpaylist"] = new JArray(orders.SelectMany(o => lines(o, "paydetails"))),
                ["orderdiscountdetaillist"] = new JArray(),
                ["orderoperationrecordlist"] = mine(state.Records),
                ["orderdeviceshopcartlist"] = new JArray(),
                // The platform gives pause times as seconds since 1970, as the POS sends them when it replays.
                ["orderpausesdetaillist"] = new JArray(mine(state.Pauses).Children<JObject>().Select(p =>
                {
                    var row = new JObject(p);
                    foreach (var key in new[] { "starttime", "endtime" })
                    {
                        if (((string)p[key] ?? "").Contains("-")) row[key] = (long.Parse(CloudData.Millis((string)p[key])) / 1000).ToString(CultureInfo.InvariantCulture);
                    }
                    return row;
                })),
                ["orderpauseslist"] = new JArray()
            });
        }

        /// <summary>Keeps the request (shop cart, operation record, pause) among the branch's rows of that kind.</summary>
        static JObject Keep(CloudRequest req, CloudData data, Func<RestaurantState, List<JObject>> rows, params string[] need)
        {
            req.Need("access_code", "appcode", "mt_shop_id");
            var state = State(Branch(req, data));
            foreach (var key in need)
            {
                req.Value(key);
            }
            var row = (JObject)req.Json.DeepClone();
            row["createtime"] = Now();
            rows(state).Add(row);
            return CloudData.Ok(null);
        }

        static JObject CancelBilling(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno");
            var s = Branch(req, data);
            var state = State(s);
            var table = Table(s, req.Value("tableno"));
            JObject order;
            if (state.Orders.TryGetValue((string)table["tableTicketcode"] ?? "", out order))
            {
                order["orderstatus"] = "11";
                order["cancelremark"] = req["cancelremark"];
            }
            state.Locks.Remove((string)table["tableno"]);
            Free(table);
            return CloudData.Ok(null);
        }

        /// <summary>Locks a table for the calling device, or lets it go; another device's lock refuses both.</summary>
        static JObject Lock(CloudRequest req, CloudData data, bool take)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno");
            var s = Branch(req, data);
            var state = State(s);
            string device = req["deviceid"] ?? req["devicecode"] ?? "";
            foreach (var tableno in req.Value("tableno").Split(','))
            {
                Table(s, tableno);
                string holder;
                if (state.Locks.TryGetValue(tableno, out holder) && holder != device)
                {
                    return CloudData.Fail("table.locked", "桌台" + tableno + "已被其他设备锁定");
                }
            }
            foreach (var tableno in req.Value("tableno").Split(','))
            {
                if (take) state.Locks[tableno] = device;
                else state.Locks.Remove(tableno);
            }
            return CloudData.Ok(null);
        }

        /// <summary>Moves the order of one table to a free one.</summary>
        static JObject TurnTable(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "fromtableno", "totableno");
            var s = Branch(req, data);
            var state = State(s);
            JObject from = Table(s, req.Value("fromtableno")), to = Table(s, req.Value("totableno"));
            string ticketcode = (string)from["tableTicketcode"];
            if (string.IsNullOrEmpty(ticketcode))
            {
                return CloudData.Fail("table.not.open", "原桌台未开台");
            }
            if ((string)to["appointmentStatus"] != "3")
            {
                return CloudData.Fail("table.occupied", "目标桌台不是空闲状态");
            }
            foreach (var key in new[] { "appointmentStatus", "tableTicketcode", "diningTime", "orderPrice", "eatnum", "pausestatus" })
            {
                to[key] = from[key];
            }
            to["isturntable"] = "1";
            Free(from);
            JObject order;
            if (state.Orders.TryGetValue(ticketcode, out order))
            {
                order["tableno"] = to["tableno"];
                order["tablename"] = to["tablename"];
            }
            string holder;
            if (state.Locks.TryGetValue((string)from["tableno"], out holder))
            {
                state.Locks.Remove((string)from["tableno"]);
                state.Locks[(string)to["tableno"]] = holder;
            }
            return CloudData.Ok(null);
        }

        /// <summary>Joins the tables under a new join code; the join number runs on within the branch.</summary>
        static JObject JoinTable(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno");
            var s = Branch(req, data);
            var state = State(s);
            var tables = req.Value("tableno").Split(',').Select(t => Table(s, t)).ToList();
            int joinno = ++state.Joins;
            string joincode = "J" + (string)s.Branch["branchcode"] + joinno.ToString("D4", CultureInfo.InvariantCulture);
            foreach (var table in tables)
            {
                table["joincode"] = joincode;
                table["joinno"] = joinno.ToString(CultureInfo.InvariantCulture);
                table["isjoin"] = "1";
            }
            return CloudData.Ok(new JObject { ["joincode"] = joincode, ["joinno"] = joinno });
        }

        static JObject CancelJoin(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "joincode");
            var s = Branch(req, data);
            var tables = List(s, "tables").Where(t => (string)t["joincode"] == req.Value("joincode")).ToList();
            if (tables.Count == 0)
            {
                return CloudData.Fail("join.not.exists", "拼台不存在");
            }
            foreach (var t in tables)
            {
                t["joincode"] = "";
                t["joinno"] = "";
                t["isjoin"] = "0";
            }
            return CloudData.Ok(null);
        }

        /// <summary>status 1 starts a pause of the order (for pausestime minutes, or until ended); status 0 ends the running one.</summary>
        static JObject Pause(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "status");
            var state = State(Branch(req, data));
            string ticketcode = req.Value("ticketcode");
            var running = state.Pauses.FirstOrDefault(p => (string)p["ticketcode"] == ticketcode && (string)p["status"] == "1");
            if (req.Value("status") == "1")
            {
                if (running != null)
                {
                    return CloudData.Fail("table.paused", "当前桌台已暂停");
                }
                state.Pauses.Add(new JObject { ["ticketcode"] = ticketcode, ["starttime"] = req.Value("starttime"), ["pausestime"] = req["pausestime"], ["endtime"] = "", ["orderterminal"] = req["orderterminal"], ["status"] = "1", ["createtime"] = Now() });
                return CloudData.Ok(null);
            }
            if (running == null)
            {
                return CloudData.Fail("table.not.paused", "当前桌台未开始暂停");
            }
            running["endtime"] = string.IsNullOrEmpty(req["endtime"]) ? Now() : req["endtime"];
            running["status"] = "0";
            return CloudData.Ok(null);
        }

        static JObject BatchPauses(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno");
            var s = Branch(req, data);
            var state = State(s);
            var table = Table(s, req.Value("tableno"));
            foreach (var p in ((JArray)req.Json["suspendList"] ?? new JArray()).Children<JObject>())
            {
                var row = new JObject(p) { ["tableno"] = table["tableno"], ["status"] = "0", ["createtime"] = Now() };
                row["ticketcode"] = row["ticketcode"] ?? req["ticketcode"] ?? table["tableTicketcode"];
                state.Pauses.Add(row);
            }
            return CloudData.Ok(null);
        }

        /// <summary>The offline pauses of an order, sent again when the line comes back: they replace the order's pauses.</summary>
        static JObject SuspendMainPos(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "mt_shop_id");
            var state = State(Branch(req, data));
            foreach (var p in ((JArray)req.Json["pausesdetaillist"] ?? new JArray()).Children<JObject>())
            {
                state.Pauses.RemoveAll(x => (string)x["ticketcode"] == (string)p["ticketcode"] && (string)x["starttime"] == (string)p["starttime"]);
                state.Pauses.Add(new JObject(p));
            }
            return CloudData.Ok(null);
        }

        /// <summary>Sets a table's status; status 3 (free) lets its order go.</summary>
        static JObject TableStatus(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno", "appointmentStatus");
            var s = Branch(req, data);
            var table = Table(s, req.Value("tableno"));
            string status = req.Value("appointmentStatus");
            if (status == "3") Free(table);
            else table["appointmentStatus"] = status;
            return CloudData.Ok(null);
        }

        /// <summary>Sets the order's status; the table is freed when it is cleaned, else left to be cleaned (status 2).</summary>
        static JObject MainOrderStatus(CloudRequest req, CloudData data)
        {
            // A reversed order's status comes without its tables.
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "tableno", "iscleantable", "orderstatus");
            var s = Branch(req, data);
            var state = State(s);
            JObject order;
            if (state.Orders.TryGetValue(req.Value("ticketcode"), out order))
            {
                order["orderstatus"] = req["orderstatus"];
            }
            foreach (var tableno in req["tableno"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var table = Table(s, tableno);
                state.Locks.Remove(tableno);
                if (req["iscleantable"] == "1") Free(table);
                else
                {
                    table["appointmentStatus"] = "2";
                    table["tableTicketcode"] = "";
                }
            }
            return CloudData.Ok(null);
        }

        /// <summary>
        /// The request of the stock checks: the POS sends the page's request as a JSON string holding the JSON
        /// object; its access_code names the session.
        /// </summary>
        static JObject Inner(CloudRequest req, CloudData data, out Session s)
        {
            var inner = req.Json != null && req.Json.Type == JTokenType.String ? JObject.Parse((string)req.Json) : req.Json as JObject;
            if (inner == null)
            {
                throw new CloudError("param.missing", "缺少参数");
            }
            if (!data.Sessions.TryGetValue((string)inner["access_code"] ?? (string)inner["mt_shop_id"] ?? "", out s) || s.Branch == null)
            {
                throw new CloudError("token.invalid", "登录已失效，请重新登录");
            }
            return inner;
        }

        static decimal Amount(JObject line)
        {
            var v = line["amount"] ?? line["salenum"] ?? line["num"];
            return v == null ? 0 : decimal.Parse((string)v, CultureInfo.InvariantCulture);
        }

        /// <summary>A SKU's stock: the seed's storage less what the open orders hold.</summary>
        static JObject Stock(Session s, string skucode)
        {
            var row = List(s, "storages").FirstOrDefault(x => (string)x["skucode"] == skucode);
            decimal storage = row == null ? 0 : decimal.Parse((string)row["storagenum"], CultureInfo.InvariantCulture);
            decimal held = State(s).Occupied.Values.Sum(o => o.ContainsKey(skucode) ? o[skucode] : 0);
            return new JObject { ["skucode"] = skucode, ["storagenum"] = storage.ToString(CultureInfo.InvariantCulture), ["occupynum"] = held.ToString(CultureInfo.InvariantCulture), ["availablenum"] = (storage - held).ToString(CultureInfo.InvariantCulture), ["storagemanage"] = row == null ? "0" : "1" };
        }

        /// <summary>Whether each line of the order is in stock (SKUs without stock management always are).</summary>
        static JObject CheckSale(CloudRequest req, CloudData data)
        {
            Session s;
            var lines = ((JArray)Inner(req, data, out s)["orderInfo"] ?? new JArray()).Children<JObject>().Select(l =>
            {
                var stock = Stock(s, (string)l["skucode"]);
                stock["amount"] = l["amount"];
                stock["isenough"] = (string)stock["storagemanage"] == "0" || decimal.Parse((string)stock["availablenum"], CultureInfo.InvariantCulture) >= Amount(l) ? "1" : "0";
                return stock;
            }).ToList();
            return CloudData.Ok(new JObject { ["list"] = new JArray(lines), ["isenough"] = lines.All(l => (string)l["isenough"] == "1") ? "1" : "0" });
        }

        static JObject QueryStorage(CloudRequest req, CloudData data)
        {
            Session s;
            var asked = Inner(req, data, out s)["skucodes"] as JArray;
            var codes = asked != null ? asked.Values<string>() : List(s, "storages").Select(x => (string)x["skucode"]);
            return Page(codes.Select(c => Stock(s, c)).ToList());
        }

        /// <summary>
        /// businesstype 1: the order takes the lines' stock (refused when short); 2: it gives back the lines;
        /// 3 or 4: it gives back all it holds.
        /// </summary>
        static JObject OccupyRelease(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "businesstype");
            var s = Branch(req, data);
            var state = State(s);
            string ticketcode = req.Value("ticketcode");
            Dictionary<string, decimal> held;
            if (!state.Occupied.TryGetValue(ticketcode, out held))
            {
                state.Occupied[ticketcode] = held = new Dictionary<string, decimal>(StringComparer.Ordinal);
            }
            var lines = ((req.Json["commoditys"] as JArray) ?? new JArray()).Children<JObject>().ToList();
            string type = req.Value("businesstype");
            if (type == "1")
            {
                foreach (var l in lines)
                {
                    var stock = Stock(s, (string)l["skucode"]);
                    if ((string)stock["storagemanage"] == "1" && decimal.Parse((string)stock["availablenum"], CultureInfo.InvariantCulture) < Amount(l))
                    {
                        return CloudData.Fail("storage.not.enough", "库存不足:" + l["skucode"]);
                    }
                }
            }
            foreach (var l in lines)
            {
                string sku = (string)l["skucode"];
                decimal now = held.ContainsKey(sku) ? held[sku] : 0;
                if (type == "1") held[sku] = now + Amount(l);
                else if (type == "2") held[sku] = Math.Max(0, now - Amount(l));
            }
            if (type == "3" || type == "4")
            {
                state.Occupied.Remove(ticketcode);
            }
            return CloudData.Ok(null);
        }

        /// <summary>The stock held by the merged orders goes to the order they merge into.</summary>
        static JObject MergeStorage(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "originalorderinfo");
            var state = State(Branch(req, data));
            Dictionary<string, decimal> into;
            if (!state.Occupied.TryGetValue(req.Value("ticketcode"), out into))
            {
                state.Occupied[req.Value("ticketcode")] = into = new Dictionary<string, decimal>(StringComparer.Ordinal);
            }
            foreach (var o in ((JArray)req.Json["originalorderinfo"]).Children<JObject>())
            {
                Dictionary<string, decimal> from;
                if ((string)o["ticketcode"] == req["ticketcode"] || !state.Occupied.TryGetValue((string)o["ticketcode"], out from)) continue;
                foreach (var kv in from)
                {
                    into[kv.Key] = (into.ContainsKey(kv.Key) ? into[kv.Key] : 0) + kv.Value;
                }
                state.Occupied.Remove((string)o["ticketcode"]);
            }
            return CloudData.Ok(null);
        }

        /// <summary>Each new order takes its lines' stock from the order it is split from.</summary>
        static JObject SplitStorage(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "orders");
            var state = State(Branch(req, data));
            Dictionary<string, decimal> from;
            if (!state.Occupied.TryGetValue(req.Value("ticketcode"), out from))
            {
                state.Occupied[req.Value("ticketcode")] = from = new Dictionary<string, decimal>(StringComparer.Ordinal);
            }
            foreach (var o in ((JArray)req.Json["orders"]).Children<JObject>())
            {
                var to = new Dictionary<string, decimal>(StringComparer.Ordinal);
                foreach (var l in ((o["commoditys"] as JArray) ?? new JArray()).Children<JObject>())
                {
                    string sku = (string)l["skucode"];
                    decimal moved = Math.Min(from.ContainsKey(sku) ? from[sku] : 0, Amount(l));
                    if (from.ContainsKey(sku)) from[sku] -= moved;
                    to[sku] = (to.ContainsKey(sku) ? to[sku] : 0) + moved;
                }
                state.Occupied[(string)o["ticketcode"]] = to;
            }
            return CloudData.Ok(null);
        }

        /// <summary>A table order settled with another: its payments go to the other order.</summary>
        static JObject OrderForComTab(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "newticketcode");
            var state = State(Branch(req, data));
            JObject from, to;
            if (!state.Orders.TryGetValue(req.Value("ticketcode"), out from) || !state.Orders.TryGetValue(req.Value("newticketcode"), out to))
            {
                return CloudData.Fail("order.not.exists", "订单不存在");
            }
            var pays = (to["paydetails"] as JArray) ?? (JArray)(to["paydetails"] = new JArray());
            foreach (var pay in ((from["paydetails"] as JArray) ?? new JArray()).Children<JObject>().ToList())
            {
                pay["ticketcode"] = to["ticketcode"];
                pay["orderno"] = req["neworderno"];
                pays.Add(pay);
            }
            from["paydetails"] = new JArray();
            return CloudData.Ok(null);
        }

        static List<JObject> Reservations(Session s, string reservecode)
        {
            return List(s, "advancetables").Where(a => (string)a["reservecode"] == reservecode).ToList();
        }

        /// <summary>A reservation of each table for the time asked; a table reserved for that start refuses it.</summary>
        static JObject Reserve(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "tableno", "advanceStarttime");
            var s = Branch(req, data);
            var tables = req.Value("tableno").Split(',').Select(t => Table(s, t)).ToList();
            string start = req.Value("advanceStarttime");
            if (List(s, "advancetables").Any(a => (string)a["status"] == "1" && (string)a["advanceStarttime"] == start && tables.Any(t => (string)t["tableno"] == (string)a["tableno"])))
            {
                return CloudData.Fail("advance.time.occupied", "预订失败！该时间已被占用");
            }
            string reservecode = "R" + CloudData.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
            foreach (var table in tables)
            {
                var row = (JObject)req.Json.DeepClone();
                foreach (var key in new[] { "access_code", "account_id", "appcode", "mt_shop_id", "ismainpos", "page", "pageSize" })
                {
                    row.Remove(key);
                }
                row["reservecode"] = reservecode;
                row["shopcode"] = s.Shop["shopcode"];
                row["branchcode"] = s.Branch["branchcode"];
                row["tableno"] = table["tableno"];
                row["tablename"] = table["tablename"];
                row["status"] = string.IsNullOrEmpty(req["status"]) ? "1" : req["status"];
                row["createTime"] = row["updateTime"] = Now();
                ((JArray)s.Shop["advancetables"]).Add(row);
            }
            return CloudData.Ok(new JObject { ["reservecode"] = reservecode });
        }

        /// <summary>Changes a reservation (status 1) or cancels it (status -1).</summary>
        static JObject UpdateReservation(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "reservecode", "status");
            var rows = Reservations(Branch(req, data), req.Value("reservecode"));
            if (rows.Count == 0)
            {
                return CloudData.Fail("advance.not.exists", "未找到该预定信息");
            }
            foreach (var row in rows)
            {
                foreach (var key in new[] { "status", "advanceStarttime", "advanceEndtime", "guest", "guestTel", "guestNum", "guestSex", "remark", "minPay", "usercode", "expiredtime" })
                {
                    if (req[key] != null && (key == "status" || req["status"] == "1")) row[key] = req[key];
                }
                row["updateTime"] = Now();
            }
            return CloudData.Ok(null);
        }

        /// <summary>A member level's table price rule: tablestrategy 1 takes tablediscount per cent of the charge.</summary>
        static JObject MemberLevel(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "levelcode");
            var level = List(Branch(req, data), "memberlevels").FirstOrDefault(l => (string)l["levelcode"] == req.Value("levelcode"));
            if (level == null)
            {
                return CloudData.Fail("memberlevel.not.exists", "会员等级不存在");
            }
            return CloudData.Ok(new JObject
            {
                ["levelcode"] = level["levelcode"],
                ["levelname"] = level["levelname"],
                ["tablestrategy"] = level["tablestrategy"] ?? "0",
                ["tablediscount"] = level["tablediscount"] ?? ""
            });
        }

        /// <summary>
        /// Reverses a completed table order under a new ticket code (salebill.offset); the till's side (pos.salebill.offset)
        /// follows only a reversal the platform made.
        /// </summary>
        static JObject Offset(CloudRequest req, CloudData data, bool till)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "newticketcode", "offsetreason");
            var state = State(Branch(req, data));
            JObject order;
            if (!state.Orders.TryGetValue(req.Value("ticketcode"), out order))
            {
                return CloudData.Fail("order.not.exists", "订单不存在");
            }
            if (till)
            {
                if ((string)order["offsetticketcode"] != req.Value("newticketcode"))
                {
                    return CloudData.Fail("order.not.offset", "订单未冲销");
                }
                order["tilloffset"] = "1";
                return CloudData.Ok(null);
            }
            if ((string)order["orderstatus"] != "10")
            {
                return CloudData.Fail((string)order["orderstatus"] == "20" ? "order.offset.repeat" : "order.not.completed", (string)order["orderstatus"] == "20" ? "订单已冲销" : "订单未结账，不能冲销");
            }
            order["orderstatus"] = "20";
            order["offsetticketcode"] = req["newticketcode"];
            order["offsetreason"] = req["offsetreason"];
            data.Upload("salebilloffset", new JObject { ["ticketcode"] = req["ticketcode"], ["newticketcode"] = req["newticketcode"], ["offsetreason"] = req["offsetreason"] });
            return CloudData.Ok(null);
        }

        static JObject SentOrder(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "mainposorderid");
            JObject order;
            if (!State(Branch(req, data)).SentOrders.TryGetValue(req.Value("mainposorderid"), out order))
            {
                throw new CloudError("order.not.exists", "送餐单不存在");
            }
            return order;
        }

        /// <summary>
        /// A mobile device (4G) hands an order to the main till: the bill (ticketcode, tableno, billsource, lines) as the
        /// JSON body, kept Base64 as the till fetches it. Answers its mainposorderid.
        /// </summary>
        static JObject SendOrder(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "ticketcode", "tableno");
            var state = State(data.SessionOf(req, "access_code"));
            string id = "M" + (state.SentOrders.Count + 1).ToString("D6", CultureInfo.InvariantCulture);
            var bill = (JObject)req.Json.DeepClone();
            bill.Remove("access_code");
            state.SentOrders[id] = new JObject
            {
                ["mainposorderid"] = id,
                ["ticketcode"] = req["ticketcode"],
                ["tableno"] = req["tableno"],
                ["billsource"] = req["billsource"] ?? "4",
                ["billInfo"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(bill.ToString(Formatting.None))),
                ["sendstatus"] = "0"
            };
            return CloudData.Ok(new JObject { ["mainposorderid"] = id });
        }
    }
}
