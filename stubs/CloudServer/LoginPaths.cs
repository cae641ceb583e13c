// Stands in for the cloud platform's sign-in paths (EvderiaManager: PhoneLogin, ShopLogin,
// GetShopList, SelectShop, OnlineCheck, GetBranchList, SelectBranch, GenerateqrCode, CheckLogin,
// GetOemInfo) and the session paths read after it (GetUserData, Savemiletconfig,
// Queryapplicationexpirestime). All arrive through HttpHelper.Get: query parameters plus _version.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class LoginPaths
    {
        /// <summary>How long a QR sign-in waits for the app before it counts as expired.</summary>
        static readonly TimeSpan QrLifetime = TimeSpan.FromMinutes(5);

        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.unite.user.doLogin.v5/1.0.0/action"] = r => PhoneLogin(r, data);
            paths["zl.bs.pos.urms.yxlpos.username.login.v5/1.0.0/action"] = r => ShopLogin(r, data);
            paths["zl.bs.pos.urms.yxlpos.getshoplist.v5/1.0.0/action"] = r => GetShopList(r, data);
            paths["zl.bs.pos.urms.yxl.judgesinglebranch.login.v5/1.0.0/action"] = r => SelectShop(r, data);
            paths["zl.bs.pos.urmsv5.device.onlinecheck.v5/1.0.0/action"] = r => OnlineCheck(r, data);
            paths["zl.bs.pos.urms.yxlpos.getbranchlist.v5/1.0.0/action"] = r => GetBranchList(r, data);
            paths["zl.bs.pos.urms.yxlpos.selectbranch.login.v5/1.0.0/action"] = r => SelectBranch(r, data);
            paths["zl.bs.pos.urms.yxlpos.generateqrcode.v5/1.0.0/action"] = r => GenerateQrCode(r, data);
            paths["zl.bs.pos.urms.yxlpos.checklogin.v5/1.0.0/action"] = r => CheckLogin(r, data);
            paths["standin/app/qrconfirm"] = r => AppConfirmQr(r, data);
            paths["zl.bs.yxl.queryOemStatus.v5/1.0.0/action"] = r => OemStatus(r, data);
            paths["zl.bs.pos.cash.getuserdata.v5/1.0.0/action"] = r => GetUserData(r, data);
            paths["zl.bs.pos.pays.miletconfig.savemiletconfig.v5/1.0.0/action"] = r => SaveMiletConfig(r, data);
            paths["zl.bs.zl.pos.user.queryapplicationexpirestime.v5/1.0.0/action"] = r => ExpiresTime(r, data);
        }

        /// <summary>Phone (account) and password: hands out an account token.</summary>
        static JObject PhoneLogin(CloudRequest req, CloudData data)
        {
            req.Need("appcode", "identitykey", "certificate", "identitytype", "reqyzm", "platfromcode", "yztype", "_version");
            string phone = req.Value("identitykey");
            var user = data.Users.FirstOrDefault(u => (string)u["phone"] == phone);
            if (user == null)
            {
                return CloudData.Fail("user.not.exists", "账号不存在");
            }
            if (!CloudData.PasswordMatches(user, req["certificate"]))
            {
                return CloudData.Fail("user.password.error", "账号或密码错误");
            }
            if ((string)user["userstate"] != "1")
            {
                return CloudData.Fail("user.disabled", "账号已停用");
            }
            var s = data.NewSession(user, null, null);
            return CloudData.Ok(new JObject
            {
                ["user"] = new JObject
                {
                    ["uid"] = user["userid"],
                    ["username"] = user["username"],
                    ["nickname"] = user["nickname"],
                    ["userstate"] = user["userstate"],
                    ["registersource"] = user["registersource"],
                    ["phone"] = user["phone"],
                    ["token"] = s.Token
                },
                ["status"] = user["userstate"]
            });
        }

        /// <summary>Merchant number, staff number and password: an access code for the shop.</summary>
        static JObject ShopLogin(CloudRequest req, CloudData data)
        {
            req.Need("appcode", "shopcode", "username", "password", "devicetype", "deviceuniquecode", "systemversion", "mtsshopflag", "industryversion", "_version");
            var shop = data.Shop(req.Value("shopcode"));
            if (shop == null)
            {
                return CloudData.Fail("shop.not.exists", "商户不存在:" + req["shopcode"]);
            }
            string username = req.Value("username");
            var user = data.Users.FirstOrDefault(u => (string)u["username"] == username && u["shops"].Values<string>().Contains((string)shop["shopcode"]));
            if (user == null || !CloudData.PasswordMatches(user, req["password"]))
            {
                return CloudData.Fail("user.password.error", "员工号或密码错误");
            }
            if ((string)user["userstate"] != "1")
            {
                return CloudData.Fail("user.disabled", "账号已停用");
            }
            var branch = CloudData.SingleBranch(shop);
            var s = data.NewSession(user, shop, branch);
            return CloudData.Ok(new JObject
            {
                ["mt_shop_id"] = s.Token,
                ["singlebranch"] = branch != null ? "1" : "0",
                ["branchcode"] = branch != null ? (string)branch["branchcode"] : "",
                ["access_code"] = s.Token
            });
        }

        /// <summary>The user's shops, filtered and paged as asked.</summary>
        static JObject GetShopList(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "mt_shop_id", "appcode", "uid", "pageSize", "page", "mtsshopflag", "industryversion", "shopkeyword", "queryshopcode", "queryshopname", "_version");
            var s = data.SessionOf(req, "account_id", "mt_shop_id");
            CheckUid(req, s);
            string keyword = req["shopkeyword"] ?? "", code = req["queryshopcode"] ?? "", name = req["queryshopname"] ?? "";
            var shops = s.User["shops"].Values<string>().Select(data.Shop).Where(x => x != null)
                .Where(x => ((string)x["shopcode"]).Contains(keyword) || ((string)x["shopname"]).Contains(keyword))
                .Where(x => ((string)x["shopcode"]).Contains(code) && ((string)x["shopname"]).Contains(name))
                .Select(x => new JObject
                {
                    ["shopcode"] = x["shopcode"],
                    ["shopname"] = x["shopname"],
                    ["industryid"] = x["industryid"],
                    ["shopflag"] = x["shopflag"],
                    ["branchcount"] = x["branches"].Count(),
                    ["singlebranch"] = CloudData.SingleBranch(x) != null ? "1" : "0"
                });
            return CloudData.Ok(Page(req, shops));
        }

        /// <summary>Choosing a shop: an access code for it, with its branch when it has only one.</summary>
        static JObject SelectShop(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "appcode", "toshopcode", "deviceuniquecode", "devicetype", "mtsshopflag", "industryversion", "_version");
            var s = data.SessionOf(req, "account_id");
            var shop = data.ShopOf(s.User, req.Value("toshopcode"));
            var branch = CloudData.SingleBranch(shop);
            var access = data.NewSession(s.User, shop, branch);
            JObject inShop;
            var device = data.Device(req["deviceuniquecode"], out inShop);
            bool registeredHere = branch != null && device != null && inShop == shop && (string)device["branchcode"] == (string)branch["branchcode"];
            return CloudData.Ok(new JObject
            {
                ["mt_shop_id"] = access.Token,
                ["singlebranch"] = branch != null ? "1" : "0",
                ["access_code"] = access.Token,
                ["regiesterinfo"] = registeredHere ? device.ToString(Formatting.None) : "",
                ["branchcode"] = branch != null ? (string)branch["branchcode"] : ""
            });
        }

        /// <summary>Whether the device may go on line in the branch: "1" yes, "0" the device is disabled.</summary>
        static JObject OnlineCheck(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "appcode", "mt_shop_id", "deviceuniquecode", "devicetype", "branchcode", "mtsshopflag", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            if (s.Shop == null || CloudData.Branch(s.Shop, req.Value("branchcode")) == null)
            {
                return CloudData.Fail("branch.not.exists", "门店不存在:" + req["branchcode"]);
            }
            JObject inShop;
            var device = data.Device(req.Value("deviceuniquecode"), out inShop);
            bool disabled = device != null && (string)device["status"] != "1";
            return CloudData.Ok(new JObject
            {
                ["status"] = disabled ? "0" : "1",
                ["errorMsg"] = disabled ? "设备已停用" : ""
            });
        }

        /// <summary>The branches of the chosen shop (toshopcode, or the access code's shop), paged.</summary>
        static JObject GetBranchList(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "appcode", "uid", "toshopcode", "pageSize", "page", "username", "mt_shop_id", "access_code", "deviceid", "branchkeyword", "querybranchname", "querybranchcode", "_version");
            var s = data.SessionOf(req, "access_code", "mt_shop_id", "account_id");
            CheckUid(req, s);
            var shop = data.ShopOf(s.User, ShopCode(req, s));
            string keyword = req["branchkeyword"] ?? "", code = req["querybranchcode"] ?? "", name = req["querybranchname"] ?? "";
            var branches = shop["branches"].Children<JObject>()
                .Where(b => ((string)b["branchcode"]).Contains(keyword) || ((string)b["branchname"]).Contains(keyword))
                .Where(b => ((string)b["branchcode"]).Contains(code) && ((string)b["branchname"]).Contains(name))
                .Select(b => new JObject(b) { ["shopcode"] = shop["shopcode"] });
            return CloudData.Ok(Page(req, branches));
        }

        /// <summary>
        /// Choosing a branch registers the device there (a disabled device is refused, and a branch
        /// keeps one main cashier) and hands out an access code for shop and branch.
        /// </summary>
        static JObject SelectBranch(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "appcode", "toshopcode", "branchcode", "deviceuniquecode", "devicetype", "uid", "mt_shop_id", "access_code", "deviceid", "systemversion", "mtsshopflag", "industryversion", "_version");
            var s = data.SessionOf(req, "access_code", "mt_shop_id", "account_id");
            CheckUid(req, s);
            var shop = data.ShopOf(s.User, ShopCode(req, s));
            var branch = CloudData.Branch(shop, req.Value("branchcode"));
            if (branch == null)
            {
                return CloudData.Fail("branch.not.exists", "门店不存在:" + req["branchcode"]);
            }

            string code = req.Value("deviceuniquecode");
            string role = req["cashierrole"];
            JObject inShop;
            var device = data.Device(code, out inShop);
            if (device != null && (string)device["status"] != "1")
            {
                return CloudData.Fail("device.disabled", "设备已停用");
            }
            if (role == "1" && shop["devices"].Children<JObject>().Any(d => (string)d["branchcode"] == (string)branch["branchcode"]
                && (string)d["cashierrole"] == "1" && (string)d["deviceuniquecode"] != code))
            {
                return CloudData.Fail("main.cashier.device.already.exists", "该门店已有主收银设备");
            }
            if (device == null)
            {
                device = new JObject { ["deviceuniquecode"] = code, ["devicename"] = code, ["status"] = "1" };
            }
            else if (inShop != shop)
            {
                device.Remove();
            }
            if (device.Parent == null)
            {
                ((JArray)shop["devices"]).Add(device);
            }
            device["branchcode"] = branch["branchcode"];
            device["devicetype"] = req.Value("devicetype");
            device["systemversion"] = req["systemversion"];
            device["registertime"] = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(role))
            {
                device["cashierrole"] = role;
                device["maincashierflag"] = req["maincashierflag"];
                device["maincashierip"] = req["maincashierip"];
            }

            var access = data.NewSession(s.User, shop, branch);
            return CloudData.Ok(new JObject
            {
                ["access_code"] = access.Token,
                ["regiesterinfo"] = device.ToString(Formatting.None),
                ["branchcode"] = branch["branchcode"],
                ["singlebranch"] = CloudData.SingleBranch(shop) != null ? "1" : "0"
            });
        }

        /// <summary>A QR sign-in for the app to scan: its uuid.</summary>
        static JObject GenerateQrCode(CloudRequest req, CloudData data)
        {
            req.Need("appcode", "account_id", "mt_shop_id", "deviceid", "access_code", "platform", "_version");
            var qr = new QrLogin { Uuid = Guid.NewGuid().ToString("N"), Created = CloudData.Now };
            data.QrLogins[qr.Uuid] = qr;
            return CloudData.Ok(new JObject { ["uuid"] = qr.Uuid });
        }

        /// <summary>The state of a QR sign-in: waiting, expired, or confirmed with its access code.</summary>
        static JObject CheckLogin(CloudRequest req, CloudData data)
        {
            req.Need("appcode", "uuid", "deviceid", "access_code", "account_id", "mt_shop_id", "platform", "_version");
            QrLogin qr;
            if (!data.QrLogins.TryGetValue(req.Value("uuid"), out qr))
            {
                return CloudData.Fail("qrcode.not.exists", "二维码不存在");
            }
            if (qr.Confirmed == null)
            {
                bool expired = CloudData.Now - qr.Created > QrLifetime;
                return CloudData.Ok(new JObject { ["expiredstatus"] = expired ? "1" : "0", ["loginstatus"] = "0" });
            }
            var s = qr.Confirmed;
            return CloudData.Ok(new JObject
            {
                ["expiredstatus"] = "0",
                ["loginstatus"] = "1",
                ["access_code"] = s.Token,
                ["shopcode"] = s.Shop["shopcode"],
                ["singlebranch"] = s.Branch != null ? "1" : "0",
                ["username"] = s.User["username"]
            });
        }

        /// <summary>
        /// Not a POS path: stands for the phone app that scans the QR code and confirms the sign-in
        /// for its user (phone, password) and one of the user's shops.
        /// </summary>
        static JObject AppConfirmQr(CloudRequest req, CloudData data)
        {
            QrLogin qr;
            if (!data.QrLogins.TryGetValue(req.Value("uuid"), out qr))
            {
                return CloudData.Fail("qrcode.not.exists", "二维码不存在");
            }
            if (CloudData.Now - qr.Created > QrLifetime)
            {
                return CloudData.Fail("qrcode.expired", "二维码已过期");
            }
            string phone = req.Value("phone");
            var user = data.Users.FirstOrDefault(u => (string)u["phone"] == phone);
            if (user == null || !CloudData.PasswordMatches(user, req["password"]))
            {
                return CloudData.Fail("user.password.error", "账号或密码错误");
            }
            var shop = data.ShopOf(user, req.Value("shopcode"));
            qr.Confirmed = data.NewSession(user, shop, CloudData.SingleBranch(shop));
            return CloudData.Ok(new JObject { ["uuid"] = qr.Uuid });
        }

        /// <summary>Whether an OEM site is enabled (status "1").</summary>
        static JObject OemStatus(CloudRequest req, CloudData data)
        {
            req.Need("oemcode", "domainname", "applicationcode", "_version");
            string oemcode = req.Value("oemcode");
            var oem = data.Seed["oems"].Children<JObject>().FirstOrDefault(o => (string)o["oemcode"] == oemcode);
            if (oem == null)
            {
                return CloudData.Fail("oem.not.exists", "OEM站点不存在:" + oemcode);
            }
            return CloudData.Ok(new JObject { ["status"] = oem["status"] });
        }

        /// <summary>
        /// The signed-in user, shop and branch of an access code, with the platform's time
        /// (requesttime, which the POS compares with its own clock) and the licence expiry.
        /// </summary>
        static JObject GetUserData(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "mt_shop_id", "account_id", "appcode", "_version");
            var s = Branched(req, data);
            req.Value("deviceuniquecode");
            JObject user = s.User, shop = s.Shop, branch = s.Branch;
            var licence = shop["licences"].Children<JObject>().FirstOrDefault(l => (string)l["applicationcode"] == "ZZ000001");
            return CloudData.Ok(new JObject
            {
                ["basicmap"] = new JObject
                {
                    ["usermap"] = new JObject
                    {
                        ["requesttime"] = CloudData.Now.ToString("ddd MMM dd HH:mm:ss 'CST' yyyy", new CultureInfo("en-US")),
                        ["account"] = user["phone"],
                        ["username"] = user["username"],
                        ["userid"] = user["userid"],
                        ["nickname"] = user["nickname"],
                        ["fullname"] = user["fullname"]
                    },
                    ["shopmap"] = new JObject
                    {
                        ["shopcode"] = shop["shopcode"],
                        ["shopname"] = shop["shopname"],
                        ["industryid"] = shop["industryid"],
                        ["shopflag"] = shop["shopflag"],
                        ["basicmap"] = new JObject { ["regchannel"] = shop["regchannel"] }
                    },
                    ["branchmap"] = new JObject
                    {
                        ["branchcode"] = branch["branchcode"],
                        ["branchname"] = branch["branchname"]
                    }
                },
                ["user"] = new JObject
                {
                    ["userid"] = user["userid"],
                    ["account"] = user["phone"],
                    ["username"] = user["username"],
                    ["nickname"] = user["nickname"],
                    ["fullname"] = user["fullname"]
                },
                ["shop"] = new JObject
                {
                    ["shopcode"] = shop["shopcode"],
                    ["shopname"] = shop["shopname"],
                    ["industryid"] = shop["industryid"],
                    ["shopflag"] = shop["shopflag"]
                },
                ["branch"] = new JObject(branch),
                ["expirestime"] = licence != null ? CloudData.Millis((string)licence["expirestime"]) : ""
            });
        }

        /// <summary>Keeps the device's MAC address as the POS reports it.</summary>
        static JObject SaveMiletConfig(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "devicemac", "mt_shop_id", "account_id", "appcode", "_version");
            var s = Branched(req, data);
            data.Upload("miletconfig", new JObject
            {
                ["shopcode"] = s.Shop["shopcode"],
                ["branchcode"] = s.Branch["branchcode"],
                ["deviceuniquecode"] = req.Value("deviceuniquecode"),
                ["devicemac"] = req["devicemac"],
                ["time"] = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            });
            return CloudData.Ok(null);
        }

        /// <summary>The shop's licences for the asked applications, as the seed has them.</summary>
        static JObject ExpiresTime(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "applications", "account_id", "appcode", "mt_shop_id", "_version");
            var s = Branched(req, data);
            var asked = req.Value("applications").Split(',');
            var list = new JArray();
            foreach (var l in s.Shop["licences"].Children<JObject>().Where(l => asked.Contains((string)l["applicationcode"])))
            {
                string millis = CloudData.Millis((string)l["expirestime"]);
                bool valid = long.Parse(millis, CultureInfo.InvariantCulture) > DateTimeOffset.Now.ToUnixTimeMilliseconds();
                list.Add(new JObject
                {
                    ["applicationcode"] = l["applicationcode"],
                    ["expirestime"] = millis,
                    ["status"] = valid ? "1" : "0"
                });
            }
            return CloudData.Ok(list);
        }

        /// <summary>The access code's session, which must have a branch; mt_shop_id is the same code.</summary>
        static Session Branched(CloudRequest req, CloudData data)
        {
            var s = data.SessionOf(req, "access_code");
            if (req["mt_shop_id"] != s.Token)
            {
                throw new CloudError("token.invalid", "mt_shop_id与access_code不符");
            }
            if (s.Branch == null)
            {
                throw new CloudError("branch.not.selected", "未选择门店");
            }
            return s;
        }

        /// <summary>A uid, when sent, must be the session user's.</summary>
        static void CheckUid(CloudRequest req, Session s)
        {
            if (!string.IsNullOrEmpty(req["uid"]) && req["uid"] != (string)s.User["userid"])
            {
                throw new CloudError("token.invalid", "uid与登录账号不符");
            }
        }

        /// <summary>toshopcode, or the shop the access code was given for.</summary>
        static string ShopCode(CloudRequest req, Session s)
        {
            if (!string.IsNullOrEmpty(req["toshopcode"]))
            {
                return req["toshopcode"];
            }
            if (s.Shop == null)
            {
                throw new CloudError("shop.not.exists", "未选择商户");
            }
            return (string)s.Shop["shopcode"];
        }

        /// <summary>{list, page, pageSize, totalRecords} for page (from 1) and pageSize.</summary>
        static JObject Page(CloudRequest req, IEnumerable<JObject> items)
        {
            int page, size;
            if (!int.TryParse(req["page"], out page) || page < 1 || !int.TryParse(req["pageSize"], out size) || size < 1)
            {
                throw new CloudError("param.invalid", "分页参数错误");
            }
            var all = items.ToList();
            return new JObject
            {
                ["list"] = new JArray(all.Skip((page - 1) * size).Take(size)),
                ["page"] = page,
                ["pageSize"] = size,
                ["totalRecords"] = all.Count
            };
        }
    }
}
