/*
 * A search user control: typed text is forwarded to the host window through events, and picking a
 * result row, clicking the detail button or pressing Enter launches a browser on a configured
 * monitor. Text changes raise SetMainWindowStyle_Loading and SearchID, or MainWindowReset when the
 * box is blank. The host assigns defaultUrl, and OpenBrowser records the launched process Id in
 * browserProcessid. The static uc_Query points at the last constructed instance.
 */
using JPDataModel;
using JalsaVanMain.Mode;
using JPTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JalsaVanMain
{
    /// <summary>
    /// UC_Query.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Query : UserControl
    {

        public event Action MainWindowReset;
        public event Action<string> SearchID;

        public event Action SetMainWindowStyle_Loading;

        /// <summary>
        /// Id of the last browser process started by OpenBrowser; stays 0 until a launch succeeds.
        /// </summary>
        public int browserProcessid = 0;

        /// <summary>
        /// URL opened by the detail button and the Enter key; it is assigned from outside this
        /// control.
        /// </summary>
        public string defaultUrl;

        public static UC_Query uc_Query;

        private ClientConfig config;


        public UC_Query()
        {
            InitializeComponent();
            config = ClientConfig.Load();
            uc_Query = this;

            // Visibility of the diagnostic text blocks is decided once, from the configuration
            // loaded at construction.
            if (config.MainDisplay.MedicalStatusVisible)
            {
                TextBlock_DiagnosticStatus.Visibility = Visibility.Visible;
                TextBlock_DiagnosticDate.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_DiagnosticStatus.Visibility = Visibility.Collapsed;
                TextBlock_DiagnosticDate.Visibility = Visibility.Collapsed;
            }
        }

        private void DG_checkResultList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The window is extended even when the selection is cleared, but a browser opens only
            // for a non-null row.
            MainWindow.mw.Qry_Window_extend();
            if (DG_checkResultList.SelectedItem != null)
            {
                checkResultData item = DG_checkResultList.SelectedItem as checkResultData;
                string url = item.checkUrl;

                OpenBrowser(url);
            }
        }

        public void DetailBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl();
        }

        public void OpenUrl()
        {
            MainWindow.mw.Qry_Window_extend();
            Logger.Instance.Write("点击跳转：" + defaultUrl);
            OpenBrowser(defaultUrl);
        }

        private void DetailBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            DetailBtn_img.Source = new BitmapImage(new Uri(@"/JalsaVanMain;component/Res/按钮-2.png", UriKind.Relative));
        }

        private void DetailBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            DetailBtn_img.Source = new BitmapImage(new Uri(@"/JalsaVanMain;component/Res/按钮-1.png", UriKind.Relative));
        }


        public void OpenBrowser(string url)
        {
            try
            {
                // Configuration is reloaded on every call, so setting changes apply without
                // recreating the control.
                config = ClientConfig.Load();
                var type = config.WebJump.BrowserDefaultType;
                // The configured index is shifted by one: a setting of 0 gives monitor 1 and
                // screen index 0. The same number names the user-data folder, so each monitor gets
                // its own browser profile.
                var monitor = config.WebJump.BrowserDefaultMonitor + 1;

                // Screens are ordered left to right by their X coordinate, so the index counts
                // monitors from the left.
                List<System.Windows.Forms.Screen> allTargetScreens = System.Windows.Forms.Screen.AllScreens.OrderBy(x => x.Bounds.X).ToList();

                //添加一层冗余，以防脏数据识别
                System.Windows.Forms.Screen browserDefaultScreen = allTargetScreens[monitor > 0 ? monitor - 1 : 0];

                System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();

                // Type 0 uses the bundled chrome.exe under the startup path; any other value needs
                // BrowserProgramPath and otherwise shows a message and returns without launching.
                switch (type)
                {
                    case 0:
                        processStartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\chrome_quasarel\\chrome.exe";
                        break;
                    case 1:
                    case 2:
                    default:
                        if (string.IsNullOrEmpty(config.WebJump.BrowserProgramPath))
                        {
                            MessageBox.Show("网页跳转相关设置未设置，请检查后重试");
                            return;
                        }
                        processStartInfo.FileName = config.WebJump.BrowserProgramPath;
                        break;
                }

                // When enabled, every running process named "chrome" is asked to close its main
                // window before the new launch.
                if (config.WebJump.BrowserSourceReplace)
                {
                    //先判断有没有打开过的
                    Process[] chromes = Process.GetProcessesByName("chrome");
                    foreach (Process openedPro in chromes)
                    {
                        openedPro.CloseMainWindow();
                        openedPro.Close();
                    }
                }

                // Embedded quotes become %22 and the URL is quoted so it stays one argument, e.g.
                // a"b gives "a%22b"; a null or empty URL adds no URL argument.
                string urlArgument = string.IsNullOrEmpty(url) ? "" : "\"" + url.Replace("\"", "%22") + "\"";

                // Position and size come from the chosen screen's working area, so the window
                // covers that monitor minus its taskbar.
                processStartInfo.Arguments = urlArgument
                + string.Format(@" --user-data-dir=""{0}userData_Monitor_{1}""", AppDomain.CurrentDomain.BaseDirectory, monitor)
                + " --disable-background-networking"
                + string.Format(" --window-position={0},{1}", browserDefaultScreen.WorkingArea.X, browserDefaultScreen.WorkingArea.Y)
                + string.Format(" --window-size={0},{1}", browserDefaultScreen.WorkingArea.Width, browserDefaultScreen.WorkingArea.Height);
                
                processStartInfo.UseShellExecute = true;

                Process pro = System.Diagnostics.Process.Start(processStartInfo);

                browserProcessid = pro.Id;
                Logger.Instance.Write("网页跳转结束。" + pro.StartTime.ToString());
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("网页跳转异常", ex);
                MessageBox.Show("网页跳转异常：" + ex.Message);
            }
        }

        public string Text_Search
        {
            get
            {
                // A null result from the UI read becomes an empty string, so callers can call Trim
                // safely.
                var text = this.QueryFromMainThread(new Func<object>(() => TBL_Content.Text));
                return text == null ? "" : text.ToString();
            }
            set { this.SendToMainThread(new Action<string>((string txt) => TBL_Content.Text = txt), value); }
        }


        private void TBL_Content_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The reaction to the change is queued on the dispatcher. Whitespace-only text counts
            // as empty and resets the main window. Otherwise the loading style is raised before
            // SearchID gets the trimmed text, and then the window shrinks.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrEmpty(Text_Search.Trim()))
                {
                    MainWindowReset();
                }
                else
                {
                    this.SetMainWindowStyle_Loading();
                    this.SearchID(Text_Search.Trim());
                    MainWindow.mw.Qry_Window_shrink();
                }
            }));
        }

        private void TBL_Content_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter opens defaultUrl, not the typed text.
                    OpenUrl();
                    break;
                default:
                    break;
            }
        }

        public void UpdateContent(string ID)
        {
            // Writing the text raises TextChanged, so setting an ID here also starts a search.
            this.SendToMainThread(new Action<string>((string txt) => TBL_Content.Text = txt), ID);
        }
    }
}
