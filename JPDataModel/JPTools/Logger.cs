using System;
using System.IO;

namespace JPTools
{
    /// <summary>
    /// 日志：每条一行，带时间，有异常时附上异常内容，追加写入程序目录下的Log.txt。
    /// 多线程共用一把锁；写日志失败时不抛出异常。
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Single shared instance with a private constructor, so every caller writes through the
        /// same lock.
        /// </summary>
        public static readonly Logger Instance = new Logger();

        private readonly object objLock = new object();

        private Logger()
        {
        }

        public void Write(string message, Exception exception = null)
        {
            // The timestamp is taken before waiting for the lock, so under contention lines can
            // land slightly out of time order.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }
            lock (objLock)
            {
                // Errors are swallowed, so a log call made inside a catch block never throws a
                // second exception.
                try
                {
                    File.AppendAllText(Utils.GetPath("Log.txt"), line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
