/*
 * Connects the tray icon, the result window and the background workers, and turns each ID search
 * into a list of result rows. The constructor calibrates the settings, builds the window and tray
 * icon, subscribes the handlers, and then starts the capturer and the optional report-image fetch
 * and delete workers. A captured ID is passed to the window as query text. The window's SearchID
 * event runs GetDiagnosisResultByID, which picks a URL by the configured ID field, queries the
 * server and hands the rows back to the window. Tray events pause and resume capture, open
 * settings, toggle visibility and quit, and quitting stops the workers before the window closes.
 * The routines that need settings call ClientConfig.Load on every run, so each one reads the
 * stored values as they are at that moment.
 */
using JPDataModel;
using JalsaVanMain.Mode;
using JPTools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.IO;

namespace JalsaVanMain
{
    public class DoctorManager
    {
        /// <summary>
        /// The single result window: it is hidden and shown rather than recreated, and only OnQuit
        /// closes it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Its five events are subscribed in the constructor; ShowMainWindow sets its Visible flag
        /// to true, and OnQuit sets it to false before closing the window.
        /// </summary>
        private MainWindowNotifyIcon notify;
        /// <summary>
        /// Created at the start of StartScheduledTasks. StopScheduledTasks checks it for null,
        /// while the capture-area handlers call it directly.
        /// </summary>
        private IDCapturer IDCatch;
        /// <summary>
        /// This worker and the one below are constructed even when image saving is off, so
        /// StopScheduledTasks also stops workers that were never started.
        /// </summary>
        private ReportImgGet reportImgGet;
        private ReportImgDelete reportImgDelete;

        /// <summary>
        /// Construction failures are caught and only logged and shown, so a half-initialised
        /// manager can remain; later handlers may find mainWindow or notify null.
        /// </summary>
        public DoctorManager()
        {
            // Calibration runs before the window is built and before any ClientConfig.Load below,
            // so every later read sees its result.
            try
            {
                //初始化配置信息                
                ClientConfig.Calibration();

                // The window is only created here; ShowMainWindow shows it later.
                mainWindow = new MainWindow();
                //初始化通知栏
                notify = new MainWindowNotifyIcon();

                //绑定通知栏事件
                notify.QuitApplication += OnQuit;
                notify.ShowSettingsWindow += OnShowSettingsWindow;
                notify.ShowHideAllWindow += OnShowHideAllWindow;
                // AdjustScreenshotPosition is the End step of the pair: it restarts the capture
                // that the _Begin handler stopped.
                notify.AdjustScreenshotPosition += Notify_AdjustScreenshotPosition;
                notify.AdjustScreenshotPosition_Begin += Notify_AdjustScreenshotPosition_Begin;
                //绑定事件
                mainWindow.SearchID += MainWindow_SearchID;
                // Kept out of the taskbar and on top so the small result window stays above the
                // viewer without a taskbar entry.
                mainWindow.ShowInTaskbar = false;
                mainWindow.Topmost = true;

                //启动定时任务
                StartScheduledTasks();
            }
            catch (Exception ex)
            {
                // The message box is modal, so the log entry is written only after the user
                // dismisses it.
                MessageBox.Show("程序初始化异常，请查看日志或者联系开发人员。");
                Logger.Instance.Write("程序初始化异常", ex);
            }

        }

