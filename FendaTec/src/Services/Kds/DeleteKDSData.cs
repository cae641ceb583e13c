/*
 * Deletes one KDS record, found by ticket code and order type, after mapping the dynamic payload
 * onto DeleteKDSData; the result reports success or failure.
 */
using System;
using AutoMapper;
using FendaTec.Actions;
using FendaTec.Dao.DbContexts;
using FendaTec.Entity;

namespace FendaTec.Services.Kds
{
    class DeleteKDSData
    {
        public string ticketcode { get; set; }
        public string ordertype { get; set; }
    }

    [ServiceMapper(Mapper= "deletekdsdata")]
    class DeleteKDSDataService
    {
        private MapperConfiguration Configuration;
        KdsContext context;
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic obj)
        {
            ServiceResult sr = new ServiceResult();
            DeleteKDSData d = Configuration.CreateMapper().Map<DeleteKDSData>(obj);
            // Both fields together form the lookup key. A null result or an id of zero or below
            // counts as not found, so nothing is deleted and the failure result with errorCode "0"
            // is returned.
            KdsEntity kdsEntity =  context.QueryKdsEntity(d.ticketcode,d.ordertype);
            if (kdsEntity != null && kdsEntity.id>0)
            {
                context.DeleteKdsEntity(kdsEntity);
                sr.IsSuccess = true;
                // errorCode "1" goes with IsSuccess true, and "0" goes with failure below.
                sr.errorCode = "1";
                sr.ErrorMessge = "删除成功";
                return sr;
            }
            sr.IsSuccess = false;
            sr.errorCode = "0";
            sr.ErrorMessge = "删除失败";
            return sr;
        }
    }
}
