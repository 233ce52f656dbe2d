/*
 * WPF user control whose constructor only builds the content defined in its XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalsaVanMain.Setting
{
    /// <summary>
    /// UC_IDCatch.xaml 的交互逻辑
    /// </summary>
    public partial class UC_IDCatch : UserControl
    {
        public UC_IDCatch()
        {
            InitializeComponent();
        }
    }
}
