/*
 * View model for one node in a tree of parameter groups. The constructor wraps each parameter of
 * the group in a ParameterViewModel and builds a child instance for each visible child group, and
 * every child keeps a link to its parent through ParentParameterGroupViewModel. Commands copy
 * writable, non-refreshing parameter values to the clipboard as a typed list and paste them back
 * by position. A paste registers its changes through the supplied addCommandAction as one undo
 * entry. Expansion, selection and search-match flags spread upward through the parent chain. The
 * recursive helpers collect the parameters or groups of the whole subtree in a fixed depth-first
 * order, and both copy and paste depend on that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
using PrineFen.ViewModel;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace PrineFen.DefaultPlugins
{
    public class DefaultNodeEditorViewModel : NodeEditorBase, IDefaultNodeEditor
    {
        /// <summary>
        /// Marked Serializable so a list of these can be stored on the clipboard as a data object
        /// and read back by paste.
        /// </summary>
        [Serializable]
        public class ClipboardParameterGroupData
        {
            /// <summary>
            /// The text form of the parameter's DataType; paste writes a value only when the target
            /// parameter's DataType formats to the same string.
            /// </summary>
            public string DataTypeInfo { get; set; }

            public object Value { get; set; }
        }

        private bool isContainsParametersWithFoundTextMatched;

        private bool isEnableTable;

        private bool isExpanded;

        private bool isFoundTextMatched;

        private bool isSelected;

        /// <summary>
        /// Builds the subtree eagerly: every child group view model is constructed recursively
        /// here, so the whole tree exists once the root constructor returns. addCommandAction is
        /// handed to every parameter and child and receives undo entries.
        /// </summary>
        public DefaultNodeEditorViewModel(IParameterGroup parameterGroup, Action<ISimpleCommand> addCommandAction, ModuleLayoutViewModel configurationViewModel, DefaultNodeEditorViewModel parentParameterGroupViewModel = null)
        {
            isSelected = false;
            ParentParameterGroupViewModel = parentParameterGroupViewModel;
            ConfigurationViewModel = configurationViewModel;
            ParameterGroup = parameterGroup;
            ParameterViewModels = new List<ParameterViewModel>();
            foreach (var parameter in ParameterGroup.Parameters)
            {
                ParameterViewModels.Add(new ParameterViewModel(parameter, addCommandAction, this, ConfigurationViewModel));
            }

            ParameterGroupViewModels = new List<DefaultNodeEditorViewModel>();
            foreach (var group in ParameterGroup.ChildGroups)
            {
                // A group flagged IsPrivateVisibleOnly, together with its whole subtree, is left
                // out unless the current user holds PrivateWriteAccessParametersWriteToModule.
                // Hidden groups are then also absent from copy, paste and the collectors below.
                if (!group.IsPrivateVisibleOnly || Locator.UserRights.Contains(EUserRight.PrivateWriteAccessParametersWriteToModule))
                {
                    ParameterGroupViewModels.Add(new DefaultNodeEditorViewModel(group, addCommandAction, configurationViewModel, this));
                }
            }

            // A separate list for the view, so table mode can empty it (see IsEnableTable) while
            // ParameterGroupViewModels stays complete for the recursive helpers.
            ParameterGroupViewModelsView = new List<DefaultNodeEditorViewModel>();
            ParameterGroupViewModelsView.AddRange(ParameterGroupViewModels);
            ParametersCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(ParameterViewModels);
            // Grouping by GroupName is added only when at least one parameter has a non-empty
            // GroupName, so a group with no named parameters shows a flat list.
            if (ParameterViewModels.Exists(x => !string.IsNullOrEmpty(x.GroupName)))
            {
                ParametersCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            }

            // Resets only this group's own parameters, not its child groups, and only when the
            // user answers Yes; no undo entry is added here.
            SetToDefaultValuesCommand = new RelayCommand(() => Locator.VisualController.ShowMessageBox(Resources.DefaultNodeEditorViewModel_SetDefaultValuesQuestion, MessageBoxButton.YesNo, MessageBoxIcon.Question, r =>
            {
                if (r == DialogResult.Yes)
                {
                    foreach (var viewModel in ParameterViewModels)
                    {
                        viewModel.SetDefaultValue();
                    }
                }
            }));

            CopyParameterValuesCommand = new RelayCommand(() =>
            {
                Copy(false);
            });

            CopyParameterValuesWithChildCommand = new RelayCommand(() =>
            {
                Copy(true);
            });

            PasteParameterValuesCommand = new RelayCommand(() =>
            {
                // Returns without changes when the clipboard holds no list in the format that Copy
                // writes.
                var dataObj = System.Windows.Clipboard.GetDataObject();
                if (dataObj == null || !dataObj.GetDataPresent(typeof(List<ClipboardParameterGroupData>)))
                    return;
                var parametersList = (List<ClipboardParameterGroupData>)dataObj.GetData(typeof(List<ClipboardParameterGroupData>));
                var undoCommands = new List<ParameterUndoCommand>();
                // Те же параметры, что берёт Copy: значения ложатся по индексу туда, откуда взяты
                var allParameters = GetAllParameterViewModels().FindAll(x => !x.Parameter.IsRefreshing && x.Parameter.Register.AccessMode != ERegisterAccessMode.ReadOnly);
                // Values are matched by position. For example, if the clipboard holds 3 entries
                // and 5 parameters qualify, indices 0 to 2 are applied where the DataType text
                // matches and the loop stops at index 3. A Copy(false) list lines up with the
                // leading part, because this group's own parameters come first in
                // GetAllParameterViewModels.
                for (var i = 0; i < allParameters.Count; i++)
                {
                    if (parametersList != null)
                    {
                        if (i >= parametersList.Count)
                            break;
                        var parameterViewModel = allParameters[i];
                        var clipboardParameter = parametersList[i];
                        // A type mismatch skips only this slot; later slots are still tried, and
                        // the editor is refreshed in either case.
                        if ($"{parameterViewModel.Parameter.DataType}" == clipboardParameter.DataTypeInfo)
                        {
                            // The old value is read before the assignment so that undo can restore
                            // it.
                            undoCommands.Add(new ParameterUndoCommand(parameterViewModel, parameterViewModel.Parameter.CurrentValue, clipboardParameter.Value));
                            parameterViewModel.Parameter.CurrentValue = clipboardParameter.Value;
                        }

                        parameterViewModel.UpdateValueEditor();
                    }
                }

                // All changes from one paste become a single ParametersUndoCommand, and nothing is
                // registered when no slot matched.
                if (undoCommands.Count > 0)
                {
                    addCommandAction(new ParametersUndoCommand(undoCommands));
                }
            });
            // Set last, after ParameterGroupViewModelsView has been filled, because enabling table
            // mode clears that list.
            IsEnableTable = ParameterGroup.IsEnableTable();
        }

        public override string Name => null;

        /// <summary>
        /// When true, the child groups are removed from the view list so they are not shown as
        /// separate nodes. The setter never refills the list, and it is only called from the
        /// constructor.
        /// </summary>
        public bool IsEnableTable
        {
            get => isEnableTable;
            private set
            {
                isEnableTable = value;
                if (!isEnableTable)
                    return;
                ParameterGroupViewModelsView.Clear();
            }
        }

        public CollectionView ParametersCollectionView { get; }

        public List<ParameterViewModel> ParameterViewModels { get; }

        /// <summary>
        /// ParametersNotFound and ParametersVisibility are exact opposites. Both depend only on
        /// whether this group has no parameters of its own, whatever its child groups contain.
        /// </summary>
        public Visibility ParametersNotFound
        {
            get
            {
                if (ParameterViewModels.Count == 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility ParametersVisibility
        {
            get
            {
                if (ParameterViewModels.Count == 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public List<DefaultNodeEditorViewModel> ParameterGroupViewModels { get; }

        public List<DefaultNodeEditorViewModel> ParameterGroupViewModelsView { get; }

        public IParameterGroup ParameterGroup { get; }

        public ObservableCollection<ParameterViewModel> SelectedParameters { get; set; }

        public DefaultNodeEditorViewModel ParentParameterGroupViewModel { get; }

        public ModuleLayoutViewModel ConfigurationViewModel { get; set; }

        public ICommand CopyParameterValuesCommand { get; set; }

        public ICommand CopyParameterValuesWithChildCommand { get; set; }

        public ICommand PasteParameterValuesCommand { get; set; }

        /// <summary>
        /// True when any parameter in this group or its descendants has a current value that
        /// differs from the module value, but only while the group is collapsed or in table mode.
        /// For example, an expanded group outside table mode reports false even when such a
        /// parameter exists.
        /// </summary>
        public bool IsContainsNotWriteParameters
        {
            get
            {
                var isExists = false;
                CheckContainsAllChildGroupsNotWriteParameters(this, ref isExists);
                return isExists && (!isExpanded || IsEnableTable);
            }
        }

        public bool IsFoundTextMatched
        {
            get => isFoundTextMatched;
            // The parent's expansion follows this flag both ways: true expands the immediate
            // parent and false collapses it. Ancestors further up are not touched here.
            set
            {
                isFoundTextMatched = value;
                RaisePropertyChanged("IsFoundTextMatched");
                if (ParentParameterGroupViewModel == null)
                    return;
                ParentParameterGroupViewModel.IsExpanded = isFoundTextMatched;
            }
        }

        public bool IsContainsParametersWithFoundTextMatched
        {
            get => isContainsParametersWithFoundTextMatched;
            set
            {
                isContainsParametersWithFoundTextMatched = value;
                RaisePropertyChanged("IsContainsParametersWithFoundTextMatched");
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            // Every change raises IsContainsNotWriteParameters on this group and all its
            // ancestors, because that getter reads isExpanded.
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
                UpdateIsContainsNotWriteParameters();
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            // Selecting a group registers it as ConfigurationViewModel.SelectedGroup and expands
            // every ancestor. Deselecting only raises the notification and changes neither.
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
                if (!isSelected)
                    return;
                ConfigurationViewModel.SelectedGroup = this;
                if (ParentParameterGroupViewModel == null)
                    return;
                ExpandAllParentGroups(ParentParameterGroupViewModel, isSelected);
            }
        }

        public ICommand SetToDefaultValuesCommand { get; set; }

        /// <summary>
        /// A new view instance is created on every read.
        /// </summary>
        public override System.Windows.Media.Visual View => new DefaultNodeEditorView(this);

        /// <summary>
        /// Refresh and RefreshRefreshingParameters update only this group's own parameters, not its
        /// child groups; RefreshRefreshingParameters further limits this to parameters flagged
        /// IsRefreshing.
        /// </summary>
        public override void Refresh()
        {
            ParameterViewModels.ForEach(x => x.UpdateValueEditor());
        }

        public override void RefreshRefreshingParameters()
        {
            foreach (var parameterViewModel in ParameterViewModels.Where(param => param.Parameter.IsRefreshing))
            {
                parameterViewModel.UpdateValueEditor();
            }
        }

        /// <summary>
        /// Копирует параметры и если выбрано withChild. копирует дочерние параметры
        /// </summary>
        private void Copy(bool withChild)
        {
            List<ClipboardParameterGroupData> parameterGroupDatasList;
            // With children, the parameters come from GetAllParameterViewModels in the same order
            // that paste walks; without children, only this group's Parameters are taken. Both
            // branches use the same filter as paste, which excludes refreshing and read-only
            // parameters.
            if (withChild)
            {
                var allParameters = GetAllParameterViewModels().Select(x => x.Parameter).ToList().FindAll(x => !x.IsRefreshing && x.Register.AccessMode != ERegisterAccessMode.ReadOnly);
                parameterGroupDatasList = allParameters.Select(param => new ClipboardParameterGroupData {DataTypeInfo = $"{param.DataType}", Value = param.CurrentValue }).ToList();
            }
            else
            {
                var parameters = ParameterGroup.Parameters.Where(x => !x.IsRefreshing && x.Register.AccessMode != ERegisterAccessMode.ReadOnly);
                parameterGroupDatasList = parameters.Select(param => new ClipboardParameterGroupData { DataTypeInfo = $"{param.DataType}", Value = param.CurrentValue }).ToList();
            }

            // The list is stored under its own type as the data format, and that is the format
            // paste checks for.
            System.Windows.Clipboard.Clear();
            var dataObj = new System.Windows.DataObject();
            dataObj.SetData(parameterGroupDatasList);
            System.Windows.Clipboard.SetDataObject(dataObj);
        }

        /// <summary>
        /// Depth-first search that stops once isExist is set. The ref flag carries the result
        /// across the recursion, so the remaining siblings return at the first check.
        /// </summary>
        private static void CheckContainsAllChildGroupsNotWriteParameters(DefaultNodeEditorViewModel groupViewModel, ref bool isExist)
        {
            if (isExist)
                return;
            if (groupViewModel.ParameterViewModels.Exists(x => x.CurrentValueIsNotEqualModuleValue))
            {
                isExist = true;
            }
            else
            {
                foreach (var pGroup in groupViewModel.ParameterGroupViewModels)
                {
                    CheckContainsAllChildGroupsNotWriteParameters(pGroup, ref isExist);
                }
            }
        }

        /// <summary>
        /// Each ancestor's IsContainsNotWriteParameters depends on its subtree, so the notification
        /// is raised up the whole parent chain.
        /// </summary>
        public void UpdateIsContainsNotWriteParameters()
        {
            RaisePropertyChanged("IsContainsNotWriteParameters");
            ParentParameterGroupViewModel?.UpdateIsContainsNotWriteParameters();
        }

        /// <summary>
        /// Walks from groupViewModel up to the root. IsExpanded is set only where it differs, which
        /// avoids redundant notifications, and each set also triggers
        /// UpdateIsContainsNotWriteParameters up the chain.
        /// </summary>
        public void ExpandAllParentGroups(DefaultNodeEditorViewModel groupViewModel, bool isExpand)
        {
            while (true)
            {
                if (groupViewModel == null)
                    break;
                if (groupViewModel.IsExpanded != isExpand)
                {
                    groupViewModel.IsExpanded = isExpand;
                }

                groupViewModel = groupViewModel.ParentParameterGroupViewModel;
            }
        }

        /// <summary>
        /// Collects in pre-order: a group's own parameters first, then each child subtree in order.
        /// With considerSkipGlobalCommandsProperty, a group whose ParameterGroup has
        /// SkipGlobalCommands is dropped together with its subtree. If this group itself is such a
        /// group, the result is an empty list.
        /// </summary>
        public List<ParameterViewModel> GetAllParameterViewModels(bool considerSkipGlobalCommandsProperty = false)
        {
            var parametersList = new List<ParameterViewModel>();
            FillParametersListFromParametersGroup(this, parametersList, considerSkipGlobalCommandsProperty);
            return parametersList;
        }

        private static void FillParametersListFromParametersGroup(DefaultNodeEditorViewModel group, List<ParameterViewModel> parametersList, bool considerSkipGlobalCommandsProperty)
        {
            if (considerSkipGlobalCommandsProperty && group.ParameterGroup.SkipGlobalCommands)
                return;
            parametersList.AddRange(group.ParameterViewModels);
            foreach (var parameterGroupViewModel in group.ParameterGroupViewModels)
            {
                FillParametersListFromParametersGroup(parameterGroupViewModel, parametersList, considerSkipGlobalCommandsProperty);
            }
        }

        /// <summary>
        /// Returns every descendant group but not this one. Each level adds all its direct children
        /// before recursing, so for children A and B, where A has a child A1, the result is A, B,
        /// A1.
        /// </summary>
        public List<DefaultNodeEditorViewModel> GetAllGroupViewModels()
        {
            var groupList = new List<DefaultNodeEditorViewModel>();
            FillGroupListFromParametersGroup(this, groupList);
            return groupList;
        }

        private static void FillGroupListFromParametersGroup(DefaultNodeEditorViewModel group, List<DefaultNodeEditorViewModel> groupList)
        {
            groupList.AddRange(group.ParameterGroupViewModels);
            foreach (var parameterGroupViewModel in group.ParameterGroupViewModels)
            {
                FillGroupListFromParametersGroup(parameterGroupViewModel, groupList);
            }
        }
    }
}
