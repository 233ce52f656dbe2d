/*
 * Code-behind for the main settings panel; its constructor only builds the controls declared in
 * the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using JPDataModel;
using JPTools;
using MutiScreenShot;

namespace JalsaVanMain.Setting
{
    /// <summary>
    /// UC_MainSetting.xaml 的交互逻辑
    /// </summary>
    public partial class UC_MainSetting : UserControl
    {
        public UC_MainSetting()
        {
            InitializeComponent();
        }
    }
}
