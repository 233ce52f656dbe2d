/*
 * Code-behind for a logo user control that keeps its most recently constructed instance in a
 * static field.
 */
using JPTools;
using System.Windows;
using System.Windows.Controls;

namespace JalsaVanMain
{
    /// <summary>
    /// UC_Logo.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Logo : UserControl
    {
        public static UC_Logo uc_Logo;


        public UC_Logo()
        {
            InitializeComponent();

            uc_Logo = this;
        }
    }
}
