namespace RalviLin.Bizlogic
{
    public interface IResolver
    {
        /// <summary>
        /// GET url, returns the body
        /// </summary>
        string ResolveJson(string url);

        /// <summary>
        /// 环境名(pro/sit/pre/dev/local)对应的服务器地址
        /// </summary>
        string GetEnvUrlHead(string _Env);
    }
}
