using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Device.ACS_TM_TOLEDODll
{
    /// <summary>
    /// 任务文件处理:数据文件和任务文件写入临时目录,再按任务下发到秤(TCP)
    /// </summary>
    public class ToledoUtils
    {
        private readonly string ip;
        private readonly string port;
        private readonly string typeName;
        private readonly string dataFile;
        private readonly string taskFile;
        private readonly string resultFile;
        private volatile bool cancel;
        private static readonly Encoding encoding = Encoding.GetEncoding("GB2312");

        /// <summary>
        /// 是否删除原先的数据
        /// </summary>
        public bool ClearData { get; set; }

        public ToledoUtils(string ip, string port, string tempPath, string flag, string typeName)
        {
            this.ip = ip;
            this.port = port;
            this.typeName = typeName;
            dataFile = Path.Combine(tempPath, flag + ".dat");
            taskFile = Path.Combine(tempPath, flag + ".task");
            resultFile = Path.Combine(tempPath, flag + ".result");
        }

        /// <summary>
        /// 新建数据
        /// </summary>
        public void BuildData()
        {
            File.WriteAllText(dataFile, "", encoding);
        }

        /// <summary>
        /// 新建任务
        /// </summary>
        public void BuildTask()
        {
            var lines = new List<string> { "TYPE," + typeName };
            if (ClearData)
                lines.Add("CLEAR");
            lines.Add("DATA," + Path.GetFileName(dataFile));
            File.WriteAllLines(taskFile, lines, encoding);
        }

        /// <summary>
        /// 加入商品,必填项为空的商品回调给fail
        /// </summary>
        public void AddData(List<CommodityEntity> ls, Action<object> fail)
        {
            var failed = new List<CommodityEntity>();
            var lines = new List<string>();
            foreach (var c in ls)
            {
                if (string.IsNullOrEmpty(c.plu) || string.IsNullOrEmpty(c.barcode) || !decimal.TryParse(c.price, out _))
                {
                    failed.Add(c);
                    continue;
                }
                lines.Add(string.Join(",", "PLU", c.plu, c.barcode, c.price, c.type, c.commodityName, c.indate, c.tare));
            }
            File.AppendAllLines(dataFile, lines, encoding);
            if (failed.Count > 0)
                fail?.Invoke(failed);
        }

        /// <summary>
        /// 修改条码格式
        /// </summary>
        public bool ChangeBarcodeStyle(string barcode, string amount, string weight, string count)
        {
            File.WriteAllLines(taskFile, new[] { "TYPE," + typeName, string.Join(",", "STYLE", barcode, amount, weight, count) }, encoding);
            return ExecuteTaskInFile(false);
        }

        /// <summary>
        /// 按任务文件下发,结果写入结果文件
        /// </summary>
        /// <param name="keepFile">是否保留任务文件</param>
        public bool ExecuteTaskInFile(bool keepFile)
        {
            var result = "1";
            try
            {
                using (var client = new TcpClient(ip, int.Parse(port)))
                using (var writer = new StreamWriter(client.GetStream(), encoding))
                using (var reader = new StreamReader(client.GetStream(), encoding))
                {
                    foreach (var line in File.ReadAllLines(taskFile, encoding))
                    {
                        if (line.StartsWith("DATA,"))
                        {
                            foreach (var data in File.ReadAllLines(dataFile, encoding))
                            {
                                if (cancel) break;
                                writer.Write(data + "\r\n");
                            }
                        }
                        else
                        {
                            writer.Write(line + "\r\n");
                        }
                    }
                    writer.Write("END\r\n");
                    writer.Flush();
                    if (!cancel)
                        result = reader.ReadLine() == "OK" ? "0" : "1";
                }
            }
            finally
            {
                File.WriteAllText(resultFile, result);
                if (!keepFile)
                {
                    File.Delete(taskFile);
                    File.Delete(dataFile);
                }
            }
            return result == "0";
        }

        /// <summary>
        /// 查询任务结果
        /// </summary>
        public bool QueryTask()
        {
            return File.Exists(resultFile) && File.ReadAllText(resultFile) == "0";
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        public void CancelTask()
        {
            cancel = true;
        }
    }
}
