/*
 * Sends a text alert through EvderiaManager.SendDingDing on a background task, so the caller
 * returns before the send finishes.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using FendaTec.Manager;

namespace FendaTec.Services.Common
{
    public class SendDingDingService
    {
        public void SendDingDing(string content)
        {


            // Task.Factory.StartNew makes the send fire-and-forget, and exceptions inside the task
            // are not seen by the caller.
            Task.Factory.StartNew(() => 
          {
              var title = "异常监控";
              SendDingDingModel model = new SendDingDingModel();
              model.msgtype = "text";
              Text text = new Text();
              text.content = content;
              model.text = text;
              At at = new At();
              model.at = at;
              // The model serializes to JSON holding at, text.content and msgtype "text", which is
              // passed with a fixed title.
              new EvderiaManager().SendDingDing(title, JsonConvert.SerializeObject(model));
          });
        }
    }

    public class Text { 
       public string content { get; set; }
    
    }

    public class SendDingDingModel { 
      public At at { get; set; }
      public Text text { get; set; }
      public string msgtype { get; set; }
    }
}
