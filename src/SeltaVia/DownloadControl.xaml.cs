/*
 * Creates one view model per control instance and makes it the binding source for the control's
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaVia.Vm;

namespace SeltaVia
{
    public partial class DownloadControl : UserControl
    {
        public DownloadControl()
        {
            InitializeComponent();
            DataContext = Vm;
        }

        public DownloadVM Vm = new DownloadVM();
    }
}
