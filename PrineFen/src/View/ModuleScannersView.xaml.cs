/*
 * Hosts the module scanner list and builds its view model from the given main view model, close
 * action, layouts provider and open-config callback.
 */
using System;
using System.Windows.Controls;
using PrineFen.Interfaces.Configurations;
using PrineFen.ViewModel;

namespace PrineFen.View
{
    public partial class ModuleScannersView : UserControl
    {
        public ModuleScannersView(MainViewModel mainViewModel, Action close, IModuleLayoutsProvider configurationsProvider, Action<IModuleLayoutInfo, ICommunicationInfo> openConfig)
        {
            // ViewModel is set before InitializeComponent, so it already exists when the XAML
            // loads.
            ViewModel = new ModuleScannersViewModel(mainViewModel, close, configurationsProvider, openConfig);
            InitializeComponent();
        }

        public ModuleScannersViewModel ViewModel { get; }
    }
}
