/*
 * Builds the list of module scanners offered to the user and wraps the supplied close action in a
 * command.
 */
using System;
using System.Collections.Generic;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.ModuleScanners;
using System.Windows.Input;

namespace PrineFen.ViewModel
{
    public class ModuleScannersViewModel : ViewModelBase
    {
        #region Constructor =================================================================

        public ModuleScannersViewModel(MainViewModel mainViewModel,Action close, IModuleLayoutsProvider configurationsProvider,Action<IModuleLayoutInfo,ICommunicationInfo> openConfig )
        {
            CloseCommand = new RelayCommand(close);
            // Only one scanner is created, for Modbus RTU; it receives the layouts provider, the
            // openConfig callback taking layout and communication info, and a lambda that reads
            // mainViewModel.ModuleScannersVisible each time it is called instead of copying the
            // value once.
            Scanners = new List<ScannerViewModel>
                       {
                           new ScannerViewModel(new ModbusRtuScannerViewModel(configurationsProvider,()=>mainViewModel.ModuleScannersVisible),openConfig,configurationsProvider) 
                       };
            
        }

        #endregion Constructor

        #region Properties & fields - Public -------------------------------------------------

        public List<ScannerViewModel> Scanners { get; private set; }
        public ICommand CloseCommand { get; set; }

        #endregion  Properties & fields - Public
    }
}
