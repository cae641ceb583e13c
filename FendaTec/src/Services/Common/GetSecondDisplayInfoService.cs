/*
 * Reports the second screen's width, height and horizontal DPI from AppContext. IsSuccess reflects
 * whether a second screen exists, while the size fields are filled either way.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    class GetSecondDisplayInfoService
    {
        [ServiceMethodExecuter]
        public ServiceResult Function(dynamic p)
        {
            var rest = new ServiceResult()
            {
                IsSuccess = AppContext.Instance.HasSecondScreen,
                Data = new { width = AppContext.Instance.SecondScreenWidth, height = AppContext.Instance.SecondScreenHeight, dpiX = AppContext.Instance.SecondScreenDpiX }
            };
            return rest;
        }
    }
}
