using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace PrineFen
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void OK_Button_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public string AssemblyVersion
        {
            // This is the file version resource of the assembly file on disk, not the assembly
            // version attribute.
            get { return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion; }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (customAttributes.Length == 0)
                    return "";
                return ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
            }
        }

        private void Manual_Button_Click(object sender, RoutedEventArgs e)
        {
            // BaseDirectory normally ends with a separator, so GetDirectoryName only strips it,
            // and the separator is added back before Manual.pdf.
            Process.Start(new ProcessStartInfo(string.Format("{0}{1}Manual.pdf", Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), Path.DirectorySeparatorChar)) { UseShellExecute = true });
        }

        private void EMail_OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
