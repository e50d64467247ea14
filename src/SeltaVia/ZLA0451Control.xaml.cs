/*
 * Creates its own ZLA0451VM, binds it as DataContext and forwards Unloaded to it; the field
 * initializer runs before the constructor body.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ZLA0451Control : UserControl
    {
        public ZLA0451Control()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        public ZLA0451VM Vm = new ZLA0451VM();
    }
}
