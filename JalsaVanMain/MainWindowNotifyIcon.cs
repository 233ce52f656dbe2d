using JPDataModel;
using JPTools;
using MutiScreenShot;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalsaVanMain
{
    /// <summary>
    /// 通知栏图标与右键菜单；菜单项只触发事件，由DoctorManager处理。
    /// 图标使用系统的应用程序图标。
    /// </summary>
    public class MainWindowNotifyIcon
    {
        public event Action ShowHideAllWindow;
        public event Action ShowSettingsWindow;
        public event Action QuitApplication;
        public event Action AdjustScreenshotPosition_Begin;
        public event Action AdjustScreenshotPosition;

        private readonly NotifyIcon notifyIcon;

        public MainWindowNotifyIcon()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            // Menu items only raise events. With no subscriber, a click does nothing.
            menu.Items.Add("显示/隐藏", null, (s, e) => ShowHideAllWindow?.Invoke());
            menu.Items.Add("调整截图位置", null, (s, e) => AdjustScreenshot());
            menu.Items.Add("系统设置", null, (s, e) => ShowSettingsWindow?.Invoke());
            menu.Items.Add("退出", null, (s, e) => QuitApplication?.Invoke());

            // The icon stays hidden until Visible is set to true.
            notifyIcon = new NotifyIcon()
            {
                Icon = SystemIcons.Application,
                Text = "啄医生客户端",
                ContextMenuStrip = menu
            };
            // A double-click does the same as the "显示/隐藏" item.
            notifyIcon.DoubleClick += (s, e) => ShowHideAllWindow?.Invoke();
        }

        public bool Visible
        {
            get { return notifyIcon.Visible; }
            set { notifyIcon.Visible = value; }
        }

        /// <summary>
        /// 暂停采集，由用户拖出新的截图区域并保存，再恢复采集；Esc取消时区域不变
        /// </summary>
        private void AdjustScreenshot()
        {
            // Raised before the dialog so capture can pause while the screen is being selected.
            AdjustScreenshotPosition_Begin?.Invoke();
            try
            {
                ScreenShotWindow window = new ScreenShotWindow();
                if (window.ShowDialog() == true)
                {
                    // The configuration is loaded fresh and only the region is replaced, so every
                    // other saved setting is kept.
                    ClientConfig config = ClientConfig.Load();
                    config.IDCatch.IDRectPosttion = window.SelectedRect;
                    ClientConfig.Save(config);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("调整截图位置异常", ex);
            }
            // Outside the try, so capture resumes after a cancel or an exception as well as after
            // a save.
            AdjustScreenshotPosition?.Invoke();
        }
    }
}
