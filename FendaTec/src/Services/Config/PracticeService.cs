/*
 * Refreshes the local practice table from a remote recipe query. SavePractice blocks on the
 * EvderiaManager query and deserializes its JSON into the nested PracticeResult, Data and Practice
 * classes. Only when the success flag is "1" and data is present does it replace the table: it
 * deletes every current row, then inserts one entity per returned item, stamped with the logged-in
 * user's shop and branch codes. Any exception is logged and swallowed, so callers get no failure
 * signal.
 */
using System;
using System.Collections.Generic;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    public class PracticeService
    {
        public void SavePractice()
        {
            try
            {
                // .Result blocks the calling thread until the query task completes.
                PracticeResult jsonRequest = Newtonsoft.Json.JsonConvert.DeserializeObject<PracticeResult>(
                           new EvderiaManager().QueryRecipe().Result);
                if (null !=jsonRequest && jsonRequest.success == "1" && jsonRequest.data !=null)
                {
                    var managerdao = new PracticeManager();
                    // Rows are deleted before the new entities are built, so an exception in the
                    // loop or an empty returned list leaves the table empty.
                    managerdao.DeletePractice(managerdao.GetPracticeList());
                    List<PracticeEntity> entities = new List<PracticeEntity>();
                    UserEntity user =LoginUserManager.Instance.UserEntity;
                    foreach (var p in jsonRequest.data.list)
                    {
                        PracticeEntity entity = new PracticeEntity();
                        entity.recipename = p.recipename;
                        entity.reciperule = p.reciperule;
                        entity.price = p.price;
                        entity.id = p.id;
                        entity.contentname = p.contentname;
                        entity.createtime = p.createtime;
                        entity.contentid = p.contentid;
                        // Shop and branch codes come from the current login rather than the remote
                        // item, so a logged-in user is needed here.
                        entity.shopcode = user.shopcode;
                        entity.branchcode = user.branchcode;
                        entity.repeatcheckflag = p.repeatcheckflag;
                        entities.Add(entity);
                    }

                    // An empty returned list skips the insert entirely.
                    if (entities != null && entities.Count > 0)
                    {
                        managerdao.InsertPractice(entities);
                    }
                }
                // This info log is written even when the response was not a success and nothing
                // changed.
                LogHelper.Info("加载通用做法成功", "", false);
            }
            catch (Exception e)
            {
                LogHelper.Error("通用做法异常:", e, "", false);
            }
        }

        /// <summary>
        /// Mirrors the remote JSON: success is a string compared against "1", and data wraps a
        /// paged list.
        /// </summary>
        class PracticeResult
        {
            public Data data { get; set; }
            
            public string success { get; set; }
            public string errorCode { get; set; }
            public string errorMsg { get; set; }
        }
        class Data
        {
            public int page { get; set; }
            public int pageSize { get; set; }
            public int totalRecords { get; set; }
            /// <summary>
            /// The list starts empty, so a response that omits it gives zero loop iterations.
            /// </summary>
            public List<Practice> list { get; set; } = new List<Practice>();
        }
        class Practice
        {
            public string recipename { get; set; }
            public string reciperule { get; set; }
            public string price { get; set; }
            public string id { get; set; }
            public string contentname { get; set; }
            public string createtime { get; set; }
            public string contentid { get; set; }
            public string repeatcheckflag { get; set; }
        }
    }
}
