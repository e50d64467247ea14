/*
 * Creates one view model per control instance and sets it as the binding source for the control's
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ProductControl : UserControl
    {
        public ProductControl()
        {
            InitializeComponent();
            DataContext = Vm;
        }

        public ProductVM Vm = new ProductVM();
    }
}
