namespace System.Runtime.CompilerServices {
    //
    // 摘要:
    //     Represents a state machine for an asynchronous method.
    internal interface IAsyncStateMachine {
        //
        // 摘要:
        //     Moves the state machine to its next state.
        void MoveNext();
        //
        // 摘要:
        //     Configures the state machine with a heap-allocated replica.
        //
        // 参数:
        //   stateMachine:
        //     The heap-allocated replica.
        void SetStateMachine(IAsyncStateMachine stateMachine);
    }
}
