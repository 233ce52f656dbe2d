/*
 * Settings panel for saving report images. The constructor fills the auto-delete time boxes with
 * hour and minute choices. The folder button writes a chosen path into the path text box. The
 * manual clean button deletes the files in the image folder. That clean reads the path from a
 * freshly loaded ClientConfig, so it acts on the stored path, not on whatever the text box
 * currently shows. Errors in either button are logged and shown in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using JPDataModel;
using JPTools;

namespace JalsaVanMain.Setting
{
    /// <summary>
    /// UC_SaveReportImg.xaml 的交互逻辑
    /// </summary>
    public partial class UC_SaveReportImg : UserControl
    {
        public UC_SaveReportImg()
        {
            InitializeComponent();

            // The boxes are editable, so Text gives back what FillData puts in; the lists are
            // the choices.
            for (int i = 0; i < 24; i++)
            {
                ComboBox_AutoDeleteSaveTime_Hour.Items.Add(i.ToString());
            }
            // Minutes are added the same way, "0" to "59".
            for (int i = 0; i < 60; i++)
            {
                ComboBox_AutoDeleteSaveTime_Min.Items.Add(i.ToString());
            }
        }

        /// <summary>
        /// 手动清理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ManualDeleteSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClientConfig clientConfig = ClientConfig.Load();
                //1.判断保存路径有没有设置
                if (string.IsNullOrEmpty(clientConfig.SaveReportImg.ImgSavePath))
                {
                    MessageBox.Show("图片保存地址未设置，请检查后重试。");
                    return;
                }
                //2.确认是否清理
                if (MessageBox.Show("是否清除所有的报告图片？", "清理下载内容", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    string imgSavePath = clientConfig.SaveReportImg.ImgSavePath;
                    //3.获取保存图片的文件夹
                    var dirInfo = new DirectoryInfo(imgSavePath);
                    //4.删除该文件夹下的所有文件
                    FileInfo[] files = dirInfo.GetFiles();
                    foreach (FileInfo fi in files)
                    {
                        // If one delete throws, for example because a file is in use, the loop
                        // stops: earlier files are already gone and the rest remain.
                        fi.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("手动清理异常", ex);
                MessageBox.Show("手动清理异常:" + ex.Message);
            }
        }

        /// <summary>
        /// 设置路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ImgSavePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = "请选择保存报告图片的路径。";

                // Cancelling leaves the text box as it was; choosing a folder only changes the box
                // and writes nothing to the config here.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.TextBox_ImgSavePath.Text = fbd.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("设置报告保存路径异常", ex);
                MessageBox.Show("设置报告保存路径异常:" + ex.Message);
            }
        }

        public event Action DeleteSaveImg;
    }
}
