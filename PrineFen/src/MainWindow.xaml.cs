/*
 * Main window that opens the About dialog and the log window, and exposes its native handle for
 * WinForms dialogs.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace PrineFen
{
    /// <summary>
    /// Главное окно. IWin32Window: владелец диалогов WinForms (XmlConfigurationsStorage).
    /// </summary>
    public partial class MainWindow : Window, System.Windows.Forms.IWin32Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public IntPtr Handle
        {
            // WindowInteropHelper gives IntPtr.Zero until the window's native handle exists.
            get { return new WindowInteropHelper(this).Handle; }
        }

        private void About_OnClick(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = this }.ShowDialog();
        }

        private void ShowLogs_OnClick(object sender, RoutedEventArgs e)
        {
            LogWindow.ShowLogs();
        }
    }
}
