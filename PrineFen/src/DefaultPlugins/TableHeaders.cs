/*
 * Two thin header view models for table rows: one holds a parameter view model and the other a
 * group view model. Each receives its object in the constructor and exposes it through a settable
 * property so the header can reach the wrapped object.
 */
using PrineFen.ViewModel;

namespace PrineFen.DefaultPlugins
{
    public class TableParameterHeaderViewModel
    {
        public TableParameterHeaderViewModel(ParameterViewModel viewModel)
        {
            ParameterViewModel = viewModel;
        }

        public ParameterViewModel ParameterViewModel { get; set; }
    }

    public class TableGroupHeaderViewModel
    {
        public TableGroupHeaderViewModel(DefaultNodeEditorViewModel viewModel)
        {
            DefaultNodeEditorViewModel = viewModel;
        }

        public DefaultNodeEditorViewModel DefaultNodeEditorViewModel { get; set; }
    }
}
