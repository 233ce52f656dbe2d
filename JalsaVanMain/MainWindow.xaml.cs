using JPDataModel;
using JalsaVanMain.Mode;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace JalsaVanMain
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：置顶的小窗口，承载查询框与诊断结果
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static handle set by the constructor, so UC_Query can reach the window it sits in.
        /// </summary>
        public static MainWindow mw;

        public event Action<string> SearchID;

        public MainWindow()
        {
            InitializeComponent();
            // Set before the handlers are wired. If a second window were constructed, mw would
            // refer to the newer one.
            mw = this;

            // Forwarding through a lambda reads SearchID at raise time, so handlers added to
            // MainWindow.SearchID after construction still receive the ID.
            UC_Query.SearchID += id => SearchID?.Invoke(id);
            // Passing null goes through the clear branch of UpdateMinWindowContent.
            UC_Query.MainWindowReset += () => UpdateMinWindowContent(null, null);
            UC_Query.SetMainWindowStyle_Loading += () => SetMainWindowStyle(EnumMainWindowStyle.Loading);

            SetMainWindowStyle(EnumMainWindowStyle.Original);
            // The window starts white and compact, with the result list hidden.
            Qry_Window_shrink();
        }

        /// <summary>
        /// 把识别到的标识填入查询框，由查询框的TextChanged发起查询
        /// </summary>
        public void UpdateQueryTextInfo(string id)
        {
            UC_Query.UpdateContent(id);
        }

        /// <summary>
        /// 显示查询结果，第一行决定状态、日期与默认跳转地址；结果为null时清空窗口。
        /// 可从后台线程调用。
        /// </summary>
        public void UpdateMinWindowContent(string id, List<checkResultData> checkResults)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoke waits until the UI thread has run the call. The re-entered call passes
                // the CheckAccess test and runs the body there.
                Dispatcher.Invoke(new Action(() => UpdateMinWindowContent(id, checkResults)));
                return;
            }

            // Assigned before the empty check, so null or an empty list also clears the grid.
            UC_Query.DG_checkResultList.ItemsSource = checkResults;
            // An empty list is handled like null: status, date and jump address are all cleared.
            if (checkResults == null || checkResults.Count == 0)
            {
                UC_Query.TextBlock_DiagnosticStatus.Text = "";
                UC_Query.TextBlock_DiagnosticDate.Text = "";
                UC_Query.defaultUrl = "";
                SetMainWindowStyle(EnumMainWindowStyle.Original);
                return;
            }

            // Only the first row drives status, date, default address and colour. Later rows
            // appear only in the grid.
            checkResultData first = checkResults[0];
            UC_Query.TextBlock_DiagnosticStatus.Text = first.checkStatus;
            UC_Query.TextBlock_DiagnosticDate.Text = first.checkDate;
            UC_Query.defaultUrl = first.checkUrl;
            // 失败时的占位行没有studyUID
            SetMainWindowStyle(string.IsNullOrEmpty(first.studyUID) ? EnumMainWindowStyle.Error : EnumMainWindowStyle.Original);

            // The setting is read through ClientConfig.Load for each result rather than kept in
            // this window.
            if (ClientConfig.Load().WebJump.BrowserOpenAuto)
            {
                UC_Query.OpenUrl();
            }
        }

        /// <summary>
        /// 紧凑窗口：只显示查询框和状态
        /// </summary>
        public void Qry_Window_shrink()
        {
            UC_Query.StackPanel_CheckResult.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 展开窗口：同时显示结果列表
        /// </summary>
        public void Qry_Window_extend()
        {
            UC_Query.StackPanel_CheckResult.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 以边框背景色显示窗口状态
        /// </summary>
        private void SetMainWindowStyle(EnumMainWindowStyle style)
        {
            switch (style)
            {
                case EnumMainWindowStyle.Diagnosing:
                    Border_Style.Background = Brushes.LightBlue;
                    break;
                case EnumMainWindowStyle.Positive:
                    Border_Style.Background = Brushes.LightPink;
                    break;
                case EnumMainWindowStyle.Negative:
                    Border_Style.Background = Brushes.LightGreen;
                    break;
                case EnumMainWindowStyle.Error:
                    Border_Style.Background = Brushes.Orange;
                    break;
                case EnumMainWindowStyle.Loading:
                    Border_Style.Background = Brushes.LightYellow;
                    break;
                default:
                    // Original and any style without its own case give a white border.
                    Border_Style.Background = Brushes.White;
                    break;
            }
        }

        /// <summary>
        /// 无边框窗口，按住左键拖动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which this handler's event guarantees.
            DragMove();
        }
    }
}
