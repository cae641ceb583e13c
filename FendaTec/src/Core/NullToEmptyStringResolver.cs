/*
 * Json.NET contract resolver that makes serialization write "" instead of null for string
 * properties. The resolver builds a JsonProperty for each public property and replaces its value
 * provider with one that reads the property by reflection and turns a null string into an empty
 * one. Writes pass values through unchanged.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FendaTec.Core
{
    /// <summary>
    /// 空字符串处理Resovler
    /// </summary>
    public class NullToEmptyStringValueProvider : IValueProvider
    {
        private PropertyInfo _MemberInfo;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="memberInfo"></param>
        public NullToEmptyStringValueProvider(PropertyInfo memberInfo)
        {
            _MemberInfo = memberInfo;
        }

        /// <summary>
        /// 获取得值
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public object GetValue(object target)
        {
            object result = _MemberInfo.GetValue(target, null);
            // Only properties declared as string are mapped; a null property of type object still
            // serializes as null.
            if (_MemberInfo.PropertyType == typeof(string) && result == null) result = "";
            return result;
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        public void SetValue(object target, object value)
        {
            // Nothing is mapped on write, so a JSON null read into a string property stays null.
            _MemberInfo.SetValue(target, value, null);
        }


    }

    /// <summary>
    ///  空字符串处理ContractResolver
    /// </summary>
    public class NullToEmptyStringResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            // Uses type.GetProperties instead of the base member selection, so public fields are
            // not included in the contract.
            return type.GetProperties().Select(p =>
            {
                var jp = this.CreateProperty(p, memberSerialization);
                jp.ValueProvider = new NullToEmptyStringValueProvider(p);
                return jp;
            }).ToList();
        }
    }
}
