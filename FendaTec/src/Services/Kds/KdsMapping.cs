using AutoMapper;
using FendaTec.Dao.DbContexts;
using Newtonsoft.Json.Linq;

namespace FendaTec.Services.Kds
{
    /// <summary>
    /// 叫号数据服务的映射(容器中的 MapperConfiguration,执行器填入服务的同类型字段):页面的参数对象到各参数类
    /// (未传的字段保留默认值),保存参数到 KdsEntity(同名字段;时间为空时不映射)
    /// </summary>
    public static class KdsMapping
    {
        public static MapperConfiguration Configuration { get; } = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<JObject, QueryData>().ConvertUsing(j => j.ToObject<QueryData>());
            cfg.CreateMap<JObject, DeleteKDSData>().ConvertUsing(j => j.ToObject<DeleteKDSData>());
            cfg.CreateMap<JObject, QueryBySaveOrUpdateKDSData>().ConvertUsing(j => j.ToObject<QueryBySaveOrUpdateKDSData>());
            cfg.CreateMap<QueryBySaveOrUpdateKDSData, KdsEntity>()
                .ForMember(e => e.creattime, o => o.PreCondition(s => !string.IsNullOrEmpty(s.creattime)))
                .ForMember(e => e.callno_times, o => o.PreCondition(s => !string.IsNullOrEmpty(s.callno_times)));
        });
    }
}
