/*
 * Builds an order number by appending a zero-padded sequence number to the prefix the caller
 * sends, and serialises the sequence fetch and string assembly under one shared static lock. On
 * failure it returns the bare prefix with an error code. If the failure message reports a full
 * database or disk and free disk space is low, it switches to a disk-space error code and message.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Utils;
using FendaTec.Config;
using FendaTec.Entity;
using System;
using System.Diagnostics;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 订单号获取
    /// </summary>
    [ServiceMapper(Mapper = "refactorOrderno")]
    public class RefactorOrdernoService
    {
        /// <summary>
        /// Static, so it is shared by every instance and concurrent requests cannot interleave
        /// between fetching a sequence number and building the order number.
        /// </summary>
        static readonly Object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult RefactorOrderno(object obj)
        {
            var sw = new Stopwatch();
            sw.Start();
            var result = new ServiceResult();
            LogHelper.Info("获取订单号：" + JsonConvert.SerializeObject(obj));
            RefactorOrderNoRequest request = JsonConvert.DeserializeObject<RefactorOrderNoRequest>(obj.ToString());
            string orderno = string.Empty;
            try
            {
                lock (Lock)
                {
                    var sequenceNo = OrderNoService.GetOrderNo();
                    // Pads to at least three digits: prefix "A1" with sequence 7 gives "A1007". A
                    // sequence such as 1234 keeps all four digits.
                    orderno = request.orderno + sequenceNo.ToString().PadLeft(3, '0');
                }
                result.Data = new { orderno };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.ErrorMessge = ex.Message;
                result.Data = new { orderno = request.orderno };
                result.IsSuccess = false;

                if (ex.Message.Contains("database or disk is full"))
                {
                    var space = Computer.CreateComputer().GetHardDiskSpace();
                    // The error is overridden only when the reported free space is positive and
                    // below 150, in whatever unit GetHardDiskSpace returns.
                    if (space > 0 && space < 150)
                    {
                        result.errorCode = "9002";
                        result.ErrorMessge = "磁盘空间不足请清理磁盘空间后登录使用";
                    }
                }
                LogHelper.Error("RefactorOrderno err", ex);
            }
            sw.Stop();
            // Runs on both paths, and orderno is still empty here if the locked block threw.
            LogHelper.Info($"获取订单号总耗时： {sw.ElapsedMilliseconds} 毫秒，orderno：" + orderno);
            return result;
        }
    }

    public class RefactorOrderNoRequest
    {
        public string orderno { get; set; }
        public string cashierid { get; set; }
    }
}
