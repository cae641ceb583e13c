/*
 * Finds device DLLs under a folder next to the application's base directory, using a file pattern
 * from DeviceContext. It then creates an object from a named type in one of them, reusing an
 * assembly that is already loaded under the same full name, or loading it from the file's bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FendaTec.Common;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device
{
    public class DeviceLoadUtils
    {
        /// <summary>
        /// 获得设备的所有dll
        /// </summary>
        /// <returns></returns>
        public static List<FileInfo> GetDeviceDll()
        {
            var directory = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceContext.Instance.DevicePath));
            // MarkSymbol is used as the search pattern, and subfolders are searched too.
            return directory.GetFiles(DeviceContext.Instance.MarkSymbol, SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// 根据文件名获得指定设备的Dll
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetLocalAssemblyPath(string name)
        {
            // The match is on the file name alone, extension included, and the first match in the
            // list wins.
            var info = GetDeviceDll().Find(i => i.Name == name);
            if (info == null)
            {
                return null;
            }
            return info.FullName;
        }

        /// <summary>
        /// 根据dll文件名 获取指定命名空间的类
        /// </summary>
        /// <param name="name"></param>
        /// <param name="spacename"></param>
        /// <returns></returns>
        public static object CreateInstance(string name, string spacename)
        {
            var path = GetLocalAssemblyPath(name);
            if (string.IsNullOrEmpty(path))
            {
                LogHelper.Info(name + "组件不存在");
                return null;
            }

            // GetAssemblyName reads the file's name, version, culture and key token without
            // loading it, so an assembly that is already loaded is reused instead of being loaded
            // a second time.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().ToList().Find(i => i.GetName().FullName == AssemblyName.GetAssemblyName(path).FullName);
            if (assembly == null)
            {
                assembly = Assembly.Load(File.ReadAllBytes(path));
            };
            // spacename must be a full type name with a public parameterless constructor. If the
            // type is not found, the result is null.
            return assembly.CreateInstance(spacename);

        }
    }
}
