// Stands in for the cloud platform's basic-data paths that the POS's data load (CommodityService,
// "loadCommodityData", and the loaders it calls) and its promotion load (LoadingSaleActivity) read,
// answered from the signed-in shop of the seed. Each path reads these lists of the seed's shop (a
// seed part seed.<area>.json may fill them for its own shop; a list the shop lacks answers empty):
//   checkcommodity.change, commodity.checkIsdownload   spus, skus (their change times)
//   data.getuids, dcms.pos.data.getpackageuids         spus, skus (uidsoperatetype: 3 batches,
//                                                      1 file, 2 file and batches; uidsdelayms);
//                                                      packagegroups' uids for the package path
//   standin/data/goodsfile                             spus, skus as the SQLite file of fileurl
//   yxlpos.data.getskus, yxlpos.data.getspus           skus, spus
//   data.getpropertys                                  categories, links, units, specs, groups
//   data.getmbstmssalemsdatas                          comboactivities
//   stablepos.data.getpaysdatas                        paytypes, paytypecodemaplist, paytypeuserset
//   member.getLoadingMemberlevelsData                  memberlevels
//   paymemberlevel.queryMemberPayList                  memberpaylist
//   salems.increment.getLoadingSaleActivityIds/Data    saleactivities ({id, content})
//   dcms.recipe.queryrecipe                            practices
//   stablepos.data.getreciperelations                  reciperelations, recipecontents
//   package.group.list, package.group.detail.list      packagegroups, packagegroupdetails
//   common.packfeemanage.query                         packfeemanage (one object or null)
//   dcms.privateroom.fee                               privaterooms
//   dcms.cutlerycommodity.fee                          cutleryfees
//   assistant.getassistantlistforapp                   assistants
//   com.queryPosChargesSetPage                         chargesets
//   table.getTableRequiredMenuListLoad                 requiredmenus
//   dcms.return.reason.query                           refundreasons
//   config.querySoftwareBlackList                      softwareblacklist
//   download.queryantiplugininfo                       antipluginswitch (a value)
// standin/admin/data changes the data while the server runs (see Admin); a changed or removed
// record of spus, skus or saleactivities is what the next incremental load picks up.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class DataLoadPaths
    {
        /// <summary>The platform's goods tables as the POS's file load copies them (SPUEntity, SKUEntity).</summary>
        static readonly string[] SpuColumns = ("uid shopcode branchcode spucode commodityname commoditypic saleprice categorycode categoryname category1code "
            + "category2code category3code category4code mnemonic unitcode unitname commoditystatus commoditytype pricing createtime required validtime plu "
            + "speclevel updownstatus memberpricelv1 memberpricelv2 memberpricelv3 memberpricelv4 memberpricelv5 memberpricelv6 specname01 specvalues01 "
            + "specname02 specname03 originplace recipes cashordernum combineexptype commodityclassify groupcodes returnflag storagemanage unitlevel").Split(' ');

        static readonly string[] SkuColumns = ("uid shopcode branchcode spucode saleprice commodityclassify memberpricelv1 memberpricelv2 memberpricelv3 "
            + "memberpricelv4 memberpricelv5 memberpricelv6 specvalue01 specvalue02 specvalue03 skucode required commoditystatus updownstatus pricing "
            + "categoryname plu commodityname mnemonic speclevel barcode extbarcodes combineexptype currentpriceflag selloutnum unitcodesconfig").Split(' ');

        const string TimeFormat = "yyyyMMddHHmmssfff";

        /// <summary>When each record (shopcode/list/key) last changed; records not changed since the start count from then.</summary>
        static readonly Dictionary<string, DateTime> Changed = new Dictionary<string, DateTime>(StringComparer.Ordinal);

        /// <summary>When a record of a shop's list (shopcode/list) was last changed or removed.</summary>
        static readonly Dictionary<string, DateTime> ListChanged = new Dictionary<string, DateTime>(StringComparer.Ordinal);

        static readonly DateTime Started = CloudData.Now;

        static readonly object Lock = new object();

        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            Func<string, string> v5 = p => "zl.bs." + p + ".v5/1.0.0/action";
            paths[v5("pos.checkcommodity.change")] = r => CheckChange(r, data);
            paths[v5("pos.dcms.commodity.checkIsdownload")] = r => Answer(r, data, s => new JObject { ["status"] = true });
            paths[v5("zl.pos.data.getuids")] = r => Uids(r, data, false);
            paths[v5("pos.dcms.pos.data.getpackageuids")] = r => Uids(r, data, true);
            paths["standin/data/goodsfile"] = r => GoodsFile(r, data);
            paths[v5("pos.dcms.yxlpos.data.getskus")] = r => Answer(r, data, s => new JObject { ["commodityskus"] = Records(s, "skus", r.Value("skuuids"), SkuColumns) });
            paths[v5("pos.dcms.yxlpos.data.getspus")] = r => Answer(r, data, s => new JObject { ["commodityspus"] = Records(s, "spus", r.Value("spuuids"), SpuColumns) });
            paths[v5("zl.pos.data.getpropertys")] = r => Answer(r, data, s => new JObject
            {
                ["categorys"] = List(s, "categories"),
                ["categorytree"] = Tree(List(s, "categories"), ""),
                ["links"] = List(s, "links"),
                ["units"] = List(s, "units"),
                ["specs"] = List(s, "specs"),
                ["groups"] = List(s, "groups")
            });
            paths[v5("zl.pos.data.getmbstmssalemsdatas")] = r => Answer(r, data, s => new JObject { ["comboactivitybasic"] = List(s, "comboactivities") });
            paths[v5("stablepos.data.getpaysdatas")] = r => Answer(r, data, s => new JObject
            {
                ["paytypepos"] = new JArray(List(s, "paytypes").Where(p => (string)p["status"] == "1")),
                ["paytypecodemaplist"] = List(s, "paytypecodemaplist"),
                ["paytypeuserset"] = List(s, "paytypeuserset"),
                ["paytypesbasic"] = new JObject { ["paytypes"] = List(s, "paytypes") }
            });
            paths[v5("zl.pos.mbms.member.getLoadingMemberlevelsData")] = r => Answer(r, data, s => new JObject { ["memberlevels"] = List(s, "memberlevels") });
            paths[v5("stablepos.paymemberlevel.queryMemberPayList")] = r => Answer(r, data, s => List(s, "memberpaylist"));
            paths[v5("pos.salems.increment.getLoadingSaleActivityIds")] = r => ActivityIds(r, data);
            paths[v5("pos.salems.increment.getLoadingSaleActivityData")] = r => Answer(r, data, s =>
            {
                var ids = JArray.Parse(r.Value("actids")).Values<string>().ToList();
                return new JArray(List(s, "saleactivities").Where(a => ids.Contains((string)a["id"])));
            });
            paths[v5("pos.dcms.recipe.queryrecipe")] = r => Answer(r, data, s => Page(List(s, "practices")));
            paths[v5("pos.stablepos.data.getreciperelations")] = r => Answer(r, data, s => new JObject
            {
                ["reciperelationlist"] = List(s, "reciperelations"),
                ["recipecontentlist"] = List(s, "recipecontents")
            });
            paths[v5("pos.mt.dcms.package.group.list")] = r => Answer(r, data, s => Page(List(s, "packagegroups")));
            paths[v5("pos.mt.dcms.package.group.detail.list")] = r => Answer(r, data, s => Page(List(s, "packagegroupdetails")));
            paths[v5("pos.dcms.common.packfeemanage.query")] = r => Answer(r, data, s => s["packfeemanage"]);
            paths[v5("pos.dcms.privateroom.fee")] = r => Answer(r, data, s => List(s, "privaterooms"));
            paths[v5("pos.dcms.cutlerycommodity.fee")] = r => Answer(r, data, s => List(s, "cutleryfees"));
            paths[v5("zl.pos.mbms.assistant.getassistantlistforapp")] = r => Answer(r, data, s => List(s, "assistants"));
            paths[v5("pos.com.queryPosChargesSetPage")] = r => Answer(r, data, s => Page(List(s, "chargesets")));
            paths[v5("pos.table.getTableRequiredMenuListLoad")] = r => Answer(r, data, s => Page(List(s, "requiredmenus")));
            paths[v5("pos.dcms.return.reason.query")] = r => Answer(r, data, s => Page(List(s, "refundreasons")));
            paths[v5("pos.posmsv5.config.querySoftwareBlackList")] = r => Answer(r, data, s => Page(List(s, "softwareblacklist")));
            paths[v5("pos.pays.download.queryantiplugininfo")] = r => Answer(r, data, s => new JObject { ["antipluginswitch"] = (string)s["antipluginswitch"] ?? "0" });
            paths["standin/admin/data"] = r => Admin(r, data);
        }

        /// <summary>The shop of the access code the POS sends as mt_shop_id (some paths send no access_code).</summary>
        static JObject ShopOf(CloudRequest req, CloudData data)
        {
            req.Need("appcode", "mt_shop_id");
            return data.SessionOf(req, "mt_shop_id", "access_code").Shop;
        }

        static JObject Answer(CloudRequest req, CloudData data, Func<JObject, JToken> answer)
        {
            var shop = ShopOf(req, data);
            lock (Lock)
            {
                return CloudData.Ok(answer(shop));
            }
        }

        static JArray List(JObject shop, string name)
        {
            return shop[name] as JArray ?? new JArray();
        }

        static JObject Page(JArray list)
        {
            return new JObject { ["page"] = 1, ["pageSize"] = list.Count, ["totalRecords"] = list.Count, ["list"] = list };
        }

        /// <summary>The categories under a parent, each with its own under "children".</summary>
        static JArray Tree(JArray categories, string parent)
        {
            return new JArray(categories.Children<JObject>().Where(c => ((string)c["parentcode"] ?? "") == parent).Select(c =>
            {
                var node = new JObject(c);
                node["children"] = Tree(categories, (string)c["categorycode"]);
                return node;
            }));
        }

        static string Key(JObject record)
        {
            return (string)record["uid"] ?? (string)record["id"];
        }

        static DateTime ChangeTime(JObject shop, string list, JObject record)
        {
            DateTime t;
            return Changed.TryGetValue(shop["shopcode"] + "/" + list + "/" + Key(record), out t) ? t : Started;
        }

        /// <summary>A requesttime the POS sent back; empty (a full load) or unreadable means from the beginning.</summary>
        static DateTime Since(string requesttime)
        {
            DateTime t;
            return DateTime.TryParseExact(requesttime ?? "", TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? t : DateTime.MinValue;
        }

        /// <summary>Records of the list changed after since.</summary>
        static List<JObject> ChangedSince(JObject shop, string list, DateTime since)
        {
            return List(shop, list).Children<JObject>().Where(r => ChangeTime(shop, list, r) > since).ToList();
        }

        static bool ListChangedSince(JObject shop, string list, DateTime since)
        {
            DateTime t;
            return ChangedSince(shop, list, since).Count > 0
                || (ListChanged.TryGetValue(shop["shopcode"] + "/" + list, out t) && t > since);
        }

        /// <summary>Whether goods changed since the POS's last load (always, for a POS that never loaded).</summary>
        static JObject CheckChange(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "branchcode", "lastrequesttime", "_version");
            return Answer(req, data, s =>
            {
                var since = Since(req["lastrequesttime"]);
                return new JObject { ["ischange"] = ListChangedSince(s, "spus", since) || ListChangedSince(s, "skus", since) };
            });
        }

        /// <summary>
        /// The uids of all goods (the POS deletes those it holds that are not listed) and of those
        /// changed since lastrequesttime, in batches of breaksize, or as a file to download
        /// (uidsoperatetype 1 or 2). The package path answers the goods of the package groups.
        /// </summary>
        static JObject Uids(CloudRequest req, CloudData data, bool packages)
        {
            req.Need("access_code", "lastrequesttime", "branchcode", "deviceuniquecode", "breaksize", "_version");
            // A slow platform: the shop's uidsdelayms holds the answer back (the time a load can be cancelled in).
            Thread.Sleep((int?)ShopOf(req, data)["uidsdelayms"] ?? 0);
            return Answer(req, data, s =>
            {
                string now = CloudData.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
                var since = Since(req["lastrequesttime"]);
                var groupSpus = new HashSet<string>(List(s, "packagegroups").Select(g => (string)g["packagegroupspuuid"]));
                Func<string, List<JObject>> all = list => List(s, list).Children<JObject>()
                    .Where(r => !packages || groupSpus.Contains((string)r["uid"])).ToList();
                var spus = all("spus");
                var skus = all("skus");
                var spuCodes = new HashSet<string>(spus.Select(r => (string)r["spucode"]));
                if (packages)
                {
                    skus = skus.Where(k => spuCodes.Contains((string)k["spucode"])).ToList();
                }
                var changedSpus = spus.Where(r => ChangeTime(s, "spus", r) > since).Select(Key).ToList();
                var changedSkus = skus.Where(r => ChangeTime(s, "skus", r) > since).Select(Key).ToList();
                int operatetype = (int?)s["uidsoperatetype"] ?? 3;
                int breaksize = Math.Max(1, int.Parse(req.Value("breaksize"), CultureInfo.InvariantCulture));
                var answer = new JObject
                {
                    ["operatetype"] = operatetype,
                    ["allspuuids"] = string.Join(",", spus.Select(Key)),
                    ["allskuuids"] = string.Join(",", skus.Select(Key)),
                    ["requesttime"] = now,
                    ["fileurl"] = "",
                    ["filetype"] = "0",
                    ["increasespuuids"] = Batches(operatetype == 1 ? new List<string>() : changedSpus, breaksize, "spuuids"),
                    ["increaseskuuids"] = Batches(operatetype == 1 ? new List<string>() : changedSkus, breaksize, "skuuids")
                };
                if (operatetype == 1 || operatetype == 2)
                {
                    answer["fileurl"] = "http://" + req.Headers["Host"] + "/standin/data/goodsfile?shopcode=" + s["shopcode"]
                        + "&since=" + (since == DateTime.MinValue ? "" : req["lastrequesttime"]);
                }
                return answer;
            });
        }

        static JObject Batches(List<string> uids, int size, string name)
        {
            var batches = new JArray();
            for (int i = 0; i < uids.Count; i += size)
            {
                batches.Add(new JObject { [name] = string.Join(",", uids.Skip(i).Take(size)) });
            }
            return new JObject { ["uidnum"] = uids.Count.ToString(CultureInfo.InvariantCulture), ["uidsarray"] = batches };
        }

        /// <summary>The records of the list whose uid is one of uids, with every column of the platform's table.</summary>
        static JArray Records(JObject shop, string list, string uids, string[] columns)
        {
            var asked = new HashSet<string>(uids.Split(','));
            return new JArray(List(shop, list).Children<JObject>().Where(r => asked.Contains(Key(r))).Select(r => Full(r, columns)));
        }

        static JObject Full(JObject record, string[] columns)
        {
            var full = new JObject();
            foreach (var c in columns)
            {
                full[c] = (string)record[c] ?? "";
            }
            return full;
        }

        /// <summary>
        /// The file of a getuids fileurl: a SQLite database with the tables SPUEntity and SKUEntity
        /// holding the goods changed since the given requesttime (all of them when empty).
        /// </summary>
        static JObject GoodsFile(CloudRequest req, CloudData data)
        {
            var shop = data.Shop(req.Value("shopcode"));
            if (shop == null)
            {
                throw new CloudError("shop.not.exists", "商户不存在");
            }
            string file = Path.Combine(Path.GetTempPath(), "cloudserver-goods-" + Guid.NewGuid().ToString("N") + ".db");
            lock (Lock)
            {
                var since = Since(req["since"]);
                using (var db = new SQLiteConnection("Data Source=" + file))
                {
                    db.Open();
                    using (var tx = db.BeginTransaction())
                    {
                        Table(db, "SPUEntity", SpuColumns, ChangedSince(shop, "spus", since));
                        Table(db, "SKUEntity", SkuColumns, ChangedSince(shop, "skus", since));
                        tx.Commit();
                    }
                }
            }
            return new JObject { [Program.FileAnswer] = file };
        }

        static void Table(SQLiteConnection db, string table, string[] columns, List<JObject> records)
        {
            using (var create = new SQLiteCommand("CREATE TABLE " + table + " (" + string.Join(",", columns.Select(c => c + " TEXT")) + ")", db))
            {
                create.ExecuteNonQuery();
            }
            using (var insert = new SQLiteCommand("INSERT INTO " + table + " VALUES (" + string.Join(",", columns.Select(c => "@" + c)) + ")", db))
            {
                foreach (var r in records)
                {
                    insert.Parameters.Clear();
                    foreach (var c in columns)
                    {
                        insert.Parameters.AddWithValue("@" + c, (string)r[c] ?? "");
                    }
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The promotions: all ids (initids) and those changed since lastreqtime (incrementids);
        /// reqtime is the time to send back next.
        /// </summary>
        static JObject ActivityIds(CloudRequest req, CloudData data)
        {
            req.Need("lastreqtime", "infplatform", "_version");
            return Answer(req, data, s =>
            {
                var since = Since(req["lastreqtime"]);
                return new JObject
                {
                    ["reqtime"] = CloudData.Now.ToString(TimeFormat, CultureInfo.InvariantCulture),
                    ["initids"] = new JArray(List(s, "saleactivities").Children<JObject>().Select(Key)),
                    ["incrementids"] = new JArray(ChangedSince(s, "saleactivities", since).Select(Key))
                };
            });
        }

        /// <summary>
        /// Changes a shop's data, as the platform's back office does: a JSON body
        /// {"shopcode", "list", "upsert": [records], "delete": [uids or ids]} replaces or adds the
        /// records of the list (matched by uid, else id) and removes the others named; {"shopcode",
        /// "set": {name: value}} sets values of the shop (uidsoperatetype, antipluginswitch,
        /// packfeemanage, …). Answers the list's count.
        /// </summary>
        static JObject Admin(CloudRequest req, CloudData data)
        {
            var body = req.Json as JObject ?? throw new CloudError("param.missing", "需要JSON请求体");
            var shop = data.Shop((string)body["shopcode"]) ?? throw new CloudError("shop.not.exists", "商户不存在:" + body["shopcode"]);
            lock (Lock)
            {
                var now = CloudData.Now;
                foreach (var p in (body["set"] as JObject ?? new JObject()).Properties())
                {
                    shop[p.Name] = p.Value;
                }
                string name = (string)body["list"];
                if (name == null)
                {
                    return CloudData.Ok(null);
                }
                var list = shop[name] as JArray;
                if (list == null)
                {
                    shop[name] = list = new JArray();
                }
                var removed = new HashSet<string>((body["delete"] ?? new JArray()).Values<string>());
                foreach (var r in list.Children<JObject>().Where(r => removed.Contains(Key(r))).ToList())
                {
                    r.Remove();
                }
                foreach (var r in (body["upsert"] ?? new JArray()).Children<JObject>())
                {
                    var old = list.Children<JObject>().FirstOrDefault(o => Key(o) == Key(r));
                    if (old != null)
                    {
                        old.Replace(r);
                    }
                    else
                    {
                        list.Add(r);
                    }
                    Changed[shop["shopcode"] + "/" + name + "/" + Key(r)] = now;
                }
                ListChanged[shop["shopcode"] + "/" + name] = now;
                return CloudData.Ok(new JObject { ["count"] = list.Count });
            }
        }
    }
}