        /// <summary>
        /// Capture always starts; report image fetching starts only when saving is on, and
        /// auto-delete only when both saving and auto-delete are on.
        /// </summary>
        private void StartScheduledTasks()
        {
            try
            {

                IDCatch = new IDCapturer();

                reportImgGet = new ReportImgGet();
                reportImgDelete = new ReportImgDelete();

                // Load runs after all three components are created but before any of them starts,
                // so a Load failure leaves them all created but idle.
                var configHandle = ClientConfig.Load();
                // The handler is attached before StartCapturer, so no capture can be raised before
                // the subscription exists.
                IDCatch.IDCaptured += IDCatch_IDCaptured;
                IDCatch.StartCapturer();

                //如果确定要保存报告则启动以下程序
                if (configHandle.SaveReportImg.IsUseImgSave)
                {
                    // Each worker gets its own handler, but both handlers end in the same static
                    // ReportImgClean.
                    reportImgGet.ReportImgClean += ReportImgGet_ReportImgClean;
                    reportImgGet.StartGetReportImg();
                    // Auto-delete is nested under saving, so turning saving off also disables
                    // deletion, whatever IsAutoDeleteSaveImg says.
                    if (configHandle.SaveReportImg.IsAutoDeleteSaveImg)
                    {
                        reportImgDelete.ReportImgClean += ReportImgDelete_ReportImgClean;
                        reportImgDelete.StartDeleteReportImg();
                    }
                }
            }
            catch (Exception ex)
            {

                // Like the constructor, this shows the message first and logs after it is
                // dismissed; any component started before the failure keeps running.
                System.Windows.MessageBox.Show("自动化组件初始化异常。");
                Logger.Instance.Write("自动化组件初始化异常", ex);
            }
        }

