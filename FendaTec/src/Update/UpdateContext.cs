using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace FendaTec.Update
{
    /// <summary>
    /// Holds the settings and results of one update run. TaskID is fixed when the instance is
    /// created, so each new context gets its own id.
    /// </summary>
    public class UpdateContext
    {
        /// <summary>
        /// 内存中的升级描述数据 url下的web_file_config.xml
        /// </summary>
        public string UpdateInfoTextInMemory { get; set; }

        /// <summary>
        /// 升级信息对象
        /// </summary>
        public WebUpdateInfo UpdateInfo { get; set; }

        /// <summary>
        /// 当前已安装的升级包版本
        /// </summary>
        public Version CurrentVersion { get; set; }

        /// <summary>
        /// Only code inside this assembly can set this.
        /// </summary>
        public bool CurrentVersionTooLow { get; internal set; }


        /// <summary>
        /// 最新升级包 xml 配置文件地址
        /// </summary>
        public string UpdateServerPath { get; set; } = "http://updates.example/h5web/html/{0}/{1}/{2}";



        /// <summary>
        /// 最新升级包 xml 配置文件名
        /// </summary>
        public string UpdateServerFile { get; set; } = "web_file_config.xml";

        /// <summary>
        /// 目标环境
        /// </summary>
        public string updateServerEnv { get; set; } = "sim";


        /// <summary>
        /// 存在升级包
        /// </summary>
        public bool HasUpdate { get; internal set; }

        /// <summary>
        /// 最新升级包覆盖目录 填写相对路径
        /// </summary>
        public string CoverPath { get; set; }

        /// <summary>
        /// 升级包大小描述
        /// </summary>
        public string PackageSize { get; set; }

        /// <summary>
        /// 更新文件临时目录
        /// </summary>
        public string TempPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");

        /// <summary>
        /// 最新升级 压缩包文件路径
        /// </summary>
        public string DownloadFile { get; set; }

        /// <summary>
        /// 覆盖升级 解压目录名
        /// </summary>
        public string UnZipPath { get; set; } = "unzip";

        /// <summary>
        /// 覆盖升级 备份目录名
        /// </summary>
        public string BackPath { get; set; } = "backup";

        /// <summary>
        /// 本次更新任务唯一标识
        /// </summary>
        public string TaskID { get; } = Guid.NewGuid().ToString();
    }


    /// <summary>
    /// XmlSerializer maps each public property to an XML element of the same name under the
    /// "update" root. Renaming a property changes which element it reads.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "update")]
    public class WebUpdateInfo
    {
        /// <summary>
        /// 客户端前端版本
        /// </summary>
        public string html_version { get; set; }

        /// <summary>
        /// html需要的最小前端版本
        /// </summary>
        public string html_minimum_version { get; set; }

        /// <summary>
        /// 客户端后部版本
        /// </summary>
        public string endpoint_minimum_version { get; set; }
        /// <summary>
        /// 需要强制更新
        /// </summary>
        public bool must_update { get; set; }

        /// <summary>
        /// 强制更新时，是否需要用户确跟
        /// </summary>
        public bool is_prompt_user_before_automatic_upgrade { get; set; }

        /// <summary>
        /// 升级包信息
        /// </summary>
        public List<package> packages { get; set; }

        /// <summary>
        /// 升级包名
        /// </summary>
        public string package_name { get; set; }

        /// <summary>
        /// 升级包md5
        /// </summary>
        public string md5 { get; set; }

        /// <summary>
        /// 升级包大小描述
        /// </summary>
        public long size { get; set; }
        public string pwd { get; set; }
        /// <summary>
        /// 最新升级包覆盖目录 填写相对路径
        /// </summary>
        public string cover_path { get; set; }

        /// <summary>
        /// XML booleans accept only "true", "false", "1" or "0". Other text, such as "True", makes
        /// deserialization throw.
        /// </summary>
        public bool roll_backup { get; set; }

        public string update_mode { get; set; }

    }

    /// <summary>
    /// Items in the packages list are read from elements named after this type, "package". Renaming
    /// the class changes the element name expected.
    /// </summary>
    public class package
    {

        public string file { get; set; }
        /// <summary>
        /// 最新升级包覆盖目录 填写相对路径
        /// </summary>
        public string cover_path { get; set; }

        public string cover_mode { get; set; }

        public bool roll_backup { get; set; }

        public string update_mode { get; set; }

        /// <summary>
        /// When the element is absent, the value stays 0. An empty element fails to parse as a
        /// number.
        /// </summary>
        public long package_size { get; set; }


        /// <summary>
        /// 升级包md5
        /// </summary>
        public string md5 { get; set; }
    }

}
