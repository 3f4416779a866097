/*
 * Refreshes the widget's COM port list each time a combo box drop-down opens, so newly attached
 * ports appear.
 */
using PrineFen.Interfaces.Communicators;
using PrineFen.PortControllers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrineFen.Communicators.ModbusRTUCommunicator
{
    /// <summary>
    /// Interaction logic for ModbusRtuSettingsView.xaml
    /// </summary>
    public partial class ModbusRtuSettingsView : ResourceDictionary
    {
        public ModbusRtuSettingsView()
        {
            InitializeComponent();
        }

        private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // The combo box's Tag must hold the ModbusRtuCommunicatorWidget; any other Tag makes
            // this cast throw.
            var modbusCommunicatorWidget = (ModbusRtuCommunicatorWidget)((FrameworkElement)sender).Tag;
            modbusCommunicatorWidget.UpdateComPortNames();
        }

    }
}
