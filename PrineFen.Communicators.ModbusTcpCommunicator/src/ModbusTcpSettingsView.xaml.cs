/*
 * Code-behind for the XAML resource dictionary that the Modbus TCP widget returns as its settings
 * view.
 */
using System.Windows;

namespace PrineFen.Communicators.ModbusTcpCommunicator
{
    /// <summary>
    /// Логика взаимодействия для ModbusTcpSettingsView.xaml
    /// </summary>
    public partial class ModbusTcpSettingsView : ResourceDictionary
    {
        public ModbusTcpSettingsView()
        {
            InitializeComponent();
        }
    }
}
