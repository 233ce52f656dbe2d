/*
 * Applies an update that has already been staged. The constructor reads, from the command line,
 * the main process name, the old and new versions and a '|'-separated list of relative file paths.
 * Load shows both versions. Clicking update kills the main process, waits, and copies each listed
 * file from the Update subfolder into the program folder. It then logs any errors and, on
 * confirmation, deletes the staging folder and exits.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JPTools;

namespace SolviZo
{
    public partial class FormUpdate : Form
    {
        /// <summary>
        /// Process name without extension, as matched by Process.GetProcessesByName; taken from
        /// args[0].
        /// </summary>
        public string MainProcess;
        public string OldVersion;
        public string NewVersion;
        public string FileName;
        public string[] FileInfoList;

        public FormUpdate(string[] args)
        {
            try
            {
                InitializeComponent();
                this.Load += new System.EventHandler(this.FormUpdate_Load);

                // With no arguments every field stays null. With one to three arguments the
                // indexing throws and the catch shows the message.
                if (args.Length != 0)
                {
                    MainProcess = args[0];
                    OldVersion = args[1];
                    NewVersion = args[2];
                    // Example: "a.dll|sub\b.dll" gives two relative paths, each resolved under
                    // both the Update folder and the program folder.
                    FileInfoList = args[3].Split('|');
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Program Error:" + e.Message);
            }
        }

        private void FormUpdate_Load(object sender, EventArgs e)
        {
            // The value labels start with no text, so appending shows just the version.
            Label_Version_NowValue.Text += this.OldVersion;
            Label_Version_NewValue.Text += this.NewVersion;
        }

        private void button_UpdateCheck_Click(object sender, EventArgs e)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(this.MainProcess);
                foreach (Process process in processes)
                {
                    process.Kill();
                }


                // Waits five seconds after the kills before files in the program folder are
                // overwritten.
                Thread.Sleep(5000);

                string mainPath = Utils.StartupPath();
                string updatePath = Path.Combine(mainPath, "Update");

                // Runs after the main process has already been killed.
                if (FileInfoList == null || FileInfoList.Length == 0)
                {
                    MessageBox.Show("更新文件列表为空，请检查后重试。");
                    return;
                }

                string copyResult = string.Empty;

                foreach (string fileItem in FileInfoList)
                {
                    // For example, Update\sub\b.dll is copied to sub\b.dll under the program
                    // folder, after that folder is created.
                    string tempFilePath = Path.Combine(updatePath, fileItem);
                    string filePath = Path.Combine(mainPath, fileItem);

                    try
                    {
                        string directoryName = Path.GetDirectoryName(filePath);

                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        File.Copy(tempFilePath, filePath, true);
                    }
                    catch (Exception ex)
                    {
                        // The failure is recorded and the loop moves on to the next file.
                        copyResult += ex.Message + Environment.NewLine;
                    }
                }

                // Written even when every copy succeeded and the text is empty.
                Logger.Instance.Write(copyResult, null);

                // A failed copy keeps the staging folder and the form, so the update can be retried.
                if (copyResult != string.Empty)
                {
                    MessageBox.Show("更新文件复制失败，请检查后重试更新流程：" + Environment.NewLine + copyResult);
                    return;
                }

                // Only Yes deletes the staging folder and exits; No leaves the form open.
                if (MessageBox.Show("更新完毕，点击确认退出更新程序。", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Directory.Delete(updatePath, true);
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // Catches kill, delete and other failures outside the per-file copy.
                MessageBox.Show("更新程序异常，请检查后重试更新流程：" + ex.Message);
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }
    }
}
