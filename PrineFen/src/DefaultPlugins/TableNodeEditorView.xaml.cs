/*
 * Table editor view whose ViewModel is set before InitializeComponent, so the markup finds the
 * table view model already in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrineFen.DefaultPlugins
{
    public partial class TableNodeEditorView : UserControl
    {
        public TableNodeEditorView(TableNodeEditorViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public TableNodeEditorViewModel ViewModel { get; set; }
    }
}
