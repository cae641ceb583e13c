/*
 * ServiceBaseResult carries key, taskid and an untyped result. ServiceResult adds Data, whose
 * setter also marks IsSuccess true.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaTec.Entity
{
    public class ServiceBaseResult
    {
        public string key { get; set; }

        public string taskid { get;  set; }


        [JsonProperty("result")]
        public object Result { get; set; }
    }

    public class ServiceResult : BaseResult
    {

        public object Data
        {
            get
            {
                return this._data;
            }
            set
            {
                // Any assignment counts as success, null included, and nothing here sets IsSuccess
                // back to false.
                this.IsSuccess = true;
                this._data = value;
            }
        }

        private object _data = new object();
    }
}
