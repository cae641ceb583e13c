/*
 * Prints a batch of tickets and records each one's outcome in a print log. Each entry of
 * `obj.list` becomes a `PrintLogEntity`, either reloaded by id or newly created, and is stamped
 * with the logged-in user's branch and shop. The printer is then found by the ticket's guid
 * through `ILinkMaps`, the configured number of copies is printed, and the entity's status and
 * remark are set. Log rows are written only for device type "0". Each failed row sends a push
 * message, and after the whole batch the error count is pushed once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Device;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services
{
    /// <summary>
    /// Body of the "printtaskpush" message, sent with a count of one for each failed ticket.
    /// </summary>
    public class PrintpPushData
    {
        public string faildcount { get; set; }
        public int newfail { get; set; }
    }

    [ServiceMapper(Mapper = "printTicket")]
    public class PrintTicketService : ServiceSupplyLogic
    {
        private RequestArgumentContext context;
        [ServiceMethodExecuter]
        public ServiceResult PrintTicket(dynamic obj)
        {

            var userEntity = LoginUserManager.Instance.UserEntity;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Restart();
            context.SaveLog(JsonConvert.SerializeObject(obj), "PrintTicketEnter");
            LogHelper.Info("printTicket:" + JsonConvert.SerializeObject(obj));
            var printList = new PrintLogManager();
            ((List<TicketEntity>)obj.list.ToObject<List<TicketEntity>>()).ForEach(i =>
            {
                var tryCount = 0;
                PrintLogEntity data;
                // A positive id means an existing log row is reloaded and overwritten rather than
                // a new row being created.
                if (i.id > 0)
                {
                    data = new PrintLogManager().GetPrintLogEntity(i.id);
                }
                else
                {
                    data = new PrintLogEntity();
                    data.createtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                data.branchcode = userEntity.branchcode;
                data.shopcode = userEntity.shopcode;
                data.guid = i.guid;
                data.devicetype = i.devicetype ?? "";
                data.linktype = i.linktype ?? "";
                data.modeltype = i.modeltype ?? "";
                data.documentname = "";
                data.name = i.name ?? "";
                data.extrainfo = i.extrainfo ?? "";
                data.content = JsonConvert.SerializeObject(i.template);
                // Status 1 marks the ticket as waiting; later steps change it to 2 on success or 3
                // on any failure.
                data.status = 1;
                data.remark = "等待打印";
                // Non-test tickets of device type "0" are saved before printing, so a row exists
                // even if printing throws. The id returned by `Add` is kept so later `AddOrUpdate`
                // calls target that same row.
                if (i.devicetype == "0" && i.isTest == 0)
                {
                    if (i.id > 0)
                    {
                        printList.AddOrUpdate(data);
                    }
                    else
                    {
                        data.id = printList.Add(data);
                    }
                }
                try
                {
                    if (i.device != null)
                    {
                        // The device object is round-tripped through JSON to convert it to a
                        // `DeviceInstance`, which is registered before the guid lookup below.
                        dynamic deviceJson = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(i.device));
                        DeviceInstance up = deviceJson.ToObject<DeviceInstance>();
                        DeviceFactory deviceFac = new DeviceFactory();
                        deviceFac.SetDevice(up);
                    }
                    // An empty or missing `isopen` is treated the same as "1", meaning the printer
                    // is open.
                    if (i.isopen == "1" || string.IsNullOrEmpty(i.isopen))
                    {
                        var linkMaps = RootFac.Root.GetService<ILinkMaps>();
                        IDeviceProperty deviceProperty = linkMaps.SearchByGuid(i.guid);
                        if (deviceProperty != null)
                        {

                            PrinterController print = deviceProperty as PrinterController;
                            int printNums;
                            // A `printnumber` that does not parse falls back to one copy.
                            if (!int.TryParse(print.DeviceInfo.printnumber, out printNums))
                            {
                                printNums = 1;
                            }
                            for (int y = 0; y < printNums; y++)
                            {
                                // Printing stops at the first copy that fails, and that failure is
                                // counted once.
                                if (!print.PrintContent(i.template))
                                {
                                    tryCount++;
                                    break;
                                }
                            }
                            if (tryCount == 0)
                            {
                                data.status = 2;
                                data.remark = "打印成功";
                            }
                            if (tryCount > 0)
                            {
                                data.status = 3;
                                data.remark = "打印失败";
                            }
                            if (tryCount > 1 && tryCount < printNums)
                            {
                                data.status = 3;
                                data.remark = "打印分数不匹配";
                            }
                        }
                        else
                        {
                            data.status = 3;
                            data.remark = "未找到打印机";
                        }
                    }
                    else
                    {
                        data.status = 3;
                        data.remark = "打印机未连接";
                    }


                    // Records the final status for every device type "0" ticket, including test
                    // tickets.
                    if (i.devicetype == "0")
                    {
                        printList.AddOrUpdate(data);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("打印小票异常 PrintTicket :" + i.guid, ex);
                    if (i.devicetype == "0" && i.isTest == 0)
                    {
                        data.status = 3;
                        data.remark = "打印小票异常:" + ex.Message;
                        printList.AddOrUpdate(data);
                    }
                }
                finally
                {
                    // Runs after both the normal path and the exception path, so a failure set in
                    // the catch block is also pushed.
                    if (data.status == 3 && i.devicetype == "0")
                    {
                        var prt = new PrintpPushData
                        {
                            faildcount = "1",
                            newfail = 1,
                        };
                        AI.AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
                        {
                            op = "printtaskpush",
                            body = prt
                        }));
                    }
                }
            }
            );
            // Pushes the aggregate error count once the batch is done, separately from the
            // per-ticket pushes.
            PrintTempletDriveService.PushPrintErrorCount();
            sw.Stop();
            LogHelper.Info(string.Format("结束打印{0}", sw.ElapsedMilliseconds), "打印小票");
            // Reports success whatever happened to the individual tickets; their outcomes exist
            // only in the log rows and push messages.
            return new ServiceResult
            {
                Data = new object(),
                IsSuccess = true
            };
        }
    }
}
