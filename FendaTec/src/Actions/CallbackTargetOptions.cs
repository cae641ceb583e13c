using System;

namespace FendaTec.Actions
{
    /// <summary>
    /// 回调目标
    /// </summary>
    [Flags]
    public enum CallbackTargetOptions
    {
        CallbackMain = 1,
        CallbackSecond = 2
    }
}
