/*
 * Node editor that shows several groups of identically shaped parameters as one table.
 * SetParameters posts BuildGrid to the dispatcher. BuildGrid creates the DataGrid once and picks a
 * layout from the group's TableView setting: groups as rows and parameters as columns, or
 * parameters as rows and groups as columns. With SplitColumnsNumber, the groups can instead be cut
 * into chunks that are shown one at a time through SelectedSplitColumnGroupItem, and a chunk size
 * of one shows the single group in a plain DefaultNodeEditorView instead of the grid. Cells get
 * LostFocus handlers as they are selected, which refresh the matching parameter's value editor,
 * and Ctrl+Shift+C copies row names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;
using DataGrid = System.Windows.Controls.DataGrid;
using DataTemplate = System.Windows.DataTemplate;
using FrameworkElementFactory = System.Windows.FrameworkElementFactory;
using MessageBox = System.Windows.MessageBox;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using UserControl = System.Windows.Controls.UserControl;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace PrineFen.DefaultPlugins
{
    public class TableNodeEditorViewModel : NodeEditorBase, IDefaultNodeEditor
    {
        /// <summary>
        /// Largest group count for which ESplitColumnsView.Auto still shows every group as a column
        /// of one table.
        /// </summary>
        private const int MaxSplitColumnsCount = 32;

        private readonly DefaultNodeEditorViewModel defaultNodeEditorViewModel;
        /// <summary>
        /// Cells that already have a LostFocus handler, so selecting a cell again does not add
        /// another; it is cleared whenever the grid's columns are rebuilt.
        /// </summary>
        private readonly Dictionary<DataGridCellInfo, FrameworkElement> dataGridCellsWithLostFocus = new Dictionary<DataGridCellInfo, FrameworkElement>();
        private SplitColumnGroupItem selectedSplitColumnGroupItem;
        /// <summary>
        /// Groups per chunk in split mode; it stays 0 until BuildGrid sets it, and 1 means the
        /// plain editor is used instead of the grid.
        /// </summary>
        private int splitColumnsNumber;

        public TableNodeEditorViewModel(DefaultNodeEditorViewModel _defaultNodeEditorViewModel)
        {
            defaultNodeEditorViewModel = _defaultNodeEditorViewModel;
            SplitColumnGroupItems = new ObservableCollection<SplitColumnGroupItem>();

            // Asks a Yes/No question first; only Yes resets every parameter of every group to its
            // default value.
            SetToDefaultValuesCommand = new RelayCommand(() =>
                Locator.VisualController.ShowMessageBox(Properties.Resources.DefaultNodeEditorViewModel_SetDefaultValuesQuestion,
                    MessageBoxButton.YesNo, System.Windows.Forms.MessageBoxIcon.Question, r =>
                    {
                        if (r != System.Windows.Forms.DialogResult.Yes)
                            return;

                        foreach (DefaultNodeEditorViewModel vm in defaultNodeEditorViewModel.ParameterGroupViewModels)
                            vm.ParameterViewModels.ForEach(x => { x.SetDefaultValue(); });
                    }));
        }

        public override string Name
        {
            get { return "Table"; }
        }

        /// <summary>
        /// Read from configuration on each get; BuildGrid raises its change once the grid is built.
        /// </summary>
        public Visibility NodeGroupsComboBoxVisibility
        {
            get
            {
                return XmlConfigurationsProvider.EnableTableAsCombobox(defaultNodeEditorViewModel.ParameterGroup)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ObservableCollection<SplitColumnGroupItem> SplitColumnGroupItems { get; set; }

        public SplitColumnGroupItem SelectedSplitColumnGroupItem
        {
            get { return selectedSplitColumnGroupItem; }
            set
            {
                selectedSplitColumnGroupItem = value;

                // With one group per chunk, the chunk's only group goes to the plain editor.
                // DefaultNodeEditor must already exist here, and BuildGrid creates it before
                // making the first selection.
                if (splitColumnsNumber == 1)
                {
                    DefaultNodeEditor.ViewModel = selectedSplitColumnGroupItem.ParameterGroupViewModels.First();
                    return;
                }

                // ItemsSource is cleared before Items.Clear because WPF does not allow changing
                // Items while ItemsSource is in use. The LostFocus map is reset because the old
                // cells are discarded.
                DataGrid.Columns.Clear();
                DataGrid.ItemsSource = null;
                DataGrid.Items.Clear();
                dataGridCellsWithLostFocus.Clear();
                BuildParametersAsRowsView(selectedSplitColumnGroupItem.ParameterGroupViewModels);
            }
        }

        public ICommand SetToDefaultValuesCommand { get; set; }

        /// <summary>
        /// Plain auto-properties; BuildGrid raises their change notifications by hand after setting
        /// them.
        /// </summary>
        public Visibility TableDataGridVisibility { get; set; }
        public Visibility DefaultNodeEditorVisibility { get; set; }

        public ExtendedDataGrid DataGrid { get; set; }

        public Grid Grid { get; set; }

        public DefaultNodeEditorView DefaultNodeEditor { get; set; }

        /// <summary>
        /// Rebuilds the value editor of every parameter in every group.
        /// </summary>
        public override void Refresh()
        {
            foreach (DefaultNodeEditorViewModel vm in defaultNodeEditorViewModel.ParameterGroupViewModels)
                vm.ParameterViewModels.ForEach(x => { x.UpdateValueEditor(); });
        }

        /// <summary>
        /// Each read builds a new view bound to this view model.
        /// </summary>
        public override Visual View
        {
            get { return new TableNodeEditorView(this); }
        }

        /// <summary>
        /// Detaches this editor's handlers from any previous grid before replacing it, so the old
        /// grid no longer calls back here.
        /// </summary>
        private void CreateNewDataGrid()
        {
            if (DataGrid != null)
            {
                DataGrid.KeyDown -= GridParameters_OnKeyDown;
                DataGrid.SelectedCellsChanged -= DataGridSelectedCellsChanged;
                DataGrid = null;
            }

            DataGrid = new ExtendedDataGrid { AutoGenerateColumns = false };
            DataGrid.KeyDown += GridParameters_OnKeyDown;
            DataGrid.SelectedCellsChanged += DataGridSelectedCellsChanged;
        }

        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // draw data grid later
            Host.VisualController.Dispatcher.BeginInvoke(new Action(BuildGrid));
        }

        /// <summary>
        /// Static because it works from the sender alone. The row type is taken from the first
        /// selected item: parameter rows copy parameter names and group rows copy group names, one
        /// per line, with the trailing newline trimmed.
        /// </summary>
        private static void GridParameters_OnKeyDown(object sender, KeyEventArgs e)
        {
            IList selectedItems = ((MultiSelector) sender).SelectedItems;

            // With nothing selected, or anything other than exactly Ctrl+Shift+C, the key is left
            // to the grid.
            if (selectedItems.Count <= 0 || e.Key != Key.C ||
                e.KeyboardDevice.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift))
                return;

            var sb = new StringBuilder();

            if (selectedItems[0] is ParameterRowItem)
            {
                foreach (ParameterRowItem selectedItem in selectedItems)
                {
                    sb.Append(selectedItem.TableParameterHeader.ParameterViewModel.Name);
                    sb.AppendLine();
                }
            }

            if (selectedItems[0] is GroupRowItem)
            {
                foreach (GroupRowItem selectedItem in selectedItems)
                {
                    sb.Append(selectedItem.TableGroupHeader.DefaultNodeEditorViewModel.ParameterGroup.Name);
                    sb.AppendLine();
                }
            }

            Clipboard.SetText(sb.ToString().TrimEnd('\r', '\n'));
        }

        /// <summary>
        /// Runs once, because an existing DataGrid means the layout is already built. The parameter
        /// count is taken from the first child group, so all groups are treated as sharing its
        /// parameter list.
        /// </summary>
        public void BuildGrid()
        {
            if (DataGrid != null)
                return;

            CreateNewDataGrid();

            int groupCount = defaultNodeEditorViewModel.ParameterGroup.ChildGroups.Count();
            int parametersCount = defaultNodeEditorViewModel.ParameterGroup.ChildGroups.First().Parameters.Count();

            switch (defaultNodeEditorViewModel.ParameterGroup.TableView)
            {
                case ETableView.Auto:
                {
                    // Auto puts the longer list into the rows: 10 groups of 4 parameters give
                    // parameters as columns (4 <= 10), while 3 groups of 8 give parameters as rows
                    // (8 > 3).
                    if (parametersCount <= groupCount)
                        BuildParametersAsColumnsView();
                    else
                        BuildParametersAsRowsView(defaultNodeEditorViewModel.ParameterGroupViewModels);
                }
                    break;

                case ETableView.ParamatersAsColumns:
                    BuildParametersAsColumnsView();
                    break;

                case ETableView.NodesAsColumns:
                {
                    // Without SplitColumnsNumber, all groups become columns of one table.
                    if (defaultNodeEditorViewModel.ParameterGroup.SplitColumnsNumber.HasValue)
                    {
                        List<DefaultNodeEditorViewModel> defaultNodeEditorViewModels =
                            defaultNodeEditorViewModel.ParameterGroupViewModels;

                        // Decides whether all groups still fit as columns of one table. Under
                        // Auto, 32 groups stay in one table and 33 are split into chunks.
                        Func<bool> isTableAsRows = () =>
                        {
                            switch (defaultNodeEditorViewModel.ParameterGroup.SplitColumnsView)
                            {
                                case ESplitColumnsView.Auto:
                                    return defaultNodeEditorViewModel.ParameterGroupViewModels.Count <= MaxSplitColumnsCount;

                                case ESplitColumnsView.AsNodes:
                                    return true;

                                case ESplitColumnsView.AsComboBox:
                                    return false;

                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        };

                        if (isTableAsRows())
                        {
                            BuildParametersAsRowsView(defaultNodeEditorViewModel.ParameterGroupViewModels);
                            break;
                        }

                        splitColumnsNumber = defaultNodeEditorViewModel.ParameterGroup.SplitColumnsNumber.Value;

                        // A chunk size of 1 hides the grid and shows the plain editor instead.
                        TableDataGridVisibility = splitColumnsNumber == 1 ? Visibility.Collapsed : Visibility.Visible;
                        DefaultNodeEditorVisibility = splitColumnsNumber == 1 ? Visibility.Visible : Visibility.Collapsed;

                        RaisePropertyChanged("TableDataGridVisibility");
                        RaisePropertyChanged("DefaultNodeEditorVisibility");

                        int i;
                        // Cuts the groups into chunks of splitColumnsNumber, named after the
                        // chunk's first group with 1-based positions. With 5 groups and a size of
                        // 2 the names are "N 1-2" (groups 0 and 1), "N 3-4" (2 and 3) and "N 5"
                        // (4), because the last end index is capped at 5 and then equals its
                        // start.
                        for (i = 0; i < defaultNodeEditorViewModels.Count; i += splitColumnsNumber)
                        {
                            int nextIndex = i + 1;
                            int nextIndexPlusSplitColumnsNumber = i + splitColumnsNumber;

                            if (defaultNodeEditorViewModels.Count < nextIndexPlusSplitColumnsNumber)
                                nextIndexPlusSplitColumnsNumber = defaultNodeEditorViewModels.Count;

                            string splitColumnName = nextIndex == nextIndexPlusSplitColumnsNumber
                                ? string.Format("{0} {1}", defaultNodeEditorViewModels[i].Name, nextIndex)
                                : string.Format("{0} {1}-{2}", defaultNodeEditorViewModels[i].Name, nextIndex,
                                    nextIndexPlusSplitColumnsNumber);

                            var groupRowItems = new List<DefaultNodeEditorViewModel>();

                            // The Count check drops indexes past the end, so the last chunk may be
                            // shorter than the others.
                            for (int j = i; j < i + splitColumnsNumber; j++)
                                if (defaultNodeEditorViewModels.Count > j)
                                    groupRowItems.Add(defaultNodeEditorViewModels[j]);

                            SplitColumnGroupItems.Add(new SplitColumnGroupItem {Name = splitColumnName, ParameterGroupViewModels = groupRowItems});
                        }

                        if (splitColumnsNumber == 1)
                        {
                            // Must exist before the selection below, because that property's
                            // setter assigns its ViewModel.
                            DefaultNodeEditor = new DefaultNodeEditorView();
                            RaisePropertyChanged("DefaultNodeEditor");
                        }

                        // Selecting the first chunk builds the grid columns, or fills the plain
                        // editor, through the property setter.
                        SelectedSplitColumnGroupItem = SplitColumnGroupItems.FirstOrDefault();
                    }
                    else
                        BuildParametersAsRowsView(defaultNodeEditorViewModel.ParameterGroupViewModels);
                }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Raised last so the view reads the finished grid and the combo box visibility
            // together.
            RaisePropertyChanged("NodeGroupsComboBoxVisibility");
            RaisePropertyChanged("DataGrid");
        }

        /// <summary>
        /// Attaches LostFocus handlers lazily, as cells are selected, because cell content only
        /// exists for realized rows. Cells whose content is still null are skipped and tried again
        /// on a later selection.
        /// </summary>
        private void DataGridSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (e.AddedCells == null)
                return;

            foreach (DataGridCellInfo cellInfo in e.AddedCells)
            {
                if (!dataGridCellsWithLostFocus.ContainsKey(cellInfo))
                {
                    FrameworkElement frameworkElement = cellInfo.Column.GetCellContent(cellInfo.Item);

                    if (frameworkElement == null)
                        continue;

                    // column order, not display order: a dragged header keeps its bound parameter index
                    int columnIndex = DataGrid.Columns.IndexOf(cellInfo.Column);
                    // On leaving the cell, the parameter at this column's index in the row item is
                    // refreshed; the row item is a ParameterRowItem or a GroupRowItem depending on
                    // the layout.
                    frameworkElement.LostFocus += (se, ev) =>
                    {
                        var parameterRowItem = cellInfo.Item as ParameterRowItem;
                        if (parameterRowItem != null)
                            parameterRowItem.Parameters[columnIndex].UpdateValueEditor();
                        else
                            ((GroupRowItem) cellInfo.Item).Parameters[columnIndex].UpdateValueEditor();
                    };

                    dataGridCellsWithLostFocus.Add(cellInfo, frameworkElement);
                }
            }
        }

        /// <summary>
        /// Groups as rows, parameters as columns: each row wraps one group in a GroupRowItem, and
        /// column k binds its cell to Parameters[k]. Columns come from the first group's
        /// parameters, so every group is expected to list the same parameters in the same order.
        /// </summary>
        private void BuildParametersAsColumnsView()
        {
            var rowHeaderTemplate = new DataTemplate();

            var rowHeaderPresenterFactory = new FrameworkElementFactory(typeof (ContentControl));
            // Walks up to the DataGridRowHeader, whose DataContext is the row item, and shows that
            // item's TableGroupHeader as the header content.
            var binding = new Binding("DataContext.TableGroupHeader")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (DataGridRowHeader), 1)
            };
            rowHeaderPresenterFactory.SetBinding(ContentControl.ContentProperty, binding);

            rowHeaderTemplate.VisualTree = rowHeaderPresenterFactory;

            DataGrid.RowHeaderTemplate = rowHeaderTemplate;

            // Select is deferred, so the GroupRowItems are created when the grid enumerates the
            // source.
            DataGrid.ItemsSource = defaultNodeEditorViewModel.ParameterGroupViewModels.Select(x => new GroupRowItem(x));

            int parameterIndex = 0;
            foreach (ParameterViewModel parameterViewModel in
                defaultNodeEditorViewModel.ParameterGroupViewModels.First().ParameterViewModels)
            {
                var dataGridTemplateColumn = new DataGridTemplateColumn();

                var tableParameterHeaderViewModel = new TableParameterHeaderViewModel(parameterViewModel);

                dataGridTemplateColumn.Header = tableParameterHeaderViewModel;

                var dataTemplate = new DataTemplate();

                var cellPresenterFactory = new FrameworkElementFactory(typeof (ContentControl));
                cellPresenterFactory.SetBinding(ContentControl.ContentProperty,
                    new Binding(string.Format("Parameters[{0}]", parameterIndex++)));

                dataTemplate.VisualTree = cellPresenterFactory;

                dataGridTemplateColumn.CellTemplate = dataTemplate;

                DataGrid.Columns.Add(dataGridTemplateColumn);
            }
        }

        /// <summary>
        /// Parameters as rows, groups as columns: row i holds the i-th parameter of every given
        /// group. With 3 groups, each ParameterRowItem gets Parameters[0] to Parameters[2], and
        /// column c shows Parameters[c].
        /// </summary>
        private void BuildParametersAsRowsView(List<DefaultNodeEditorViewModel> parameterGroups)
        {
            // The group style's panel keeps the rows inside a DataGridRowsPresenter when GroupName
            // grouping is on.
            DataGrid.GroupStyle.Add(new GroupStyle {Panel = new ItemsPanelTemplate {VisualTree = new FrameworkElementFactory(typeof (DataGridRowsPresenter))}});

            var rowHeaderTemplate = new DataTemplate();

            var headerPresenterFactory = new FrameworkElementFactory(typeof (ContentControl));
            var binding = new Binding("DataContext.TableParameterHeader")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (DataGridRowHeader), 1)
            };
            headerPresenterFactory.SetBinding(ContentControl.ContentProperty, binding);
            rowHeaderTemplate.VisualTree = headerPresenterFactory;

            DataGrid.RowHeaderTemplate = rowHeaderTemplate;

            var parameterRowItems = new List<ParameterRowItem>();

            // parameter in one group group equal in other

            DefaultNodeEditorViewModel parameterGroupViewModel = parameterGroups.First();
            // Row count and order come from the first group, and every other group is indexed by
            // the same position.
            for (int i = 0; i < parameterGroupViewModel.ParameterViewModels.Count; i++)
            {
                var parameterRowItem = new ParameterRowItem(parameterGroupViewModel.ParameterViewModels[i]);

                parameterRowItems.Add(parameterRowItem);

                foreach (DefaultNodeEditorViewModel parameterGroup in parameterGroups)
                    parameterRowItem.Parameters.Add(parameterGroup.ParameterViewModels[i]);
            }

            int columnIndex = 0;
            foreach (DefaultNodeEditorViewModel parameterGroup in parameterGroups)
            {
                var dataGridTemplateColumn = new DataGridTemplateColumn
                {
                    Header = new TableGroupHeaderViewModel(parameterGroup)
                };

                var dataTemplate = new DataTemplate();

                var cellPresenterFactory = new FrameworkElementFactory(typeof (ContentControl));
                cellPresenterFactory.SetBinding(ContentControl.ContentProperty,
                    new Binding(string.Format("Parameters[{0}]", columnIndex++)));

                dataTemplate.VisualTree = cellPresenterFactory;
                dataGridTemplateColumn.CellTemplate = dataTemplate;

                // Optional fixed column width from configuration; without it the grid's default
                // width applies.
                if (defaultNodeEditorViewModel.ParameterGroup.ColumnWidth.HasValue)
                    dataGridTemplateColumn.Width = new DataGridLength(defaultNodeEditorViewModel.ParameterGroup.ColumnWidth.Value);

                DataGrid.Columns.Add(dataGridTemplateColumn);
            }

            // A CollectionView over the rows lets them be grouped by GroupName; grouping is added
            // only when some parameter of the first group has a GroupName.
            var view = (CollectionView) CollectionViewSource.GetDefaultView(parameterRowItems);
            DataGrid.ItemsSource = view;

            if (parameterGroupViewModel.ParameterViewModels.Exists(x => !string.IsNullOrEmpty(x.GroupName)))
                view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
        }
    }
}
