/*
 * Declares PreConfiguration, whose only method, Func, carries ServiceMethodExecuter and has an
 * empty body, so calling it has no effect.
 */
using System;
using FendaTec.Core;
using FendaTec.Services;
using Microsoft.Win32;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Core.Container;
using FendaTec.Utils;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Models;

namespace FendaTec.InnerService
{
    /// <summary>
    /// 前置启动
    /// </summary>
    public class PreConfiguration
    {
        [ServiceMethodExecuter]
        public void Func()
        {
        }
    }
}
