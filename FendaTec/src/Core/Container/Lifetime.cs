namespace FendaTec.Core.Container
{
    /// <summary>
    /// 生命周期
    /// </summary>
    public enum Lifetime
    {
        /// <summary>
        /// 根容器中只有一个实例
        /// </summary>
        Root,
        /// <summary>
        /// 每次获取都新建实例
        /// </summary>
        Transient
    }
}
