/*
 * Creates its own ZLA0811VM, binds it as DataContext and forwards Unloaded to it; the field
 * initializer runs before the constructor body.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ZLA0811Control : UserControl
    {
        public ZLA0811Control()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        public ZLA0811VM Vm = new ZLA0811VM();
    }
}
