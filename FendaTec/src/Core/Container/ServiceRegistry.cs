/*
 * Holds one service registration: the service type, its lifetime, and a factory that builds an
 * instance from a ContainerFac and a Type array. Registrations can be chained through Next into a
 * singly linked list. AsEnumerable flattens that chain into a list, starting at the node it is
 * called on.
 */
using System;

using System.Collections;
using System.Collections.Generic;

namespace FendaTec.Core.Container
{
    public class ServiceRegistry
    {
        public ServiceRegistry(Type serviceType, Lifetime lifetime,Func<ContainerFac,Type[], object> factory)
        {
            ServiceType = serviceType;
            Lifetime = lifetime;
            Factory = factory;
        }
        /// <summary>
        /// Servcie类型
        /// </summary>
        public Type ServiceType { get;}
        /// <summary>
        /// 生命周期
        /// </summary>
        public Lifetime Lifetime { get;}
        /// <summary>
        /// 实例化服务的工厂方法
        /// </summary>
        public Func<ContainerFac, Type[],object> Factory { get;}
        /// <summary>
        /// 下一个服务注册对象
        /// </summary>
        internal ServiceRegistry Next { get; set; } = null;
        /// <summary>
        /// 将当前服务及其后继服务转成一个 IEnumerable<ServiceRegistry>
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<ServiceRegistry> AsEnumerable()
        {
            List<ServiceRegistry> arr = new List<ServiceRegistry>();
			// Follows Next from this node until it reaches null, keeping link order. A chain A, B,
			// C yields [A, B, C], and a lone registration yields a one-item list.
			for (ServiceRegistry node = this; node != null; node = node.Next)
			{
                arr.Add(node);
            }
            return arr;
        }

    }
}
