/*
 * Code-behind for a WPF resource dictionary whose button handler shows a Windows Forms folder
 * picker. The clicked element's Tag must hold the settings view model; the picker opens at its
 * FullDir and writes the choice back only when OK is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace PrineFen.XmlModuleConfigurationsProvider.Widget
{
    public partial class XmlConfigurationsProviderSettingsView : ResourceDictionary
    {
        public XmlConfigurationsProviderSettingsView()
        {
            InitializeComponent();
        }

        private void openDir_btnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.SelectedPath = ((XmlConfigurationsProviderSettingsViewModel)((FrameworkElement)sender).Tag).FullDir;
            if (dialog.ShowDialog() != DialogResult.OK) return;
            ((XmlConfigurationsProviderSettingsViewModel)((FrameworkElement)sender).Tag).FullDir = dialog.SelectedPath;
        }
    }
}
