using System;
using FendaTec.Bean;
using FendaTec.Core.InterFaces;
using FendaTec.Models;

namespace FendaTec.Core.Abstract
{
    /// <summary>
    /// 标准方法类
    /// </summary>
    internal abstract class ElectronicBalanceBlz : IElectronicBalance
    {
        /// <summary>
        /// Raw text from the balance goes here; it stays null until a subscriber is assigned, so
        /// check for null before invoking.
        /// </summary>
        public Action<string> Listener = null;
        /// <summary>
        /// This has no initializer, so it is also null until assigned.
        /// </summary>
        public Action<ResponseEntity> ResponseListener;
        /// <summary>
        /// Starts as null; check it before use.
        /// </summary>
        public DeviceInstance device = null;
        /// <summary>
        /// 端口号
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public abstract void CloseCom();
        /// <summary>
        /// 获取重量循环
        /// </summary>
        public abstract void GetWeightLoop();
        /// <summary>
        /// 打开端口
        /// </summary>
        public abstract void OpenCom();
        /// <summary>
        /// 写入数据
        /// </summary>
        public abstract void WriteCom();
        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="str"></param>
        public abstract void WriteCom(byte[] str);

    }
}
