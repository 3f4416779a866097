using System.Windows.Controls;
using PrineFen.ViewModel;

namespace PrineFen.View
{
    /// <summary>
    /// Панель библиотеки модулей: поставщики конфигураций и последние файлы настроек.
    /// </summary>
    public partial class ModuleLayoutProvidersControl : UserControl
    {
        public ModuleLayoutProvidersControl(ModuleLayoutsProvidersViewModel viewModel, RecentConfigurationsViewModel recentConfigurations)
        {
            ViewModel = viewModel;
            InitializeComponent();
            recentConfigurationsContent.Content = recentConfigurations;
        }

        public ModuleLayoutsProvidersViewModel ViewModel { get; }
    }
}
