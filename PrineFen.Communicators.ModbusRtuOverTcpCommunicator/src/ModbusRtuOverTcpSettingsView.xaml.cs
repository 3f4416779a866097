/*
 * Code-behind for the XAML resource dictionary the widget returns as its settings view; the
 * constructor loads that markup.
 */
using System.Windows;

namespace PrineFen.Communicators.ModbusRtuOverTcpCommunicator
{
    /// <summary>
    /// Interaction logic for ModbusRtuOverTcpSettingsView.xaml
    /// </summary>
    public partial class ModbusRtuOverTcpSettingsView : ResourceDictionary
    {
        public ModbusRtuOverTcpSettingsView()
        {
            InitializeComponent();
        }
    }
}
