/*
 * Creates its own ZLA0452VM, binds it as DataContext and forwards Unloaded to it; the field
 * initializer runs before the constructor body.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ZLA0452Control : UserControl
    {
        public ZLA0452Control()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        public ZLA0452VM Vm = new ZLA0452VM();
    }
}
