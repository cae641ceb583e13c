/*
 * Inserts or updates a KDS record keyed by ticket code and order type. The payload is mapped to
 * QueryBySaveOrUpdateKDSData and then to KdsEntity, and a missing ticket code is rejected before
 * any lookup. A new record gets the current time as creattime and is saved. An existing record
 * only takes the incoming status and, by the rule below, a refreshed callno_times.
 */
using System;
using AutoMapper;
using FendaTec.Actions;
using FendaTec.Dao.DbContexts;
using FendaTec.Entity;

namespace FendaTec.Services.Kds
{
    class QueryBySaveOrUpdateKDSData
    {
        public string id { get; set; } = "0";
        public string code { get; set; } = "";
        public string ticketcode { get; set; } = "";
        public string status { get; set; } = "";
        public string ordertype { get; set; } = "";

        public string takeouttype { get; set; } = "";
        public string num { get; set; } = "";
        public string detail { get; set; } = "";
        public string creattime { get; set; } = "";
        public string shopcode { get; set; } = "";
        public string branchcode { get; set; } = "";
        public string tablenum { get; set; } = "";
        public string orderbrand { get; set; } = "";
        public string dayseq { get; set; } = "";
        public string callno_times { get; set; } = "";

    }

    [ServiceMapper(Mapper = "saveOrUpdateKDSData")]
    class SaveOrUpdateKDSDataService
    {
        KdsContext context;
        private MapperConfiguration Configuration;
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic d)
        {
            ServiceResult sr = new ServiceResult();
            QueryBySaveOrUpdateKDSData queryBySaveOrUpdateKDSData = Configuration.CreateMapper().Map<QueryBySaveOrUpdateKDSData>(d);
            KdsEntity kdsEntity = Configuration.CreateMapper().Map<KdsEntity>(queryBySaveOrUpdateKDSData);
            // An empty ticket code is rejected here because it is half of the lookup key.
            if (string.IsNullOrEmpty(kdsEntity.ticketcode))
            {
                sr.errorCode = "0";
                sr.IsSuccess = false;
                sr.ErrorMessge = "不存在订单信息";
                return sr;
            }

            KdsEntity queryEntity = context.QueryKdsEntity(kdsEntity.ticketcode, kdsEntity.ordertype);
                if (queryEntity == null||queryEntity.id <= 0)
            {
                //不存在订单，创建订单
                kdsEntity.creattime = DateTime.Now;
                context.Save(kdsEntity);
            }
            else 
            {
                // callno_times is left unchanged only when both the stored and the incoming status
                // are "2". For example, stored "1" with incoming "2" refreshes it, but stored "2"
                // with incoming "2" does not.
                if (queryEntity.status != "2" || kdsEntity.status != "2")
                {
                    queryEntity.callno_times = DateTime.Now;
                }
                // All other incoming fields are ignored on update; only status is copied onto the
                // stored record.
                queryEntity.status = kdsEntity.status;
                context.Update(queryEntity);
            }
            sr.IsSuccess = true;
            sr.errorCode = "1";
            sr.ErrorMessge = "保存成功";
            return sr;
        }
    }
}
