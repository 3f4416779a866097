/*
 * Binds a module configuration to a user-chosen communicator and drives everything that crosses
 * that link. Commands connect and disconnect, read or write a whole parameter tree or the selected
 * group, and run module commands. Each request shows progress through ConfigurationViewModel and
 * sets the shared ReadOrWriteNow flag, which every command's CanExecute checks. Connection events
 * start or stop two activities: a 500 ms timer that polls the alarm-logic register, whose value
 * controls the lock/unlock buttons and whether uploads are allowed, and a firmware read whose
 * digits choose the matching configuration version.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.DefaultPlugins;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
using PrineFen.XmlModuleConfigurationsProvider;
using System.Globalization;
using MessageBox = System.Windows.Forms.MessageBox;
using Timer = System.Threading.Timer;

namespace PrineFen.ViewModel
{
    public sealed class CommunicationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Created stopped (Timeout.Infinite for due time and period); it only starts polling once
        /// a connection is reported, and its callback runs on a thread-pool thread.
        /// </summary>
        private readonly Timer alarmLogicTimer;
        
        /// <summary>
        /// Both are looked up by tag in the constructor and stay null when the configuration lacks
        /// them; the lock/unlock commands then show an error box instead of writing.
        /// </summary>
        private readonly IModuleCommand lockAlarmModuleCommand;
        private readonly IModuleCommand unlockAlarmModuleCommand;

        private bool communicatorSettingsEnable = true;
        private CommunicatorWidgetBase selectedCommunicator;

        /// <summary>
        /// Shared CanExecute for the data commands: needs a selected, connected communicator and no
        /// read or write in flight.
        /// </summary>
        private bool CheckCommandCanExecute()
        {
            return SelectedCommunicator != null && SelectedCommunicator.Communicator.IsConnected && !ReadOrWriteNow;
        }

        /// <summary>
        /// Order matters: the static test period is set before any communicator exists, the widget
        /// list is filled before one is selected, and the initial "disconnected" state is applied
        /// only after the alarm-logic handlers are in place.
        /// </summary>
        public CommunicationViewModel(ModuleLayoutViewModel configurationViewModel)
        {
            if (configurationViewModel == null) throw new ArgumentNullException("configurationViewModel");
            ConfigurationViewModel = configurationViewModel;
            PrineFen.Communicators.CommunicatorBase.CommunicatorBase.TestConnectionPeriodMs = ConfigurationViewModel.ModuleConfiguration.TestConnectionPeriod;

            // AlarmLogicReader is the callback; Change in Communicator_ConnectionChanged starts
            // and stops it.
            alarmLogicTimer = new Timer(AlarmLogicReader, null, Timeout.Infinite, Timeout.Infinite);


            FillWidgetCommunicatorList();
            ModuleCommands = new ObservableCollection<ModuleCommandViewModel>();
            ModuleButtons = new ObservableCollection<ModuleCommandViewModel>();

            // Only an unsuccessful attempt is handled in the callback: it replays a "disconnected"
            // event so the connecting indicator is hidden and the connect button returns. A
            // successful connection is left to the ConnectionChanged subscription made in the
            // SelectedCommunicator setter.
            ConnectCommand = new RelayCommand(() =>
            {
                ConnectingProcessVisibility = Visibility.Visible;
                RaisePropertyChanged("ConnectingProcessVisibility");
                selectedCommunicator.Communicator.BeginConnect(() =>
                {
                    if (selectedCommunicator.Communicator.IsConnected) return;
                    Communicator_ConnectionChanged(null, new CommunicatorConnectionChangedEventArgs(false));
                });
            }, () => SelectedCommunicator != null);

            // Parameter refresh is stopped before the link is closed, so no cyclic read is issued
            // on a closed communicator.
            DisconnectCommand = new RelayCommand(() =>
            {
                ConfigurationViewModel.StopRefreshParameters();
                selectedCommunicator.Communicator.Disconnect();
            });

            // Writing all parameters is allowed either when connected, idle and the lock button is
            // visible (alarm-logic module value read as true), or when the configuration has no
            // alarm-logic parameter at all. With a selected communicator missing, it is disabled
            // outright.
            UploadAllCommand = new RelayCommand(() =>
            {
                WriteGroup(configurationViewModel.ParameterGroupViewModel, true);
                ConfigurationViewModel.TreeViewEnable = false;
            }, () => (SelectedCommunicator != null)
                ? (CheckCommandCanExecute() && LockAlarmLogicVisibility == Visibility.Visible) ||
                  (ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter == null && SelectedCommunicator.Communicator.IsConnected && !ReadOrWriteNow)
                : false);

            UploadCurrentGroupCommand = new RelayCommand(() =>
            {
                WriteGroup(configurationViewModel.SelectedGroup);
                ConfigurationViewModel.TreeViewEnable = false;
            }, () => (CheckCommandCanExecute() && LockAlarmLogicVisibility == Visibility.Visible) ||
                     (ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter == null && SelectedCommunicator != null && SelectedCommunicator.Communicator.IsConnected && !ReadOrWriteNow));

            // Downloads pass false for isEqualValuesWithModuleValues, so the module's values
            // replace the editor's values instead of only being compared.
            DownloadAllCommand = new RelayCommand(() =>
            {
                ReadGroup(configurationViewModel.ParameterGroupViewModel, false, false, true, true);
                ConfigurationViewModel.TreeViewEnable = false;
            }, CheckCommandCanExecute);

            DownloadCurrentGroupCommand = new RelayCommand(() =>
            {
                ReadGroup(configurationViewModel.SelectedGroup, false, false, true, false);
                ConfigurationViewModel.TreeViewEnable = false;
            }, CheckCommandCanExecute);

            UnLockAlarmLogicCommand = new RelayCommand(() =>
            {
                if (unlockAlarmModuleCommand != null)
                    ExecuteCommand(unlockAlarmModuleCommand, false);
                else
                    Locator.VisualController.ShowMessageBox(Resources.CommunicationViewModel_CommandUnockAlarmLogicNotFound, MessageBoxButton.OK, MessageBoxIcon.Error);
            }, CheckCommandCanExecute);

            LockAlarmLogicCommand = new RelayCommand(() =>
            {
                if (lockAlarmModuleCommand != null)
                    ExecuteCommand(lockAlarmModuleCommand, false);
                else
                    Locator.VisualController.ShowMessageBox(Resources.CommunicationViewModel_CommandLockAlarmLogicNotFound, MessageBoxButton.OK, MessageBoxIcon.Error);

            }, CheckCommandCanExecute);


            OpenInDebuggerCommand = new RelayCommand(() =>
            {
                ConfigurationViewModel.DebuggerMode = true;
            });
            // Restores the communicator last chosen, matched by Title; if none matches, or nothing
            // was saved, the first available one is used. With an empty list, selectedCommunicator
            // stays null.
            if (!string.IsNullOrEmpty(Settings.Default.LastCommunicatorName))
            {
                var foundCommunicator = Communicators.Find(x => x.Title == Settings.Default.LastCommunicatorName);
                if (foundCommunicator != null)
                {
                    SelectedCommunicator = foundCommunicator;
                    RaisePropertyChanged("SelectedCommunicator");
                }
            }

            if (selectedCommunicator == null)
                if (Communicators.Count > 0)
                    SelectedCommunicator = Communicators[0];

            var moduleCommands = ConfigurationViewModel.ModuleConfiguration.ModuleCommands.ToList();

            unlockAlarmModuleCommand = moduleCommands.Find(x => x.Tag == "UnlockAlarm");
            lockAlarmModuleCommand = moduleCommands.Find(x => x.Tag == "LockAlarm");

            // Visibility defaults to Visible (enum value zero), so the lock button starts visible
            // unless one of the three pieces below is missing; the unlock button always starts
            // hidden.
            UnlockAlarmLogicVisibility = Visibility.Collapsed;

            if (ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter == null || unlockAlarmModuleCommand == null ||
                lockAlarmModuleCommand == null)
            {
                LockAlarmLogicVisibility = Visibility.Collapsed;
            }


            // The polled alarm-logic read has no callback of its own; the button state reacts
            // through this change event instead.
            if (ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter != null)
                ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter.ModuleValueOrCurrentValueChanged +=
                    AlarmLogicParameter_ModuleValueOrCurrentValueChanged;

            // Applies the disconnected layout (connect visible, settings enabled, timer stopped)
            // before the view first binds.
            Communicator_ConnectionChanged(null, new CommunicatorConnectionChangedEventArgs(false));

            WriteAndReadVerifierViewModel = new WriteAndReadVerifierViewModel(this);
        }

        /// <summary>
        /// Runs whenever the alarm-logic parameter changes, including after each 500 ms poll. Only
        /// a non-null module value counts; a change to the editor's current value is ignored.
        /// </summary>
        private void AlarmLogicParameter_ModuleValueOrCurrentValueChanged(object sender, ValueChangedEventArgs e)
        {

            if (!e.IsModuleValueChanged) return;

            if (e.ModuleValue is null) return;

            Visibility beforeVisibility = LockAlarmLogicVisibility;

            // True shows the lock button and enables module command updates; false shows the
            // unlock button and disables them. Uploads depend on LockAlarmLogicVisibility, so this
            // also gates writing.
            if (Convert.ToBoolean(e.ModuleValue))
            {
                LockAlarmLogicVisibility = Visibility.Visible;
                UnlockAlarmLogicVisibility = Visibility.Collapsed;

                foreach (ModuleCommandViewModel command in ModuleCommands)
                {
                    command.EnableUpdate(true);
                }
            }
            else
            {
                LockAlarmLogicVisibility = Visibility.Collapsed;
                UnlockAlarmLogicVisibility = Visibility.Visible;

                foreach (ModuleCommandViewModel command in ModuleCommands)
                {
                    command.EnableUpdate(false);
                }
            }

            RaisePropertyChanged("LockAlarmLogicVisibility");
            RaisePropertyChanged("UnlockAlarmLogicVisibility");

            // Command availability is re-queried only when the lock state actually flipped, not on
            // every poll that returns the same value.
            if (beforeVisibility != LockAlarmLogicVisibility)
                UpdateCanExecuteAllCommandAsync();


        }

        /// <summary>
        /// With confirmation required, the write happens only after the user answers Yes; otherwise
        /// it runs immediately. showMessages only suppresses the success notice: a failure always
        /// shows an error box.
        /// </summary>
        private void ExecuteCommand(IModuleCommand moduleCommand, bool showMessages = true)
        {

            if (moduleCommand.IsRequiresConfirmation)
            {
                Locator.VisualController.ShowMessageBox(string.Format(Resources.CommunicationViewModel_PerformCommand, moduleCommand.Name), MessageBoxButton.YesNo, MessageBoxIcon.Question,
                    dr =>
                    {
                        if (dr != DialogResult.Yes)
                            return;
                        Execute();
                    });
            }
            else
                Execute();

            void Execute()
            {
                // The command is a single register write at low priority, so it yields to
                // high-priority group reads and writes.
                selectedCommunicator.Communicator.BeginWrite(new List<IRegister> { moduleCommand.Register },
                ECommunicatorRequestPriority.Low,
                true,
                feedBack =>
                {
                    // Queued and Cancelled are silent; any other unlisted state throws.
                    switch (feedBack.State)
                    {
                        case ECommunicatorRequestState.InProcess:
                            break;
                        case ECommunicatorRequestState.CompletedWithSuccess:
                            if (showMessages && moduleCommand.Notify)
                                Locator.VisualController.ShowInfoMessage(new InfoMessageData(string.Format(Resources.CommunicationViewModel_CommandSuccess, moduleCommand.Name)));
                            break;
                        case ECommunicatorRequestState.CompleteWithError:
                            Locator.VisualController.ShowMessageBox(string.Format(Resources.CommunicationViewModel_CommandError, moduleCommand.Name),
                                MessageBoxButton.OK, MessageBoxIcon.Error);
                            break;
                        case ECommunicatorRequestState.Canceled:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                });
            }

        }

        /// <summary>
        /// Reads nothing when disconnected or when the filtered list is empty, and then no callback
        /// ever runs. Unless rootParametersOnly is set, write-only and ReadOnce registers are
        /// skipped. Without withProgress the panel and ReadOrWriteNow are left as they are at the
        /// start, although the completion step still resets them.
        /// </summary>
        public void ReadGroup(DefaultNodeEditorViewModel parameterGroup, bool isEqualValuesWithModuleValues = true, bool rootParametersOnly = false, bool withProgress = true, bool considerSkipGlobalCommandsProperty = false)
        {
            if (!selectedCommunicator.Communicator.IsConnected)
                return;


            var parameterViewModels = rootParametersOnly ? parameterGroup.ParameterViewModels : parameterGroup.GetAllParameterViewModels(considerSkipGlobalCommandsProperty).FindAll(x => x.Parameter.Register.AccessMode != ERegisterAccessMode.WriteOnly && x.Parameter.Register.AccessMode != ERegisterAccessMode.None);

            if (parameterViewModels.Count > 0)
            {
                if (withProgress)
                {
                    ReadOrWriteNow = true;
                    ConfigurationViewModel.ReadWriteProgressText = Resources.CommunicationViewModel_Reading;
                    ConfigurationViewModel.ReadWritePanelVisibility = Visibility.Visible;
                    ConfigurationViewModel.ReadWriteProgressValue = 0;
                }

                
                // High priority so the user's read goes ahead of low-priority command writes and
                // firmware reads.
                selectedCommunicator.Communicator.BeginRead(parameterViewModels.Select(x => x.Parameter.Register),
                    ECommunicatorRequestPriority.High,
                    feedBack => ReadFeedBackPropertyChangedHandle(feedBack
                        , isEqualValuesWithModuleValues, parameterViewModels));
            }
        }

        /// <summary>
        /// Like ReadGroup but for an explicit list, filtering out only write-only registers. With
        /// isAsync false, Read is called and the values are compared or copied right away; no
        /// progress is shown and ReadOrWriteNow is untouched.
        /// </summary>
        public void ReadParameters(List<ParameterViewModel> parameters, bool isEqualValuesWithModuleValues = true, bool withProgress = true, bool isAsync = true)
        {
            if (!selectedCommunicator.Communicator.IsConnected)
                return;



            var parameterViewModels = parameters.FindAll(x =>
            x.Parameter.Register.AccessMode != ERegisterAccessMode.WriteOnly);

            if (parameterViewModels.Count > 0)
            {
                if (isAsync)
                {
                    if (withProgress)
                    {
                        ReadOrWriteNow = true;
                        ConfigurationViewModel.ReadWriteProgressText = Resources.CommunicationViewModel_Reading;
                        ConfigurationViewModel.ReadWritePanelVisibility = Visibility.Visible;
                        ConfigurationViewModel.ReadWriteProgressValue = 0;
                    }
                    selectedCommunicator.Communicator.BeginRead(parameterViewModels.Select(x => x.Parameter.Register),
                    ECommunicatorRequestPriority.High,
                    feedBack => ReadFeedBackPropertyChangedHandle(feedBack
                        , isEqualValuesWithModuleValues, parameterViewModels));
                    return;
                }

                selectedCommunicator.Communicator.Read(parameterViewModels.Select(x => x.Parameter.Register));

                if (isEqualValuesWithModuleValues)
                    parameterViewModels.ForEach(x => x.CompareModuleValueWithCurrentValue());
                else
                    parameterViewModels.ForEach(x => x.CopyModuleValueToCurrentValue());
            }
        }

        /// <summary>
        /// Shared completion handler for asynchronous reads. Queued only advances the progress bar;
        /// Finished, Failed and Cancelled all run ReadFinished, so the panel is always hidden and
        /// ReadOrWriteNow always cleared once the request ends.
        /// </summary>
        private void ReadFeedBackPropertyChangedHandle(CommunicatorRequestCallback callback, bool isEqualValuesWithModuleValues, List<ParameterViewModel> parameterViewModels)
        {
            void ReadFinished()
            {
                foreach (var registersInfo in
                    callback.FinishedRegistersInfos.Where(x => !x.IsSuccess).Select(x => x.Registers))
                {
                    var badParameters = parameterViewModels.FindAll(x => registersInfo.Contains(x.Parameter.Register));

                    badParameters.ForEach(x => x.ResetToNullValue());

                }

                // Completion order: panel hidden and flag cleared, then commands re-queried,
                // values compared or copied, editor refreshed and the tree re-enabled.
                ConfigurationViewModel.ReadWriteProgressValue = callback.PercentageProgress;
                ConfigurationViewModel.ReadWritePanelVisibility = Visibility.Collapsed;
                ReadOrWriteNow = false;

                UpdateCanExecuteAllCommandAsync();

                // True keeps the editor values and compares them with what was read; false copies
                // the module values into the editor.
                if (isEqualValuesWithModuleValues)
                    parameterViewModels.ForEach(x => x.CompareModuleValueWithCurrentValue());
                else
                    parameterViewModels.ForEach(x => x.CopyModuleValueToCurrentValue());

                ConfigurationViewModel.ParameterGroupEditor?.Refresh();
                ConfigurationViewModel.TreeViewEnable = true;
            }

            switch (callback.State)
            {
                case ECommunicatorRequestState.InProcess:
                    ConfigurationViewModel.ReadWriteProgressValue = callback.PercentageProgress;
                    break;
                case ECommunicatorRequestState.CompletedWithSuccess:
                    ReadFinished();
                    break;
                case ECommunicatorRequestState.CompleteWithError:
                    // A failure shows the communicator's error text for a long delay and still
                    // finishes, so the UI is not left locked.
                    Locator.VisualController.ShowInfoMessage(new InfoMessageData(callback.ErrorMessage, EInfoMessageType.Error, EDelayType.Long));
                    ReadFinished();
                    break;
                case ECommunicatorRequestState.Canceled:
                    ReadFinished();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// ReadOrWriteNow is set before filtering, so commands go disabled at once. Only parameters
        /// with a non-null current value and a writable register (not Read or ReadOnce) are
        /// committed and written.
        /// </summary>
        private void WriteGroup(DefaultNodeEditorViewModel parameterGroup, bool considerSkipGlobalCommandsProperty = false)
        {
            
            ReadOrWriteNow = true;

            var allParameters = parameterGroup.GetAllParameterViewModels(considerSkipGlobalCommandsProperty).FindAll(x => x.Parameter.CurrentValue != null && x.Parameter.Register.AccessMode != ERegisterAccessMode.ReadOnly && x.Parameter.Register.AccessMode != ERegisterAccessMode.None);

            allParameters.ForEach(x => x.CommitCurrentValue());

            ConfigurationViewModel.ReadWriteProgressText = Resources.CommunicationViewModel_Writing;
            ConfigurationViewModel.ReadWritePanelVisibility = Visibility.Visible;
            ConfigurationViewModel.ReadWriteProgressValue = 0;

            // The third argument is false here, while command writes pass true.
            selectedCommunicator.Communicator.BeginWrite(allParameters.Select(x => x.Parameter.Register), ECommunicatorRequestPriority.High, false, feedback =>
            {
                ConfigurationViewModel.ReadWriteProgressValue = feedback.PercentageProgress;

                // Every callback updates the progress bar; only Finished, Failed or Cancelled end the
                // operation and unlock the UI.
                if (feedback.State != ECommunicatorRequestState.CompletedWithSuccess &&
                    feedback.State != ECommunicatorRequestState.CompleteWithError &&
                    feedback.State != ECommunicatorRequestState.Canceled)
                    return;

                ConfigurationViewModel.ReadWritePanelVisibility = Visibility.Collapsed;

                ReadOrWriteNow = false;
                
                UpdateCanExecuteAllCommandAsync();

                ConfigurationViewModel.ParameterGroupEditor?.Refresh();
                ConfigurationViewModel.TreeViewEnable = true;
                if (feedback.State != ECommunicatorRequestState.CompleteWithError) return;
                // Each failed register block gets its own message listing the affected parameter
                // names, one per line. A register can back several parameters, so FindAll is used.
                // Example: a failed block of two registers gives the plural text followed by both
                // names; a block of one register gives the singular text.
                foreach (var finishedRegistersInfo in feedback.FinishedRegistersInfos.Where(x => !x.IsSuccess))
                {
                    StringBuilder errorMessage = new StringBuilder();
                    foreach (var register in finishedRegistersInfo.Registers)
                    {
                        var parameterViewModel = allParameters.FindAll(x => x.Parameter.Register == register);
                        foreach (var viewModel in parameterViewModel)
                        {
                            errorMessage.Append(viewModel.Parameter.Name);
                            errorMessage.AppendLine();
                        }
                    }

                    var single = Resources.CommunicationViewModel_ErrorWritingParam;
                    var multi = Resources.CommunicationViewModel_ErrorWritingParams;
                    Locator.VisualController.ShowInfoMessage(new InfoMessageData(finishedRegistersInfo.Registers.Count() == 1 ? single + " " + errorMessage : multi + " " + errorMessage, EInfoMessageType.Error));



                }

            });
        }

        /// <summary>
        /// Posted to the UI dispatcher because communicator callbacks and the timer may arrive on
        /// other threads, and WPF re-queries CanExecute on the UI thread.
        /// </summary>
        private static void UpdateCanExecuteAllCommandAsync()
        {
            Locator.VisualController.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }

        /// <summary>
        /// Rebuilds both lists from scratch. Hidden commands are dropped; a visible command with
        /// button text or a symbol goes into both lists as the same view model instance, so its
        /// enabled state is shared. These commands run through ExecuteCommand with messages on.
        /// </summary>
        public void UpdateModuleCommands(IEnumerable<IModuleCommand> commands)
        {
            ModuleCommands.Clear();
            ModuleButtons.Clear();

            foreach (var command in commands)
            {
                if (command.IsVisible)
                {
                    var commandViewModel = new ModuleCommandViewModel(command, c => ExecuteCommand(c));
                    ModuleCommands.Add(commandViewModel);
                    if (!string.IsNullOrEmpty(command.ButtonText) || !string.IsNullOrEmpty(command.Symbol))
                        ModuleButtons.Add(commandViewModel);
                }
            }

            // The tooltips are computed from SelectedGroup, so they are raised here for the view
            // to re-read.
            RaisePropertyChanged("ReadCurrentNodeToolTip");
            RaisePropertyChanged("WriteCurrentNodeToolTip");
        }

        #region AlarmPanelMethods

        /// <summary>
        /// Timer callback: queues a normal-priority read of the alarm-logic register with no
        /// feedback handler. The change event subscribed in the constructor handles the outcome.
        /// </summary>
        private void AlarmLogicReader(object o)
        {
            selectedCommunicator.Communicator.BeginRead(new List<IRegister>
            {
                ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter.Register
            }, ECommunicatorRequestPriority.Normal, null);
        }

        #endregion

        #region Communicator

        public ModuleLayoutViewModel ConfigurationViewModel { get; set; }
        /// <summary>
        /// A plain property with no change notification; the commands see it only when CanExecute
        /// is re-queried.
        /// </summary>
        public bool ReadOrWriteNow { get; set; }

        public ObservableCollection<ModuleCommandViewModel> ModuleCommands { get; }

        public ObservableCollection<ModuleCommandViewModel> ModuleButtons { get; }


        /// <summary>
        /// Mirrors IsConnected; both are set together in Communicator_ConnectionChanged.
        /// </summary>
        public bool ModuleCommandsIsEnabled { get; private set; }

        public bool IsConnected { get; private set; }

        public List<CommunicatorWidgetBase> Communicators { get; private set; }

        public bool CommunicatorSettingsEnable
        {
            get => communicatorSettingsEnable;
            private set
            {
                communicatorSettingsEnable = value;
                RaisePropertyChanged("CommunicatorSettingsEnable");
            }
        }

        /// <summary>
        /// Reads selectedCommunicator directly, so it needs a communicator to be selected.
        /// </summary>
        public string SelectedSettingsTitle => string.Format(Resources.CommunicationViewModel_Settings, selectedCommunicator.Title);

        /// <summary>
        /// The new value must be non-null, since it is dereferenced at once. Handlers and the log
        /// registration move from the old communicator to the new one, so events from the previous
        /// channel no longer reach this model. The title is stored in Settings.Default for the next
        /// start.
        /// </summary>
        public CommunicatorWidgetBase SelectedCommunicator
        {
            get => selectedCommunicator;
            set
            {
                if (selectedCommunicator != null)
                {
                    selectedCommunicator.Communicator.ConnectionChanged -= Communicator_ConnectionChanged;
                    selectedCommunicator.Communicator.ErrorEvent -= Communicator_ErrorEvent;
                    selectedCommunicator.Communicator.StateMessageChanged -= Communicator_StateMessageChanged;

                    LogWindow.UnregisterCommunicationLogger(selectedCommunicator.Communicator);
                }

                selectedCommunicator = value;
                selectedCommunicator.Communicator.ConnectionChanged += Communicator_ConnectionChanged;
                selectedCommunicator.Communicator.ErrorEvent += Communicator_ErrorEvent;
                selectedCommunicator.Communicator.StateMessageChanged += Communicator_StateMessageChanged;
                LogWindow.RegisterCommunicationLogger(ConfigurationViewModel.ModuleConfiguration.ModuleInfo.Name + " по " + selectedCommunicator.Communicator.Name, selectedCommunicator.Communicator);

                Settings.Default.LastCommunicatorName = selectedCommunicator.Title;
                RaisePropertyChanged("SelectedCommunicator");
                RaisePropertyChanged("SelectedSettingsTitle");
            }
        }

        /// <summary>
        /// With no selected group, the name stays null and string.Format inserts an empty string.
        /// </summary>
        public string ReadCurrentNodeToolTip
        {
            get
            {
                string selectedGroupName = null;
                if (ConfigurationViewModel?.SelectedGroup?.ParameterGroup != null)
                {
                    selectedGroupName = ConfigurationViewModel.SelectedGroup.ParameterGroup.Name;
                }
                return string.Format(Resources.CommunicationView_ReadCurrentNode, selectedGroupName);
            }
        }

        public string WriteCurrentNodeToolTip
        {
            get
            {
                string selectedGroupName = null;
                if (ConfigurationViewModel?.SelectedGroup?.ParameterGroup != null)
                {
                    selectedGroupName = ConfigurationViewModel.SelectedGroup.ParameterGroup.Name;
                }
                return string.Format(Resources.CommunicationView_WriteCurrentNode, selectedGroupName);
            }
        }

        public ICommand ConnectCommand { get; }
        public ICommand DisconnectCommand { get; }

        public ICommand UploadAllCommand { get; }
        public ICommand UploadCurrentGroupCommand { get; }
        public ICommand DownloadAllCommand { get; }
        public ICommand DownloadCurrentGroupCommand { get; }

        public ICommand OpenInDebuggerCommand { get; }

        public ICommand UnLockAlarmLogicCommand { get; }

        public ICommand LockAlarmLogicCommand { get; }

        /// <summary>
        /// These visibility properties do not notify on their own; callers raise the change by name
        /// after setting them.
        /// </summary>
        public Visibility ConnectVisibility { get; set; }
        public Visibility ConnectingProcessVisibility { get; set; }
        public Visibility DisconnectVisibility { get; set; }
        public Visibility AlarmLogicVisibility { get; set; }
        public Visibility LockAlarmLogicVisibility { get; set; }
        public Visibility UnlockAlarmLogicVisibility { get; set; }

        public WriteAndReadVerifierViewModel WriteAndReadVerifierViewModel { get; set; }

        /// <summary>
        /// The timer is stopped with Timeout.Infinite before disposal, so no further poll
        /// starts after the communicator is disposed.
        /// </summary>
        public void Dispose()
        {
            
            SelectedCommunicator?.Communicator.Dispose();

            alarmLogicTimer.Change(Timeout.Infinite, Timeout.Infinite);
            alarmLogicTimer.Dispose();
            LogWindow.UnregisterCommunicationLogger(selectedCommunicator?.Communicator);
        }

        /// <summary>
        /// Re-announces the layout properties and asks the selected widget to redraw.
        /// SelectedCommunicator must not be null here.
        /// </summary>
        public void UpdateAllView()
        {
            RaisePropertyChanged("ConnectVisibility");
            RaisePropertyChanged("DisconnectVisibility");
            RaisePropertyChanged("AlarmLogicVisibility");
            RaisePropertyChanged("ConnectingProcessVisibility");
            RaisePropertyChanged("SelectedCommunicator");
            SelectedCommunicator.UpdateView();
        }

        /// <summary>
        /// Each communication entry gets a fresh plugin instance, looked up by communicator name.
        /// Names with no matching plugin are skipped silently, so the list can be shorter than the
        /// configuration.
        /// </summary>
        private void FillWidgetCommunicatorList()
        {
            if (Communicators == null)
                Communicators = new List<CommunicatorWidgetBase>();
            foreach (var communication in ConfigurationViewModel.ModuleConfiguration.Communications)
            {
                var widget = PluginHost.GetNewPluginInstanceByName<CommunicatorWidgetBase>(communication.CommunicatorName);
                if (widget != null)
                {
                    CommunicatorWidgetBase.InitializeCommunicatorWidget(widget, communication);
                    Communicators.Add(widget);
                }
            }
        }

        private static void Communicator_ErrorEvent(object sender, CommunicatorErrorEventArgs e)
        {
            Locator.VisualController.ShowMessageBox(e.ErrorMessage, MessageBoxButton.OK, MessageBoxIcon.Error);
        }

        private static void Communicator_StateMessageChanged(object sender, CommunicatorStateChangedEventArgs e)
        {
            Locator.VisualController.ShowInfoMessage(new InfoMessageData(e.StateMessage));
        }

        /// <summary>
        /// Also called directly: from the constructor and after a failed connect attempt, both with
        /// false.
        /// </summary>
        private void Communicator_ConnectionChanged(object sender, CommunicatorConnectionChangedEventArgs e)
        {
            
            if (e.IsConnected)
            {
                CommunicatorSettingsEnable = false;
                DisconnectVisibility = Visibility.Visible;
                ConnectVisibility = Visibility.Collapsed;
                ConnectingProcessVisibility = Visibility.Collapsed;
                
                // Once connected, the firmware read is queued at low priority and parameter
                // reading for the selected group starts. Alarm-logic polling then starts at once
                // and repeats every 500 ms.
                ReadAndDisplayModuleVersion();
                ConfigurationViewModel.ReadCurrentParametersOrStartCircleReading(ConfigurationViewModel.SelectedGroup);

                if (ConfigurationViewModel.ModuleConfiguration.AlarmLogicParameter != null)
                    alarmLogicTimer.Change(0, 500);
            }
            else
            {
                CommunicatorSettingsEnable = true;
                DisconnectVisibility = Visibility.Collapsed;
                ConnectVisibility = Visibility.Visible;
                ConnectingProcessVisibility = Visibility.Collapsed;
                alarmLogicTimer.Change(Timeout.Infinite, Timeout.Infinite);

                // On disconnect every parameter's module value is compared with its current value
                // again, and the firmware display is refreshed.
                ConfigurationViewModel.ParameterGroupViewModel.GetAllParameterViewModels().ForEach(x => x.CompareModuleValueWithCurrentValue());
                ConfigurationViewModel.FirmWareVersionDisplaySetVisibility();

            }
           
            IsConnected = e.IsConnected;
            ModuleCommandsIsEnabled = e.IsConnected;
            RaisePropertyChanged("IsConnected");
            RaisePropertyChanged("ModuleCommandsIsEnabled");
            RaisePropertyChanged("DisconnectVisibility");
            RaisePropertyChanged("ConnectVisibility");
            RaisePropertyChanged("ConnectingProcessVisibility");
            // Posted through the dispatcher because connection events may be raised off the UI
            // thread.
            Locator.VisualController.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));

        }
        /// <summary>
        /// Does nothing when the configuration defines no firmware parameters; the result is
        /// handled in ReadStateCallback.
        /// </summary>
        private void ReadAndDisplayModuleVersion()
        {

            if (ConfigurationViewModel.ModuleConfiguration.FirmwareParameters == null)
            {
                return;
            }

            SelectedCommunicator.Communicator.BeginRead(ConfigurationViewModel.ModuleConfiguration.FirmwareParameters.Select(x => x.Register), ECommunicatorRequestPriority.Low, ReadStateCallback);


        }

        /// <summary>
        /// Builds a version from the firmware parameters once the read finishes or fails. Any
        /// unread value shows an information box and stops, leaving the selected version unchanged.
        /// int.Parse throws on a non-numeric part.
        /// </summary>
        private void ReadStateCallback(CommunicatorRequestCallback callback)
        {
            if (callback.State != ECommunicatorRequestState.CompletedWithSuccess &&
                 callback.State != ECommunicatorRequestState.CompleteWithError)
                return;

            var versionParts = new List<int>();
            foreach (var parameter in ConfigurationViewModel.ModuleConfiguration.FirmwareParameters)
            {
                if (parameter.ModuleValue is null)
                {
                    Locator.VisualController.ShowMessageBox(@"Текущая версия модуля не определена. Значение параметра " + parameter.Tag + " не прочитано.",
                        MessageBoxButton.OK, MessageBoxIcon.Information);
                    return;
                }

                // A dotted value contributes each of its parts; a plain value contributes one.
                // Example: values "1.2" and "5" give parts 1, 2, 5.
                var part = parameter.ModuleValue.ToString();
                if (part.Contains("."))
                {
                    versionParts.AddRange(part.Split('.').Select(int.Parse));
                }
                else
                {
                    versionParts.Add(int.Parse(part));
                }
            }

            var moduleVersionBuilder = new StringBuilder();

            for (int i = 0; i < versionParts.Count; i++)
            {
                var val = versionParts[i];

                // The first part is written as is, later parts padded to two digits: parts 1, 2, 5
                // give "10205", while the text shown to the user is "1.2.5".
                if (i == 0)
                {
                    moduleVersionBuilder.Append(val);
                }
                else
                {
                    moduleVersionBuilder.Append(val.ToString("00"));
                }

            }

            var version = moduleVersionBuilder.ToString();

            // A known version matches if either its invariant text starts with the built string or
            // the built string starts with it, so a shorter or longer form of the same digits
            // still selects it.
            var versionMatch = ConfigurationViewModel.FirmWareVersionsSource.FirstOrDefault(x =>
                x.Version.ToString(CultureInfo.InvariantCulture).StartsWith(version) || version.StartsWith(x.Version.ToString(CultureInfo.InvariantCulture)));

            if (versionMatch != null)
            {
                ConfigurationViewModel.SelectedFirmWareVersion = versionMatch;
            }
            else
            {
                // With no match, the configuration is filtered by the number itself, which must
                // fit a ushort (at most 65535). "10205" fits, but four parts such as 7, 3, 1, 2
                // give "7030102", which fails the parse and shows the information box.
                if (!ushort.TryParse(version, out var versionNum))
                {
                    Locator.VisualController.ShowMessageBox($@"Текущая версия модуля не определена. Версия модуля '{version}' не может быть правильно сконвертирована",

                        MessageBoxButton.OK, MessageBoxIcon.Information);
                    return;
                }

                ConfigurationViewModel.FilterConfigByFirmWareVersion(new XmlFirmwareVersion("", versionNum));
            }


            var undetermined = Resources.CommunicationViewModel_NotDetermined;
            // An empty version string shows the "not determined" resource; otherwise the parts are
            // shown joined by dots.
            ConfigurationViewModel.FirmWareCurrentModuleVersionText = string.IsNullOrEmpty(version) ? undetermined : string.Join(".", versionParts);

            ConfigurationViewModel.FirmWareVersionDisplaySetVisibility();
        }

        #endregion
    }


}
