/*
 * A WPF window whose Window_Loaded handler hands its Browser control and itself to
 * ProcessManager.Init.
 */
using System.Windows;

namespace WebBrowserProcess
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProcessManager.Init(Browser, this);
        }
    }
}
