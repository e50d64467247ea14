/*
 * Builds the main window from its markup, with no further setup.
 */
using System.Windows;

namespace SeltaVia
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
