/*
 * Gives the control its own view model as binding source and forwards the control's Loaded and
 * Unloaded events to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class ComTipsControl : UserControl
    {
        public ComTipsControl()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
            Loaded += Vm.Loaded;
        }

        public ComTipsVM Vm = new ComTipsVM();
    }
}
