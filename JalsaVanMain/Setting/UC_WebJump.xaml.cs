/*
 * Code-behind for the web jump settings panel; its constructor only builds the controls declared
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using JPTools;
using JPDataModel;

namespace JalsaVanMain.Setting
{
    /// <summary>
    /// UC_WebJump.xaml 的交互逻辑
    /// </summary>
    public partial class UC_WebJump : UserControl
    {
        public UC_WebJump()
        {
            InitializeComponent();
        }
    }
}
