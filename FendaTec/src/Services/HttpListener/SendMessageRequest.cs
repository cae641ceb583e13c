/*
 * Plain data shapes for the register socket traffic. SendMessageRequest is the code/msg/data
 * message the server pushes to clients. WsMessageRespose and WsMessageData carry a client's login
 * report, and MainMessageModel holds the main register address and access code parsed from message
 * extras.
 */
namespace FendaTec.Services.HttpListener {
    /// <summary>
    /// 发送消息队列实体类
    /// </summary>
    public class SendMessageRequest {
        public string code {
            get;
            set;
        }

        public string msg {
            get;
            set;
        }

        public object data {
            get;
            set;
        }
    }

    public class WsMessageRespose {
        public  string code { get; set; }

        public WsMessageData data { get; set; }
    }

    public class WsMessageData {
        public  string deviceid { get; set; }
        public  string devicename { get; set; }
        public  string shopcode { get; set; }
        public  string branchcode { get; set; }
        public  string source { get; set; }
    }

    public class MainMessageModel
    {
        public string mainposip { get; set; }
        public string access_code { get; set; }
    }
}
