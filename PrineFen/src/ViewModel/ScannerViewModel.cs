/*
 * Presents one module scanner. Start clears the list and begins a scan, whose callbacks update
 * Progress, add newly found modules and finally reset Progress to zero. Progress doubles as the
 * idle flag: zero enables Start, while a positive value plus a captured ScanningState enables
 * Stop, which cancels through that state. Changes to the list and command requeries are posted to
 * the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.ModuleScanner;

namespace PrineFen.ViewModel
{
    public class ScannerViewModel : ViewModelBase
    {
        private readonly IModuleLayoutsProvider configurationsProvider;
        private readonly Action<IModuleLayoutInfo, ICommunicationInfo> openConfig;
        private readonly IModuleScanner scanner;
        private bool formIsOpen;
        /// <summary>
        /// Counts the found modules already shown; each callback's list is compared with it to
        /// detect new entries, and Start resets it.
        /// </summary>
        private int lastFoundModulesCount;
        private double progress;
        /// <summary>
        /// Captured from the first scan callback and cleared whenever Progress drops to zero or
        /// below. Stop cancels through it.
        /// </summary>
        private ScanningState scanningState;

        public ScannerViewModel(IModuleScanner _scanner, Action<IModuleLayoutInfo, ICommunicationInfo> _openConfig, IModuleLayoutsProvider _configurationsProvider)
        {
            AvailableModules=new ObservableCollection<FoundModuleInfoViewModel>();
            scanner = _scanner;
            openConfig = _openConfig;
            configurationsProvider = _configurationsProvider;
            Progress = 0;
            StartCommand = new RelayCommand(() =>
            {
                AvailableModules.Clear();
                lastFoundModulesCount = 0;
                Progress = 0;
                scanner.BeginScan(ScanStateChanged);
            }, () => Math.Abs(Progress) < Double.Epsilon);
            StopCommand = new RelayCommand(()=>scanningState.Cancel(), () => Progress>0 && scanningState!=null);
        }

        #region ViewProperties

        public Visibility EmptyListVisibility
        {
            get { return AvailableModules.Count > 0 ? Visibility.Collapsed : Visibility.Visible; }
        }

        #endregion

        public string Name =>scanner.Name;

        public ObservableCollection<FoundModuleInfoViewModel> AvailableModules { get; set; }

        public ICommand StartCommand { get; }

        public ICommand StopCommand { get; }

        public Visual ScanSettingsWidget => scanner.ScanSettingsWidget;

        public double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                // The bar is shown only for values above 0 and up to 100, so 0 and 120 both hide
                // it.
                ProgressVisibility = progress <= 0 || progress > 100 ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("Progress");
                RaisePropertyChanged("ProgressVisibility");
                // A non-positive value ends the scan from this view's side: the state is forgotten
                // and commands are requeried, so Start becomes available again.
                if (value > 0) return;
                scanningState = null;
                Locator.VisualController.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
        }

        public Visibility ProgressVisibility { get; private set; }
        public bool FormIsOpen
        {
            get { return formIsOpen; }
            set
            {
                formIsOpen = value;
                RaisePropertyChanged("FormIsOpen");
            }
        }

        private void ScanStateChanged(ScanningState state)
        {
            // The first callback of a scan supplies the state object that Stop needs, so commands
            // are requeried as soon as it arrives.
            if (scanningState == null)
            {
                scanningState = state;
                Locator.VisualController.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
            Progress = state.Progress;
            // When the found list has grown, only its last entry is added per callback, and the
            // counter jumps to the full count.
            if (lastFoundModulesCount < state.FoundModules.Count)
            {
                lastFoundModulesCount = state.FoundModules.Count;
                var found = state.FoundModules.LastOrDefault();
                if (found != null)
                {
                    Locator.VisualController.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AvailableModules.Add(new FoundModuleInfoViewModel(found, openConfig, configurationsProvider));
                        RaisePropertyChanged("EmptyListVisibility");
                    }));
                }

            }
            // An error shows a long-lived message and then falls through to reset Progress.
            // InProcess returns with the progress kept. Any other state also resets Progress to
            // zero, which re-enables Start.
            if (state.State == EScanState.IsError)
            {
                Locator.VisualController.ShowInfoMessage(new InfoMessageData(state.ErrorMessage, EInfoMessageType.Error, EDelayType.Long));
            }
            else if(state.State==EScanState.InProcess)
            {
                return;
            }
            Progress = 0;

        }
    }
}
