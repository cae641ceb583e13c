/*
 * Finds IP addresses in two ways: the machine's public address from remote services, and the
 * requesting client's address from the current ASP.NET request. GetExtenalIpAddress_0 caches its
 * result in the static ip field, while GetExportIP fetches again on every call. IP reads forwarded
 * headers first and then the connection address. DenaryIp turns that result into a number with the
 * same arithmetic that toDenaryIp applies to any string, and IsIPAddress does the format checks.
 * IP and DenaryIp read HttpContext.Current, so they only work while a request is being handled.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace FendaTec.Utils
{
    public  class IPAddressUtils:Page
    {
        /// <summary>
        /// Shared cache for GetExtenalIpAddress_0. A null or empty value means nothing has been
        /// fetched yet.
        /// </summary>
        public static string ip = "";

        public static string GetExtenalIpAddress_0()
        {
            // After a lookup succeeds, later calls return the cached value without a network
            // request.
            if (!string.IsNullOrEmpty(ip))
            {
                return ip;
            }
            try
            {
                using (WebClient wc = new WebClient())
                {
                    //获取外网信息地址目前很多，如： http://txt.go.sohu.com/ip/soip （搜狐）  http://1212.ip138.com/ic.asp   http://www.3322.org/dyndns/getip  ...找找别的看看，返回的值格式不一样改改就是了
                        var htmlData = wc.DownloadData("http://pv.sohu.com/cityjson?ie=utf-8");
                    //取外网IP的网页 脚本中有 var returnCitySN = { "cip": ..., "cid": ..., "cname": ... };
                    string[] data = Encoding.UTF8.GetString(htmlData).Split('=');
                    for (int i = 0; i < data.Length; i++)
                    {
                        //切割脚本var returnCitySN 成数组，找出带左大括号的值 即  { "cip": ..., "cid": ..., "cname": ... };
                        if (data[i].IndexOf('{') != -1)
                        {
                            //去掉分号
                            string json = data[i].Trim(';');
                            //把上一步取的左大括号的值转为dynamic类型 以便按属性获取对象（这个地方tryparse应该好一些）
                            dynamic ipp = JsonConvert.DeserializeObject<dynamic>(json);
                            //取到cip值
                            ip = ipp.cip;
                            // If the JSON has no cip member, ip becomes null. Null does not count
                            // as cached, so the next call fetches again.
                            return ip;
                        }
                    }

                    // No piece contained '{', so this returns the cache, which is still empty.
                    return ip;
                }
            }
            catch (Exception ex)
            {

                // Network or parse failures return an empty string and leave the cache unset, so a
                // later call tries again.
                return "";
            }
        }
        /// <summary>
        /// 电信通用协议，获取外网IP(出口IP)
        /// </summary>
        /// <returns>外网IP</returns>
        public static string GetExportIP()
        {
            // 电信通用协议，超级强大~
            var url = "http://www.ip.cn/getip.php?action=getip&ip_url=&from=web";

            // 定义请求url
            var req = WebRequest.Create(url);

            // 获取请求的响应
            var resp = req.GetResponse();

            // 获取相应的文本流
            var stream = resp.GetResponseStream();

            // 定义编码类型  为系统默认编码
            Encoding encode = System.Text.Encoding.Default;

            // 将文本流按系统默认编码读取为文本
            var sr = new StreamReader(stream, encode);

            // 输出所有的文件
            var all = sr.ReadToEnd();

            // 把所有的数字 转 为000+所有数字（如将 000123 000456处理为000000123 000000456）
            all = Regex.Replace(all, @"(\d+)", "000$1");

            // 把所有的 大于2个0的数字（如 000123 000456） 转换为 大于三个小于6个的数字（此时：就变为123  456）
            all = Regex.Replace(all, @"0+(\d{3})", "$1");

            // 定义正则查询模式  用匹配 ip地址   这正则厉害啦
            Regex re = new Regex(@"(\d{3}\.\d{3}\.\d{3}\.\d{3})");

            // 执行正则表达式  获取外网ip地址
            return Regex.Replace(re.Match(all).Groups[1].Value, @"0*(\d+)", "$1");
        }


        /// <summary>
        /// IP地址转化为数值型
        /// </summary>
        public static long toDenaryIp(string ip)
        {
            long denaryIp = 0;

            string myIP = ip;
            // A string with no dot returns 0. A string with a dot but fewer than four parts makes
            // GetValue throw, and a non-numeric part makes long.Parse throw.
            if (myIP.LastIndexOf(".") > -1)
            {
                string[] myIpArray = myIP.Split('.');

                denaryIp = long.Parse(myIpArray.GetValue(0).ToString()) * 256 * 256 * 256 + long.Parse(myIpArray.GetValue(1).ToString()) * 256 * 256 + long.Parse(myIpArray.GetValue(2).ToString()) * 256 + long.Parse(myIpArray.GetValue(3).ToString()) - 1;


            }

            return denaryIp;
        }


        /// <summary>
        /// Applies the same arithmetic as toDenaryIp to the IP property, so it has the same -1
        /// offset. It returns 0 when the client address has no dot, such as an IPv6 address.
        /// </summary>
        public static long DenaryIp
        {
            get
            {
                long denaryIp = 0;
                string myIP = IP;
                if (myIP.LastIndexOf(".") > -1)
                {
                    string[] myIpArray = myIP.Split('.');

                    denaryIp = long.Parse(myIpArray.GetValue(0).ToString()) * 256 * 256 * 256 + long.Parse(myIpArray.GetValue(1).ToString()) * 256 * 256 + long.Parse(myIpArray.GetValue(2).ToString()) * 256 + long.Parse(myIpArray.GetValue(3).ToString()) - 1;


                }
                return denaryIp;
            }
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        public static string IP
        {
            get
            {
                string clientIP = string.Empty;
                // X-Forwarded-For can list several addresses. A well-formed public-looking entry
                // from it is preferred over the connection address.
                clientIP = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (null != clientIP && clientIP != string.Empty)
                {
                    if (clientIP.IndexOf(".") == -1)
                    {
                        clientIP = null;
                    }
                    else if (clientIP.IndexOf(",") != -1)
                    {
                        clientIP = clientIP.Replace(" ", "");
                        string[] forwardedIps = clientIP.Split(",;".ToCharArray());
                        for (int i = 0; i < forwardedIps.Length; i++)
                        {
                            // IsIPAddress guarantees at least seven characters, so the Substring
                            // calls cannot run past the end. Entries starting with "10.",
                            // "192.168" or "172.16." are skipped.
                            if (IsIPAddress(forwardedIps[i])
                                && forwardedIps[i].Substring(0, 3) != "10."
                                && forwardedIps[i].Substring(0, 7) != "192.168"
                                && forwardedIps[i].Substring(0, 7) != "172.16.")
                            {
                                return forwardedIps[i];
                            }
                        }
                        // No entry was acceptable, so the code falls through to REMOTE_ADDR.
                        clientIP = null;
                    }
                    else
                    {
                        // A single forwarded value is returned as is when it is well-formed,
                        // without the private-prefix checks.
                        if (IsIPAddress(clientIP))
                        {
                            return clientIP;
                        }
                        clientIP = null;
                    }
                }

                if (null == clientIP || clientIP == string.Empty)
                {
                    // Reached when the header was missing or every value in it was rejected.
                    clientIP = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                // 如果以上二者都获取不到，则直接读取ip （尤其是当用户手动设置proxy时）
                if (null == clientIP || clientIP == string.Empty)
                {
                    clientIP = System.Web.HttpContext.Current.Request.UserHostAddress;
                }
                return clientIP;

            }
        }


        /// <summary>
        /// 判断是否是IP地址
        /// </summary>
        /// <param name="str1"></param>
        /// <returns></returns>
        public static bool IsIPAddress(string str1)
        {
            if (str1 == null || str1 == string.Empty || str1.Length < 7 || str1.Length > 15) return false;

            string regformat = @"^\d{1,3}[\.]\d{1,3}[\.]\d{1,3}[\.]\d{1,3}$";

            Regex regex = new Regex(regformat, RegexOptions.IgnoreCase);
            return regex.IsMatch(str1);

        }
    }
}
