/*
 * Scan settings UI bound to a scanner model; opening the port drop-down refreshes its port list.
 */
using System;
using System.Windows.Controls;

namespace PrineFen.ModuleScanners
{
    /// <summary>
    /// View for configuring scanning options
    /// </summary>
    public partial class ModbusRTUScannerView : UserControl
    {
	    public ModbusRTUScannerView(ModbusScannerBase model)
        {
            ViewModel = model;
			this.InitializeComponent();			
        }
	
		public ModbusScannerBase ViewModel { get; }
		
		private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // Reloading here shows ports that appeared since the view was created.
            ViewModel.UpdateComPortNames();
        }
    }
}
