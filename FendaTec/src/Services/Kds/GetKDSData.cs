/*
 * Maps a dynamic query payload onto QueryData and fills in defaults for empty fields. It then
 * passes the request to KdsContext, to QueryAll or to Query depending on order type, and returns
 * that result unchanged as ServiceResult.Data.
 */
using System;
using AutoMapper;
using FendaTec.Actions;
using FendaTec.Dao.DbContexts;
using FendaTec.Entity;

namespace FendaTec.Services.Kds
{
    /// <summary>
    /// The initializers supply defaults, but a mapped null or empty value can replace them, so Func
    /// restores takeouttype and keywords afterwards.
    /// </summary>
    class QueryData
    {
        public string pageindex { get; set; }
        public string pagesize { get; set; }
        public string ordertype { get; set; } = "all";
        public string status { get; set; } = "0";

        public string takeouttype { get; set; } = "0";
        public string tablenum { get; set; } = "";
        public string orderbrand { get; set; } = "";
        public string dayseq { get; set; } = "";

        public string keywords { get; set; } = "";
    }

    [ServiceMapper(Mapper = "getKDSData")]
    class GetKDSDataService
    {
        private MapperConfiguration Configuration;
        KdsContext context;
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic obj)
        {
            QueryData d = Configuration.CreateMapper().Map<QueryData>(obj);
          
            // An empty takeouttype is treated as missing and becomes "0", the same as the
            // initializer.
            if (string.IsNullOrEmpty(d.takeouttype))
            {
                d.takeouttype = "0";
            }
            if(string.IsNullOrEmpty(d.keywords))
            {
                d.keywords = "";
            }
            

            // "all" sends the query to QueryAll. Any other value, including a null or empty one
            // that is rewritten to "all" below, goes through Query.
            if ("all".Equals(d.ordertype))
            {
                return new ServiceResult {Data= context.QueryAll(d) };
            }
            if (string.IsNullOrEmpty(d.ordertype))
            {
                d.ordertype = "all";
            }
          
            // By this point ordertype is never null or empty, so Query always receives a concrete
            // order type.
            return new ServiceResult { Data = context.Query(d) };
        }
    }
}
