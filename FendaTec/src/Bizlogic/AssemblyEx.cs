using System.Reflection;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 程序集信息
    /// </summary>
    public static class AssemblyEx
    {
        public static string AssemblyTitle => Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? Assembly.GetEntryAssembly().GetName().Name;
    }
}
