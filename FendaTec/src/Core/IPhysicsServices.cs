namespace FendaTec.Core
{
    /// <summary>
    /// 旧设备层(PhysicsServices*)的类型标记: 无成员经由它调用
    /// </summary>
    public interface IPhysicsServices
    {
    }
}
