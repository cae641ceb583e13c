using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using FendaTec.Actions;
using FendaTec.Core.Container;
using Newtonsoft.Json.Linq;

namespace FendaTec.Core
{
    /// <summary>
    /// 根容器,以及获取实例和内部调用服务
    /// </summary>
    public class RootFac
    {
        public static ContainerFac Root { get; } = new ContainerFac();

        /// <summary>
        /// 取容器中注册的实例;未注册时新建(需无参构造函数),不能新建时返回默认值
        /// </summary>
        protected T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        internal static object GetInstance(Type type)
        {
            var service = Root.GetService(type);
            if (service != null)
                return service;
            if (type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// 取服务实例,并填充仍为null的字段
        /// </summary>
        internal static object CreateService(Type type)
        {
            var instance = GetInstance(type);
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.GetValue(instance) == null))
                field.SetValue(instance, GetInstance(field.FieldType));
            return instance;
        }

        /// <summary>
        /// 服务的执行方法([ServiceMethodExecuter]或[MicroMethod])
        /// </summary>
        internal static MethodInfo[] GetExecuters(Type type)
        {
            return type.GetMethods().Where(m => m.IsDefined(typeof(ServiceMethodExecuterAttribute), true) || m.IsDefined(typeof(MicroMethodAttribute), true)).ToArray();
        }

        /// <summary>
        /// 调用执行方法,参数按方法的参数个数补齐或截断,并转换为参数类型;
        /// 页面以一个对象传入字符串参数时,按参数名(不分大小写)取对象的字段
        /// </summary>
        internal static object InvokeExecuter(object instance, MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            var named = args.Length == 1 ? args[0] as JObject : null;
            var values = parameters.Select((p, i) =>
            {
                object arg = i < args.Length ? args[i] : (p.HasDefaultValue ? p.DefaultValue : null);
                var field = p.ParameterType == typeof(string) ? named?.Property(p.Name, StringComparison.OrdinalIgnoreCase) : null;
                if (field != null)
                    return field.Value.ToString();
                if (arg == null || p.ParameterType.IsInstanceOfType(arg))
                    return arg;
                if (p.ParameterType == typeof(string))
                    return arg.ToString();
                return JToken.FromObject(arg).ToObject(p.ParameterType);
            }).ToArray();
            try
            {
                return method.Invoke(instance, values);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// 内部调用服务,返回第一个执行方法的结果
        /// </summary>
        public object Call<T>(params object[] args)
        {
            return CallMulti<T>(args).FirstOrDefault();
        }

        /// <summary>
        /// 内部调用服务,返回每个执行方法的结果
        /// </summary>
        public object[] CallMulti<T>(params object[] args)
        {
            var instance = CreateService(typeof(T));
            return GetExecuters(typeof(T)).Select(m => InvokeExecuter(instance, m, args ?? new object[] { null })).ToArray();
        }
    }
}
