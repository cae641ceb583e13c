namespace FendaTec.Core.InterFaces
{
    public interface IPublicMethod
    {
        string GetDeviceId();
    }
}
