namespace FendaTec.Actions
{
    public interface IServiceBehavior
    {
        void OnBeforeExec();

        void OnAfterExec();

        void OnSuccess();
    }
}
