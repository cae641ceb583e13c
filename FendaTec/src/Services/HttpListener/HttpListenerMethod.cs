/*
 * Dispatches a JSON request to a service class chosen by name. Executer reads a key and param,
 * finds the type in the executing assembly whose ServiceMapper Mapper equals the key ignoring
 * case, and calls InvokeCore<T> for it through reflection. InvokeCore gets an instance via the
 * inherited GetInstance, fills its null fields the same way, runs the first public method marked
 * ServiceMethodExecuter, and calls the IServiceBehavior hooks around it. Invoke is the outer entry
 * that turns an escaping exception into a failed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Utils;
using System.Diagnostics;
using FendaTec.Core;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using System.Reflection;
namespace FendaTec.Services.HttpListener
{
    public class HttpListenerMethod : RootFac
    {
        private MethodInfo RootGetInstanceMethod;
        private IEnumerable<Type> AssemblyList;

        private HttpListenerMethod(bool isCallback)
        {
        }

        public HttpListenerMethod() : this(true)
        {
            // The cached GetInstance lets InvokeCore build a closed generic call for each field
            // type it fills.
            RootGetInstanceMethod = this.GetType().GetMethod("GetInstance", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ServiceResult Invoke(string request)
        {
            ServiceResult serviceResult = new ServiceResult()
            {
                IsSuccess = false
            };
            try
            {
                // Exceptions from Executer, such as malformed request JSON or failures inside
                // InvokeCore that arrive wrapped by reflection, are logged with the request text
                // and replaced by the default failed result.
                return Executer(request);
            }
            catch (Exception ex)
            {
                LogHelper.Error("HttpListenerMethod.Invoke err request:"+request, ex);
            }
            return serviceResult;
        }

        public ServiceResult Executer(string args)
        {
            ServiceResult serviceResult = new ServiceResult { IsSuccess = false };
            object result = null;
            BaseAction.JsonArgument argument = JsonConvert.DeserializeObject<BaseAction.JsonArgument>(args);

            // An empty key returns the failed result with no error message.
            if (!string.IsNullOrEmpty(argument.key))
            {
                if (AssemblyList == null)
                {
                    // GetTypes runs once per instance, but the stored sequence is a deferred
                    // query, so the attribute filter runs again on each lookup.
                    AssemblyList = Assembly.GetExecutingAssembly().GetTypes().Where(u => u.GetCustomAttributes(typeof(Actions.ServiceMapperAttribute), true).Length > 0);
                }
                Type action = AssemblyList.Where(u =>
                {
                    object[] attributes = u.GetCustomAttributes(typeof(FendaTec.Actions.ServiceMapperAttribute), true);
                    // Only the first ServiceMapper attribute of each type is compared, and the
                    // first matching type is used.
                    if (attributes.Length > 0 && ((ServiceMapperAttribute)attributes[0]).Mapper.ToUpper().Equals(argument.key.ToUpper()))
                        return true;
                    return false;
                }).FirstOrDefault();
                if (action == null)
                {
                    LogHelper.Info(argument.key + " 服务未找到,请确认调用或服务是否合法");
                    serviceResult.ErrorMessge = argument.key + " 服务未找到";
                    return serviceResult;
                }
                result = GetType().GetMethod("InvokeCore", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(new Type[] {
                                action
                            }).Invoke(this, new object[]{
                                argument
                            });
            }

            if (result != null)
            {
                // A service method returning something other than a ServiceResult yields null here
                // through the as cast.
                return result as ServiceResult;
            }
            return serviceResult;
        }

        private object InvokeCore<T>(FendaTec.Actions.BaseAction.JsonArgument argument)
        {
            T instance = GetInstance<T>();
            if (instance is IServiceBehavior)
                (instance as IServiceBehavior).OnBeforeExec();
            object result = null;
            Type rt = typeof(T);
            // Every field of reference type still null after construction, public or not, gets a
            // value from GetInstance of its field type. All serves only to enumerate, and the
            // lambda returns true so that every field is visited.
            rt.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
              .Where(i => i.GetValue(instance) == null)
              .All(t =>
              {
                  MethodInfo instanceMethod = RootGetInstanceMethod.MakeGenericMethod(t.FieldType);
                  t.SetValue(instance, instanceMethod.Invoke(this, null));
                  return true;
              });

            // GetMethods returns only public methods, so the executer method must be public; if
            // several carry the attribute, the first one returned is used.
            var item = rt.GetMethods().Where(m => m.GetCustomAttributes(typeof(FendaTec.Actions.ServiceMethodExecuterAttribute), true).Length > 0).FirstOrDefault();
            if (item == null)
            {
                Trace.Fail("未能从" + rt.FullName + "中找到对应服务,即将返回默认数据,请检查服务方法是否带有[ServiceMethodExecuter]特性");
                return result;
            }
            try
            {
                // Methods with parameters receive argument.param as their single argument;
                // parameterless ones such as UploadData.Acts get none.
                if (item.GetParameters().Length > 0)
                    result = item.Invoke(instance, new object[] { argument.param });
                else
                    result = item.Invoke(instance, null);
                // OnAfterExec and OnSuccess run only when the method returned without throwing. On
                // an exception, result stays null and Executer returns its default failed result.
                if (instance is IServiceBehavior)
                {
                    (instance as IServiceBehavior).OnAfterExec();
                    (instance as IServiceBehavior).OnSuccess();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("HttpListenerMethod.InvokeCore err", ex);
            }
            return result;
        }
    }
}
