// Stands in for the cloud platform's sell-out ("gu-qing") stock paths (EvderiaManager.CreateStock,
// UpdateStock, DeleteOneStock, and QueryAllSku, which the data load reads): it keeps the sell-out
// limit of each SKU of a branch as the POS sets, changes and removes it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class StockPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.pos.stms.storagesellout.create.v5/1.0.0/action"] = r => Create(r, data);
            paths["zl.bs.pos.stms.storagesellout.update.v5/1.0.0/action"] = r => Update(r, data);
            paths["zl.bs.pos.stms.storagesellout.delete.v5/1.0.0/action"] = r => Delete(r, data);
            paths["zl.bs.pos.stms.storagesellout.queryall.v5/1.0.0/action"] = r => QueryAll(r, data);
        }

        /// <summary>The limits held, by shop, branch and SKU: {shopcode, branchcode, skucode, spucode, commodityname, selloutstorage, timestamp}.</summary>
        static JObject Limits(CloudData data)
        {
            if (data.Seed["selloutstock"] == null)
            {
                data.Seed["selloutstock"] = new JObject();
            }
            return (JObject)data.Seed["selloutstock"];
        }

        static Session BranchSession(CloudRequest req, CloudData data)
        {
            var s = data.SessionOf(req, "mt_shop_id");
            if (s.Branch == null)
            {
                throw new CloudError("branch.not.selected", "未选择门店");
            }
            return s;
        }

        static decimal Quantity(string text)
        {
            decimal q;
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out q) || q < 0)
            {
                throw new CloudError("param.invalid", "估清数量有误:" + text);
            }
            return q;
        }

        /// <summary>A form POST: sellclearstorage is added to the SKU's limit (commodity, the JSON of the bill line).</summary>
        static JObject Create(CloudRequest req, CloudData data)
        {
            req.Need("sellclearstorage", "commodity", "account_id", "mt_shop_id", "appcode", "_version");
            var s = BranchSession(req, data);
            decimal add = Quantity(req["sellclearstorage"]);
            JObject commodity;
            try
            {
                commodity = JObject.Parse(req.Value("commodity"));
            }
            catch (JsonException)
            {
                throw new CloudError("param.invalid", "商品信息格式错误");
            }
            string sku = (string)commodity["skucode"];
            if (string.IsNullOrEmpty(sku))
            {
                throw new CloudError("param.missing", "缺少参数:skucode");
            }
            string key = s.Shop["shopcode"] + "/" + s.Branch["branchcode"] + "/" + sku;
            var limit = (JObject)Limits(data)[key] ?? new JObject
            {
                ["shopcode"] = s.Shop["shopcode"], ["branchcode"] = s.Branch["branchcode"], ["skucode"] = sku,
                ["spucode"] = commodity["spucode"], ["commodityname"] = commodity["commodityname"], ["selloutstorage"] = "0"
            };
            limit["selloutstorage"] = (Quantity((string)limit["selloutstorage"]) + add).ToString(CultureInfo.InvariantCulture);
            limit["timestamp"] = Stamp();
            Limits(data)[key] = limit;
            return CloudData.Ok(limit);
        }

        /// <summary>A GET: the limit goes from oldselloutstorage, which must be the one held, to newselloutstorage.</summary>
        static JObject Update(CloudRequest req, CloudData data)
        {
            req.Need("oldselloutstorage", "newselloutstorage", "branchcode", "skucode", "account_id", "mt_shop_id", "appcode", "_version");
            var limit = Held(req, data);
            if (Quantity((string)limit["selloutstorage"]) != Quantity(req["oldselloutstorage"]))
            {
                throw new CloudError("stock.changed", "估清数量已变更，请刷新后重试");
            }
            limit["selloutstorage"] = Quantity(req["newselloutstorage"]).ToString(CultureInfo.InvariantCulture);
            limit["timestamp"] = Stamp();
            return CloudData.Ok(limit);
        }

        /// <summary>A GET: the SKU's limit is removed.</summary>
        static JObject Delete(CloudRequest req, CloudData data)
        {
            req.Need("branchcode", "skucode", "operate", "account_id", "mt_shop_id", "appcode", "_version");
            var limit = Held(req, data);
            limit.Parent.Remove();
            return CloudData.Ok(null);
        }

        /// <summary>A GET: the limits of the session's branch, as data.list [{spucode, skucode, selloutstorage, timestamp}].</summary>
        static JObject QueryAll(CloudRequest req, CloudData data)
        {
            req.Need("branchcode", "account_id", "mt_shop_id", "appcode", "_version");
            var s = BranchSession(req, data);
            if (req["branchcode"] != (string)s.Branch["branchcode"])
            {
                throw new CloudError("branch.no.permission", "门店与登录门店不符:" + req["branchcode"]);
            }
            var list = new JArray();
            foreach (var limit in Limits(data).PropertyValues().Cast<JObject>().Where(l => (string)l["shopcode"] == (string)s.Shop["shopcode"] && (string)l["branchcode"] == req["branchcode"]))
            {
                list.Add(new JObject { ["spucode"] = limit["spucode"], ["skucode"] = limit["skucode"], ["selloutstorage"] = limit["selloutstorage"], ["timestamp"] = limit["timestamp"] });
            }
            return CloudData.Ok(new JObject { ["list"] = list });
        }

        /// <summary>Now, as the milliseconds the POS compares its pushes by.</summary>
        static string Stamp()
        {
            return new DateTimeOffset(CloudData.Now).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The limit of branchcode/skucode, which must be one of the session's shop.</summary>
        static JObject Held(CloudRequest req, CloudData data)
        {
            var s = data.SessionOf(req, "mt_shop_id");
            string branch = req.Value("branchcode");
            if (CloudData.Branch(s.Shop, branch) == null)
            {
                throw new CloudError("branch.not.exists", "门店不存在:" + branch);
            }
            var limit = (JObject)Limits(data)[s.Shop["shopcode"] + "/" + branch + "/" + req.Value("skucode")];
            if (limit == null)
            {
                throw new CloudError("stock.not.exists", "未设置估清:" + req["skucode"]);
            }
            return limit;
        }
    }
}
