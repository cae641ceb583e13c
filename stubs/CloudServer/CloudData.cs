// Stands in for the cloud platform's data: the seed file (shops with their branches, devices,
// licences and goods; users; OEM sites), read once, plus what the POS registers and uploads, kept
// in memory while the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// A token the platform handed out: an account token (account_id, after a phone sign-in) knows
    /// only the user; an access code (access_code / mt_shop_id) also knows the shop, and the branch
    /// once one is chosen.
    /// </summary>
    class Session
    {
        public string Token;
        public JObject User;
        public JObject Shop;
        public JObject Branch;
    }

    /// <summary>A QR sign-in the POS asked for; the app confirms it for a user and shop.</summary>
    class QrLogin
    {
        public string Uuid;
        public DateTime Created;
        public Session Confirmed;
    }

    class CloudData
    {
        public readonly JObject Seed;
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>(StringComparer.Ordinal);
        public readonly Dictionary<string, QrLogin> QrLogins = new Dictionary<string, QrLogin>(StringComparer.Ordinal);
        /// <summary>What the POS uploaded, by kind, in the order it came.</summary>
        public readonly Dictionary<string, JArray> Uploads = new Dictionary<string, JArray>(StringComparer.Ordinal);

        /// <summary>
        /// How far the platform's clock runs ahead of this machine's (--clock-offset, in minutes;
        /// negative: behind). The POS compares the platform's time with its own at sign-in; licence
        /// validity is judged by this machine's clock.
        /// </summary>
        public static TimeSpan ClockOffset;

        /// <summary>The platform's clock.</summary>
        public static DateTime Now => DateTime.Now + ClockOffset;

        public CloudData(JObject seed)
        {
            Seed = seed;
        }

        /// <summary>
        /// The seed file and the parts beside it named seed.*.json: a part's shops are joined to the
        /// seed's shop of the same shopcode (their lists appended) or added; its other keys are added.
        /// </summary>
        public static JObject LoadSeed(string file)
        {
            var seed = JObject.Parse(File.ReadAllText(file, Encoding.UTF8));
            var append = new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat };
            foreach (var partFile in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(file)), "seed.*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var part = JObject.Parse(File.ReadAllText(partFile, Encoding.UTF8));
                foreach (var shop in (part["shops"] ?? new JArray()).Children<JObject>())
                {
                    var same = seed["shops"].Children<JObject>().FirstOrDefault(s => (string)s["shopcode"] == (string)shop["shopcode"]);
                    if (same != null) same.Merge(shop, append);
                    else ((JArray)seed["shops"]).Add(shop);
                }
                part.Remove("shops");
                seed.Merge(part, append);
            }
            return seed;
        }

        public IEnumerable<JObject> Shops => Seed["shops"].Children<JObject>();

        public IEnumerable<JObject> Users => Seed["users"].Children<JObject>();

        public JObject Shop(string shopcode)
        {
            return Shops.FirstOrDefault(s => (string)s["shopcode"] == shopcode);
        }

        /// <summary>The shop, which must exist and be one of the user's.</summary>
        public JObject ShopOf(JObject user, string shopcode)
        {
            var shop = Shop(shopcode);
            if (shop == null)
            {
                throw new CloudError("shop.not.exists", "商户不存在:" + shopcode);
            }
            if (!user["shops"].Values<string>().Contains(shopcode))
            {
                throw new CloudError("shop.no.permission", "账号无此商户权限:" + shopcode);
            }
            return shop;
        }

        public static JObject Branch(JObject shop, string branchcode)
        {
            return shop["branches"].Children<JObject>().FirstOrDefault(b => (string)b["branchcode"] == branchcode);
        }

        /// <summary>The shop's only branch, or null when it has several.</summary>
        public static JObject SingleBranch(JObject shop)
        {
            var branches = shop["branches"].Children<JObject>().ToList();
            return branches.Count == 1 ? branches[0] : null;
        }

        /// <summary>A device as registered in any shop, with the shop it is in.</summary>
        public JObject Device(string deviceuniquecode, out JObject shop)
        {
            foreach (var s in Shops)
            {
                var d = s["devices"].Children<JObject>().FirstOrDefault(x => (string)x["deviceuniquecode"] == deviceuniquecode);
                if (d != null)
                {
                    shop = s;
                    return d;
                }
            }
            shop = null;
            return null;
        }

        /// <summary>
        /// Where the tokens handed out are kept (--sessions FILE), one "token userid shopcode branchcode" line
        /// each, so that they outlive a restart of the platform, as a line coming back finds its session.
        /// </summary>
        public static string SessionFile;

        public Session NewSession(JObject user, JObject shop, JObject branch)
        {
            var s = new Session { Token = Guid.NewGuid().ToString("N"), User = user, Shop = shop, Branch = branch };
            Sessions[s.Token] = s;
            if (SessionFile != null)
            {
                File.AppendAllText(SessionFile, string.Join(" ", s.Token, user["userid"], shop?["shopcode"] ?? "-", branch?["branchcode"] ?? "-") + "\n");
            }
            return s;
        }

        /// <summary>The sessions kept in SessionFile before this start.</summary>
        public void LoadSessions()
        {
            if (SessionFile == null || !File.Exists(SessionFile))
            {
                return;
            }
            foreach (var f in File.ReadAllLines(SessionFile).Select(l => l.Split(' ')).Where(f => f.Length == 4))
            {
                var shop = Shop(f[2]);
                Sessions[f[0]] = new Session { Token = f[0], User = Users.FirstOrDefault(u => (string)u["userid"] == f[1]), Shop = shop, Branch = shop == null ? null : Branch(shop, f[3]) };
            }
        }

        /// <summary>The session of the first of these parameters that holds a token, or a refusal.</summary>
        public Session SessionOf(CloudRequest req, params string[] keys)
        {
            foreach (var key in keys)
            {
                Session s;
                string token = req[key];
                if (!string.IsNullOrEmpty(token) && Sessions.TryGetValue(token, out s))
                {
                    return s;
                }
            }
            throw new CloudError("token.invalid", "登录已失效，请重新登录");
        }

        /// <summary>
        /// The page sends the password as typed or as its MD5 ("密码（MD5加密）"); either matches the
        /// seed's password.
        /// </summary>
        public static bool PasswordMatches(JObject user, string sent)
        {
            string stored = (string)user["password"];
            if (string.IsNullOrEmpty(sent) || string.IsNullOrEmpty(stored))
            {
                return false;
            }
            if (sent == stored)
            {
                return true;
            }
            using (var md5 = MD5.Create())
            {
                var hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(stored)).Select(b => b.ToString("x2")));
                return string.Equals(hex, sent, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>A seed time ("yyyy-MM-dd HH:mm:ss", local) as milliseconds since 1970 UTC, as text.</summary>
        public static string Millis(string time)
        {
            var t = DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return new DateTimeOffset(t).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        }

        public void Upload(string kind, JObject item)
        {
            JArray list;
            if (!Uploads.TryGetValue(kind, out list))
            {
                Uploads[kind] = list = new JArray();
            }
            list.Add(item);
        }

        public static JObject Ok(JToken data)
        {
            return new JObject { ["success"] = "1", ["errorCode"] = "", ["errorMsg"] = "", ["data"] = data };
        }

        public static JObject Fail(string code, string message)
        {
            return new JObject { ["success"] = "0", ["errorCode"] = code, ["errorMsg"] = message, ["data"] = null };
        }
    }
}
