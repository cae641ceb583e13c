/*
 * Passes browser requests to the IAction resolved from RootFac.Root: Invoke forwards each request
 * to Executer with the second callback target. Both constructors resolve IAction, and the isSingle
 * flag is not read.
 */
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;

namespace FendaTec.Natives
{
    public class DynamicNative : BasicModule
    {
        /// <summary>
        /// 反射调用
        /// </summary>
        /// <param name="request"></param>
        public void Invoke(string request)
        {
            Actions.Executer(request, CallbackTargetOptions.CallbackSecond);
        }

        public DynamicNative() : this(false)
        {
        }

        public DynamicNative(bool isSingle)
        {
            Actions = RootFac.Root.GetService<IAction>();
            
        }
    }
}
