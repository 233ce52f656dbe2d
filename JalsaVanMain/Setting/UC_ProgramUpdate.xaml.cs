/*
 * Code-behind for the program update settings panel; its constructor only builds the controls
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using JPDataModel;
using JPTools;

namespace JalsaVanMain.Setting
{
    /// <summary>
    /// UC_ProgramUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ProgramUpdate : UserControl
    {
        public UC_ProgramUpdate()
        {
            InitializeComponent();
        }
    }
}
