/*
 * Runs the IDCapturer, ReportImgGet and ReportImgDelete background tasks with settings written
 * through ClientConfig.Save before each start. The first two talk to a TestServer, and the tests
 * check what is sent, which files get written and how often each event is raised. Every task is
 * stopped in a finally block so its timer does not keep running into the next test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using JalsaVanMain;
using JPDataModel;
using JPTools;
using Xunit;

namespace JalsaVan.Tests
{
    /// <summary>
    /// The timer-driven parts that DoctorManager starts, run against servers on 127.0.0.1.
    /// </summary>
    public class BackgroundTaskTests
    {
        /// <summary>
        /// Deleting the shared config file makes each test's first ClientConfig.Load start from the
        /// defaults it writes, not from settings an earlier test saved.
        /// </summary>
        public BackgroundTaskTests()
        {
            File.Delete(Utils.GetPath(Global.configName));
        }

        /// <summary>
        /// SpinUntil polls the condition for up to 20 seconds and returns false on timeout, so a
        /// task that never gets there fails the test instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void IDCapturerRaisesEachNewMatchOnce()
        {
            string ocrText = "病历号 ID:123456";
            string lastRequest = "";
            int requests = 0;
            using (TestServer ocr = new TestServer((context, body) =>
            {
                lastRequest = context.Request.ContentType + body;
                Interlocked.Increment(ref requests);
                // The reply holds two results, and only the second has six digits for the \d{6}
                // regex; the handler reads ocrText on every request, so changing it later changes
                // what the capturer sees.
                return "{\"count\":2,\"status\":\"000\",\"results\":[{\"FileName\":\"ID.png\",\"Result\":\"扫描\"},"
                    + "{\"FileName\":\"ID.png\",\"Result\":\"" + ocrText + "\"}]}";
            }))
            {
                ClientConfig config = ClientConfig.Load();
                config.IDCatch.IDRectPosttion = new Rectangle(0, 0, 40, 20);
                config.IDCatch.OCRServerUrl = ocr.Url + "ocr";
                config.IDCatch.IDRegex = @"\d{6}";
                ClientConfig.Save(config);

                List<string> ids = new List<string>();
                IDCapturer capturer = new IDCapturer();
                capturer.IDCaptured += e => { lock (ids) { ids.Add(e.Arg); } };
                capturer.StartCapturer();
                try
                {
                    // By three requests the same ID has been read at least three times, yet it
                    // must be in ids only once; each request must also be a multipart upload
                    // carrying a PNG image.
                    WaitFor(() => requests >= 3);
                    Assert.Equal(new[] { "123456" }, ids);
                    Assert.Contains("multipart/form-data", lastRequest);
                    Assert.Contains("image/png", lastRequest);

                    // Two more polls with text that has no six-digit run must raise nothing.
                    ocrText = "无编号";
                    int seen = requests;
                    WaitFor(() => requests >= seen + 2);
                    Assert.Single(ids);

                    // A different ID counts as a new match and lands second in ids.
                    ocrText = "ID:654321";
                    WaitFor(() => ids.Count == 2);
                    Assert.Equal("654321", ids[1]);
                }
                finally
                {
                    capturer.StopCapture();
                }
            }
        }

        [Fact]
        public void ReportImgGetSavesImagesAndCleansOnFirstRunOnlyWhenAsked()
        {
            // Every poll gets one file whose fileName has a folder part and whose content is the
            // Base64 of the ASCII text image-a; the test expects it saved as a.png directly in
            // ImgSavePath.
            string reply = "[{\"fileName\":\"reports/a.png\",\"content\":\"" + Convert.ToBase64String(Encoding.ASCII.GetBytes("image-a")) + "\"}]";
            int requests = 0;
            using (TestServer server = new TestServer((context, body) => { Interlocked.Increment(ref requests); return reply; }))
            {
                // Each pass uses a new temp folder so a.png cannot be left over from an earlier
                // pass; seen is taken per pass because the server and its count are shared.
                foreach (bool bootingDelete in new[] { true, false })
                {
                    string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                    ClientConfig config = ClientConfig.Load();
                    config.SaveReportImg.ImgGetUrl = server.Url + "img";
                    config.SaveReportImg.ImgSavePath = folder;
                    config.SaveReportImg.GetUrlInterval = 1;
                    config.SaveReportImg.IsSaveImgData = true;
                    config.SaveReportImg.IsBootingDeleteSaveImg = bootingDelete;
                    ClientConfig.Save(config);

                    List<bool> cleans = new List<bool>();
                    ReportImgGet reportImgGet = new ReportImgGet();
                    // Recording whether a.png already exists when the event fires shows whether
                    // cleaning comes before the first save.
                    reportImgGet.ReportImgClean += () => cleans.Add(File.Exists(Path.Combine(folder, "a.png")));
                    int seen = requests;
                    reportImgGet.StartGetReportImg();
                    try
                    {
                        WaitFor(() => requests >= seen + 2);
                    }
                    finally
                    {
                        reportImgGet.StopGetReportImg();
                    }

                    // Raised before the first fetch saved anything, and only once.
                    Assert.Equal(bootingDelete ? new[] { false } : new bool[0], cleans);
                    // The save can trail the request that the count sees, so the file is awaited
                    // instead of checked at once.
                    WaitFor(() => File.Exists(Path.Combine(folder, "a.png")));
                    Assert.Equal("image-a", File.ReadAllText(Path.Combine(folder, "a.png")));
                    // With IsSaveImgData set, the raw reply is also written to a data_*.txt file.
                    Assert.Contains(Directory.GetFiles(folder, "data_*.txt"), f => File.ReadAllText(f) == reply);
                }
            }
        }

        [Fact]
        public void ReportImgDeleteRaisesOnceADayAtTheSetMinute()
        {
            // At 22:10 this gives 00:30 tomorrow, and at 09:10 it gives 11:30 tomorrow. The time
            // always falls on the next day and at least an hour and a half ahead, so the real
            // clock does not reach it while the test runs.
            DateTime set = DateTime.Today.AddDays(1).AddHours((DateTime.Now.Hour + 2) % 24).AddMinutes(30);
            ClientConfig config = ClientConfig.Load();
            config.SaveReportImg.AutoDeleteSaveTime_Hour = set.Hour;
            config.SaveReportImg.AutoDeleteSaveTime_Min = set.Minute;
            ClientConfig.Save(config);

            int cleans = 0;
            ReportImgDelete reportImgDelete = new ReportImgDelete();
            reportImgDelete.ReportImgClean += () => cleans++;
            reportImgDelete.StartDeleteReportImg();
            try
            {
                // One minute early raises nothing.
                reportImgDelete.CheckTime(set.AddMinutes(-1));
                Assert.Equal(0, cleans);
                reportImgDelete.CheckTime(set);
                // The set time and a later second in the same minute raise the event once, not
                // twice.
                reportImgDelete.CheckTime(set.AddSeconds(40));
                Assert.Equal(1, cleans);
                // The next minute adds nothing, while the same minute a day later raises again,
                // making two.
                reportImgDelete.CheckTime(set.AddMinutes(1));
                reportImgDelete.CheckTime(set.AddDays(1).AddSeconds(5));
                Assert.Equal(2, cleans);
            }
            finally
            {
                reportImgDelete.StopDeleteReportImg();
            }
        }
    }
}
