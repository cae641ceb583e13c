namespace FendaTec.Actions
{
    public class BaseAction
    {
        /// <summary>
        /// 页面请求
        /// </summary>
        public class JsonArgument
        {
            public string key { get; set; }

            public object param { get; set; }

            public string taskid { get; set; }

            public string frame { get; set; }
        }
    }
}
