/*
 * Backs the editor for one module configuration. It builds a tree of group view-models from the
 * configuration and chooses an editor for a group, and it handles undo/redo, saving, import,
 * search, PDF reports and reading values from a connected device. The unfiltered configuration
 * stays in baseModuleConfiguration, and each firmware-version change rebuilds ModuleConfiguration
 * and the tree from it. SetEditor either refreshes the editor offline or calls
 * ReadCurrentParametersOrStartCircleReading, which may start refreshParametersTimer; its ticks
 * read refreshing values through CommunicationView until the timer is stopped. Unsaved changes are
 * found by comparing live parameter values with clones taken at the last save or load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Forms;

using PrineFen.Common.MVVM;

using PrineFen.DefaultPlugins;
using PrineFen.Interfaces;

using System.Xml.Serialization;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
using PrineFen.Storage;
using Application = System.Windows.Application;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Threading.Timer;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Passed as host to the tree view-models it creates, to CommunicationViewModel, and to each
    /// editor built in SetEditor.
    /// </summary>
    public class ModuleLayoutViewModel : ViewModelBase, IHostSupervisor
    {
        /// <summary>
        /// Returned as the SaveCommand CanExecute result; since it is fixed at true, Save is always
        /// enabled.
        /// </summary>
        private readonly bool enableSaveCommand = true;

        /// <summary>
        /// Caches the editor built for each group view-model so a group that is shown again reuses
        /// it; keys are view-model instances, so groups rebuilt by FilterConfigByFirmWareVersion or
        /// Import get new editors.
        /// </summary>
        private readonly Dictionary<DefaultNodeEditorViewModel, NodeEditorBase> existEditors = new Dictionary<DefaultNodeEditorViewModel, NodeEditorBase>();

        // Editors are set one after another, so a quick reselection cannot mix two groups
        private Task setEditorTask = Task.CompletedTask;

        /// <summary>
        /// Held for the whole of each timer tick, so ticks that overlap on pool threads run one at
        /// a time against the same SelectedGroup and editor.
        /// </summary>
        private readonly object refreshLock = new object();

        /// <summary>
        /// Holds undone commands waiting for Redo; AddCommand empties it, because a new edit ends
        /// that redo history.
        /// </summary>
        private readonly Stack<ISimpleCommand> redoCommandsStack = new Stack<ISimpleCommand>();

        /// <summary>
        /// Filled by AddCommand; Undo moves a command from here to redoCommandsStack and Redo moves
        /// it back.
        /// </summary>
        private readonly Stack<ISimpleCommand> undoCommandsStack = new Stack<ISimpleCommand>();

        private readonly IModuleLayout baseModuleConfiguration; // это конфиг без примененного фильтра по версии прошивки!

        /// <summary>
        /// Starts stopped; ReadCurrentParametersOrStartCircleReading starts it with period
        /// RefreshPeriod, and StopRefreshParameters or a tick with no selected group stops it.
        /// </summary>
        private readonly Timer refreshParametersTimer;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ModuleLayoutViewModel(Action close
            , IModuleLayout moduleConfiguration
            , string fileName = null)
        {
            // The configuration is read throughout construction, so a null one is rejected before
            // any state is built.
            if (moduleConfiguration == null)
            {
                throw new ArgumentNullException("moduleConfiguration");
            }

            this.treeViewEnable = true;
            this._close = close;

            // Both start as the same object; ModuleConfiguration is later replaced by filtered
            // copies, while baseModuleConfiguration keeps the full set of parameters.
            this.ModuleConfiguration = this.baseModuleConfiguration = moduleConfiguration;

            this.LastSavingParameters = new List<IParameter>();

            this.FileName = fileName;
            this.InitializeCommands();

            // First tree over the unfiltered configuration; if a firmware version gets selected
            // below, FilterConfigByFirmWareVersion replaces it with a filtered tree.
            this.ParameterGroupViewModel = new DefaultNodeEditorViewModel(this.baseModuleConfiguration.ParametersGroup, this.AddCommand, this);

            // The baseline is taken only for a file that exists; otherwise LastSavingParameters
            // stays empty and IsRequiredSaveConfigurationToExistFile reports false until the first
            // save.
            if (!string.IsNullOrEmpty(fileName)
                && File.Exists(fileName))
            {
                this.UpdateLastSavedParameters();
            }

            this.CommunicationView = new CommunicationViewModel(this);

            this.readWritePanelVisibility = Visibility.Collapsed;

            this.FirmWareVersionsSource = this.baseModuleConfiguration.FirmwareVersions;
            // Picks the highest version, matched with a 0.0001 tolerance. Max runs only inside the
            // predicate, so with no versions it is never evaluated and the result is null, which
            // the setter ignores, leaving the unfiltered tree. Example: versions 1.0, 1.5 and 2.0
            // select 2.0, and the configuration is filtered by it.
            this.SelectedFirmWareVersion =
                this.baseModuleConfiguration.FirmwareVersions.FirstOrDefault(
                    x => Math.Abs(x.Version - this.FirmWareVersionsSource.Max(y => y.Version)) < 0.0001);

            // The version comparison view is created only when there are at least two versions to
            // compare; otherwise VersionsHelpViewModel stays null.
            if (this.baseModuleConfiguration.FirmwareVersions.Count() > 1)
            {
                this.VersionsHelpViewModel = new ConfigurationFirmwareVersionsComparerViewModel(this, this.baseModuleConfiguration);
            }

            this.LoadingEditorVisibility = Visibility.Collapsed;
            this.LoadingTreeViewVisibility = Visibility.Collapsed;

            // Runs after CommunicationView is created, because it reads the selected
            // communicator's connection state.
            this.FirmWareVersionDisplaySetVisibility();

            // Due time and period are both infinite, so the timer does nothing until Change is
            // called.
            this.refreshParametersTimer = new Timer(this.RefreshParametersTimerTick, null, Timeout.Infinite, Timeout.Infinite);

            bool isSelected = false;
            // Done last, after the timer and panels are set up, so the first selection happens on
            // a fully built view-model.
            SelectFirstParameterGroupWithParameters(this.ParameterGroupViewModel, ref isSelected);
        }
        
        /// <summary>
        /// Функция выбора первой группы параметров, в которой имеются параметры.
        /// </summary>
        /// <param name="parameterGroup"></param>
        private static void SelectFirstParameterGroupWithParameters(DefaultNodeEditorViewModel parameterGroup, ref bool isSelected)
        {
            // isSelected is shared by the whole recursion; once a group has been chosen, every
            // later call returns at once, so only the first match in depth-first order is
            // selected.
            if (parameterGroup == null || isSelected)
            {
                return;
            }

            // Example: a root with no parameters and children A (no parameters, but child A1 with
            // 3 parameters) and B (2 parameters) selects A1, because A's subtree is searched
            // before B. When the parent has table mode on, the parent is selected instead.
            if (parameterGroup.ParameterViewModels.Count > 0)
            {
                if (parameterGroup.ParentParameterGroupViewModel.IsEnableTable)
                {
                    parameterGroup.ParentParameterGroupViewModel.IsSelected = true;
                }
                else
                {
                    parameterGroup.IsSelected = true;
                }

                isSelected = true;
                return;
            }

            foreach (var parameterGroupViewModel in parameterGroup.ParameterGroupViewModels)
            {
                SelectFirstParameterGroupWithParameters(parameterGroupViewModel, ref isSelected);
            }
        }

        #region debuggerProperties

        public Visibility DebuggerModeVisibility
        {
            get
            {
                // Shown only to users holding the ModuleDebugger right; this is read from
                // Locator.UserRights on each get and is never raised as changed.
                return Locator.UserRights.Contains(EUserRight.ModuleDebugger) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private bool debuggerMode;

        public bool DebuggerMode
        {
            get
            {
                return this.debuggerMode;
            }
            set
            {
                this.debuggerMode = value;
                if (this.debuggerMode)
                {
                    // The debugger view-model is created once, on the first switch into debugger
                    // mode, with a no-op close action; later switches only hand it the currently
                    // selected communicator.
                    if (this.ModuleDebuggerViewModel == null)
                    {
                        this.ModuleDebuggerViewModel = new ModuleDebuggerViewModel(() => { },
                            this.CommunicationView.SelectedCommunicator,
                            this.CommunicationView.Communicators);
                    }
                    else
                    {
                        this.ModuleDebuggerViewModel.UpdateCommunicator(this.CommunicationView.SelectedCommunicator);
                    }
                }

                else
                {
                    // Leaving debugger mode makes WPF re-query CanExecute on all commands and
                    // refreshes every communication panel view.
                    CommandManager.InvalidateRequerySuggested();
                    this.CommunicationView.UpdateAllView();
                }

                // MainModeVisibility and DebugModeVisibility are computed from debuggerMode, so
                // they must be raised here for the view to swap panels.
                this.RaisePropertyChanged("ModuleDebuggerViewModel");
                this.RaisePropertyChanged("MainModeVisibility");
                this.RaisePropertyChanged("DebugModeVisibility");
            }
        }

        public Visibility MainModeVisibility
        {
            get
            {
                return this.debuggerMode ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility DebugModeVisibility
        {
            get
            {
                return this.debuggerMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ModuleDebuggerViewModel ModuleDebuggerViewModel { get; set; }

        #endregion

        #region SearchResultProperties

        public string SearchResultText { get; private set; }

        public bool SearchResultPopupIsOpened { get; set; }

        #endregion

        #region CommunicationProperies

        public CommunicationViewModel CommunicationView { get; }

        #endregion

        #region FirmWareVersions

        private Visibility firmWareVersionsVisibility;

        public Visibility FirmWareVersionsVisibility
        {
            get
            {
                return this.firmWareVersionsVisibility;
            }

            set
            {
                this.firmWareVersionsVisibility = value;
                this.RaisePropertyChanged("FirmWareVersionsVisibility");
            }
        }

        public ConfigurationFirmwareVersionsComparerViewModel VersionsHelpViewModel { get; }

        public IEnumerable<IVersion> FirmWareVersionsSource { get; }

        private IVersion selectedFirmWareVersion;

        public IVersion SelectedFirmWareVersion
        {
            get
            {
                return this.selectedFirmWareVersion;
            }

            set
            {
                // Setting the same version again, or null, does nothing, so the tree and selection
                // are left as they are.
                if (this.selectedFirmWareVersion == value || value == null)
                {
                    return;
                }

                this.selectedFirmWareVersion = value;

                this.RaisePropertyChanged("SelectedFirmWareVersion");

                // Setting this property is what refilters the tree; the change is raised first and
                // the tree is rebuilt after.
                this.FilterConfigByFirmWareVersion(this.selectedFirmWareVersion);
            }
        }

        public Visibility LoadingTreeViewVisibility { get; set; }

        public Visibility LoadingEditorVisibility { get; set; }

        public void FilterConfigByFirmWareVersion(IVersion version)
        {
            if (version == null)
            {
                return;
            }

            // Remembered because the rebuild below replaces every group view-model, so the
            // selection has to be found again in the new tree.
            this.lastSelectedParameterGroup = this.SelectedGroup;

            // Always filters baseModuleConfiguration, not the current ModuleConfiguration, so
            // switching from one version to another never stacks filters.
            this.ModuleConfiguration = this.baseModuleConfiguration.FilterByFirmwareVersion(version);

            this.ParameterGroupViewModel = new DefaultNodeEditorViewModel(this.ModuleConfiguration.ParametersGroup, this.AddCommand, this);

            // Invoke waits until the view has the new tree, so the selection below is restored on
            // groups the view already shows.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.RaisePropertyChanged("ParameterGroupViewModel");
            }));

            //восстанавливаем выбранную группу
            if (this.lastSelectedParameterGroup != null)
            {
                // Groups are matched by TagsPath rather than by instance, because the rebuilt tree
                // holds new view-models; if the new version filters the old group out, nothing is
                // selected.
                DefaultNodeEditorViewModel foundGroup = this.ParameterGroupViewModel.GetAllGroupViewModels().Find(
                    x => x.ParameterGroup.TagsPath == this.lastSelectedParameterGroup.ParameterGroup.TagsPath);

                if (foundGroup != null)
                {
                    // When a match is found, lastSelectedParameterGroup points into the new tree;
                    // otherwise it keeps the old, detached group.
                    this.lastSelectedParameterGroup = foundGroup;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foundGroup.IsSelected = true;
                    }));
                }
            }
        }

        #endregion FirmWareVersions

        #region SavingParametersControl

        public List<IParameter> LastSavingParameters { get; set; }

        public bool IsRequiredSaveConfigurationToNewFile()
        {
            // True for a configuration that has no file yet but already has parameters with values
            // set.
            return string.IsNullOrEmpty(this.FileName) && this.ParameterGroupViewModel.ParameterGroup.HasParametersWithSetValue();
        }

        public bool IsRequiredSaveConfigurationToExistFile()
        {
            // With no file or no baseline there is nothing to compare against, so an existing file
            // is not reported as changed.
            if (string.IsNullOrEmpty(this.FileName) || this.LastSavingParameters.Count <= 0)
            {
                return false;
            }

            // Each saved clone is looked up by TagsPath among the live parameters, and the first
            // one whose live value differs ends the scan. Example: saved Speed=10 against live
            // Speed=12 gives true; a saved parameter with no live counterpart is skipped.
            var allParameters = this.ParameterGroupViewModel.ParameterGroup.GetAllParametersFromParameterGroup();

            foreach (var lastSavingParameter in this.LastSavingParameters)
            {
                var sameNameParameter = allParameters.Find(
                    x =>
                        (x.TagsPath == lastSavingParameter.TagsPath)
                        && !IsEqualObjectValues(x.CurrentValue, lastSavingParameter.CurrentValue));

                if (sameNameParameter != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When called from IsRequiredSaveConfigurationToExistFile, value1 is the live value and
        /// value2 the saved one. Value types are checked first, then strings, then arrays; if only
        /// one side is of the kind being checked, the result is false.
        /// </summary>
        private static bool IsEqualObjectValues(object value1, object value2)
        {
            // Two nulls are equal; exactly one null is not.
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if ((value1 != null && value2 == null) || value1 == null)
            {
                return false;
            }

            ValueType currentValueType = value2 as ValueType;
            ValueType lastValueType = value1 as ValueType;

            // Boxed Equals compares both type and value, so int 5 matches int 5 but not long 5.
            if (lastValueType != null)
            {
                return lastValueType.Equals(currentValueType);
            }

            if (currentValueType != null)
            {
                return false;
            }

            string currentString = value2 as string;
            string lastString = value1 as string;

            // Ordinal, case-sensitive comparison: "abc" and "ABC" differ.
            if (lastString != null)
            {
                return lastString == currentString;
            }

            if (currentString != null)
            {
                return false;
            }

            Array currentArray = value2 as Array;
            Array lastArray = value1 as Array;

            if (lastArray != null)
            {
                if (currentArray == null || lastArray.Length != currentArray.Length)
                {
                    return false;
                }

                // Compared element by element with object.Equals after a length check; {1,2} and
                // {1,3} differ at index 1, and {1,2} and {1,2,3} differ by length.
                for (int i = 0; i < lastArray.Length; i++)
                {
                    if (!Equals(lastArray.GetValue(i), currentArray.GetValue(i)))
                    {
                        return false;
                    }
                }

                return true;
            }

            if (currentArray != null)
            {
                return false;
            }

            // Both values are non-null reference objects of some other type; these are reported as
            // unequal, so such a parameter counts as changed whenever it has a saved counterpart.
            return false;
        }
        #endregion SavingParametersControl

        #region LaodingEditor

        /// <summary>
        /// Runs as a continuation of the previous call, and that happens whether the previous call
        /// completed or threw. A cached editor is reused as it is. Otherwise the choice goes in
        /// this order: a table editor for table-enabled groups, the default editor when no GUI
        /// plugin is named, the named plugin, or the default editor plus an error message when the
        /// plugin is not found. Finally the group's values are read from the device, or the editor
        /// is refreshed offline.
        /// </summary>
        internal void SetEditor(DefaultNodeEditorViewModel defaultEditor)
        {
            this.setEditorTask = this.setEditorTask.ContinueWith(t =>
            {
                string guiPluginName = defaultEditor.ParameterGroup.GuiPluginName;
                // A miss leaves existEditor null, which sends control to the build branch.
                this.existEditors.TryGetValue(defaultEditor, out var existEditor);

                if (existEditor != null)
                {
                    this.ParameterGroupEditor = existEditor;
                }

                else
                {
                    if (defaultEditor.IsEnableTable)
                    {
                        this.ParameterGroupEditor = new TableNodeEditorViewModel(defaultEditor);
                    }
                    else if (string.IsNullOrEmpty(guiPluginName))
                    {
                        this.ParameterGroupEditor = defaultEditor;
                    }
                    else
                    {
                        NodeEditorBase nodeEditor = PluginHost.GetNewPluginInstanceByName<NodeEditorBase>(guiPluginName);

                        if (nodeEditor != null)
                        {
                            this.ParameterGroupEditor = nodeEditor;
                        }
                        else
                        {
                            Locator.VisualController.ShowInfoMessage(new InfoMessageData(string.Format(Resources.ModuleLayoutViewModel_PlaginNotFound, guiPluginName),
                                EInfoMessageType.Error));

                            this.ParameterGroupEditor = defaultEditor;
                        }
                    }

                    // SetHost and SetParameters run only for newly built editors; cached ones keep
                    // the host and parameters they got the first time.
                    this.ParameterGroupEditor.SetHost(this);
                    this.ParameterGroupEditor.SetParameters(defaultEditor.ParameterGroup.Parameters);

                    // Guards Add, which would throw on a key that is already present.
                    if (!this.existEditors.ContainsKey(defaultEditor))
                    {
                        this.existEditors.Add(defaultEditor, this.ParameterGroupEditor);
                    }
                }

                // Raised through the dispatcher because this continuation is not guaranteed to run
                // on the UI thread.
                Locator.VisualController.Dispatcher.Invoke(() =>
                {
                    this.RaisePropertyChanged("ParameterGroupEditor");
                });

                // When connected, values are read from the device, which may start periodic
                // reading. When offline, only Refresh is called, and any exception from it is
                // shown as an error message instead of faulting the chained task.
                if (this.CommunicationView.IsConnected)
                {
                    this.ReadCurrentParametersOrStartCircleReading(defaultEditor);
                }
                else
                {
                    try
                    {
                        this.ParameterGroupEditor.Refresh();
                    }
                    catch (Exception ex)
                    {
                        Locator.VisualController.ShowInfoMessage(new InfoMessageData(ex.Message, EInfoMessageType.Error));
                    }
                }
            });
        }


        #endregion LaodingEditor

        #region TreeViewSelectedItemChangedHandling

        public ICommand UndoCommand { get; set; }

        public ICommand RedoCommand { get; set; }

        private string fileName;

        public string FileName
        {
            get { return this.fileName; }
            set
            {
                this.fileName = value;
                this.RaisePropertyChanged("FileName");
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand SaveAsCommand { get; set; }

        public ICommand CloseCommand { get; private set; }

        public ICommand ReportCommand { get; private set; }

        public ICommand ImportCommand { get; set; }

        public ICommand SearchFocusCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand ResetSearchCommand { get; set; }

        public DefaultNodeEditorViewModel ParameterGroupViewModel { get; private set; }

        public NodeEditorBase ParameterGroupEditor { get; private set; }

        public Visibility ResetSearchVisibility
        {
            get
            {
                return string.IsNullOrWhiteSpace(this._searchText) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private readonly Action _close;

        /// <summary>
        /// Backing field of SearchText, read directly by ResetSearchVisibility and SearchCommand.
        /// </summary>
        public string _searchText;

        /// <summary>
        /// Set by FilterConfigByFirmWareVersion to the group selected before a rebuild, then to its
        /// counterpart in the new tree.
        /// </summary>
        private DefaultNodeEditorViewModel lastSelectedParameterGroup;

        public string SearchText
        {
            get { return this._searchText; }
            set
            {
                this._searchText = value;
                this.RaisePropertyChanged("SearchText");
                this.RaisePropertyChanged("ResetSearchVisibility");
            }
        }

        private void InitializeCommands()
        {
            this.CopyCommand = new RelayCommand(() =>
            {
                // Copy and Paste act on the selected group only; with nothing selected they do
                // nothing.
                this.SelectedGroup?.CopyParameterValuesCommand.Execute(null);
            });

            this.PasteCommand = new RelayCommand(() =>
            {
                this.SelectedGroup?.PasteParameterValuesCommand.Execute(null);
            });

            this.CloseCommand = new RelayCommand(() =>
            {
                this._close.Invoke();
            });

            this.UndoCommand = new RelayCommand(
                () =>
                {
                    // The CanExecute predicate below keeps this from running on an empty stack,
                    // where Pop would throw; the command is undone before it moves to the redo
                    // stack.
                    ISimpleCommand command = this.undoCommandsStack.Pop();

                    command.Undo();
                    this.redoCommandsStack.Push(command);
                }, () => this.undoCommandsStack.Count > 0);


            this.RedoCommand = new RelayCommand(() =>
           {
               // Mirror of Undo: the command is redone and moved back to the undo stack, so Undo
               // can reverse it again.
               ISimpleCommand command = this.redoCommandsStack.Pop();

               command.Redo();
               this.undoCommandsStack.Push(command);
           }, () => this.redoCommandsStack.Count > 0);

            this.SaveCommand = new RelayCommand(
                () =>
                {
                    // Overwrites the current file only when it differs from the baseline; a new
                    // configuration, one with no baseline or an unchanged one goes through SaveAs.
                    // The filtered ModuleConfiguration is what gets written, and the callback sets
                    // a new baseline and records the file name.
                    if (this.IsRequiredSaveConfigurationToExistFile())
                    {// Rewrite current configuration file if parameters was changed

                        XmlConfigurationsStorage.SaveToFile(
                            this.FileName,
                            this.ModuleConfiguration,
                            info =>
                            {
                                this.UpdateLastSavedParameters(info.FileName);
                            });
                    }
                    else
                    {// Start SaveAsFileDialog if no current configuration file exists
                        XmlConfigurationsStorage.SaveAs(
                             this.ModuleConfiguration,
                             info =>
                             {
                                 this.UpdateLastSavedParameters(info.FileName);
                             });
                    }
                }, () => this.enableSaveCommand);

            // Always asks for a file, even when FileName is set; on success it sets a new baseline
            // and switches FileName to the new file.
            this.SaveAsCommand = new RelayCommand(() =>
            {
                XmlConfigurationsStorage.SaveAs(
                    this.ModuleConfiguration,
                    info =>
                    {
                        this.UpdateLastSavedParameters(info.FileName);
                    });
            });

            this.ReportCommand = new RelayCommand(() =>
            {
                // Without report groups the user gets an information message and no dialog opens.
                if (this.ModuleConfiguration.ReportGroups == null
                    || !this.ModuleConfiguration.ReportGroups.Any())
                {
                    Locator.VisualController.ShowMessageBox("В данной конфигурации не предусмотрены группы параметров для отчета", MessageBoxButton.OK, MessageBoxIcon.Information, null);
                    return;
                }

                var saveFileDialog = new SaveFileDialog
                {
                    Title = Resources.ModuleLayoutViewModel_SaveReportAs,
                    CheckPathExists = true
                };

                // Example: a FileName of pump.modbcf proposes pump as the report name; with no
                // FileName the last report folder is used as the starting directory.
                if (!string.IsNullOrEmpty(this.FileName))
                {
                    saveFileDialog.FileName = this.FileName.Replace(new FileInfo(this.FileName).Extension, "");
                }
                else if (!string.IsNullOrEmpty(Settings.Default.LastReportDirFullName))
                {
                    saveFileDialog.InitialDirectory = Settings.Default.LastReportDirFullName;

                    if (!string.IsNullOrEmpty(this.FileName) && File.Exists(this.FileName))
                    {
                        saveFileDialog.FileName = new FileInfo(this.FileName).Name;
                    }
                }

                saveFileDialog.Filter = @"PDF files (*.pdf)|*.pdf";
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = "pdf";

                // RestoreDirectory makes the dialog put the process's working directory back after
                // it closes.
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Before the report is built, each report parameter that has a value gets its text
                // from the matching view-model's ValueEditor.ReportValue, matched on both TagsPath
                // and Name; parameters with no view-model or a null value keep their existing
                // text.
                foreach (var reportGroup in this.ModuleConfiguration.ReportGroups)
                {
                    var parameters = reportGroup.GetAllParametersFromParameterGroup();

                    foreach (var parameter in parameters)
                    {
                        var parameterViewModel =
                            this.ParameterGroupViewModel.GetAllParameterViewModels(false).FirstOrDefault(
                                x => x.Parameter.TagsPath == parameter.TagsPath
                                     && x.Parameter.Name == parameter.Name);

                        if (parameterViewModel != null &&
                            parameter.CurrentValue != null)
                        {
                            parameter.CurrentValueString = parameterViewModel.ValueEditor.ReportValue;
                        }
                    }
                }

                // The report dialog receives the configuration with the texts just written and the
                // path chosen in the dialog.
                Locator.VisualController.ShowDialog(new ReportDialogViewModel(this.ModuleConfiguration, saveFileDialog.FileName));
            });

            this.ImportCommand = new RelayCommand(() =>
            {
                // If there are unsaved changes to an existing file, import needs a Yes first; any
                // other answer cancels it.
                if (this.IsRequiredSaveConfigurationToExistFile())
                {
                    Locator.VisualController.ShowMessageBox(string.Format(Resources.ModuleLayoutViewModel_ImportWithoutSaveSettings, this.FileName), MessageBoxButton.YesNo, MessageBoxIcon.Question,
                        dr =>
                        {
                            if (dr != DialogResult.Yes)
                            {
                                return;
                            }
                            this.Import();
                        });
                }
                else
                {
                    this.Import();
                }
            });

            this.SearchFocusCommand = new RelayCommand<TextBox>(tb =>
            {
                tb.Focus();
            });

            this.SearchCommand = new RelayCommand(() =>
            {
                int resultSum = 0;
                // Marks from a previous search are cleared first; the clearing pass never adds to
                // resultSum, so it stays 0.
                this.MarkMatchedTextInParametersOfGroup(null, this.ParameterGroupViewModel, ref resultSum);

                // A blank query stops after clearing, so no popup is shown.
                if (string.IsNullOrWhiteSpace(this._searchText))
                {
                    return;
                }

                // The query is lowercased once here, and the matcher lowercases each text it
                // compares, so the search ignores case. Example: "temp" matching a group named
                // Temperature and two parameters gives resultSum 3.
                this.MarkMatchedTextInParametersOfGroup(this._searchText.ToLower(), this.ParameterGroupViewModel, ref resultSum);

                string foundString = Resources.ModuleLayoutViewModel_Found;
                string notFoundString = Resources.ModuleLayoutViewModel_MatchesNotFound;

                this.SearchResultText = resultSum > 0
                    ? string.Format(foundString, resultSum)
                    : notFoundString;
                this.RaisePropertyChanged("SearchResultText");

                this.SearchResultPopupIsOpened = true;
                this.RaisePropertyChanged("SearchResultPopupIsOpened");
                // A background task closes the popup after about one second; the flag is reset
                // through the dispatcher, so the view updates on the UI thread.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.SearchResultPopupIsOpened = false;
                        this.RaisePropertyChanged("SearchResultPopupIsOpened");
                    }));
                });
            });

            this.ResetSearchCommand = new RelayCommand(() =>
            {
                // Setting SearchText also hides the reset button through ResetSearchVisibility;
                // then all marks are cleared.
                this.SearchText = string.Empty;

                int resultSum = 0;
                this.MarkMatchedTextInParametersOfGroup(null, this.ParameterGroupViewModel, ref resultSum);
            });
        }

        /// <summary>
        /// Several files can be chosen; each is imported into baseModuleConfiguration in turn, and
        /// its callback rebuilds the tree. The rebuild is unfiltered when no version is selected;
        /// otherwise it goes through FilterConfigByFirmWareVersion, which also restores the
        /// selected group.
        /// </summary>
        private void Import()
        {
            var ofd = new OpenFileDialog()
            {
                CheckFileExists = true,
                Title = string.Format(Resources.ModuleLayoutViewModel_Import, this.baseModuleConfiguration.ModuleInfo.Name),
                Filter = @"Module configurator files (*.modbcf)|*.modbcf|Old module configurator files (*.modcfg)|*.modcfg",

                InitialDirectory = Settings.Default.LastLoadDir,
                Multiselect = true
            };

            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            foreach (string fileName in ofd.FileNames)
            {
                XmlConfigurationsStorage.ImportToConfiguration(this.baseModuleConfiguration, fileName, () =>
                {
                    if (this.selectedFirmWareVersion == null)
                    {
                        this.ParameterGroupViewModel = new DefaultNodeEditorViewModel(this.baseModuleConfiguration.ParametersGroup, this.AddCommand, this);
                        this.RaisePropertyChanged("ParameterGroupViewModel");
                    }
                    else
                    {
                        this.FilterConfigByFirmWareVersion(this.selectedFirmWareVersion);
                    }

                    // An imported file becomes FileName only when no name is set yet, and it is
                    // then added to the recent-configurations history; once a name is set, further
                    // imports leave it alone.
                    if (this.FileName == null)
                    {
                        this.FileName = fileName;

                        Locator.RecentConfigurationsStorage.AddItemLogFileInHistory(
                            new RecentConfigurationInfo(Locator.RecentConfigurationsStorage.RemoveItem)
                            {
                                FileName = fileName,
                                DateTime = DateTime.Now,
                                ModuleName = this.baseModuleConfiguration.ModuleInfo.Name
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the baseline from the current tree as clones of every parameter that is
        /// writable and not refreshing. Read-only, inaccessible and live-refreshing values are left
        /// out, so device readings alone never mark the file as changed.
        /// </summary>
        private void UpdateLastSavedParameters()
        {
            this.LastSavingParameters.Clear();

            foreach (var lastSavingParameter in this.ParameterGroupViewModel
                .ParameterGroup.GetAllParametersFromParameterGroup()
                .FindAll(x => !x.IsRefreshing
                    && x.Register.AccessMode != ERegisterAccessMode.ReadOnly
                    && x.Register.AccessMode != ERegisterAccessMode.None))
            {
                // Clones, not references, so later edits to the live parameters leave the baseline
                // as it was.
                this.LastSavingParameters.Add((IParameter)lastSavingParameter.Clone());
            }
        }

        /// <summary>
        /// Used by every save path: it sets a new baseline, takes the saved path as FileName,
        /// records it in the recent history and tells the user the save succeeded.
        /// </summary>
        public void UpdateLastSavedParameters(string filePath)
        {
            this.UpdateLastSavedParameters();

            this.FileName = filePath;

            Locator.RecentConfigurationsStorage.AddItemLogFileInHistory(
                 new RecentConfigurationInfo(Locator.RecentConfigurationsStorage.RemoveItem)
                 {
                     FileName = filePath,
                     DateTime = DateTime.Now,
                     ModuleName = this.baseModuleConfiguration.ModuleInfo.Name
                 });

            Locator.VisualController.ShowInfoMessage(new InfoMessageData(Resources.ModuleLayoutViewModel_SettingsSaved));
        }

        #endregion TreeViewSelectedItemChangedHandling

        #region Properties

        /// <summary>
        /// Активен ли треевью с параметрами.
        /// </summary>
        private bool treeViewEnable;

        public bool TreeViewEnable
        {
            get
            {
                return this.treeViewEnable;
            }

            set
            {
                this.treeViewEnable = value;
                this.RaisePropertyChanged("TreeViewEnable");
            }
        }

        public IModuleLayout ModuleConfiguration { get; private set; }

        public IVisualController VisualController
        {
            get
            {
                return Locator.VisualController;
            }
        }

        public ICommunicator Communicator
        {
            get
            {
                return this.CommunicationView?.SelectedCommunicator.Communicator;
            }
        }

        #region ReadWritePanel

        private string readWriteProgressText;

        public string ReadWriteProgressText
        {
            get
            {
                return this.readWriteProgressText;
            }
            set
            {
                this.readWriteProgressText = value;
                this.RaisePropertyChanged("ReadWriteProgressText");
            }
        }

        private int readWriteProgressValue;

        public int ReadWriteProgressValue
        {
            get
            {
                return this.readWriteProgressValue;
            }
            set
            {
                this.readWriteProgressValue = value;
                this.RaisePropertyChanged("ReadWriteProgressValue");
            }
        }

        private Visibility readWritePanelVisibility;

        public Visibility ReadWritePanelVisibility
        {
            get
            {
                return this.readWritePanelVisibility;
            }
            set
            {
                this.readWritePanelVisibility = value;
                this.RaisePropertyChanged("ReadWritePanelVisibility");
            }
        }

        public ICommand CopyCommand { get; set; }

        public ICommand PasteCommand { get; set; }

        public IDefaultNodeEditor DefaultNodeEditor { get; set; }

        #endregion ReadWritePanel

        private DefaultNodeEditorViewModel selectedGroup;

        public DefaultNodeEditorViewModel SelectedGroup
        {
            get
            {
                return this.selectedGroup;
            }
            set
            {
                // The value is read without a null check, so callers must pass a group. The
                // group's own commands come first, then those of each ancestor up to the root; for
                // group C under B under A this gives C's, then B's, then A's commands for the
                // communication panel.
                this.selectedGroup = value;

                this.RaisePropertyChanged("SelectedGroup");

                var commands = new List<IModuleCommand>();
                commands.AddRange(this.selectedGroup.ParameterGroup.Commands);

                var parentGroup = this.selectedGroup.ParameterGroup.ParentGroup;
                while (parentGroup != null)
                {
                    commands.AddRange(parentGroup.Commands);
                    parentGroup = parentGroup.ParentGroup;
                }

                this.CommunicationView.UpdateModuleCommands(commands);
            }
        }

        private void RefreshParametersTimerTick(Object o)
        {
            lock (this.refreshLock)
            {
                if (this.SelectedGroup != null)
                {
                    // A refreshing group is read as a whole. Otherwise only its refreshing
                    // parameters are read: from all nested view-models for a table group, and from
                    // the group's own list for a plain one.
                    bool isEnableTable = this.SelectedGroup.ParameterGroup.IsEnableTable();

                    if (this.SelectedGroup.ParameterGroup.IsRefreshing)
                    {
                        this.CommunicationView.ReadGroup(this.SelectedGroup, false, !isEnableTable, false);
                    }
                    else
                    {
                        this.CommunicationView.ReadParameters(isEnableTable
                            ? this.SelectedGroup.GetAllParameterViewModels(true).FindAll(x => x.Parameter.IsRefreshing)
                            : this.SelectedGroup.ParameterViewModels.FindAll(x => x.Parameter.IsRefreshing), false, false);
                    }

                    try
                    {
                        // After the read, the editor updates its refreshing parameters; an error
                        // here becomes a message, so the timer callback does not throw.
                        this.ParameterGroupEditor.RefreshRefreshingParameters();
                    }
                    catch (Exception e)
                    {
                        Locator.VisualController.ShowInfoMessage(new InfoMessageData(e.Message, EInfoMessageType.Error));
                    }
                }
                else
                {
                    // With nothing selected there is nothing to poll, so the timer stops itself
                    // until ReadCurrentParametersOrStartCircleReading starts it again.
                    this.refreshParametersTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }


        #region FirmWareProperties

        /// <summary>
        /// When connected, the version area shows the module's current version text instead of the
        /// combo box. When offline with known versions, the combo box is shown. When offline
        /// without versions, the whole area is collapsed.
        /// </summary>
        public void FirmWareVersionDisplaySetVisibility()
        {
            if (this.CommunicationView != null && this.CommunicationView.SelectedCommunicator.Communicator.IsConnected)
            {
                this.FirmWareVersionsVisibility = Visibility.Visible;
                this.FirmWareModuleVersionComboBoxVisibility = Visibility.Hidden;
                this.FirmWareCurrentModuleVersionTextVisibility = Visibility.Visible;
            }
            else
            {
                if (this.baseModuleConfiguration.FirmwareVersions != null
                    && this.baseModuleConfiguration.FirmwareVersions.Any())
                {
                    this.FirmWareCurrentModuleVersionTextVisibility = Visibility.Collapsed;
                    this.FirmWareVersionsVisibility = Visibility.Visible;
                    this.FirmWareModuleVersionComboBoxVisibility = Visibility.Visible;
                }
                else
                {
                    this.FirmWareVersionsVisibility = Visibility.Collapsed;
                    this.FirmWareModuleVersionComboBoxVisibility = Visibility.Hidden;
                    this.FirmWareCurrentModuleVersionTextVisibility = Visibility.Collapsed;
                }
            }
        }

        #endregion


        private Visibility firmWareModuleVersionComboBoxVisibility;

        public Visibility FirmWareModuleVersionComboBoxVisibility
        {
            get
            {
                return this.firmWareModuleVersionComboBoxVisibility;
            }

            set
            {
                this.firmWareModuleVersionComboBoxVisibility = value;
                this.RaisePropertyChanged("FirmWareModuleVersionComboBoxVisibility");
            }
        }

        private string firmWareCurrentModuleVersionText;

        public string FirmWareCurrentModuleVersionText
        {
            get
            {
                // Leading zeros are stripped only when the text is read, and the stored text keeps
                // them. Example: "0012" reads as "12", and "000" as an empty string.
                return this.firmWareCurrentModuleVersionText?.TrimStart(new char[] { '0' });
            }

            set
            {
                this.firmWareCurrentModuleVersionText = value;
                this.RaisePropertyChanged("FirmWareCurrentModuleVersionText");
            }
        }

        private Visibility firmWareCurrentModuleVersionTextVisibility;

        public Visibility FirmWareCurrentModuleVersionTextVisibility
        {
            get
            {
                return this.firmWareCurrentModuleVersionTextVisibility;
            }

            set
            {
                this.firmWareCurrentModuleVersionTextVisibility = value;
                this.RaisePropertyChanged("FirmWareCurrentModuleVersionTextVisibility");
            }
        }

        #endregion Properties

        #region UpadateParameterValues

        /// <summary>
        /// There are three cases. If the whole group is refreshing, only the timer runs: the first
        /// tick comes at once, then one every RefreshPeriod milliseconds. If some of its own
        /// parameters are refreshing, the others are read once and the timer polls the rest. If
        /// none are refreshing, polling stops and the whole group is read once.
        /// </summary>
        public void ReadCurrentParametersOrStartCircleReading(DefaultNodeEditorViewModel parameterGroupViewModel)
        {
            if (parameterGroupViewModel.ParameterGroup.IsRefreshing)
            {
                this.refreshParametersTimer.Change(0, this.baseModuleConfiguration.RefreshPeriod);
            }
            else
            {
                if (!parameterGroupViewModel.ParameterGroup.IsRefreshing)
                {
                    if (parameterGroupViewModel.ParameterViewModels.Exists(x => x.Parameter.IsRefreshing))
                    {
                        this.CommunicationView.ReadParameters(parameterGroupViewModel.ParameterViewModels.FindAll(x => !x.Parameter.IsRefreshing), true, true);
                        this.refreshParametersTimer.Change(0, this.baseModuleConfiguration.RefreshPeriod);
                        return;
                    }
                }

                this.StopRefreshParameters();
                this.CommunicationView.ReadGroup(parameterGroupViewModel, true, !parameterGroupViewModel.IsEnableTable, true);
            }
        }

        public void StopRefreshParameters()
        {
            this.refreshParametersTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #endregion UpadateParameterValues

        /// <summary>
        /// Records an edit that has already been applied so Undo can reverse it; the redo history
        /// is dropped, since it no longer follows from the current state.
        /// </summary>
        public void AddCommand(ISimpleCommand command)
        {
            this.undoCommandsStack.Push(command);
            this.redoCommandsStack.Clear();
        }

        #region MainProperties

        /// <summary>
        /// Метод подсветки совпадений в свойствах параметров.
        /// </summary>
        private void MarkMatchedTextInParametersOfGroup(
            string text,
            DefaultNodeEditorViewModel groupViewModel,
            ref int resultSum)
        {
            // Blank text is the clearing pass: all match flags in this group and its subtree are
            // reset, and resultSum is not touched.
            if (string.IsNullOrWhiteSpace(text))
            {
                groupViewModel.IsFoundTextMatched = false;
                groupViewModel.IsContainsParametersWithFoundTextMatched = false;
                groupViewModel.ParameterViewModels.ForEach(x => x.IsFoundTextMatched = false);

                foreach (DefaultNodeEditorViewModel gr in groupViewModel.ParameterGroupViewModels)
                {
                    this.MarkMatchedTextInParametersOfGroup(text, gr, ref resultSum);
                }
            }
            else
            {
                // The matching pass sets flags but never clears them, which is why SearchCommand
                // clears first. A group counts once if its name or tag matches, and each parameter
                // counts once even when its name, tag and address all match.
                if ((groupViewModel.ParameterGroup.Name.ToLower().Contains(text))
                    || (groupViewModel.ParameterGroup.Tag != null && groupViewModel.ParameterGroup.Tag.ToLower().Contains(text)))
                {
                    groupViewModel.IsFoundTextMatched = true;
                    resultSum++;
                }

                foreach (ParameterViewModel param in groupViewModel.ParameterViewModels)
                {
                    if (param.Name.ToLower().Contains(text)
                        || (param.Parameter.Tag != null && param.Parameter.Tag.ToLower().Contains(text))
                        || param.Address.ToLower().Contains(text))
                    {
                        param.IsFoundTextMatched = true;
                        resultSum++;
                    }
                }

                // Subgroups are searched whether or not this group matched, so resultSum covers
                // the whole subtree.
                foreach (DefaultNodeEditorViewModel gr in groupViewModel.ParameterGroupViewModels)
                {
                    this.MarkMatchedTextInParametersOfGroup(text, gr, ref resultSum);
                }
            }
        }

        #endregion MainProperties

        public void Dispose()
        {
            // Polling stops first, so no new tick starts a read through the communication panel
            // that is about to be disposed.
            this.StopRefreshParameters();
            this.CommunicationView.Dispose();
        }

        public void OpenCommunication(ICommunicationInfo communicationInfo)
        {
            // Does nothing when no communicator widget has the requested name.
            var communicatorWidget = this.CommunicationView.Communicators.Find(x => x.Name == communicationInfo.CommunicatorName);
            if (communicatorWidget == null)
            {
                return;
            }

            // The widget is set up from the info before it is selected and connected, so the
            // connection uses the new settings.
            CommunicatorWidgetBase.InitializeCommunicatorWidget(communicatorWidget, communicationInfo);
            this.CommunicationView.SelectedCommunicator = communicatorWidget;
            this.CommunicationView.ConnectCommand.Execute(null);
        }
    }
}
