/*
 * Flips the application-wide print-preview flag each time it is called.
 */
using System;
using FendaTec.Core;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.Common
{
    //预览打印
    [FendaTec.Actions.ServiceMapper(Mapper = "PrintPriview")]
    public class PrintPriviewService
    {
        /// <summary>
        /// Takes no input, so two calls in a row restore the original state.
        /// </summary>
        [FendaTec.Actions.ServiceMethodExecuter]
        public void Fun()
        {
            //切换当前上下文的预览打印设置为相反状态
            FendaTec.Bizlogic.AppContext.Instance.PrintPriview = !  FendaTec.Bizlogic.AppContext.Instance.PrintPriview;
        }
    }
}
