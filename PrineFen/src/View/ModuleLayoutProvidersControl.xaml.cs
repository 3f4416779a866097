/*
 * A user control that takes its bound view model in the constructor and exposes it as a get-only
 * property.
 */
using System.Windows.Controls;
using PrineFen.ViewModel;

namespace PrineFen.View
{
    /// <summary>
    /// Панель библиотеки модулей: показывает поставщиков конфигураций (шаблон в ModuleConfigurationsView.xaml).
    /// </summary>
    public partial class ModuleLayoutProvidersControl : UserControl
    {
        public ModuleLayoutProvidersControl(ModuleLayoutsProvidersViewModel viewModel, RecentConfigurationsViewModel recentConfigurations)
        {
            // ViewModel is assigned before InitializeComponent, so it already holds its value
            // while the markup loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public ModuleLayoutsProvidersViewModel ViewModel { get; }
    }
}
