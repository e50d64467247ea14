/*
 * Makes a new view model the control's binding source and forwards the control's Unloaded event to
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaVia
{
    public partial class CmdToolControl : UserControl
    {
        public CmdToolControl()
        {
            InitializeComponent();
            DataContext = Vm;
            Unloaded += Vm.Unloaded;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Vm is already set when it is used
        /// there.
        /// </summary>
        public CmdToolVM Vm = new CmdToolVM();
    }
}
