/*
 * Code-behind handlers for the module layout resource dictionary. Each handler reaches the
 * ModuleLayoutViewModel through the sender's Tag, and tree items are expected to be
 * DefaultNodeEditorViewModel instances. Selecting a tree node makes it the current editor. Enter
 * in the search box runs the search, a right-click marks the clicked node as selected, and
 * Ctrl+Shift+C copies the selected node's parameter group name to the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrineFen.DefaultPlugins;
using PrineFen.ViewModel;

namespace PrineFen.View
{
    public partial class ModuleLayoutView : ResourceDictionary
    {
        public ModuleLayoutView()
        {
            InitializeComponent();
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Items of any other type are ignored, so the current editor stays as it was.
            if (e.NewValue is DefaultNodeEditorViewModel)
            {
                // The node is stored as DefaultNodeEditor first and then passed to SetEditor on
                // the same view model.
                var defaultNodeEditorViewModel = (DefaultNodeEditorViewModel)e.NewValue;
                ((ModuleLayoutViewModel)((FrameworkElement)sender).Tag).DefaultNodeEditor = defaultNodeEditorViewModel;
                ((ModuleLayoutViewModel)((FrameworkElement)sender).Tag).SetEditor(defaultNodeEditorViewModel);
            }
        }

        private void SearchTextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            ((ModuleLayoutViewModel)((FrameworkElement)sender).Tag).SearchCommand.Execute(null);
        }

        private void Border_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((DefaultNodeEditorViewModel)((FrameworkElement)sender).DataContext).IsSelected = true;
        }

        private void TreeView_OnKeyDown(object sender, KeyEventArgs e)
        {
            var item = ((TreeView)sender).SelectedItem;

            // Modifiers must equal Ctrl+Shift exactly, so Ctrl+C alone or Ctrl+Shift+Alt+C does
            // nothing.
            if (item == null || e.Key != Key.C || e.KeyboardDevice.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift))
                return;

            Clipboard.SetText(((DefaultNodeEditorViewModel)item).ParameterGroup.Name);
        }
    }
}
