using System;
using System.Windows.Threading;

namespace JPTools
{
    /// <summary>
    /// 从后台线程访问界面控件：在控件所属的界面线程上读取或执行
    /// </summary>
    public static class MainThreadHelper
    {
        /// <summary>
        /// 在界面线程上读取并返回值
        /// </summary>
        public static object QueryFromMainThread(this DispatcherObject control, Func<object> query)
        {
            // Invoke blocks the calling thread until query has run on the control's thread. Called
            // from that thread, it runs directly.
            return control.Dispatcher.Invoke(query);
        }

        /// <summary>
        /// 在界面线程上执行操作
        /// </summary>
        public static void SendToMainThread(this DispatcherObject control, Action<string> action, string value)
        {
            // The caller waits in the same way. value is passed as the action's single argument.
            control.Dispatcher.Invoke(action, value);
        }
    }
}
