/*
 * Creates its own ZLA0441VM, binds it as DataContext and forwards Unloaded to it; the field
 * initializer runs before the constructor body.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ZLA0441Control : UserControl
    {
        public ZLA0441Control()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        public ZLA0441VM Vm = new ZLA0441VM();
    }
}
