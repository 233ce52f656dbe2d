/*
 * Guards the WPF application's startup so at most one instance runs and only under an
 * administrator account. Startup creates a named mutex and checks whether this process created it.
 * Only the first instance with the Administrator role registers exception logging and opens the
 * main window through DoctorManager. Any other launch shows a message and shuts down. The mutex
 * handle lives in a static field until Exit closes it.
 */
using System;
using System.Windows;
using System.Security.Principal;
using System.Windows.Threading;
using System.Threading;

namespace JalsaVanMain
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set by the Mutex constructor: true only when this process created the named mutex, false
        /// when another process already holds it.
        /// </summary>
        private static bool firstInstance;
        /// <summary>
        /// Kept open for the whole run, because the named mutex exists only while some process
        /// holds a handle to it.
        /// </summary>
        private static Mutex SingleAppMutex = null;

        void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                JPTools.Logger.Instance.Write("Application_Startup开始", null);
                // initiallyOwned is false, so the mutex is never acquired; only its existence
                // marks a running instance.
                SingleAppMutex = new Mutex(false, "JalsaVanMain", out firstInstance);
                JPTools.Logger.Instance.Write(string.Format("firstInstance={0}", firstInstance), null);
                if (firstInstance)
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal windowsPrincipal = new WindowsPrincipal(identity);
                    JPTools.Logger.Instance.Write("identity=" + identity.AuthenticationType, null);
                    JPTools.Logger.Instance.Write(string.Format("identity={0}", WindowsBuiltInRole.Administrator), null);
                    // Non-administrators see a prompt and the app shuts down before any window is
                    // created.
                    if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        JPTools.Logger.Instance.Write("WindowsBuiltInRole.Administrator成功", null);
                        Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                        DoctorManager doctorManager = new DoctorManager();
                        doctorManager.ShowMainWindow();
                    }
                    else
                    {
                        MessageBox.Show("请以管理员身份运行");
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    MessageBox.Show("已经运行一个啄医生客户端，请查看任务栏通知图标");

                    if (SingleAppMutex != null)
                    {
                        // This handle was opened on the existing mutex; closing it leaves the
                        // running instance's mutex untouched.
                        SingleAppMutex.Dispose();
                        SingleAppMutex = null;
                    }

                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged, and the application shuts down so that the mutex is
                // released and a later launch can start.
                JPTools.Logger.Instance.Write("初始化异常", ex);
                Application.Current.Shutdown();
            }
        }

        void Application_Exit(object sender, ExitEventArgs e)
        {
            if (SingleAppMutex != null)
            {
                SingleAppMutex.Dispose();
                SingleAppMutex = null;
            }
        }

        /// <summary>
        /// Handled is left false, so WPF still treats the exception as unhandled after it is
        /// logged.
        /// </summary>
        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            JPTools.Logger.Instance.Write("未捕获的异常", e.Exception);
        }
    }
}
