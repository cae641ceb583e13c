/*
 * Handles the "printBq" request by matching each list entry's guid to a linked device and letting
 * that printer print the entry. An error in one entry is logged and the loop moves on.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Device.Controller;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "printBq")]
    public class PrintLabelService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult PrintLabel(dynamic obj)
        {
            // Each item carries its own guid and is passed whole to the printer.
            List<dynamic> list = obj.list.ToObject<List<dynamic>>();
            int count = 0;
            list.ForEach(i =>
            {
                try
                {
                    string guid = i.guid;
                    // Entries whose guid finds no link are skipped.
                    var map = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
                    if (map != null)
                    {
                        PrinterController printerController = map as PrinterController;
                        if (!printerController.PrintContent(i))
                            count++;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("PrintTicket err:" + i.guid, ex);
                }
            });
            // The reply reports success whatever each print returned.
            return new ServiceResult()
            {
                Data = new object(),
                IsSuccess = true
            };
        }
    }
}
