/*
 * Declares update entry points; StartUpdateLoad also takes an Action callback.
 */
using System;

namespace CloudPosUpdate.Interface
{
    interface IUpdate
    {
        void StartUpdate();
        void StartUpdateLoad(Action action);
        void Install();
    }
}
