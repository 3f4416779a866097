/*
 * Acts as the main window's view model and as the app's IVisualController, registering itself in
 * Locator when constructed. Init builds the tabs panel and the provider and scanner views on a
 * background task while a loading overlay is shown. Opens from a file dialog, a recent-file entry,
 * a provider or a scanner all end in OpenConfiguration, which adds a tab and records file-based
 * opens in the recent list. Info messages, message boxes, dialogs and the loading overlay are
 * shown through collections and visibility properties the view binds to, and all of them share the
 * MainViewBlockVisibility overlay. Init must complete before any open path runs, since those paths
 * read ModuleLayoutProvidersView and TabsPanel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using PrineFen.Communicators;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Storage;
using PrineFen.View;
using PrineFen.View.Tabs;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;

namespace PrineFen
{
    public class MainViewModel : ViewModelBase, IVisualController
    {
        /// <summary>
        /// The debugger tab shown at the moment. It is created when ModuleDebuggerVisible turns
        /// true and disposed when it turns false.
        /// </summary>
        private TabModuleDebuggerViewModel moduleDebugger;
        private Visibility moduleDebuggerCheckBoxVisibility;

        private bool moduleDebuggerVisible;

        private bool moduleLayoutProvidersVisible;

        private bool moduleScannersVisible;

        private bool recentConfigurationsVisible;

        private Visibility tabsPanelVisibility;

        private readonly WindowsDispatcherWrapper windowsDispatcherWrapper = new WindowsDispatcherWrapper();

        public MainViewModel()
        {
            // Registers first, so that Locator.VisualController calls made by code this
            // constructor or Init reach this instance.
            Locator.VisualController = this;

            InfoMessages = new ObservableCollection<InfoMessageData>();
            MessageBoxes = new ObservableCollection<MessageBoxViewModel>();
            DialogWindowVisibility = Visibility.Collapsed;
            MainViewBlockVisibility = Visibility.Collapsed;
            LoadingWaitVisibility = Visibility.Collapsed;
            moduleDebuggerCheckBoxVisibility = Visibility.Collapsed;

            // The backing fields are written directly, so no notifications fire here.
            // ModuleLayoutProvidersVisible is then set through its property, which makes it false
            // and raises the notification.
            moduleLayoutProvidersVisible = true;
            recentConfigurationsVisible = true;
            moduleDebuggerVisible = false;

            ModuleLayoutProvidersVisible = false;

            OpenConfigsCommand = new RelayCommand(OpenConfigSettings);
        }

        public ICommand OpenConfigsCommand { get; set; }

        public ModuleLayoutProvidersControl ModuleLayoutProvidersView { get; private set; }

        public ModuleScannersView ModuleScannersView { get; private set; }

        public bool ModuleLayoutProvidersVisible
        {
            get { return moduleLayoutProvidersVisible; }
            set
            {
                moduleLayoutProvidersVisible = value;
                RaisePropertyChanged("ModuleLayoutProvidersVisible");
            }
        }

        public Visibility ModuleDebuggerCheckBoxVisibility
        {
            get { return moduleDebuggerCheckBoxVisibility; }
            set
            {
                moduleDebuggerCheckBoxVisibility = value;
                RaisePropertyChanged("ModuleDebuggerCheckBoxVisibility");
            }
        }

        public bool ModuleDebuggerVisible
        {
            get { return moduleDebuggerVisible; }
            set
            {
                // Setting the value it already has only re-raises the notification. It does not
                // create a second debugger tab or remove one again.
                if (moduleDebuggerVisible != value)
                {
                    moduleDebuggerVisible = value;

                    if (moduleDebuggerVisible)
                    {
                        // The tab's close callback routes through this setter, so closing the tab
                        // from its own UI takes the same unregister-and-remove path as unticking
                        // the box.
                        moduleDebugger = new TabModuleDebuggerViewModel(() =>
                        {
                            ModuleDebuggerVisible = false;
                            moduleDebugger.Dispose();
                        }, TabsPanel);
                        TabsPanel.AddTab(moduleDebugger);
                        moduleDebugger.CheckWithNotification();
                        RecentConfigurationsVisible = false;
                        TabsPanelVisibility = Visibility.Visible;
                    }
                    else
                    {
                        // The debugger's communicator is unregistered from the log window before
                        // the tab is removed and disposed.
                        LogWindow.UnregisterCommunicationLogger(moduleDebugger.Model.SelectedCommunicator.Communicator);
                        TabsPanel.RemoveTab(moduleDebugger);

                        moduleDebugger.Dispose();
                        // If the debugger was the last tab, the recent-configurations panel is
                        // shown again.
                        if (TabsPanel.Tabs.Count == 0)
                            RecentConfigurationsVisible = true;
                    }
                }

                RaisePropertyChanged("ModuleDebuggerVisible");
            }
        }

        public bool ModuleScannersVisible
        {
            get { return moduleScannersVisible; }
            set
            {
                moduleScannersVisible = value;
                RaisePropertyChanged("ModuleScannersVisible");
            }
        }

        public RecentConfigurationsViewModel RecentConfigurations { get; private set; }

        public bool RecentConfigurationsVisible
        {
            get { return recentConfigurationsVisible; }
            set
            {
                recentConfigurationsVisible = value;
                RaisePropertyChanged("RecentConfigurationsVisible");
            }
        }

        public TabsPanelViewModel TabsPanel { get; private set; }

        public Visibility TabsPanelVisibility
        {
            get { return tabsPanelVisibility; }
            private set
            {
                tabsPanelVisibility = value;
                RaisePropertyChanged("TabsPanelVisibility");
            }
        }

        public ObservableCollection<InfoMessageData> InfoMessages { get; set; }

        public object DialogWindow { get; set; }
        public Visibility DialogWindowVisibility { get; set; }
        public ObservableCollection<MessageBoxViewModel> MessageBoxes { get; set; }
        public Visibility MainViewBlockVisibility { get; set; }
        public Visibility LoadingWaitVisibility { get; set; }

        [System.ComponentModel.Localizable(true)]
        public bool RuLocalization
        {
            // Reports the culture the UI is running with now. The setter only stores App.Language,
            // which applies after a restart, so this stays at the old value until then.
            get { return CultureInfo.CurrentUICulture.Name == RuRu; }
            set
            {
                // Any assignment selects ru-RU. Both localisation properties are re-raised so that
                // paired bindings refresh together.
                App.Language = CultureInfo.GetCultureInfo(RuRu);
                Locator.VisualController.ShowMessageBox(Properties.Resources.MainViewModel_For_the_change_to_take_effect__you_must_restart_the_application, MessageBoxButton.OK, MessageBoxIcon.Information);
                RaisePropertyChanged("EnLocalization");
                RaisePropertyChanged("RuLocalization");
            }
        }

        [System.ComponentModel.Localizable(true)]
        public bool EnLocalization
        {
            get { return CultureInfo.CurrentUICulture.Name == EnUs; }
            set
            {
                // Any assignment selects en-US, which mirrors RuLocalization.
                App.Language = CultureInfo.GetCultureInfo(EnUs);
                Locator.VisualController.ShowMessageBox(Properties.Resources.MainViewModel_For_the_change_to_take_effect__you_must_restart_the_application,MessageBoxButton.OK,MessageBoxIcon.Information);
                RaisePropertyChanged("EnLocalization");
                RaisePropertyChanged("RuLocalization");
            }
        }

        public void ShowInfoMessage(InfoMessageData infoMessageData)
        {
            // From a worker thread the add is queued to the UI thread; on the UI thread it is
            // added directly.
            if (Dispatcher.IsInvokeRequired)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfoMessages.Add(infoMessageData);
                    CommandManager.InvalidateRequerySuggested();
                }));
            }
            else
            {
                InfoMessages.Add(infoMessageData);
            }
            // A one-shot timer on the wrapped UI dispatcher removes the message after DelayTimeMs.
            // For example, 3000 keeps it about three seconds. It stops itself on the first tick,
            // so it fires once.
            new DispatcherTimer(TimeSpan.FromMilliseconds(infoMessageData.DelayTimeMs), DispatcherPriority.Normal,
                (s, e) =>
                {
                    (s as DispatcherTimer).Stop();
                    InfoMessages.Remove(infoMessageData);
                    CommandManager.InvalidateRequerySuggested();
                }, Dispatcher.Dispatcher).Start();
        }

        public void ShowDialog(IDialogView view)
        {
            // The Closed handler is attached before the view is shown. Closing clears the single
            // dialog slot and hides both the dialog and the blocking overlay.
            view.Closed += () =>
            {
                DialogWindow = null;
                MainViewBlockVisibility = Visibility.Collapsed;
                DialogWindowVisibility = Visibility.Collapsed;

                // These are plain auto-properties, so each change must be announced explicitly for
                // bindings to update.
                RaisePropertyChanged("DialogWindowVisibility");
                RaisePropertyChanged("DialogWindow");
                RaisePropertyChanged("MainViewBlockVisibility");
            };
            DialogWindow = view;

            DialogWindowVisibility = Visibility.Visible;
            MainViewBlockVisibility = Visibility.Visible;

            RaisePropertyChanged("DialogWindowVisibility");
            RaisePropertyChanged("DialogWindow");
            RaisePropertyChanged("MainViewBlockVisibility");
        }

        public void ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxIcon icon, Action<DialogResult> result = null)
        {
            // The work is always queued on the application dispatcher. This method returns before
            // the box appears and can be called from any thread, as Init's catch block does.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null callback is replaced with a no-op, so the later null check never returns
                // early. Every button press removes the box and hides the overlay.
                if (result == null)
                    result = r => { };
                // The variable is declared before it is assigned so the callback can capture it
                // and remove this exact box.
                MessageBoxViewModel messageBox = null;
                messageBox = new MessageBoxViewModel(
                    "",
                    message, buttons, icon
                    , r =>
                    {
                        if (result == null)
                            return;
                        result(r);
                        MessageBoxes.Remove(messageBox);
                        MainViewBlockVisibility = Visibility.Collapsed;
                        RaisePropertyChanged("MainViewBlockVisibility");
                        RaisePropertyChanged("MessageBoxes");
                    });

                MainViewBlockVisibility = Visibility.Visible;
                RaisePropertyChanged("MainViewBlockVisibility");

                MessageBoxes.Add(messageBox);

                // At most three boxes are kept, and a fourth drops the oldest. After A, B, C,
                // adding D leaves B, C, D, and A's result callback is never called.
                if (MessageBoxes.Count > 3)
                {
                    MessageBoxes.Remove(MessageBoxes[0]);
                    RaisePropertyChanged("MessageBoxes");
                }
            }));
        }

        /// <summary>
        /// Returns the matching hide action, so whoever raises the overlay also lowers it, as Init
        /// does in its finally block.
        /// </summary>
        public Action ShowLoadingDialog()
        {
            MainViewBlockVisibility = Visibility.Visible;
            LoadingWaitVisibility = Visibility.Visible;
            RaisePropertyChanged("MainViewBlockVisibility");
            RaisePropertyChanged("LoadingWaitVisibility");
            return
                () =>
                {
                    MainViewBlockVisibility = Visibility.Collapsed;
                    LoadingWaitVisibility = Visibility.Collapsed;
                    RaisePropertyChanged("MainViewBlockVisibility");
                    RaisePropertyChanged("LoadingWaitVisibility");
                };
        }

        public IDispatcher Dispatcher
        {
            get { return windowsDispatcherWrapper; }
        }

        #region
        internal const string EnUs = "en-US";
        internal const string RuRu = "ru-RU";
        #endregion

        public void Init()
        {
            // The address multiplier is set on the communicator base before the background work
            // starts.
            Communicators.CommunicatorBase.CommunicatorBase.AddressMultiplicator = XmlModuleConfigurationsProvider.XmlConstants.AddressMultiplicator;
            var closeLoadingDialogAction = ShowLoadingDialog();
            Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            var moduleConfigurationsProvidersViewModel = new ModuleLayoutsProvidersViewModel(
                                () => { ModuleLayoutProvidersVisible = false; },
                                c => { OpenConfiguration(c); });

                            RecentConfigurations = new RecentConfigurationsViewModel(OpenConfigSettings,
                                OpenConfigSettingFromFile, () => { RecentConfigurationsVisible = false; });

                            // TabsPanel is created first because the scanner callback and the
                            // SelectedConfigurationChanged handler use it.
                            Locator.VisualController.Dispatcher.Invoke(() => TabsPanel = new TabsPanelViewModel(this));
                            Locator.VisualController.Dispatcher.Invoke(
                                () =>
                                    ModuleLayoutProvidersView = new ModuleLayoutProvidersControl(
                                        moduleConfigurationsProvidersViewModel, RecentConfigurations));
                            // The provider is read once here. The scanner view and its open
                            // callback keep using the provider selected at startup even if the
                            // selection changes later.
                            IModuleLayoutsProvider selectedConfigsProvider = ModuleLayoutProvidersView.ViewModel.SelectedProvider;
                            Locator.VisualController.Dispatcher.Invoke(
                                () =>
                                    ModuleScannersView = new ModuleScannersView(this, () => ModuleScannersVisible = false,
                                        selectedConfigsProvider, (configInfo, communicationInfo)=>
                                        {
                                            // Queues the open onto the UI thread. There the tab is
                                            // created, and its returned model opens communication
                                            // with the scanned settings.
                                            Locator.VisualController.Dispatcher.BeginInvoke(()=>
                                            {
                                                OpenConfiguration(selectedConfigsProvider.CreateModuleLayout(configInfo)).OpenCommunication(communicationInfo);
                                                ModuleScannersVisible = false;
                                            });
                                        }));
                            ModuleLayoutProvidersView.ViewModel.SelectedConfigurationChanged +=
                                (isSelected, config) =>
                                {
                                    // Selecting a non-null configuration highlights matching tabs,
                                    // while deselecting or a null configuration clears all
                                    // highlights.
                                    if (isSelected && config != null)
                                        TabsPanel.AccentConfigurations(config);
                                    else
                                        TabsPanel.ClearConfigurationAccents();

                                };

                            Locator.RecentConfigurationsStorage = RecentConfigurations;

                            // The properties above were assigned without notifications, so they
                            // are announced together once everything is built.
                            RaisePropertyChanged("TabsPanel");
                            RaisePropertyChanged("ModuleLayoutProvidersView");
                            RaisePropertyChanged("ModuleScannersView");
                            RaisePropertyChanged("RecentConfigurations");
                            // The debugger toggle is shown only when Locator's user rights contain
                            // ModuleDebugger.
                            ModuleDebuggerCheckBoxVisibility = Locator.UserRights.Contains(EUserRight.ModuleDebugger)? Visibility.Visible : Visibility.Collapsed;

                            // Each provider's configuration list is refreshed last, after the
                            // views are built.
                            ModuleLayoutProvidersView.ViewModel.Providers.ForEach(x => x.UpdateConfigInfos());
                        }
                        catch (Exception e)
                        {
                            // Any failure is shown as an information message box, and the finally
                            // block still lowers the loading overlay.
                            Locator.VisualController.ShowMessageBox(e.Message,MessageBoxButton.OK, MessageBoxIcon.Information);
                        }
                        finally
                        {
                            closeLoadingDialogAction();
                        }
                    }
                );
        }

        /// <summary>
        /// Runs on a background task. The callback passes the file name on, so the opened
        /// configuration is recorded in recent history.
        /// </summary>
        internal void OpenConfigSettingFromFile(string fileName)
        {
            Task.Factory.StartNew(() =>
            {
                XmlConfigurationsStorage.LoadFromFile(fileName,
                    ModuleLayoutProvidersView.ViewModel.SelectedProvider,
                    x =>
                    {
                        OpenConfiguration(x, fileName);
                        RecentConfigurationsVisible = false;
                    });
            });
        }

        /// <summary>
        /// Serves both as OpenConfigsCommand and as the recent panel's open action, loading through
        /// the provider selected now.
        /// </summary>
        private void OpenConfigSettings()
        {
            XmlConfigurationsStorage.Load(ModuleLayoutProvidersView.ViewModel.SelectedProvider,
                (x, fileName) =>
                {
                    OpenConfiguration(x, fileName);
                    RecentConfigurationsVisible = false;
                });
        }

        internal ModuleLayoutViewModel OpenConfiguration(IModuleLayout moduleConfig, string fileName = null)
        {
            // A null layout returns null and changes no panel.
            if (moduleConfig == null)
                return null;

            ModuleLayoutProvidersVisible = false;

            // The tab's close callback disposes its model before removing the tab from the panel.
            var tab = new TabModuleConfigurationViewModel(t =>
            {
                t.Model.Dispose();
                TabsPanel.RemoveTab(t);
            }, moduleConfig, TabsPanel, fileName);

            TabsPanel.AddTab(tab);
            RecentConfigurationsVisible = false;
            // Only file-based opens enter history; provider and scanner opens pass no file name.
            // Each entry gets RemoveItem as its removal callback, plus the current time and the
            // module name.
            if (fileName != null)
            {
                Locator.RecentConfigurationsStorage.AddItemLogFileInHistory(
                    new RecentConfigurationInfo(
                        Locator.RecentConfigurationsStorage.RemoveItem)
                    {
                        FileName = fileName,
                        DateTime = DateTime.Now,
                        ModuleName = moduleConfig.ModuleInfo.Name
                    });
            }
            // The model is returned so callers can chain on it, as the scanner callback does with
            // OpenCommunication.
            return tab.Model;
        }
    }
}
