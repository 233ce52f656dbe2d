using JalsaVanMain.Mode;
using JPDataModel;
using JPDataModel.ClientConfigModel;
using JPTools;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;

namespace JalsaVanMain
{
    /// <summary>
    /// 标识采集：定时截取屏幕上的标识区域，发给OCR服务器识别，用正则取出标识；
    /// 取到的标识与上次不同时触发IDCaptured。
    /// </summary>
    public class IDCapturer
    {
        /// <summary>
        /// 截图识别间隔(毫秒)
        /// </summary>
        private const int CaptureInterval = 1000;

        /// <summary>
        /// One HttpClient is shared by all captures and all instances, so connections are reused
        /// between ticks.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        public event ArgCancelEventHandler<string> IDCaptured;

        private readonly object timerLock = new object();
        private readonly object captureLock = new object();
        private Timer timer;
        private JalsaVan_IDCatch setting;
        private string lastID;

        /// <summary>
        /// 重新读取配置后开始采集，新的截图区域由此生效
        /// </summary>
        public void StartCapturer()
        {
            lock (timerLock)
            {
                // StopCapture takes timerLock again. The lock is re-entrant, so the nested call
                // does not block.
                StopCapture();
                // Settings are read only here. A changed region or server takes effect only after
                // StartCapturer runs again.
                setting = ClientConfig.Load().IDCatch;
                // Due time 0 makes the first capture run at once, then every CaptureInterval
                // milliseconds.
                timer = new Timer(Capture, null, 0, CaptureInterval);
            }
        }

        public void StopCapture()
        {
            lock (timerLock)
            {
                if (timer != null)
                {
                    // Dispose does not wait for a running callback, so a capture already in
                    // progress can still finish and raise IDCaptured.
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private void Capture(object state)
        {
            // A capture still waiting for the OCR server makes the next ticks pass.
            if (!Monitor.TryEnter(captureLock))
            {
                return;
            }
            try
            {
                // A local copy keeps one pass on one settings object even if StartCapturer
                // replaces setting meanwhile.
                JalsaVan_IDCatch catchSetting = setting;
                Rectangle rect = catchSetting.IDRectPosttion;
                // A zero-size region or an empty server address means capture is not configured,
                // and the tick does nothing.
                if (rect.Width <= 0 || rect.Height <= 0 || string.IsNullOrEmpty(catchSetting.OCRServerUrl))
                {
                    return;
                }

                string id = PickID(Recognize(catchSetting, rect), catchSetting.IDRegex);
                // Only a change is reported. The same ID seen again is ignored until a different
                // one has been captured. Empty results leave lastID as it was.
                if (!string.IsNullOrEmpty(id) && id != lastID)
                {
                    lastID = id;
                    IDCaptured?.Invoke(new ArgCancelEventArgs<string>(id));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("标识采集异常", ex);
            }
            finally
            {
                Monitor.Exit(captureLock);
            }
        }

        /// <summary>
        /// 截取区域图片，以multipart方式POST给OCR服务器，返回各识别结果连接成的文本
        /// </summary>
        private static string Recognize(JalsaVan_IDCatch catchSetting, Rectangle rect)
        {
            // Unknown or missing types fall back to png. capType is reassigned there so the
            // uploaded file name matches the actual format.
            string capType = (catchSetting.IDCapType ?? "").ToLowerInvariant();
            ImageFormat format;
            string mediaType;
            switch (capType)
            {
                case "jpg":
                    format = ImageFormat.Jpeg;
                    mediaType = "image/jpeg";
                    break;
                case "bmp":
                    format = ImageFormat.Bmp;
                    mediaType = "image/bmp";
                    break;
                default:
                    capType = "png";
                    format = ImageFormat.Png;
                    mediaType = "image/png";
                    break;
            }

            // The bitmap is exactly the region's size, and CopyFromScreen reads that many screen
            // pixels starting at rect.Location.
            using (Bitmap bitmap = new Bitmap(rect.Width, rect.Height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
                }
                bitmap.Save(stream, format);

                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    ByteArrayContent image = new ByteArrayContent(stream.ToArray());
                    image.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                    // The server receives a form field named "file" with a file name such as
                    // "ID.png".
                    content.Add(image, "file", "ID." + capType);

                    // Result blocks the thread-pool timer thread. captureLock makes later ticks
                    // skip instead of piling up while it waits.
                    HttpResponseMessage response = httpClient.PostAsync(catchSetting.OCRServerUrl, content).Result;
                    // Non-success statuses throw, and Capture logs them.
                    response.EnsureSuccessStatusCode();
                    PaddleOCR_Data_Response reply = Utils.FromJson<PaddleOCR_Data_Response>(response.Content.ReadAsStringAsync().Result);
                    if (reply == null || reply.results == null)
                    {
                        return "";
                    }
                    // All recognized pieces are joined with spaces, so the ID regex searches one
                    // string covering every text block.
                    return string.Join(" ", reply.results.Select(r => r.Result));
                }
            }
        }

        /// <summary>
        /// 取正则的第一个匹配；正则为空时取整段文本
        /// </summary>
        private static string PickID(string text, string regex)
        {
            // text is never null here, because Recognize returns either "" or a joined string.
            text = text.Trim();
            if (string.IsNullOrEmpty(regex))
            {
                return text;
            }
            Match match = Regex.Match(text, regex);
            // No match gives "", which Capture treats as nothing captured.
            return match.Success ? match.Value : "";
        }
    }
}
