/*
 * Presents the client settings window: it copies the stored ClientConfig into the user-control
 * fields, builds a new ClientConfig back from those fields, applies and saves it, imports settings
 * from a JSON file, and starts a manual program update. Control runs from the constructor (monitor
 * list into the browser-monitor combo box) to Window_Loaded and FillData, then to either
 * Btn_Ok_Click (GetData, then ApplyConfig, then ClientConfig.Save) or Btn_Cancel_Click. Settings
 * with no field on the form are carried over from ClientConfig.Load() inside GetData, so saving
 * does not reset them. Import overlays only the keys present in the file onto the loaded config,
 * saves it, and calls FillData again so the form shows the merged result. The update path
 * downloads and unzips a package through DownLoadNewVersionZIP_API, then starts the external
 * updater with the version and the file list as arguments.
 */
using JPDataModel;
using ClientConfigModel = JPDataModel.ClientConfigModel;
using JalsaVanMain.Mode;
using JPTools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace JalsaVanMain
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : System.Windows.Window
    {
        /// <summary>
        /// The monitor combo box is filled here, before Window_Loaded calls FillData, so the saved
        /// BrowserDefaultMonitor index has items to select. A combo box index therefore equals a
        /// monitor's position in GetMonitorList's left-to-right order, which is its code minus one.
        /// </summary>
        public SystemSetting()
        {
            InitializeComponent();

            //医检报告图像管理的删除事件绑定
            this.UC_SaveReportImg.DeleteSaveImg += UC_SaveReportImg_DeleteSaveImg;

            //获取所有显示器信息
            var monitorList = this.GetMonitorList();
            foreach (var line in monitorList)
            {
                // Each entry is the code, device name and resolution separated by spaces, for
                // example "1 <device name> 1920*1080". Only the selected item's position is stored
                // in the config, never this text.
                this.UC_WebJump.ComboBox_BrowserDefaultMonitor.Items.Add(string.Format("{0} {1} {2}", line.code, line.name, line.resolution));
            }
            
        }

        /// <summary>
        /// 清除图片保存目录的事件响应
        /// </summary>
        private void UC_SaveReportImg_DeleteSaveImg()
        {
            // This handles the image control's DeleteSaveImg event. It forwards straight to
            // DoctorManager.ReportImgClean, with no arguments and no confirmation step in this
            // window.
            DoctorManager.ReportImgClean();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Topmost is cleared once the window has loaded. The form is then filled from the
            // config as it is on disk at that moment.
            this.Topmost = false;
            this.FillData();
        }

        /// <summary>
        /// 填充界面
        /// </summary>
        public void FillData()
        {
            // The config is read again on every call, so after an import the form shows the merged
            // values. Each section is copied only when it is non-null, so a missing section leaves
            // its controls holding whatever they showed before.
            var clientConfig = ClientConfig.Load();

            if (clientConfig.DiagnosisResultInfo != null)
            {
                //诊断结果信息
                this.UC_DiagnosisResultInfo.RadioButton_position1.IsChecked = clientConfig.DiagnosisResultInfo.Position == 1;
                // Position 1 checks the first radio button and 2 checks the second. Any other
                // stored value leaves both unchecked, and GetData then saves that state as 2.
                this.UC_DiagnosisResultInfo.RadioButton_position2.IsChecked = clientConfig.DiagnosisResultInfo.Position == 2;

                // DiseasesList is the comma-joined code string that GetData builds, for example
                // "0,2,4". Each box is checked by a substring test for its own code, so "0,2,4"
                // checks the first, third and fifth boxes.
                this.UC_DiagnosisResultInfo.CheckBox_feijiejie.IsChecked = clientConfig.DiagnosisResultInfo.DiseasesList.Contains("0");
                this.UC_DiagnosisResultInfo.CheckBox_feiyan.IsChecked = clientConfig.DiagnosisResultInfo.DiseasesList.Contains("1");
                this.UC_DiagnosisResultInfo.CheckBox_xiongshui.IsChecked = clientConfig.DiagnosisResultInfo.DiseasesList.Contains("2");
                this.UC_DiagnosisResultInfo.CheckBox_feidapao.IsChecked = clientConfig.DiagnosisResultInfo.DiseasesList.Contains("3");
                this.UC_DiagnosisResultInfo.CheckBox_leigu.IsChecked = clientConfig.DiagnosisResultInfo.DiseasesList.Contains("4");
            }

            if (clientConfig.IDCatch != null)
            {
                //标识采集类型
                this.UC_IDCatch.ComboBox_IDField.Text = clientConfig.IDCatch.IDField;
                // After the capture type, the ID rectangle is written as "X,Y,Width,Height", for
                // example "10,20,300,40". GetData parses the text back in the same order with
                // Utils.ParseIntArray.
                this.UC_IDCatch.ComboBox_IDCapType.Text = clientConfig.IDCatch.IDCapType;

                //标识区域坐标
                this.UC_IDCatch.TextBox_IDRect.Text = string.Format("{0},{1},{2},{3}",
                    clientConfig.IDCatch.IDRectPosttion.X,
                    clientConfig.IDCatch.IDRectPosttion.Y,
                    clientConfig.IDCatch.IDRectPosttion.Width,
                    clientConfig.IDCatch.IDRectPosttion.Height);

                //标识过滤正则
                this.UC_IDCatch.TextBox_IDRegex.Text = clientConfig.IDCatch.IDRegex;

                //文字识别服务器
                this.UC_IDCatch.TextBox_OCRServerUrl.Text = clientConfig.IDCatch.OCRServerUrl;

                //诊断结果查询
                this.UC_IDCatch.TextBox_DiagnosisResultUrl_AccessionNumber.Text = clientConfig.IDCatch.DiagnosisResultUrl_AccessionNumber;
                this.UC_IDCatch.TextBox_DiagnosisResultUrl_PatientId.Text = clientConfig.IDCatch.DiagnosisResultUrl_PatientId;
                this.UC_IDCatch.TextBox_DiagnosisResultUrl_StudyID.Text = clientConfig.IDCatch.DiagnosisResultUrl_StudyID;

                //HIS系统接口
                this.UC_IDCatch.TextBox_SystemUrl.Text = clientConfig.IDCatch.SystemUrl;

                // The token user and password go into password boxes and are read back through
                // .Password in GetData. The timeout is shown as integer text and must parse with
                // Convert.ToInt32 when the form is saved.
                this.UC_IDCatch.TextBox_TokenUser.Password = clientConfig.IDCatch.TokenUser;
                this.UC_IDCatch.TextBox_TokenPassword.Password = clientConfig.IDCatch.TokenPassword;
                this.UC_IDCatch.TextBox_TokenUrl.Text = clientConfig.IDCatch.TokenUrl;
                this.UC_IDCatch.TextBox_DiagnosisResultTimeOut.Text = clientConfig.IDCatch.DiagnosisResultTimeOut.ToString();       
            }

            if (clientConfig.MainDisplay != null)
            {
                //诊断结果描述
                this.UC_MainDisplay.CheckBox_MedicalStatusVisible.IsChecked = clientConfig.MainDisplay.MedicalStatusVisible;
            }

            // The version box shows the stored value even when that value is empty. GetData
            // replaces an empty box with Global.systemVersion only at save time.
            if (clientConfig.ProgramUpdate != null)
            {
                //程序自动更新参数
                this.UC_ProgramUpdate.TextBox_SystemVersion.Text = clientConfig.ProgramUpdate.SystemVersion;

                //FTP用户名
                this.UC_ProgramUpdate.TextBox_FTPUserName.Password = clientConfig.ProgramUpdate.FTPUserName;

                //FTP用户密码
                this.UC_ProgramUpdate.TextBox_FTPPassword.Password = clientConfig.ProgramUpdate.FTPPassword;

                //FTP地址
                this.UC_ProgramUpdate.TextBox_FTPFilePath.Text = clientConfig.ProgramUpdate.FTPFilePath;

                //自动更新的API接口
                this.UC_ProgramUpdate.TextBox_UpdateAPIUrl.Text = clientConfig.ProgramUpdate.UpdateAPIUrl;
            }

            // Browser type and monitor are stored as combo box indexes, not text, so their meaning
            // depends on item order. Reordering the XAML items, or a change in the set of
            // monitors, changes which entry a saved index selects.
            if (clientConfig.WebJump != null)
            {
                //系统浏览器类型
                this.UC_WebJump.ComboBox_BrowserDefaultType.SelectedIndex = clientConfig.WebJump.BrowserDefaultType;

                //系统浏览器默认打开的显示器
                this.UC_WebJump.ComboBox_BrowserDefaultMonitor.SelectedIndex = clientConfig.WebJump.BrowserDefaultMonitor;

                //浏览器默认自动打开
                this.UC_WebJump.CheckBox_BrowserOpenAuto.IsChecked = clientConfig.WebJump.BrowserOpenAuto;

                this.UC_WebJump.CheckBox_BrowserSourceReplace.IsChecked = clientConfig.WebJump.BrowserSourceReplace;

                //外部浏览器路径
                this.UC_WebJump.TextBox_BrowserProgramPath.Text = clientConfig.WebJump.BrowserProgramPath;
            }

            // User code, autostart and IsUseNaoCuZhong map one to one onto MainSetting. The
            // autostart box is compared with Utils.IsAutoRun() only later, in ApplyConfig.
            if (clientConfig.MainSetting != null)
            {
                //医生代码设置
                this.UC_MainSetting.TextBox_UserCode.Text = clientConfig.MainSetting.UserCode;

                //开机自启动
                this.UC_MainSetting.CheckBox_BootsAutomaticallyVisible.IsChecked = clientConfig.MainSetting.BootsAutomaticallyVisible;

                //是否使用脑卒中
                this.UC_MainSetting.CheckBox_IsUseNaoCuZhong.IsChecked = clientConfig.MainSetting.IsUseNaoCuZhong;
            }

            // The numeric settings in this section are shown with ToString. They must survive
            // Convert.ToInt32 in GetData on the way back.
            if (clientConfig.SaveReportImg != null)
            {
                //医检报告图像管理

                //是否使用报告图保存服务
                this.UC_SaveReportImg.CheckBox_IsUseImgSave.IsChecked = clientConfig.SaveReportImg.IsUseImgSave;

                //图像获取接口请求时间
                this.UC_SaveReportImg.TextBox_GetUrlInterval.Text = clientConfig.SaveReportImg.GetUrlInterval.ToString();

                //图像获取接口
                this.UC_SaveReportImg.TextBox_ImgGetUrl.Text = clientConfig.SaveReportImg.ImgGetUrl;

                //图像保存目录
                this.UC_SaveReportImg.TextBox_ImgSavePath.Text = clientConfig.SaveReportImg.ImgSavePath;

                //医检报告图像是否本地化保存
                this.UC_SaveReportImg.CheckBox_IsSaveImgData.IsChecked = clientConfig.SaveReportImg.IsSaveImgData;

                //医检报告图像本地化保存开机删除
                this.UC_SaveReportImg.CheckBox_IsBootingDeleteSaveImg.IsChecked = clientConfig.SaveReportImg.IsBootingDeleteSaveImg;

                //医检报告图像本地化保存自动清理
                this.UC_SaveReportImg.CheckBox_IsAutoDeleteSaveImg.IsChecked = clientConfig.SaveReportImg.IsAutoDeleteSaveImg;
                // The hour, minute and exception-time combo boxes are set through Text rather than
                // SelectedIndex, so the box receives the stored integer as text, for example 2
                // becomes "2".
                this.UC_SaveReportImg.ComboBox_AutoDeleteSaveTime_Hour.Text = clientConfig.SaveReportImg.AutoDeleteSaveTime_Hour.ToString();
                this.UC_SaveReportImg.ComboBox_AutoDeleteSaveTime_Min.Text = clientConfig.SaveReportImg.AutoDeleteSaveTime_Min.ToString();
                this.UC_SaveReportImg.ComboBox_AutoDeleteExceptionTime.Text = clientConfig.SaveReportImg.AutoDeleteExceptionTime.ToString();
            }
        }

        /// <summary>
        /// 从界面获取配置数据
        /// </summary>
        /// <param name="newConfig"></param>
        /// <param name="outMes"></param>
        /// <returns></returns>
        public bool GetData(out ClientConfig newConfig, out string outMes)
        {
            // Both out parameters are assigned up front because the catch path sets only outMes.
            // On failure the caller therefore receives this empty ClientConfig.
            newConfig = new ClientConfig();
            outMes = "";

            // Convert.ToInt32, IsChecked.Value and the rectangle indexes below can all throw.
            // Every such failure ends in the catch, which returns false with the exception text,
            // so a typo such as "abc" in a numeric box blocks the save instead of producing a
            // partial config.
            try
            {
                //界面上没有的设置沿用已保存的值
                ClientConfig savedConfig = ClientConfig.Load();
                // The saved sections supply fields that have no control on this form. When a
                // section is missing, ?? substitutes a fresh default object, and those fields then
                // take that type's defaults.
                ClientConfigModel.JalsaVan_DiagnosisResultInfo savedDiagnosisResultInfo = savedConfig.DiagnosisResultInfo ?? new ClientConfigModel.JalsaVan_DiagnosisResultInfo();
                // In the object built next, Position is 1 only when the first radio button is
                // checked and 2 otherwise. DiseasesList appends "n," for each checked box and
                // trims the final comma: ticking the second, fourth and fifth boxes gives "1,3,4,"
                // and then "1,3,4", and ticking none gives an empty string. AnnotationColor and
                // the Diseases_ values are copied unchanged from the saved section.
                ClientConfigModel.JalsaVan_IDCatch savedIDCatch = savedConfig.IDCatch ?? new ClientConfigModel.JalsaVan_IDCatch();

                //诊断结果信息
                ClientConfigModel.JalsaVan_DiagnosisResultInfo DiagnosisResultInfo = new ClientConfigModel.JalsaVan_DiagnosisResultInfo()
                {
                    Position = UC_DiagnosisResultInfo.RadioButton_position1.IsChecked == true ? 1 : 2, //诊断结果显示位置

                    DiseasesList = (
                        (UC_DiagnosisResultInfo.CheckBox_feijiejie.IsChecked == true ? "0," : "") +
                        (UC_DiagnosisResultInfo.CheckBox_feiyan.IsChecked == true ? "1," : "") +
                        (UC_DiagnosisResultInfo.CheckBox_xiongshui.IsChecked == true ? "2," : "") +
                        (UC_DiagnosisResultInfo.CheckBox_feidapao.IsChecked == true ? "3," : "") +
                        (UC_DiagnosisResultInfo.CheckBox_leigu.IsChecked == true ? "4," : "") //诊断结果类型清单

                        ).TrimEnd(','),

                    AnnotationColor = savedDiagnosisResultInfo.AnnotationColor,
                    Diseases_feijiejie = savedDiagnosisResultInfo.Diseases_feijiejie,
                    Diseases_feiyan = savedDiagnosisResultInfo.Diseases_feiyan,
                    Diseases_xiongshui = savedDiagnosisResultInfo.Diseases_xiongshui,
                    Diseases_feidapao = savedDiagnosisResultInfo.Diseases_feidapao,
                    Diseases_leigu = savedDiagnosisResultInfo.Diseases_leigu,
                };

                //标识采集类型
                ClientConfigModel.JalsaVan_IDCatch IDCatch = new ClientConfigModel.JalsaVan_IDCatch();
                {
                    // The braces after the constructor form a plain block, not an object
                    // initializer. The assignments are separate statements, so an exception
                    // part-way leaves IDCatch half filled, and the catch then discards it.
                    IDCatch.IDField = this.UC_IDCatch.ComboBox_IDField.Text;
                    IDCatch.IDCapType = this.UC_IDCatch.ComboBox_IDCapType.Text;
                    // Convert.ToInt32 throws FormatException for empty or non-numeric text and
                    // OverflowException outside the int range. Both exceptions are caught below.
                    IDCatch.DiagnosisResultTimeOut = Convert.ToInt32(this.UC_IDCatch.TextBox_DiagnosisResultTimeOut.Text);
                    //标识区域坐标
                    var IDRect = Utils.ParseIntArray(this.UC_IDCatch.TextBox_IDRect.Text, 4);
                    // ParseIntArray's result is indexed 0 to 3 as X, Y, Width and Height, matching
                    // the order FillData writes. The text "10,20,300,40" gives a rectangle at
                    // (10,20) sized 300 by 40.
                    IDCatch.IDRectPosttion = new System.Drawing.Rectangle(IDRect[0], IDRect[1], IDRect[2], IDRect[3]);
                    // IDBitmapRatio has no control on this form, so the saved value is kept.
                    IDCatch.IDBitmapRatio = savedIDCatch.IDBitmapRatio;

                    //标识过滤正则
                    IDCatch.IDRegex = this.UC_IDCatch.TextBox_IDRegex.Text;

                    //文字识别服务器
                    IDCatch.OCRServerUrl = this.UC_IDCatch.TextBox_OCRServerUrl.Text;

                    //诊断结果查询
                    IDCatch.DiagnosisResultUrl_AccessionNumber = this.UC_IDCatch.TextBox_DiagnosisResultUrl_AccessionNumber.Text;
                    IDCatch.DiagnosisResultUrl_PatientId = this.UC_IDCatch.TextBox_DiagnosisResultUrl_PatientId.Text;
                    IDCatch.DiagnosisResultUrl_StudyID = this.UC_IDCatch.TextBox_DiagnosisResultUrl_StudyID.Text;

                    //HIS系统接口
                    IDCatch.SystemUrl = this.UC_IDCatch.TextBox_SystemUrl.Text;

                    IDCatch.TokenUser = this.UC_IDCatch.TextBox_TokenUser.Password;
                    IDCatch.TokenPassword = this.UC_IDCatch.TextBox_TokenPassword.Password;
                    IDCatch.TokenUrl = this.UC_IDCatch.TextBox_TokenUrl.Text;
                }

                //诊断结果描述
                ClientConfigModel.JalsaVan_MainDisplay MainDisplay = new ClientConfigModel.JalsaVan_MainDisplay()
                {
                    MedicalStatusVisible = this.UC_MainDisplay.CheckBox_MedicalStatusVisible.IsChecked.Value,
                };

                //自动更新参数
                ClientConfigModel.JalsaVan_ProgramUpdate ProgramUpdate = new ClientConfigModel.JalsaVan_ProgramUpdate()
                {
                    SystemVersion = this.UC_ProgramUpdate.TextBox_SystemVersion.Text == "" ? Global.systemVersion : this.UC_ProgramUpdate.TextBox_SystemVersion.Text,

                    FTPUserName = this.UC_ProgramUpdate.TextBox_FTPUserName.Password,
                    FTPPassword = this.UC_ProgramUpdate.TextBox_FTPPassword.Password,
                    FTPFilePath = this.UC_ProgramUpdate.TextBox_FTPFilePath.Text,

                    UpdateAPIUrl = this.UC_ProgramUpdate.TextBox_UpdateAPIUrl.Text,
                };

                //网页跳转
                ClientConfigModel.JalsaVan_WebJump WebJump = new ClientConfigModel.JalsaVan_WebJump()
                {
                    BrowserDefaultType = this.UC_WebJump.ComboBox_BrowserDefaultType.SelectedIndex,
                    BrowserDefaultMonitor = this.UC_WebJump.ComboBox_BrowserDefaultMonitor.SelectedIndex,
                    BrowserOpenAuto = this.UC_WebJump.CheckBox_BrowserOpenAuto.IsChecked.Value,
                    BrowserSourceReplace = this.UC_WebJump.CheckBox_BrowserSourceReplace.IsChecked.Value,
                    BrowserProgramPath = this.UC_WebJump.TextBox_BrowserProgramPath.Text,
                };

                //医生信息
                ClientConfigModel.JalsaVan_MainSetting MainSetting = new ClientConfigModel.JalsaVan_MainSetting()
                {
                    UserCode = this.UC_MainSetting.TextBox_UserCode.Text,
                    BootsAutomaticallyVisible = this.UC_MainSetting.CheckBox_BootsAutomaticallyVisible.IsChecked.Value,
                    IsUseNaoCuZhong = this.UC_MainSetting.CheckBox_IsUseNaoCuZhong.IsChecked.Value,
                };

                //医检报告图像管理
                ClientConfigModel.JalsaVan_SaveReportImg SaveReportImg = new ClientConfigModel.JalsaVan_SaveReportImg()
                {
                    //是否使用报告图保存服务
                    IsUseImgSave = this.UC_SaveReportImg.CheckBox_IsUseImgSave.IsChecked.Value,

                    //图像获取接口请求时间
                    GetUrlInterval = Convert.ToInt32(this.UC_SaveReportImg.TextBox_GetUrlInterval.Text),

                    //图像获取接口
                    ImgGetUrl = this.UC_SaveReportImg.TextBox_ImgGetUrl.Text,

                    //图像保存目录
                    ImgSavePath = this.UC_SaveReportImg.TextBox_ImgSavePath.Text,

                    //医检报告图像是否保存到保存目录
                    IsSaveImgData = this.UC_SaveReportImg.CheckBox_IsSaveImgData.IsChecked.Value,

                    //医检报告图像是否开机删除本地化目录下的文件
                    IsBootingDeleteSaveImg = this.UC_SaveReportImg.CheckBox_IsBootingDeleteSaveImg.IsChecked.Value,

                    //医检报告图像本地化保存自动清理
                    IsAutoDeleteSaveImg = this.UC_SaveReportImg.CheckBox_IsAutoDeleteSaveImg.IsChecked.Value,
                    AutoDeleteSaveTime_Hour = Convert.ToInt32(this.UC_SaveReportImg.ComboBox_AutoDeleteSaveTime_Hour.Text),
                    AutoDeleteSaveTime_Min = Convert.ToInt32(this.UC_SaveReportImg.ComboBox_AutoDeleteSaveTime_Min.Text),
                    AutoDeleteExceptionTime = Convert.ToInt32(this.UC_SaveReportImg.ComboBox_AutoDeleteExceptionTime.Text),
                };


                // The sections are attached only after all of them have been built. newConfig
                // therefore gets either every section or, if anything above threw, none of them.
                // Each IsChecked.Value above also throws InvalidOperationException when a box is
                // in the indeterminate null state, and that exception reaches the same catch.
                newConfig.DiagnosisResultInfo = DiagnosisResultInfo;

                newConfig.IDCatch = IDCatch;

                newConfig.MainDisplay = MainDisplay;

                newConfig.ProgramUpdate = ProgramUpdate;

                newConfig.WebJump = WebJump;

                newConfig.MainSetting = MainSetting;

                newConfig.SaveReportImg = SaveReportImg;

                // "succ" is the success text. Btn_Ok_Click shows outMes only when a call returns
                // false.
                outMes = "succ";
                return true;
            }
            catch (Exception ex)
            {
                outMes = "配置内容获取异常：" + ex.Message;
                return false;
            }
        }

        private void Btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The save sequence is: read the form, apply the settings, then write the file.
                // Each step reports its problem through a message box.
                Logger.Instance.Write("保存更改后的设置文件。");

                ClientConfig newConfig;
                string outMes;
                // When the form cannot be read, the message is shown and nothing is applied or
                // saved. DialogResult false and the Close in finally end the window.
                if (this.GetData(out newConfig, out outMes) == false)
                {
                    System.Windows.MessageBox.Show(outMes);
                    this.DialogResult = false;
                    return;
                }

                // A failed apply is only shown to the user. The code still saves newConfig and
                // sets DialogResult true, so after this path the stored file can hold an autostart
                // value that was not applied.
                if (this.ApplyConfig(newConfig, out outMes) == false)
                {
                    System.Windows.MessageBox.Show(outMes);
                }
                ClientConfig.Save(newConfig);
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("配置文件保存异常：" + ex.Message);
                this.DialogResult = false;
            }
            finally
            {
                // Close runs on every path, including after an exception from GetData, ApplyConfig
                // or Save.
                this.Close();
            }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // No config is read or written here, so any edits on the form are discarded.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 外部配置导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_ImportConfig_Click(object sender, RoutedEventArgs e)
        {
            // The file is read only when the user confirms the dialog with OK. Cancelling leaves
            // both the config and the form unchanged.
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Title = "选择配置文件",
                    Filter = "Json文件|*.json",
                    FileName = string.Empty,
                    FilterIndex = 1,
                    Multiselect = false,
                    RestoreDirectory = true,
                    DefaultExt = "json"
                };

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // OpenFile returns a read stream on the chosen file. The nested using blocks
                    // close the reader and the stream before FillData runs.
                    using (Stream fs = openFileDialog.OpenFile())
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            //先把全部文本读出来
                            string outText = sr.ReadToEnd();

                            // An empty file skips parsing and saving, but FillData below still
                            // runs. That reloads the form from disk and replaces any unsaved
                            // edits.
                            if (outText.Length > 0)
                            {
                                // Utils.ParseJson turns the text into a JObject. The top-level
                                // keys looked up below are the config's section names, for example
                                // {"WebJump":{"BrowserOpenAuto":true}}.
                                JObject jo = Utils.ParseJson(outText);
                                //先把本地的加载出来，导入文件配置覆盖到本次加载的配置中
                                ClientConfig clientConfig = ClientConfig.Load();

                                // A section or field is overwritten only when its key is present,
                                // so the WebJump example changes BrowserOpenAuto alone and keeps
                                // every other local value. The local section object is edited in
                                // place and then assigned back.
                                if (jo["DiagnosisResultInfo"] != null)
                                {
                                    var tmpData = clientConfig.DiagnosisResultInfo;

                                    if (jo["DiagnosisResultInfo"]["Position"] != null)
                                    { tmpData.Position = (int)jo["DiagnosisResultInfo"]["Position"]; }
                                    if (jo["DiagnosisResultInfo"]["DiseasesList"] != null)
                                    { tmpData.DiseasesList = (string)jo["DiagnosisResultInfo"]["DiseasesList"]; }

                                    if (jo["DiagnosisResultInfo"]["Diseases_feijiejie"] != null)
                                    { tmpData.Diseases_feijiejie = (int)jo["DiagnosisResultInfo"]["Diseases_feijiejie"]; }
                                    if (jo["DiagnosisResultInfo"]["Diseases_feiyan"] != null)
                                    { tmpData.Diseases_feiyan = (int)jo["DiagnosisResultInfo"]["Diseases_feiyan"]; }
                                    if (jo["DiagnosisResultInfo"]["Diseases_xiongshui"] != null)
                                    { tmpData.Diseases_xiongshui = (int)jo["DiagnosisResultInfo"]["Diseases_xiongshui"]; }
                                    if (jo["DiagnosisResultInfo"]["Diseases_feidapao"] != null)
                                    { tmpData.Diseases_feidapao = (int)jo["DiagnosisResultInfo"]["Diseases_feidapao"]; }
                                    if (jo["DiagnosisResultInfo"]["Diseases_leigu"] != null)
                                    { tmpData.Diseases_leigu = (int)jo["DiagnosisResultInfo"]["Diseases_leigu"]; }

                                    clientConfig.DiagnosisResultInfo = tmpData;
                                }
                                if (jo["IDCatch"] != null)
                                {
                                    var tmpData = clientConfig.IDCatch;

                                    if (jo["IDCatch"]["IDField"] != null)
                                    { tmpData.IDField = (string)jo["IDCatch"]["IDField"]; }
                                    if (jo["IDCatch"]["IDCapType"] != null)
                                    { tmpData.IDCapType = (string)jo["IDCatch"]["IDCapType"]; }
                                    // IDBitmapRatio is read as a double. GetData keeps the saved
                                    // value because the form has no field for it, so in this
                                    // window only an import changes it.
                                    if (jo["IDCatch"]["IDBitmapRatio"] != null)
                                    { tmpData.IDBitmapRatio = (double)jo["IDCatch"]["IDBitmapRatio"]; }
                                    if (jo["IDCatch"]["IDRegex"] != null)
                                    { tmpData.IDRegex = (string)jo["IDCatch"]["IDRegex"]; }
                                    if (jo["IDCatch"]["OCRServerUrl"] != null)
                                    { tmpData.OCRServerUrl = (string)jo["IDCatch"]["OCRServerUrl"]; }
                                    if (jo["IDCatch"]["DiagnosisResultUrl_AccessionNumber"] != null)
                                    { tmpData.DiagnosisResultUrl_AccessionNumber = (string)jo["IDCatch"]["DiagnosisResultUrl_AccessionNumber"]; }
                                    if (jo["IDCatch"]["DiagnosisResultUrl_PatientId"] != null)
                                    { tmpData.DiagnosisResultUrl_PatientId = (string)jo["IDCatch"]["DiagnosisResultUrl_PatientId"]; }
                                    if (jo["IDCatch"]["DiagnosisResultUrl_StudyID"] != null)
                                    { tmpData.DiagnosisResultUrl_StudyID = (string)jo["IDCatch"]["DiagnosisResultUrl_StudyID"]; }
                                    if (jo["IDCatch"]["SystemUrl"] != null)
                                    { tmpData.SystemUrl = (string)jo["IDCatch"]["SystemUrl"]; }
                                    if (jo["IDCatch"]["TokenUser"] != null)
                                    { tmpData.TokenUser = (string)jo["IDCatch"]["TokenUser"]; }
                                    if (jo["IDCatch"]["TokenPassword"] != null)
                                    { tmpData.TokenPassword = (string)jo["IDCatch"]["TokenPassword"]; }
                                    if (jo["IDCatch"]["TokenUrl"] != null)
                                    { tmpData.TokenUrl = (string)jo["IDCatch"]["TokenUrl"]; }
                                    if (jo["IDCatch"]["DiagnosisResultTimeOut"] != null)
                                    { tmpData.DiagnosisResultTimeOut = (int)jo["IDCatch"]["DiagnosisResultTimeOut"]; }

                                    clientConfig.IDCatch = tmpData;
                                }
                                if (jo["MainDisplay"] != null)
                                {
                                    var tmpData = clientConfig.MainDisplay;

                                    if (jo["MainDisplay"]["MedicalStatusVisible"] != null)
                                    { tmpData.MedicalStatusVisible = (bool)jo["MainDisplay"]["MedicalStatusVisible"]; }

                                    clientConfig.MainDisplay = tmpData;
                                }
                                if (jo["ProgramUpdate"] != null)
                                {
                                    var tmpData = clientConfig.ProgramUpdate;

                                    if (jo["ProgramUpdate"]["SystemVersion"] != null)
                                    { tmpData.SystemVersion = (string)jo["ProgramUpdate"]["SystemVersion"]; }
                                    if (jo["ProgramUpdate"]["FTPUserName"] != null)
                                    { tmpData.FTPUserName = (string)jo["ProgramUpdate"]["FTPUserName"]; }
                                    if (jo["ProgramUpdate"]["FTPPassword"] != null)
                                    { tmpData.FTPPassword = (string)jo["ProgramUpdate"]["FTPPassword"]; }
                                    if (jo["ProgramUpdate"]["FTPFilePath"] != null)
                                    { tmpData.FTPFilePath = (string)jo["ProgramUpdate"]["FTPFilePath"]; }
                                    if (jo["ProgramUpdate"]["UpdateAPIUrl"] != null)
                                    { tmpData.UpdateAPIUrl = (string)jo["ProgramUpdate"]["UpdateAPIUrl"]; }

                                    clientConfig.ProgramUpdate = tmpData;
                                }
                                if (jo["WebJump"] != null)
                                {
                                    var tmpData = clientConfig.WebJump;

                                    if (jo["WebJump"]["BrowserDefaultType"] != null)
                                    { tmpData.BrowserDefaultType = (int)jo["WebJump"]["BrowserDefaultType"]; }
                                    if (jo["WebJump"]["BrowserOpenAuto"] != null)
                                    { tmpData.BrowserOpenAuto = (bool)jo["WebJump"]["BrowserOpenAuto"]; }
                                    if (jo["WebJump"]["BrowserSourceReplace"] != null)
                                    { tmpData.BrowserSourceReplace = (bool)jo["WebJump"]["BrowserSourceReplace"]; }
                                    // BrowserDefaultMonitor is an index into this machine's
                                    // left-to-right monitor list, so an imported value picks a
                                    // monitor by position here, not on the machine the file came
                                    // from.
                                    if (jo["WebJump"]["BrowserDefaultMonitor"] != null)
                                    { tmpData.BrowserDefaultMonitor = (int)jo["WebJump"]["BrowserDefaultMonitor"]; }
                                    if (jo["WebJump"]["BrowserProgramPath"] != null)
                                    { tmpData.BrowserProgramPath = (string)jo["WebJump"]["BrowserProgramPath"]; }

                                    clientConfig.WebJump = tmpData;
                                }
                                if (jo["MainSetting"] != null)
                                {
                                    var tmpData = clientConfig.MainSetting;

                                    if (jo["MainSetting"]["UserCode"] != null)
                                    { tmpData.UserCode = (string)jo["MainSetting"]["UserCode"]; }

                                    if (jo["MainSetting"]["BootsAutomaticallyVisible"] != null)
                                    { tmpData.BootsAutomaticallyVisible = (bool)jo["MainSetting"]["BootsAutomaticallyVisible"]; }

                                    if (jo["MainSetting"]["IsUseNaoCuZhong"] != null)
                                    { tmpData.IsUseNaoCuZhong = (bool)jo["MainSetting"]["IsUseNaoCuZhong"]; }


                                    clientConfig.MainSetting = tmpData;
                                }
                                if (jo["SaveReportImg"] != null)
                                {
                                    var tmpData = clientConfig.SaveReportImg;

                                    //医检报告图像管理

                                    //是否使用报告图保存服务
                                    if (jo["SaveReportImg"]["IsUseImgSave"] != null)
                                    { tmpData.IsUseImgSave = (bool)jo["SaveReportImg"]["IsUseImgSave"]; }

                                    //图像获取接口请求时间
                                    if (jo["SaveReportImg"]["GetUrlInterval"] != null)
                                    { tmpData.GetUrlInterval = (int)jo["SaveReportImg"]["GetUrlInterval"]; }

                                    //图像获取接口
                                    if (jo["SaveReportImg"]["ImgGetUrl"] != null)
                                    { tmpData.ImgGetUrl = (string)jo["SaveReportImg"]["ImgGetUrl"]; }

                                    //图像保存目录
                                    if (jo["SaveReportImg"]["ImgSavePath"] != null)
                                    { tmpData.ImgSavePath = (string)jo["SaveReportImg"]["ImgSavePath"]; }

                                    //医检报告图像是否本地化保存
                                    if (jo["SaveReportImg"]["IsSaveImgData"] != null)
                                    { tmpData.IsSaveImgData = (bool)jo["SaveReportImg"]["IsSaveImgData"]; }

                                    //医检报告图像本地化保存开机删除
                                    if (jo["SaveReportImg"]["IsBootingDeleteSaveImg"] != null)
                                    { tmpData.IsBootingDeleteSaveImg = (bool)jo["SaveReportImg"]["IsBootingDeleteSaveImg"]; }

                                    //医检报告图像本地化保存自动清理
                                    if (jo["SaveReportImg"]["IsAutoDeleteSaveImg"] != null)
                                    { tmpData.IsAutoDeleteSaveImg = (bool)jo["SaveReportImg"]["IsAutoDeleteSaveImg"]; }

                                    if (jo["SaveReportImg"]["AutoDeleteSaveTime_Hour"] != null)
                                    { tmpData.AutoDeleteSaveTime_Hour = (int)jo["SaveReportImg"]["AutoDeleteSaveTime_Hour"]; }

                                    if (jo["SaveReportImg"]["AutoDeleteSaveTime_Min"] != null)
                                    { tmpData.AutoDeleteSaveTime_Min = (int)jo["SaveReportImg"]["AutoDeleteSaveTime_Min"]; }

                                    if (jo["SaveReportImg"]["AutoDeleteExceptionTime"] != null)
                                    { tmpData.AutoDeleteExceptionTime = (int)jo["SaveReportImg"]["AutoDeleteExceptionTime"]; }

                                    clientConfig.SaveReportImg = tmpData;
                                }

                                //保存配置
                                ClientConfig.Save(clientConfig);
                            }
                        }
                    }

                    // FillData reloads from disk, so the form now shows the merged and saved
                    // settings. The import takes effect without pressing OK.
                    this.FillData();
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog, the read, the JSON parse, a field conversion or Save are
                // all shown here. If the error came before Save, the stored config is unchanged.
                System.Windows.MessageBox.Show("外部配置文件导入异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 手动执行程序更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_UpdateManual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This uses the saved config, not the form. A changed UpdateAPIUrl or
                // SystemVersion must be saved with OK before this button uses it.
                ClientConfig clientConfig = ClientConfig.Load();

                string outMes;
                //无参调用API远程下载
                string NewVersion, fileInfoList;
                // The HTTP API variant fetches the package, unzips it and downloads the update
                // log. If it fails, its message is shown and the updater is not started.
                if (this.DownLoadNewVersionZIP_API(
                        clientConfig.ProgramUpdate.UpdateAPIUrl,
                        out NewVersion,//最新版本号
                        out fileInfoList,//更新程序文件清单
                        out outMes) == false)
                {
                    System.Windows.MessageBox.Show(outMes);
                    return;
                }

                Process currentPro = Process.GetCurrentProcess();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // The updater executable is expected next to the running program, in
                // Utils.StartupPath().
                startInfo.FileName = Path.Combine(Utils.StartupPath(), "SolviZo.exe"); //更新升级程序

                //尾参数：当前程序进程Name/当前程序版本号/最新程序版本号/更新程序文件清单
                startInfo.Arguments = string.Format("{0} {1} {2} {3}",
                            currentPro.ProcessName, clientConfig.ProgramUpdate.SystemVersion, NewVersion, fileInfoList);

                // Arguments are joined with single spaces in this order: process name, current
                // version, new version, file list. Process "P", version "1", new version "7" and
                // list "a.dll" give "P 1 7 a.dll". This window does not wait for the updater.
                Process pro = Process.Start(startInfo);

                // The started process's Id is logged.
                Logger.Instance.Write("更新程序启动：Process ID：" + pro.Id.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("更新程序启动异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 下载最新版本的更新文件压缩包到本地
        /// </summary>
        /// <param name="FTPUrl"></param>
        /// <param name="FTPUser"></param>
        /// <param name="FTPPwd"></param>
        /// <param name="NewVersion">最新版本供参考</param>
        /// <param name="fileInfoList">更新程序文件清单</param>
        /// <param name="outMes">错误输出</param>
        public bool DownLoadNewVersionZIP_FTP(string FTPUrl, string FTPUser, string FTPPwd,
            out string NewVersion, out string fileInfoList, out string outMes)
        {
            try
            {
                // The out parameters are emptied first so every early return leaves them defined.
                // outMes is set by GetFileList's out argument, which is what allows the later
                // calls to take it by ref.
                fileInfoList = "";
                NewVersion = "";

                FTPHelper ftp = new FTPHelper(FTPUrl, FTPUser, FTPPwd);
                string[] outEntityList;
                if (ftp.GetFileList(out outEntityList, out outMes) == false)
                {
                    return false;
                }

                // The first listed entry is taken. An empty list makes this index throw, and the
                // catch turns that into a false return with the exception text.
                string ftpFileName = outEntityList[0];//取第一个最优先的文件,一般只会存在最新的更新包

                // IsPlainFileName stops the server-supplied name from carrying directory parts, so
                // the Path.Combine below stays inside the startup directory.
                if (!IsPlainFileName(ftpFileName))
                {
                    outMes = "更新文件名称无效：" + ftpFileName;
                    return false;
                }

                string localPath = Utils.StartupPath();//保存到当前主程序的目录
                var fileSavePath = Path.Combine(localPath, ftpFileName);
                // Unpacked files go into an Update subfolder of the startup directory. The version
                // is computed next, before any download, as the text after the first underscore of
                // the name without its extension: "pkg_7.zip" gives "7" and "a_b_c.zip" gives "b".
                // A name with no underscore throws IndexOutOfRangeException, which the catch
                // handles.
                var fileUnZipPath = Path.Combine(localPath, "Update");

                //获取新版本
                NewVersion = Path.GetFileNameWithoutExtension(fileSavePath).Split('_')[1];

                //下载zip文件
                if (ftp.DownloadFile(ftpFileName, fileSavePath, ref outMes) == false)
                {
                    // DownloadFile reports its error through ref outMes, and this method passes
                    // that message on unchanged.
                    return false;
                }

                //解压缩文件夹
                if (Utils.UnZip(fileSavePath, fileUnZipPath, ref fileInfoList, ref outMes) == false)
                {
                    // UnZip also fills fileInfoList through ref. That text becomes the last
                    // argument the updater receives.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // All three out parameters are reset here because the exception may come after
                // some were already set.
                NewVersion = "";
                fileInfoList = "";
                outMes = "下载新版本程序异常：" + ex.Message;
                Logger.Instance.Write("下载新版本程序异常", ex);
                return false;
            }
        }

        /// <summary>
        /// Three GET requests are sent to requestUrl in order: /api/jalsavan/name for the package
        /// name, /api/jalsavan/download for the zip, and /api/jalsavan/updatelog for UpdateLog.txt.
        /// The unzip step runs between the second and third.
        /// </summary>
        public bool DownLoadNewVersionZIP_API(string requestUrl,
            out string NewVersion, out string fileInfoList, out string outMes)
        {
            try
            {
                fileInfoList = "";
                NewVersion = "";

                //先获取远端需下载的更新文件名称
                if (Utils.WebRequest_Get(requestUrl + "/api/jalsavan/name", out outMes) == false)
                {
                    // On success, WebRequest_Get leaves the response body in outMes. On failure
                    // the same variable holds the error text, which is prefixed here.
                    outMes = "获取更新文件名称失败：" + outMes;
                    return false;
                }

                // The whole response body is used as the file name. A body ending in a newline, or
                // wrapped in JSON quotes, therefore fails the check below.
                string updateFileName = outMes;//取新版本的文件名称,一般只会存在最新的更新包

                if (!IsPlainFileName(updateFileName))
                {
                    outMes = "更新文件名称无效：" + updateFileName;
                    return false;
                }

                string localPath = Utils.StartupPath();//保存到当前主程序的目录
                // ".zip" is appended here, so the name endpoint returns the bare name: "pkg_7" is
                // saved as "pkg_7.zip".
                var fileSavePath = Path.Combine(localPath, updateFileName + ".zip");

                //下载zip文件
                if (Utils.HttpGet_DownloadFile(requestUrl + "/api/jalsavan/download", fileSavePath, ref outMes) == false)
                {
                    outMes = "下载更新文件失败：" + outMes;
                    return false;
                }

                //解压缩文件夹
                var fileUnZipPath = Path.Combine(localPath, "Update");

                //获取新版本
                NewVersion = Path.GetFileNameWithoutExtension(fileSavePath).Split('_')[1];

                // NewVersion above removes ".zip" again and takes the part after the first
                // underscore, so "pkg_7" gives "7", before the unzip.
                if (Utils.UnZip(fileSavePath, fileUnZipPath, ref fileInfoList, ref outMes) == false)
                {
                    return false;
                }

                //下载更新日志
                var fileUpdateLogPath = Path.Combine(localPath, "UpdateLog.txt");
                // The log is fetched last, after the package is already unpacked into Update. A
                // failure here still returns false, so the caller does not start the updater even
                // though the files are in place.
                if (Utils.HttpGet_DownloadFile(requestUrl + "/api/jalsavan/updatelog", fileUpdateLogPath, ref outMes) == false)
                {
                    outMes = "下载更新日志失败：" + outMes;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The catch resets every out parameter and logs the exception.
                NewVersion = "";
                fileInfoList = "";
                outMes = "下载新版本程序异常：" + ex.Message;
                Logger.Instance.Write("下载新版本程序异常", ex);
                return false;
            }
        }

        /// <summary>
        /// 判断文件名称是否为不含目录的单一文件名
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            // Path.GetInvalidFileNameChars includes both directory separators and, on Windows, the
            // drive colon, so any name with a path part or a root fails. "." and ".." are the
            // remaining names that would resolve to a directory. "pkg_7.zip" passes, while
            // "..\pkg.zip" and "C:pkg" fail.
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName != "." && fileName != "..";
        }

        /// <summary>
        /// 获取当前主机的显示器信息列表
        /// </summary>
        /// <returns></returns>
        public List<MonitorData> GetMonitorList()
        {
            List<MonitorData> outData = new List<MonitorData>();

            //在获取显示器列表时是无序的，所以用LinQ排序一下
            var screens = Screen.AllScreens.OrderBy(x => x.Bounds.X).ToList();

            // Screens are sorted by the left edge of their bounds. OrderBy is stable, so screens
            // sharing an X keep the order AllScreens gave. Codes start at 1 in this sorted order:
            // a screen at X=-1920 gets code 1 and one at X=0 gets code 2.
            for (int i = 0; i < screens.Count; i++)
            {
                int h = screens[i].Bounds.Height;
                int w = screens[i].Bounds.Width;
                string name = screens[i].DeviceName;
                // resolution is written as width then height, for example "1920*1080".
                outData.Add(new MonitorData()
                {
                    code = i + 1,
                    name = name,
                    hight = h,
                    Width = w,
                    resolution = string.Format("{0}*{1}", w, h)
                });
            }

            // The result has one entry per attached screen and is empty only if Screen.AllScreens
            // is empty.
            return outData;
        }

        /// <summary>
        /// 应用本次的配置
        /// </summary>
        public bool ApplyConfig(ClientConfig config, out string outMes)
        {
            try
            {
                //开机自启动
                if (Utils.IsAutoRun() != config.MainSetting.BootsAutomaticallyVisible)
                {
                    Utils.SetAutoRun(config.MainSetting.BootsAutomaticallyVisible);
                }

                // An empty outMes on success tells Btn_Ok_Click there is nothing to show.
                outMes = "";
                return true;
            }
            catch (Exception ex)
            {
                outMes = "配置应用失败：" + ex.Message;
                return false;
            }


        }
    }
}
