/*
 * Handles "getPrintModelByGuid": it reads a guid from the dynamic argument, rejects it when absent
 * or empty, and otherwise returns the print template that PrinterModelController finds for it.
 */
using System;
using FendaTec.Entity;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Device;
using FendaTec.Bizlogic;
using FendaTec.Common;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getPrintModelByGuid")]
    public class GetPrintModelService
    { 
        [ServiceMethodExecuter]
        public ServiceResult GetPrintModelByGuid(dynamic obj)
        {
            // A missing guid becomes an empty string, so the check below covers both absent and
            // empty values.
            string guid = obj.guid??"";
            if (String.IsNullOrEmpty(guid))
            {
                return new ServiceResult
                {
                    Data = new object(),
                    IsSuccess = false,
                    ErrorMessge = "模板编号为空或不存在"
                };
            }

            PrinterModelController printerModelController = new PrinterModelController();
            // A template that is not found still returns success, with an empty object as Data.
            var data = printerModelController.GetPrinterModelbyGuid(guid)??new object();
            return new ServiceResult
            {
                Data = data,
                IsSuccess = true,
            };
        }
    }
}
