using JalsaVanMain.Mode;
using JPDataModel;
using JPDataModel.ClientConfigModel;
using JPTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace JalsaVanMain
{
    /// <summary>
    /// 报告图片获取：每隔GetUrlInterval秒请求ImgGetUrl，把返回的图片保存到ImgSavePath。
    /// 开启开机清理时，第一次执行前触发一次ReportImgClean。
    /// </summary>
    public class ReportImgGet
    {
        public event Action ReportImgClean;

        private readonly object timerLock = new object();
        private Timer timer;
        private JalsaVan_SaveReportImg setting;
        /// <summary>
        /// Lives on the instance, so Stop and Start do not repeat the start-up cleanup.
        /// </summary>
        private bool firstRun = true;

        public void StartGetReportImg()
        {
            lock (timerLock)
            {
                StopGetReportImg();
                setting = ClientConfig.Load().SaveReportImg;
                // GetUrlInterval is in seconds, for example 30 -> 30000 ms. The first fetch runs
                // at once.
                timer = new Timer(GetReportImg, null, 0, setting.GetUrlInterval * 1000);
            }
        }

        public void StopGetReportImg()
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

        private void GetReportImg(object state)
        {
            try
            {
                if (firstRun)
                {
                    // Cleared before the cleanup runs, so a failing cleanup is not retried on the
                    // next tick.
                    firstRun = false;
                    if (setting.IsBootingDeleteSaveImg)
                    {
                        ReportImgClean?.Invoke();
                    }
                }

                string reply;
                // Failures are already logged inside WebRequest_Get. The tick is simply skipped.
                if (!Utils.WebRequest_Get(setting.ImgGetUrl, out reply))
                {
                    return;
                }

                // Creating a folder that already exists is a no-op, so this runs on every tick.
                Directory.CreateDirectory(setting.ImgSavePath);
                if (setting.IsSaveImgData)
                {
                    // The raw reply is saved with a millisecond timestamp name
                    // (yyyyMMddHHmmssfff), so replies from different ticks do not overwrite each
                    // other.
                    File.WriteAllText(Path.Combine(setting.ImgSavePath, "data_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt"), reply);
                }

                // An unparsable reply gives null and nothing is saved. An empty list saves nothing
                // either.
                List<ReportImgData> images = Utils.FromJson<List<ReportImgData>>(reply);
                if (images == null)
                {
                    return;
                }
                foreach (ReportImgData image in images)
                {
                    // GetFileName keeps only the last segment, so every image is written directly
                    // in ImgSavePath, and a repeated name overwrites the earlier file. Invalid
                    // Base64 throws, and the remaining images of that reply are skipped.
                    File.WriteAllBytes(Path.Combine(setting.ImgSavePath, Path.GetFileName(image.fileName)), Convert.FromBase64String(image.content));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("报告图片获取异常", ex);
            }
        }
    }
}
