/*
 * Creates its own ZLA0421VM, binds it as DataContext and forwards Unloaded to it; the field
 * initializer runs before the constructor body.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ZLA0421Control : UserControl
    {
        public ZLA0421Control()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        public ZLA0421VM Vm = new ZLA0421VM();
    }
}
