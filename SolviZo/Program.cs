/*
 * Entry point: runs the update form on an STA thread and passes the command-line arguments
 * straight to its constructor.
 */
using System;
using System.Windows.Forms;

namespace SolviZo
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormUpdate(args));
        }
    }
}
