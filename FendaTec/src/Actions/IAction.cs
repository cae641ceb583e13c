namespace FendaTec.Actions
{
    /// <summary>
    /// 服务执行器
    /// </summary>
    public interface IAction
    {
        void Executer(string request, CallbackTargetOptions target);

        void Executer2<T>(string request);

        void Executer3(string request);

        string SyncExecuter(string request);

        void Cancel<T>();
    }
}