        /// <summary>
        /// Each component is stopped only when created; one failing Stop skips the rest because
        /// they share a single try.
        /// </summary>
        private void StopScheduledTasks()
        {

            try
            {
                if (IDCatch != null)
                {
                    IDCatch.StopCapture();
                }

                if (reportImgGet != null)
                {
                    reportImgGet.StopGetReportImg();
                }
                if (reportImgDelete != null)
                {
                    reportImgDelete.StopDeleteReportImg();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("自动化组件结束异常。");
                Logger.Instance.Write("自动化组件结束异常", ex);
            }
        }

        /// <summary>
        /// Forwards to the shared static cleanup, so a run from either timer applies the same age
        /// rule.
        /// </summary>
        private void ReportImgGet_ReportImgClean()
        {
            ReportImgClean();
        }

        private void ReportImgDelete_ReportImgClean()
        {
            ReportImgClean();
        }

        /// <summary>
        /// Static so both timers share one routine. It deletes files whose creation time plus
        /// AutoDeleteExceptionTime hours is before now; with 0 hours every file in the folder goes,
        /// e.g. a file made at 08:00 with 24 hours is deleted after 08:00 next day. Subfolders are
        /// not touched.
        /// </summary>
        public static void ReportImgClean()
        {
            // A single try covers the whole pass: the first file that cannot be deleted ends the
            // loop, the remaining files wait for the next run, and every failing run shows its own
            // message box.
            try
            {
                var configHandle = ClientConfig.Load();
                // Checked again on each run because the config is reloaded, so turning saving off
                // stops cleaning even though the timers keep firing.
                if (configHandle.SaveReportImg.IsUseImgSave)
                {
                    // A null, empty or missing path makes DirectoryInfo or GetFiles throw, which
                    // lands in the catch below.
                    string imgSavePath = configHandle.SaveReportImg.ImgSavePath;

                    // A negative value also removes every file already created, because its
                    // creation time minus that many hours is before now.
                    int durationTime = configHandle.SaveReportImg.AutoDeleteExceptionTime;

                    // 报告图片保存目录
                    DirectoryInfo d = new DirectoryInfo(imgSavePath);
                    // 指定文件来源目录中的文件
                    FileInfo[] files = d.GetFiles();

                    foreach (FileInfo fileInfo in files)
                    {
                        // Uses local time for both sides, so clock or timezone changes shift what
                        // gets deleted.
                        if (fileInfo.CreationTime.AddHours(durationTime) < DateTime.Now)
                        {
                            fileInfo.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("报告图片清理流程异常", ex);
                MessageBox.Show("报告图片清理流程异常：" + ex.Message);
            }
        }


        /// <summary>
        /// Null or empty text is dropped without a log entry.
        /// </summary>
        private void IDCatch_IDCaptured(ArgCancelEventArgs<string> id)
        {
            //更新主页面
            if (!string.IsNullOrEmpty(id.Arg))
            {
                Logger.Instance.Write("更新识别内容:" + id.Arg);
                // Only the window's query text is set here; this handler does not call
                // GetDiagnosisResultByID itself.
                mainWindow.UpdateQueryTextInfo(id.Arg);
            }
        }

        private void Notify_AdjustScreenshotPosition_Begin()
        {
            Logger.Instance.Write("调整截图位置Begin。");
            // Capture is paused while the screenshot area is moved and restarted by the End
            // handler; an End without a Begin calls StartCapturer on a running capturer.
            IDCatch.StopCapture();
        }

        private void Notify_AdjustScreenshotPosition()
        {
            Logger.Instance.Write("调整截图位置End。");
            IDCatch.StartCapturer();
        }
        #region 通知栏事件

        //查询mainWindow_SearchID
        private void MainWindow_SearchID(string id)
        {
            // The lookup runs synchronously on the thread that raised SearchID, so the HTTP
            // request and the window update both happen there.
            GetDiagnosisResultByID(id);
        }

        /// <summary>
        /// 显示应用程序
        /// </summary>
        public void ShowMainWindow()
        {
            // Shown modeless, since hiding a modal window from the tray would end its dialog loop;
            // the application ends when OnQuit closes the window.
            notify.Visible = true;
            // ShowActivated makes the window take focus when it appears.
            mainWindow.ShowActivated = true;
            mainWindow.Show();
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        private void OnQuit()
        {
            // Only a Yes stops the tasks and closes the window; the tray icon is hidden first so
            // it does not linger.
            MessageBoxResult result = MessageBox.Show("是否退出啄医生阅片客户端?", "提示", MessageBoxButton.YesNo);
            // No, or closing the box, leaves the workers, the tray icon and the window untouched.
            if (result == MessageBoxResult.Yes)
            {
                StopScheduledTasks();
                if (notify != null)
                    notify.Visible = false;
                mainWindow.Close();
            }
        }

        private void OnShowSettingsWindow()
        {
            // A new settings window is created on every request, and ShowDialog blocks until it
            // closes.
            SystemSetting settingWindow = new SystemSetting();
            settingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // After ShowDialog returns, DialogResult is true only when the dialog confirmed; a
            // cancel or close leaves it false or null, and then no prompt appears.
            settingWindow.ShowDialog();

            // Settings are saved by the dialog but read by many parts only at startup, hence the
            // restart prompt.
            if (settingWindow.DialogResult == true)
            {
                MessageBox.Show("保存成功，请重启应用程序", "提示", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// hide或show主窗口
        /// </summary>
        public void OnShowHideAllWindow()
        {
            // Hide keeps the window object and its content, so the next Show brings back the last
            // results.
            if (mainWindow.IsVisible)
                mainWindow.Hide();
            else
                mainWindow.Show();
        }

        #endregion 通知栏事件


        #region 逻辑方法
        /// <summary>
        ///  根据条码或者ID获取服务器数据 病患ID获取诊断结果
        /// </summary>
        /// <param name="id">患者的ID 或 检查号</param>
        private void GetDiagnosisResultByID(string id)
        {
            // Two response buffers, one for each server protocol; each call fills at most one of
            // them.
            string getMsg = null;
            string getPPMsg = null;
            try
            {
                // A null, empty or whitespace ID does nothing: no request is sent and the window
                // is not updated.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    // A Load failure here jumps to the outer catch, which only logs it and leaves
                    // the window unchanged.
                    ClientConfig config = ClientConfig.Load();
                    string url = "";
                    // Any IDField other than the two named values, null included, falls through to
                    // the patient ID URL.
                    switch (config.IDCatch.IDField)
                    {
                        case "StudyID":
                            url = config.IDCatch.DiagnosisResultUrl_StudyID;
                            break;
                        case "AccessionNumber":
                            url = config.IDCatch.DiagnosisResultUrl_AccessionNumber;
                            break;
                        default:
                            url = config.IDCatch.DiagnosisResultUrl_PatientId;
                            break;
                    }
                    
                    // Rows are collected here and sent to the window in one update at the end.
                    List<checkResultData> checkResults = new List<checkResultData>();

                    // Two server protocols: a single result with errCode/errMsg, or a list of
                    // DiagnosisResult. Each failure path adds one placeholder row so the window
                    // still shows a status.
                    if (config.MainSetting.IsUseNaoCuZhong)
                    {
                        // The ID is inserted as is at {0} of the configured URL; a URL whose
                        // placeholders do not match makes string.Format throw into the outer
                        // catch, so nothing is shown.
                        if (Utils.WebRequest_Get(string.Format(url, id), config.IDCatch.DiagnosisResultTimeOut, true, out getMsg))
                        {
                            try
                            {
                                // A parse failure, or a null result when errCode is read, ends in
                                // the catch below and yields one configuration-error row.
                                checkResultData_NaoZuZhong returnCheckResult = Utils.FromJson<checkResultData_NaoZuZhong>(getMsg);


                                //errCode返回的 0查询不到信息 1查询成功 2信息不唯一 3路径错误 4系统错误
                                if (returnCheckResult.errCode == "1") //传过来的是检查号
                                {
                                    checkResults.Add(
                                        new checkResultData()
                                        {
                                            studyUID = returnCheckResult.errMsg,
                                            checkResult = Utils.GetTruncatedText("脑卒中", 10),
                                            checkResultWhole = "脑卒中",
                                            checkFullMsg = "脑卒中",
                                            checkStatus = "诊断成功",
                                            checkDate = "",
                                            checkModality = "",
                                            checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=" + returnCheckResult.errMsg,
                                            checkPatientName = ""
                                        }
                                    );
                                }
                                else
                                {
                                    checkResults.Add(
                                        new checkResultData()
                                        {
                                            studyUID = "",
                                            checkResult = "检查号有误",
                                            checkResultWhole = "检查号有误",
                                            checkFullMsg = "检查号有误",
                                            checkStatus = "检查号有误",
                                            checkDate = "",
                                            checkModality = "",
                                            checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=",
                                            checkPatientName = ""
                                        }
                                    );
                                }
                            }
                            catch (Exception ex)
                            {
                                // Parsing failures are reported to the user as a configuration
                                // error, not a network error.
                                Logger.Instance.Write("拼接参数流程异常", ex);
                                checkResults.Add(
                                        new checkResultData()
                                        {
                                            studyUID = "",
                                            checkResult = "系统配置异常",
                                            checkResultWhole = "系统配置异常",
                                            checkFullMsg = "系统配置异常",
                                            checkStatus = "系统配置异常",
                                            checkDate = "",
                                            checkModality = "",
                                            checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=",
                                            checkPatientName = ""
                                        }
                                    );
                                //拼接对象失败
                            }
                        }
                        else
                        {
                            //请求网络失败                            
                            checkResults.Add(
                                new checkResultData()
                                {
                                    studyUID = "",
                                    checkResult = "网络连接异常",
                                    checkResultWhole = "网络连接异常",
                                    checkFullMsg = "网络连接异常",
                                    checkStatus = "网络连接异常",
                                    checkDate = "",
                                    checkModality = "",
                                    checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=",
                                    checkPatientName = ""
                                }
                            );
                        }
                    }

                    else
                    {
                        // Same URL and timeout as the other branch; only the shape of the response
                        // differs.
                        if (Utils.WebRequest_Get(string.Format(url, id), config.IDCatch.DiagnosisResultTimeOut, true, out getPPMsg))
                        {
                            try
                            {
                                // A null result makes the Count check throw, which ends in the
                                // catch below with one configuration-error row.
                                List<DiagnosisResult> returnResults = Utils.FromJson<List<DiagnosisResult>>(getPPMsg);
                                // An empty list clears the window through a null list and adds no
                                // rows, so the update below is skipped.
                                if (returnResults.Count <= 0)
                                {
                                    //data集合为0
                                    this.mainWindow.UpdateMinWindowContent(id, null);
                                }
                                else
                                {
                                    //拿到token
                                    string token = GetToken(config.IDCatch.TokenUser, config.IDCatch.TokenPassword, config.IDCatch.TokenUrl);

                                    string diseaseList = config.DiagnosisResultInfo.DiseasesList;
                                    // Sent as the POS parameter, in the string form of the
                                    // configured position.
                                    string displayPosition = config.DiagnosisResultInfo.Position.ToString();

                                    // Always empty, so it adds nothing to the URL.
                                    string position = "";

                                    // Each optional piece carries its own leading &, so an unset
                                    // one adds nothing; for example, UserCode A1 gives
                                    // &user_code=A1, and no code gives an empty string.
                                    string user_code = string.IsNullOrEmpty(config.MainSetting.UserCode) ? "" : "&user_code=" + config.MainSetting.UserCode;
                                    string img_save = config.SaveReportImg.IsUseImgSave ? "&saveImg=1" : "";
                                    string serNum = "&serNum=" + id;
                                    // Rows keep the server's order.
                                    for (int i = 0; i < returnResults.Count; i++)
                                    {
                                        // If a row fails partway, the rows added before it stay in
                                        // the list, and the catch below appends one
                                        // configuration-error row after them.
                                        checkResults.Add(
                                            new checkResultData()
                                            {
                                                studyUID = returnResults[i].StudyInstanceUID,
                                                checkResult = Utils.GetTruncatedText(returnResults[i].Result, 10),
                                                checkResultWhole = returnResults[i].Result,
                                                checkFullMsg = returnResults[i].Result,
                                                checkStatus = returnResults[i].Status,
                                                checkDate = returnResults[i].CompletedTime.ToString() == "" ? "" : Convert.ToDateTime(returnResults[i].CompletedTime).ToString("yyyy-MM-dd"),
                                                checkModality = returnResults[i].Modality,
                                                checkUrl = config.IDCatch.SystemUrl + "?dis=" + diseaseList + position + "&POS=" + displayPosition + img_save + serNum + "&studyUid=" + returnResults[i].StudyInstanceUID + "&token=" + token + user_code,
                                                checkPatientName = returnResults[i].PatientName
                                            }
                                        );
                                    }
                                }
                            }

                            catch (Exception ex)
                            {
                                Logger.Instance.Write("拼接参数流程异常", ex);
                                // Appended after any rows already built, so the window may show
                                // partial results followed by this status row.
                                checkResults.Add(
                                new checkResultData()
                                {
                                    studyUID = "",
                                    checkResult = "系统配置异常",
                                    checkResultWhole = "系统配置异常",
                                    checkFullMsg = "系统配置异常",
                                    checkStatus = "系统配置异常",
                                    checkDate = "",
                                    checkModality = "",
                                    checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=",
                                    checkPatientName = ""
                                }
                                );
                                //拼接对象失败
                            }
                        }
                        else
                        {
                            //请求网络失败
                            checkResults.Add(
                                new checkResultData()
                                {
                                    studyUID = "",
                                    checkResult = "网络连接异常",
                                    checkResultWhole = "网络连接异常",
                                    checkFullMsg = "网络连接异常",
                                    checkStatus = "网络连接异常",
                                    checkDate = "",
                                    checkModality = "",
                                    checkUrl = config.IDCatch.SystemUrl + "?patientId=" + id + "&studyUid=",
                                    checkPatientName = ""
                                }
                            );
                        }
                    }

                    // Every branch except the empty list adds at least one row, so this guards
                    // only that case.
                    if (checkResults.Count > 0)
                    {
                        // A single update after every branch has finished, so the window never
                        // receives a half-built list from this call.
                        this.mainWindow.UpdateMinWindowContent(id, checkResults);
                    }
                }
            }
            catch (Exception ex)
            {
                //可能token错误、sqlserver输入错误、mysql查询语句错误、mysql未配置
                Logger.Instance.Write("获取[" + id + "]检查结果失败", ex);
            }
        }

        /// <summary>
        /// Any failure, including a null response, returns an empty string so the search still
        /// builds its links.
        /// </summary>
        public string GetToken(string user, string password, string authUrl)
        {
            try
            {
                // Only the user name and password are sent in the JSON body.
                JPToken_Request request = new JPToken_Request()
                {
                    username = user,
                    password = password
                };

                var response = Utils.PostJson<JPToken_Response>(authUrl, request);

                return response.Token;
            }
            catch (Exception)
            {
                // The exception is not logged, so a token failure shows up only as an empty token
                // value in the links.
                return "";
            }
        }
        #endregion 逻辑方法
    }
}
