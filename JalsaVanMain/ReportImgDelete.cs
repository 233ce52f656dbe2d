using JPDataModel;
using JPDataModel.ClientConfigModel;
using JPTools;
using System;
using System.Threading;

namespace JalsaVanMain
{
    /// <summary>
    /// 报告图片定时清理：每天本地时间到达AutoDeleteSaveTime_Hour:AutoDeleteSaveTime_Min时触发一次ReportImgClean
    /// </summary>
    public class ReportImgDelete
    {
        /// <summary>
        /// 检查间隔(毫秒)，短于一分钟，不会错过设定的那一分钟
        /// </summary>
        private const int CheckInterval = 20000;

        public event Action ReportImgClean;

        private readonly object timerLock = new object();
        private Timer timer;
        private JalsaVan_SaveReportImg setting;
        /// <summary>
        /// MinValue lets the first matching minute of any day fire.
        /// </summary>
        private DateTime lastCleanDate = DateTime.MinValue;

        public void StartDeleteReportImg()
        {
            lock (timerLock)
            {
                StopDeleteReportImg();
                // Settings are read only at start. A new clean time needs StartDeleteReportImg to
                // run again.
                setting = ClientConfig.Load().SaveReportImg;
                // DateTime.Now is passed in here so CheckTime can also be called with any chosen
                // time.
                timer = new Timer(state => CheckTime(DateTime.Now), null, 0, CheckInterval);
            }
        }

        public void StopDeleteReportImg()
        {
            lock (timerLock)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// 到达设定的时分且当天尚未清理时触发ReportImgClean
        /// </summary>
        public void CheckTime(DateTime now)
        {
            try
            {
                // With 20-second checks, a minute is seen about three times, for example 02:30:05,
                // 02:30:25 and 02:30:45. Only the first of these fires.
                if (now.Hour == setting.AutoDeleteSaveTime_Hour && now.Minute == setting.AutoDeleteSaveTime_Min && lastCleanDate != now.Date)
                {
                    // Set before raising the event, so a handler that throws does not cause a
                    // repeat that day. This also holds after a restart on the same day, because
                    // the field lives on the instance.
                    lastCleanDate = now.Date;
                    ReportImgClean?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("报告图片定时清理异常", ex);
            }
        }
    }
}
