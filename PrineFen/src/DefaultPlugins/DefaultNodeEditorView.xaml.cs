/*
 * Code-behind for a grid that edits one group of parameters. When the grid loads, the cell content
 * in its second column gets a LostFocus handler that asks the row's ParameterViewModel to refresh
 * its value editor. Moving the current cell shows that parameter's additional info, focuses the
 * element named FocusElement inside the cell, and briefly flashes the info text. Ctrl+Shift+C
 * copies the names of the selected parameters. ViewModel raises PropertyChanged, so it can be
 * replaced after construction and bindings follow it.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows.Media;
using PrineFen.ViewModel;

namespace PrineFen.DefaultPlugins
{
    public partial class DefaultNodeEditorView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set after the first Loaded pass, so a later Loaded event does not attach a second
        /// LostFocus handler to the same cells.
        /// </summary>
        private bool _lostFocusHandlersInstalled;
        private DefaultNodeEditorViewModel _viewModel;

        /// <summary>
        /// ViewModel is assigned before InitializeComponent, so it is already set when the XAML
        /// markup is loaded.
        /// </summary>
        public DefaultNodeEditorView(DefaultNodeEditorViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves ViewModel null; the table editor creates the view this way and assigns ViewModel
        /// afterwards through the setter.
        /// </summary>
        public DefaultNodeEditorView()
        {
            InitializeComponent();
        }

        public DefaultNodeEditorViewModel ViewModel
        {
            get { return _viewModel; }
            // Raising PropertyChanged lets bindings on ViewModel pick up a replacement, which the
            // table editor does each time another split-column group is selected.
            set
            {
                _viewModel = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ViewModel"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void GridParameters_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_lostFocusHandlersInstalled)
                return;

            // Only rows whose cell content is already realized get a handler; GetCellContent
            // returns null for the others and they are skipped.
            foreach (object gridItem in ((DataGrid) sender).Items)
            {
                // Column 1 is the value column; the LostFocus handler expects its content to be a
                // ContentPresenter whose Content is the row's ParameterViewModel.
                FrameworkElement frameworkElement = ((DataGrid) sender).Columns[1].GetCellContent(gridItem);
                if (frameworkElement == null)
                    continue;

                frameworkElement.LostFocus += cellEditor_LostFocus;
            }

            _lostFocusHandlersInstalled = true;
        }

        /// <summary>
        /// Rebuilds the row parameter's value editor when the cell loses focus; sender must be a
        /// ContentPresenter holding that ParameterViewModel.
        /// </summary>
        private void cellEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            ((ParameterViewModel) (sender as ContentPresenter).Content).UpdateValueEditor();
        }

        private void GridParameters_OnCurrentCellChanged(object sender, EventArgs e)
        {
            var gridParameters = ((DataGrid) sender);
            var parameterViewModel = (ParameterViewModel) gridParameters.CurrentItem;

            // With no current row there is nothing to show or focus.
            if (parameterViewModel == null)
                return;

            var additionalInfoTextBlock = (TextBlock) gridParameters.FindName("additionalInfo");
            // Null or empty info collapses the text block so it takes no space.
            additionalInfoTextBlock.Visibility = String.IsNullOrEmpty(parameterViewModel.Parameter.AdditionalInfo)
                ? Visibility.Collapsed
                : Visibility.Visible;
            additionalInfoTextBlock.Text = parameterViewModel.Parameter.AdditionalInfo;

            // Searches the current cell's visual tree for the element named FocusElement; focus
            // moves there only when the parameter's value editor is enabled.
            FrameworkElement focusElement = GetVisualChild(
                gridParameters.CurrentCell.Column.GetCellContent(parameterViewModel), "FocusElement");

            if (focusElement != null && parameterViewModel.IsEnabledValueEditor)
                focusElement.Focus();

            // The flash below runs only when there is visible info to draw attention to.
            if (additionalInfoTextBlock.Visibility != Visibility.Visible) 
                return;

            // The flash runs on a pool task so the 500 ms wait does not block the UI thread. Each
            // brush change is posted to the dispatcher because WPF elements may only be changed on
            // their own thread, and the posts run in order: blue and white, then, after the delay,
            // transparent and black.
            Task.Factory.StartNew(() =>
            {
                Locator.VisualController.Dispatcher.BeginInvoke(
                        new Action(() => additionalInfoTextBlock.Background = Brushes.DodgerBlue));
                Locator.VisualController.Dispatcher.BeginInvoke(
                        new Action(() => additionalInfoTextBlock.Foreground = Brushes.White));

                Thread.Sleep(500);

                Locator.VisualController.Dispatcher.BeginInvoke(
                    new Action(() => additionalInfoTextBlock.Background = Brushes.Transparent));
                Locator.VisualController.Dispatcher.BeginInvoke(
                    new Action(() => additionalInfoTextBlock.Foreground = Brushes.Black));
            });
        }

        /// <summary>
        /// Depth-first search: each child is tested by Name, then its own subtree is searched
        /// before the next sibling, so the first match in that order wins. Returns null when
        /// nothing matches or parent has no children.
        /// </summary>
        public static FrameworkElement GetVisualChild(Visual parent, string name)
        {
            FrameworkElement result = null;

            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                var child = (Visual) VisualTreeHelper.GetChild(parent, i);

                var frameworkElement = child as FrameworkElement;
                if (frameworkElement != null && frameworkElement.Name == name)
                {
                    return frameworkElement;
                }

                result = GetVisualChild(child, name);

                if (result != null)
                    return result;
            }

            return result;
        }

        private void GridParameters_OnKeyDown(object sender, KeyEventArgs e)
        {
            var gridParameters = ((DataGrid) sender);
            var selectedParameters = gridParameters.SelectedItems;

            // Only Ctrl+Shift+C with exactly those modifiers copies; any other key is left to the
            // grid.
            if (e.Key != Key.C ||
                e.KeyboardDevice.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift))
                return;

            var sb = new StringBuilder();

            foreach (ParameterViewModel p in selectedParameters)
            {
                sb.Append(p.Name);
                sb.AppendLine();
            }

            // One name per line in SelectedItems order, with the trailing newline trimmed, so
            // selecting parameters A and B copies "A", a newline, then "B".
            Clipboard.SetText(sb.ToString().TrimEnd('\r', '\n'));
        }
    }
}
