/*
 * Writes a front-end operation message to the local log when the option bitmask has the disk bit
 * set; the other bits are ignored.
 */
using System;
using FendaTec.Actions;
using FendaTec.Utils;

namespace FendaTec.Services.Loggers
{
    [ServiceMapper(Mapper = "SaveOperationLogsForFront")]
    public class SaveOperationLogsForFront
    {
        private const int LogSaveOptionMask = 0x0;
        private const int SaveInDB = 0x1; // 保存到数据库
        private const int SaveInDisk = 0x2; // 保存到本地磁盘
        private const int SaveInCloud = 0x4; // 保存到云端存储
        [ServiceMethodExecuter]//执行方法  
        public void Actions(dynamic data)
        {

          // Null data or missing fields fall back to "no message" and option 0, which logs
          // nothing.
          string s = data?.message ?? "no message";
          int saveOption = data?.option ?? 0;
            try
            {
                // Option 3 gives 3 & 2 = 2, so the message is logged; option 5 gives 0, so it is
                // skipped.
                if ((SaveInDisk & saveOption) != 0)
                {
                    // 保存到文件  
                    LogHelper.Info(s, "", false);
                }
               

            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveOperationLogsForFront", ex, "", false);
         
            }
        }
    }
}
