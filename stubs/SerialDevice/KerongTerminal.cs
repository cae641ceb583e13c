// Stands in for the Kerong (F8) payment terminal that KerongPayUtils reaches on a serial port: each order is
// one UTF-8 line, a two-digit order number and a JSON request; the terminal answers with one JSON line. It
// keeps the orders it has cancelled: "04" cancels the payment OutOrderId for Amount (fen) once; a second
// cancel of the same order is refused. Every line heard is appended to the record file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SerialDevice
{
    static class KerongTerminal
    {
        public static int Run(Stream line, string record)
        {
            var cancelled = new HashSet<string>();
            var reader = new StreamReader(line, new UTF8Encoding(false));
            for (string order; (order = reader.ReadLine()) != null;)
            {
                Console.WriteLine(order);
                if (record != null)
                    File.AppendAllText(record, order + "\n");
                var reply = Answer(order, cancelled).ToString(Newtonsoft.Json.Formatting.None) + "\n";
                var bytes = Encoding.UTF8.GetBytes(reply);
                line.Write(bytes, 0, bytes.Length);
                line.Flush();
            }
            return 0;
        }

        static JObject Answer(string order, HashSet<string> cancelled)
        {
            string cmd = order.Length >= 2 ? order.Substring(0, 2) : order;
            JObject content;
            try
            {
                content = (JObject)JObject.Parse(order.Substring(2))["Content"];
            }
            catch (Exception)
            {
                return new JObject { ["Cmd"] = cmd, ["Code"] = "98", ["Msg"] = "报文格式错误" };
            }
            if (cmd != "04")
                return new JObject { ["Cmd"] = cmd, ["Code"] = "99", ["Msg"] = "不支持的指令" };
            string id = (string)content?["OutOrderId"];
            if (string.IsNullOrEmpty(id) || !int.TryParse((string)content["Amount"], out int amount) || amount <= 0)
                return new JObject { ["Cmd"] = cmd, ["Code"] = "97", ["Msg"] = "订单号或金额无效" };
            if (!cancelled.Add(id))
                return new JObject { ["Cmd"] = cmd, ["Code"] = "96", ["Msg"] = "该订单已撤销", ["OutOrderId"] = id };
            return new JObject { ["Cmd"] = cmd, ["Code"] = "00", ["Msg"] = "撤销成功", ["OutOrderId"] = id, ["Amount"] = amount.ToString() };
        }
    }
}
