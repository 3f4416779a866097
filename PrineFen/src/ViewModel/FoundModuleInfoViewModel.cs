/*
 * Builds a view model for one scanner result. It copies the result's additional info and takes one
 * list of every layout info from the provider. Its command passes the chosen layout, together with
 * the scan's communication info, to the open callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.ModuleScanner;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Найденный сканером модуль: выбор его планировки и открытие с настройками связи из сканирования
    /// </summary>
    public class FoundModuleInfoViewModel : ViewModelBase
    {
        private IModuleLayoutInfo selectedLayout;

        public FoundModuleInfoViewModel(ScanResult scanResult, Action<IModuleLayoutInfo, ICommunicationInfo> openConfig, IModuleLayoutsProvider configurationsProvider)
        {
            ModuleSource = scanResult.AdditionalInfo;
            // ToList takes the layouts once at construction, so the list does not follow later
            // changes in the provider.
            Layouts = configurationsProvider.GetModuleLayoutInfos().ToList();
            // The command can run only while a layout is selected.
            OpenCommand = new RelayCommand(() => openConfig(SelectedLayout, scanResult.CommunicationInfo), () => SelectedLayout != null);
        }

        /// <summary>
        /// Откуда ответил модуль (адрес на шине)
        /// </summary>
        public string ModuleSource { get; }

        public List<IModuleLayoutInfo> Layouts { get; }

        public IModuleLayoutInfo SelectedLayout
        {
            get => selectedLayout;
            set
            {
                selectedLayout = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OpenCommand { get; }
    }
}
