/*
 * Takes a batch of print requests, sends each one to the printer device found by its guid, and
 * writes a print-log row for each request that counts. Inside PrintTemplet, items are handled one
 * at a time under a static lock. Each item gets a document name, goes through Print, and becomes a
 * PrintLogEntity whose status is 1 (printing) or 3 (failed). The rows that qualify are saved
 * together. Two monitors then reconcile them with the system print queue: MonitorQdPrintLog is a
 * one-off check after three seconds, and MonitorPrintLog is a five-second poller whose
 * CancellationTokenSource lives in GlobalContext. PushPrintErrorCount pushes the failure count to
 * the screen and can cancel that shared token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Models;
using FendaTec.Manager;
using FendaTec.Utils;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Device.Controller;
using FendaTec.Services.AI;
using FendaTec.Services.Hardware;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "printTempletDrive")]
    public class PrintTempletDriveService : ServiceSupplyLogic
    {
        /// <summary>
        /// Because this lock is static, it also serializes item handling across concurrent
        /// PrintTemplet calls and across service instances, not just within one batch.
        /// </summary>
        private static readonly object Lock = new object();
        [ServiceMethodExecuter]
        public ServiceResult PrintTemplet(dynamic obj)
        {
            // Items are dynamic, so their fields are read by name, and any optional field that is
            // absent falls back through the ?? defaults below.
            List<dynamic> list = obj.list.ToObject<List<dynamic>>();
            List<PrintLogEntity> printList = new List<PrintLogEntity>();
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;
            var count = 0;
            list.ForEach(i =>
            {
                lock (Lock) //加锁的目的是为了避免多线程打印同一个任务，导致打印机异常
                {
                    // The name is written into the content before that content is serialized, so
                    // the spooler job and the log row carry the same documentname, which is the
                    // key the monitors use to match queue entries to rows.
                    i.content[0].documentname = "document" + i.printtype + DateTime.Now.ToString("MMddHHmmssfff");
                    // A null or non-positive id creates a new row with a createtime, while a
                    // positive id reloads the existing row so it is updated rather than
                    // duplicated.
                    int id = i.id ?? 0;

                    PrintLogEntity model;
                    if (id > 0)
                    {
                        model = (new PrintLogManager()).GetPrintLogEntity(id);
                    }
                    else
                    {
                        model = new PrintLogEntity();
                        model.createtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    model.branchcode = userEntity.branchcode;
                    model.shopcode = userEntity.shopcode;
                    model.guid = i.guid;
                    model.devicetype = i.devicetype ?? "";
                    model.linktype = i.linktype ?? "";
                    model.modeltype = i.modeltype ?? "";
                    model.documentname = i.content[0].documentname;
                    model.name = i.name ?? "";
                    model.extrainfo = i.extrainfo ?? "";
                    model.content = JsonConvert.SerializeObject(i.content);
                    // Every row starts as 1 (printing); a success leaves it there until a monitor
                    // sees the job leave the queue.
                    model.status = 1;
                    model.remark = "打印中";
                    // A missing, empty or "1" isopen value means the item is printed; any other
                    // value skips printing and records the row as failed with the not-connected
                    // remark.
                    string isOpen = i.isopen ?? "1";
                    if (string.IsNullOrEmpty(isOpen) || isOpen == "1")
                    {
                        if (!Print(i))
                        {
                            count++;
                            model.status = 3;
                            model.remark = "打印失败";
                        }

                    }
                    else
                    {
                        model.status = 3;
                        model.remark = "打印机未连接";
                    }

                    string deviceType = i.devicetype;
                    int isTest = (i.isTest ?? 0);
                    // Only devicetype "0" items that are not tests, with a missing isTest counting
                    // as 0, are saved and monitored; all other items are still printed but leave
                    // no log row.
                    if (deviceType == "0" && isTest == 0)
                    {
                        printList.Add(model);
                    }
                }
            });
            // Monitoring starts only when at least one row was saved.
            if (printList.Count > 0)
            {
                (new PrintLogManager()).AddOrUpdatePrintLog(printList);
                MonitorQdPrintLog(printList);//监控后台奇点打印任务
                MonitorPrintLog(); //监控非后台打印任务
            }
            // Success is reported even when individual prints fail; the failures exist only in the
            // log rows and the later pushes.
            return new ServiceResult
            {
                Data = new object(),
                IsSuccess = true
            };

        }

        /// <summary>
        /// 打印
        /// </summary>
        public bool Print(dynamic i)
        {
            try
            {
                string guid = i.guid;
                // Only devices whose linktype is "4" are treated as printers; any other lookup
                // result falls through to the not-found log and a false return.
                IDeviceProperty wetsItem = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
                if (wetsItem != null && "4".Equals(wetsItem.DeviceInfo.linktype))
                {
                    PrinterController printer = wetsItem as PrinterController;
                    return printer.PrintContent(i.content);
                }
                LogHelper.Info("printTempletDrive not found:" + guid);
            }
            catch (Exception ex)
            {
                LogHelper.Error("printTempletDrive err:" + i.guid, ex);
            }
            return false;
        }
        public static void MonitorQdPrintLog(List<PrintLogEntity> printList)
        {
            PrintLogManager printLogManager = new PrintLogManager();
            //监控后台打印
            Task.Factory.StartNew(() =>
            {
                // The three-second wait gives new jobs time to reach the spooler before the queue
                // is read.
                Thread.Sleep(3000);
                try
                {
                    List<string> printJobs = PrinterHelper.GetPrintJobInfo(); //获取打印作业
                    int printerstate = PrinterHelper.GetPrinterStatusCodeInt(); //获取打印机状态
                    // A nonzero printer code means a fault: code 8 maps to OutPaper and every
                    // other nonzero code maps to Unknown.
                    if (printerstate != 0)
                    {//打印机出现异常，全部更改状态为异常
                        int printstatus = (int)PrintStatus.Unknown;
                        if (printerstate == 8)
                        {
                            printstatus = (int)PrintStatus.OutPaper;
                        }
                        if (printList != null && printList.Count > 0)
                        {
                            //文档名列表=系统新开启打印任务列表
                            List<string> printDocumentName = printList.Select(t => t.documentname).ToList();
                            //打印列表=打印机内部正在执行打印列表
                            List<string> stillQueuedNames = printJobs.Intersect(printDocumentName).ToList();
                            if (stillQueuedNames.Count > 0)
                            {//打印机打印机打印正在打印，后续监控处理
                                // The fault status is applied to every queued job name, not only
                                // to this batch, while only the still-queued batch names are
                                // flagged unread (isread 0) and pushed with newfail set to 1.
                                printLogManager.UpdatePrintStatus(printJobs, printstatus, PrinterHelper.GetPrinterStatusMessage(printerstate));
                                printLogManager.UpdatePrintIsread(stillQueuedNames, 0);
                                //推送缺纸
                                PrintpPushData printpPushData = new PrintpPushData
                                {
                                    faildcount = stillQueuedNames.Count + "",
                                    newfail = 1
                                };
                                AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
                                {
                                    command = "printtaskpush",
                                    data = printpPushData
                                }));
                            }


                        }
                    }
                }
                catch { }
            });
        }
        /// <summary>
        /// 监控非后台打印任务
        /// </summary>
        public static void MonitorPrintLog()
        {
            PrintLogManager printLogManager = new PrintLogManager();
            // A new poller is started only when there is no token or the previous one was
            // cancelled, so a second call made while a poller runs adds nothing.
            if (GlobalContext.Instance.PrintTaskToken == null || GlobalContext.Instance.PrintTaskToken.IsCancellationRequested)
            {//关闭打印监控线程再新启动
                GlobalContext.Instance.PrintTaskToken = new CancellationTokenSource();
                Task.Factory.StartNew(() =>
                {
                    while (!GlobalContext.Instance.PrintTaskToken.IsCancellationRequested)
                    {
                        // The sleep comes before the first pass, so each check happens five
                        // seconds after the last.
                        Thread.Sleep(5000);
                        try
                        {
                            List<PrintLogEntity> printlogList = printLogManager.GetPrintFaildAndPinttingList(); //获取当天 打印失败和打印中的列表

                            // Cancelling here ends the loop at its next check; the rest of this
                            // pass does nothing because the list is empty.
                            if (printlogList.Count == 0)
                            {
                                GlobalContext.Instance.PrintTaskToken.Cancel();
                            }
                            //非后台打印队列
                            List<PrintLogEntity> list = printlogList.Where(t => (t.devicetype == "0") && (t.linktype == "4")).ToList(); //过滤出非后台打印
                            if (list.Count > 0)
                            {
                                List<string> printDocumentName = list.Select(t => t.documentname).ToList();//文档名列表=非后台打印队列
                                List<string> printJobs = PrinterHelper.GetPrintJobInfo(); //获取打印作业
                                int printerstate = PrinterHelper.GetPrinterStatusCodeInt(); //设置打印机异常
                                if (printerstate != 0)
                                {
                                    int printstatus = (int)PrintStatus.Unknown;
                                    if (printerstate == 8)
                                    {//缺纸
                                        printstatus = (int)PrintStatus.OutPaper;
                                    }
                                    // During a fault, every job still in the queue gets the fault
                                    // status and message.
                                    printLogManager.UpdatePrintStatus(printJobs, printstatus, PrinterHelper.GetPrinterStatusMessage(printerstate));
                                    // Logged names no longer in the queue count as printed; for
                                    // example, logged {A,B} with a queue {B} marks A as OnSuccess.
                                    List<string> finishedNames = printDocumentName.Except(printJobs).ToList();
                                    if (finishedNames.Count > 0)
                                    {//已执行完打印任务
                                        printLogManager.UpdatePrintStatus(finishedNames, (int)PrintStatus.OnSuccess, "");
                                    }
                                    // While the printer is faulted, the count is pushed on every
                                    // pass; when the printer is normal, it is pushed only when
                                    // some job has finished.
                                    PushPrintErrorCount();
                                }
                                else
                                {
                                    List<string> finishedNames = printDocumentName.Except(printJobs).ToList();
                                    //打印机正常，过滤出非后台队列已执行完打印任务，改成打印成功
                                    if (finishedNames.Count > 0)
                                    {//已执行完打印任务
                                        printLogManager.UpdatePrintStatus(finishedNames, (int)PrintStatus.OnSuccess, "");
                                        PushPrintErrorCount();
                                    }

                                }

                            }
                        }
                        catch { }

                    }

                }, GlobalContext.Instance.PrintTaskToken.Token);
            }

        }
        /// <summary>
        /// 推送打印异常
        /// </summary>
        public static void PushPrintErrorCount()
        {
            PrintLogManager printLogManager = new PrintLogManager();
            // This list holds the failed rows not yet read, and its size is the count sent to the
            // screen.
            List<PrintLogEntity> printlogList = printLogManager.GetPrintFaildAndNoReadList();

            // The poller is cancelled only when no unread failures remain and no row in the
            // failed-or-printing list still has status 1.
            if (printlogList.Count == 0 && !printLogManager.GetPrintFaildAndPinttingList().Any(t => t.status == 1))
            {
                // With no unread failures and no printing rows left, the poller stops. newfail = 0
                // below only refreshes the count on the screen.
                GlobalContext.Instance.PrintTaskToken?.Cancel();
            }

            // The count is sent as a string, and newfail 0 tells the receiver that nothing new has
            // failed.
            PrintpPushData printpPushData = new PrintpPushData
            {
                faildcount = printlogList.Count + "",
                newfail = 0
            };
            AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new
            {
                command = "printtaskpush",
                data = printpPushData
            }));
        }
    }
}
