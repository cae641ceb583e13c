/*
 * Declares a single Cancel method used to cancel running work.
 */
namespace  FendaTec.Core.InterFaces
{
    
     internal interface ICounterScaleCancelable
    {
        //用于取消任务
        void Cancel();
    }
}
