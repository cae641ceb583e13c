using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FendaTec.Core.Container
{
    /// <summary>
    /// 服务容器:子容器可见父容器的注册
    /// </summary>
    public class ContainerFac : IServiceProvider, IDisposable
    {
        private readonly ContainerFac parent;
        private readonly ContainerFac root;
        private readonly ConcurrentDictionary<Type, ServiceRegistry> registries = new ConcurrentDictionary<Type, ServiceRegistry>();
        private readonly ConcurrentDictionary<ServiceRegistry, object> services = new ConcurrentDictionary<ServiceRegistry, object>();
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        public ContainerFac()
        {
            root = this;
        }

        private ContainerFac(ContainerFac parent)
        {
            this.parent = parent;
            root = parent.root;
        }

        public ContainerFac CreateChild()
        {
            return new ContainerFac(this);
        }

        /// <summary>
        /// 注册服务,后注册的优先
        /// </summary>
        public ContainerFac Register(ServiceRegistry registry)
        {
            registries.AddOrUpdate(registry.ServiceType, registry, (t, old) =>
            {
                registry.Next = old;
                return registry;
            });
            return this;
        }

        /// <summary>
        /// 未注册时返回null
        /// </summary>
        public object GetService(Type serviceType)
        {
            ServiceRegistry registry = null;
            for (var c = this; c != null && registry == null; c = c.parent)
                c.registries.TryGetValue(serviceType, out registry);
            if (registry == null)
                return null;
            Type[] genericArguments = serviceType.IsGenericType ? serviceType.GetGenericArguments() : Type.EmptyTypes;
            if (registry.Lifetime == Lifetime.Root)
                return root.services.GetOrAdd(registry, r => root.Track(r.Factory(this, genericArguments)));
            return Track(registry.Factory(this, genericArguments));
        }

        private object Track(object service)
        {
            if (service is IDisposable disposable)
            {
                lock (disposables)
                    disposables.Add(disposable);
            }
            return service;
        }

        public void Dispose()
        {
            lock (disposables)
            {
                disposables.ForEach(d => d.Dispose());
                disposables.Clear();
            }
        }
    }
}
