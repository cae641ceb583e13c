/*
 * Wraps a plug-in object created at run time and calls its public methods and properties by name
 * through reflection. Controllers therefore need no compile-time reference to each brand's
 * assembly. Missing methods give null, and missing properties are skipped.
 */
using System;
using System.Reflection;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public class DeviceDllServices
    {
        private Object _Device;
        private Type _DevType;
        public DeviceDllServices(Object instance)
        {
            _Device = instance;
            _DevType = _Device.GetType();
        }
        public virtual Object Operation(String methodname, params Object[] param)
        {
            // A missing name gives null. If the plug-in has overloads of this name, the lookup
            // throws. Arguments must match the method's parameter count and types, or Invoke
            // throws.
            var method = _DevType.GetMethod(methodname);
            if (method != null)
            {
                return method.Invoke(_Device, param);
            }

            return null;
        }
        public virtual bool HasMethod(String methodname)
        {
            var method = _DevType.GetMethod(methodname);
            if (method != null)
            {
                return true;
            }

            return false;
        }
        public virtual bool HasProperty(String methodname)
        {
            var method = _DevType.GetProperty(methodname);
            if (method != null)
            {
                return true;
            }

            return false;
        }
        public virtual void SetValue(string name, object value, object[] index = null)
        {
            var member = _DevType.GetProperty(name);
            if (member != null)
            {
                // index stays null for ordinary, non-indexed properties.
                member.SetValue(_Device, value, index);
            }
        }
        public virtual bool IsNullProperty()
        {
            return true;
        }
    }
}
