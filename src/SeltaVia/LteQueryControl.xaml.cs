/*
 * Code-behind that loads its XAML and binds it to its own LteQueryVM, which the field initializer
 * creates before the constructor runs.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Tool.LteQuery;

namespace SeltaVia
{
    /// <summary>
    /// LteQueryControl.xaml 的交互逻辑
    /// </summary>
    public partial class LteQueryControl : UserControl
    {
        public LteQueryControl()
        {
            InitializeComponent();
            DataContext = Vm;
        }

        public LteQueryVM Vm = new LteQueryVM();
    }
}
