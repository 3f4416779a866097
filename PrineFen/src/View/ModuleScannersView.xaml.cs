using System;
using System.Windows.Controls;
using PrineFen.Interfaces.Configurations;
using PrineFen.ViewModel;

namespace PrineFen.View
{
    public partial class ModuleScannersView : UserControl
    {
        public ModuleScannersView(MainViewModel mainViewModel, Action close, IModuleLayoutsProvider configurations_provider, Action<IModuleLayoutInfo, ICommunicationInfo> open_config)
        {
            ViewModel = new ModuleScannersViewModel(mainViewModel, close, configurations_provider, open_config);
            InitializeComponent();
        }

        public ModuleScannersViewModel ViewModel { get; }
    }
}
