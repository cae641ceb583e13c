using System;

namespace FendaTec.Components
{
    /// <summary>
    /// 可重置的外设配置,结果(ResponseEntity)交给回调
    /// </summary>
    public interface IReset
    {
        void Reset(Action<dynamic> p);
    }
}
