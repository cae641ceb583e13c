/*
 * Starts one shared hourly timer that uploads logs, and also does one upload right away. Enter
 * creates the timer in RuntimeContext only if none exists yet. GetTimerStart sets its interval,
 * enables it and attaches the handler. Each tick then calls the same SetALiYunLog("") upload on
 * this instance's ailiyun field.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Loggers
{
    public class AiliYunLogTimerServrce : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Enter()
        {

            // The null check means only the first call to Enter builds the timer and attaches a
            // handler, so later calls never add a second handler.
            if (RuntimeContext.Instance.CheckUpdatetimer == null)
            {
                RuntimeContext.Instance.CheckUpdatetimer = new System.Timers.Timer();
                GetTimerStart();

                ailiyun.SetALiYunLog("");

            }
        }
        /// <summary>
        /// 启动日志上传定时器
        /// </summary>
        public void GetTimerStart()
        {
            // 3600000 ms is one hour between uploads.
            RuntimeContext.Instance.CheckUpdatetimer.Interval = 3600000;
            RuntimeContext.Instance.CheckUpdatetimer.Enabled = true;
            RuntimeContext.Instance.CheckUpdatetimer.Elapsed += new System.Timers.ElapsedEventHandler(CheckUpdatetimer_Elapsed);//到达时间的时候执行事件   

            RuntimeContext.Instance.CheckUpdatetimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)


        }
        /// <summary>
        /// The timer's handler uses the field of the instance whose Enter created the timer.
        /// </summary>
        private ALiYunLogService ailiyun = new ALiYunLogService();
        /// <summary>
        /// 日志上传定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckUpdatetimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ailiyun.SetALiYunLog("");
        }
    }
}
