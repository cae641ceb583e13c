// Stands in for the cloud platform's reading of a POS request: the parameters of the query string
// and of the body in the styles the POS sends (HttpHelper.Get query, Post form, PostInfo and
// HttpPost JSON), kept as sent: the POS joins "k=v&k=v" without URL-encoding.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    class CloudRequest
    {
        /// <summary>The path without its leading slashes: "//x" and "/x" are the same path.</summary>
        public readonly string Path;
        public readonly string Body;
        /// <summary>The body when it came as JSON (PostInfo, HttpPost, a sub POS's forwarded call).</summary>
        public readonly JToken Json;
        public readonly NameValueCollection Headers;
        /// <summary>Query and body parameters together; a body value wins over a query value.</summary>
        public readonly Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.Ordinal);

        public CloudRequest(HttpListenerRequest r)
        {
            Headers = r.Headers;
            string raw = r.RawUrl;
            int q = raw.IndexOf('?');
            Path = (q < 0 ? raw : raw.Substring(0, q)).TrimStart('/');
            if (q >= 0)
            {
                // The client's Uri escapes what a URL cannot carry (spaces, quotes, braces), so the
                // query is unescaped; '+' stays a '+'.
                Split(raw.Substring(q + 1), true);
            }
            using (var reader = new StreamReader(r.InputStream, Encoding.UTF8))
            {
                Body = reader.ReadToEnd();
            }
            if (Body.Length == 0)
            {
                return;
            }
            if ((r.ContentType ?? "").Contains("application/json"))
            {
                Json = JToken.Parse(Body);
                var obj = Json as JObject;
                if (obj != null)
                {
                    foreach (var p in obj.Properties())
                    {
                        Params[p.Name] = p.Value.Type == JTokenType.Null ? null
                            : p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
                    }
                }
            }
            else
            {
                // Form bodies are taken byte for byte: values hold JSON and Base64.
                Split(Body, false);
            }
        }

        /// <summary>
        /// Splits "k=v&amp;k=v" on '&amp;' and the first '='. A piece without '=' belongs to the value
        /// before it, which held a '&amp;' of its own (systemversion "windows&amp;v1.0.0.0").
        /// </summary>
        void Split(string text, bool unescape)
        {
            string last = null;
            foreach (var piece in text.Split('&'))
            {
                int eq = piece.IndexOf('=');
                if (eq < 0 && last != null)
                {
                    Params[last] += "&" + (unescape ? Uri.UnescapeDataString(piece) : piece);
                    continue;
                }
                if (eq < 0)
                {
                    continue;
                }
                last = unescape ? Uri.UnescapeDataString(piece.Substring(0, eq)) : piece.Substring(0, eq);
                Params[last] = unescape ? Uri.UnescapeDataString(piece.Substring(eq + 1)) : piece.Substring(eq + 1);
            }
        }

        public string this[string key]
        {
            get
            {
                string v;
                return Params.TryGetValue(key, out v) ? v : null;
            }
        }

        /// <summary>
        /// Fails unless every key was sent (an empty value counts as sent: the POS adds null fields
        /// as "k="). appcode must be the POS's own and _version the "V5_" the helpers add.
        /// </summary>
        public void Need(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (!Params.ContainsKey(key))
                {
                    throw new CloudError("param.missing", "缺少参数:" + key);
                }
            }
            if (Array.IndexOf(keys, "appcode") >= 0 && this["appcode"] != "stableposv5_h5-1")
            {
                throw new CloudError("appcode.invalid", "应用编码错误:" + this["appcode"]);
            }
            if (Array.IndexOf(keys, "_version") >= 0 && !(this["_version"] ?? "").StartsWith("V5_", StringComparison.Ordinal))
            {
                throw new CloudError("version.invalid", "版本参数错误:" + this["_version"]);
            }
        }

        /// <summary>The value of a key that must be sent and not empty.</summary>
        public string Value(string key)
        {
            string v = this[key];
            if (string.IsNullOrEmpty(v))
            {
                throw new CloudError("param.missing", "缺少参数:" + key);
            }
            return v;
        }
    }

    /// <summary>A refusal: answered as success "0" with this code and message.</summary>
    class CloudError : Exception
    {
        public readonly string Code;

        public CloudError(string code, string message) : base(message)
        {
            Code = code;
        }
    }
}
