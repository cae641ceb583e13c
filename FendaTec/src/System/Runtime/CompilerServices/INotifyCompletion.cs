using System.Security;

namespace System.Runtime.CompilerServices {

    //
    // 摘要:
    //     Represents an operation that schedules continuations when it completes.
    internal interface INotifyCompletion {
        //
        // 摘要:
        //     Schedules the continuation action to be invoked when the instance completes.
        //
        // 参数:
        //   continuation:
        //     The action to invoke when the operation completes.
        void OnCompleted(Action continuation);
    }

    //
    // 摘要:
    //     Represents an awaiter that schedules continuations when an await operation completes.
    internal interface ICriticalNotifyCompletion : INotifyCompletion {
        //
        // 摘要:
        //     Schedules the continuation action that's invoked when the instance completes.
        //
        // 参数:
        //   continuation:
        //     The action to invoke when the operation completes.
        [SecurityCritical]
        void UnsafeOnCompleted(Action continuation);
    }
}
