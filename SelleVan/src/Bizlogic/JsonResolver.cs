/*
 * Fetches text over HTTP GET with a five-second timeout. ParseJson returns the body unchanged and
 * turns any failure into an empty string. ParseJsonXml lets failures propagate and converts an XML
 * body into JSON text for dynamic access.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace SelleVan.Bizlogic
{
    /// <summary>
    /// 解析Json
    /// </summary>
    public class JsonResolver : IJsonResolver
    {
        /// <summary>
        /// 解析json字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string ParseJson(string url)
        {
            try
            {
                HttpWebRequest _httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                _httpWebRequest.KeepAlive = false;
                _httpWebRequest.Method = "GET";
                _httpWebRequest.Timeout = 5000;
                _httpWebRequest.ContentType = "application/json;characterSet:UTF-8";
                using (Stream resStream = _httpWebRequest.GetResponse().GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(resStream, Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // The empty string covers bad addresses, timeouts and HTTP errors alike.
                return "";
            }
        }
      public string ParseJsonXml(string url)
      {
        HttpWebRequest _httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
        _httpWebRequest.KeepAlive = false;
        _httpWebRequest.Method = "GET";
        _httpWebRequest.Timeout = 5000;
        _httpWebRequest.ContentType = "application/json;characterSet:UTF-8";
        using (Stream resStream = _httpWebRequest.GetResponse().GetResponseStream())
        {
          using (StreamReader sr = new StreamReader(resStream, Encoding.UTF8))
          {
            string content = sr.ReadToEnd();
            XmlDocument xmlDocument= new XmlDocument();
            // With no resolver set, DTDs and external entities referenced by the response are not
            // fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(content);
            // The root element becomes the top-level property, so <Config><md5>ab</md5></Config>
            // becomes {"Config":{"md5":"ab"}}, the shape that CheckUpdateH5 reads as
            // jsonObj.Config.md5.
            string jsonText = JsonConvert.SerializeXmlNode(xmlDocument);
            return jsonText;
          }
        }
      }
    }
}
