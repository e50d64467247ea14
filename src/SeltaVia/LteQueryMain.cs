/*
 * Code-behind that loads its XAML and binds it to a view model passed in by its caller.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Tool.LteQuery;

namespace SeltaVia
{
    public partial class LteQueryMain : UserControl
    {
        // Constructor
        public LteQueryMain(LteQueryVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }


    }
}
