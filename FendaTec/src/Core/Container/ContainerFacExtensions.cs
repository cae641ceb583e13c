using System;
using System.Linq;
using System.Reflection;

namespace FendaTec.Core.Container
{
    public static class ContainerFacExtensions
    {
        public static ContainerFac Register(this ContainerFac container, Type from, Type to, Lifetime lifetime)
        {
            return container.Register(new ServiceRegistry(from, lifetime, (c, arguments) => Create(c, to)));
        }

        public static ContainerFac Register<TFrom, TTo>(this ContainerFac container, Lifetime lifetime = Lifetime.Transient) where TTo : TFrom
        {
            return container.Register(typeof(TFrom), typeof(TTo), lifetime);
        }

        public static ContainerFac Register<T>(this ContainerFac container, T instance)
        {
            return container.Register(new ServiceRegistry(typeof(T), Lifetime.Root, (c, arguments) => instance));
        }

        public static T GetService<T>(this ContainerFac container)
        {
            return (T)container.GetService(typeof(T));
        }

        /// <summary>
        /// 用标记[Injection]的构造函数(没有时用参数最少的)创建实例,参数从容器中获取
        /// </summary>
        private static object Create(ContainerFac container, Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionAttribute), false))
                ?? constructors.OrderBy(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => container.GetService(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
