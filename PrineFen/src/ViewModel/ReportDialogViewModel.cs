/*
 * Drives a dialog where the user ticks report groups from a module layout and generates a report
 * for the given file name. Generate passes the checked groups to a generator and keeps the
 * returned state object. It subscribes to that object's StateChanged event. Each change does one
 * of four things: reset on cancel, close and show an error, show the result and close, or push the
 * percentage to the view. Whether the state is kept decides which commands are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrineFen.Interfaces.Configurations;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using PrineFen.XmlModuleConfigurationsProvider.ReportGenerator;

namespace PrineFen.ViewModel
{
    public class ReportDialogViewModel : ViewModelBase, IDialogView
    {
        /// <summary>
        /// Set while a generation is under way and cleared only on cancel, so it enables Cancel and
        /// blocks Generate.
        /// </summary>
        private IReportGenerateState reportGenerateState = null;

        public ReportDialogViewModel(IModuleLayout config, string fileName)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            this.ProgressVisibility = Visibility.Collapsed;

            this.GenerateCommand = new RelayCommand(
                () =>
                    {
                        IReportGenerator generator = new ReportGenerator(fileName);
                        this.ProgressVisibility = Visibility.Visible;
                        // These properties are plain auto-properties, so each change is raised by
                        // hand for bindings to refresh.
                        this.RaisePropertyChanged("ProgressVisibility");
                        this.reportGenerateState = generator.Generate(config, this.GroupItems.FindAll(x => x.IsChecked).Select(x => x.Group));
                        this.reportGenerateState.StateChanged += this.ReportGenerateState_StateChanged;
                        // Called once directly so that a state already finished, failed or partly
                        // done when Generate returns is handled too, not only later changes.
                        this.ReportGenerateState_StateChanged(this.reportGenerateState);
                    },
                () =>
                    {
                        // Generate is allowed only when no state is kept and at least one group is
                        // checked.
                        return (this.reportGenerateState == null) && (this.GroupItems.Find(x => x.IsChecked) != null);
                    });

            this.CancelCommand = new RelayCommand(
                () =>
                {
                    this.reportGenerateState.Cancel();
                },
                () =>
                {
                    return this.reportGenerateState != null;
                });

            this.CheckAllCommand = new RelayCommand(() => { this.GroupItems.ForEach(x => x.IsChecked = true); });
            this.UnCheckAllCommand = new RelayCommand(() => { this.GroupItems.ForEach(x => x.IsChecked = false); });
            this.CloseCommand = new RelayCommand(() => { this.Closed(); });

            // One item per configured report group, in configuration order; the checked flags on
            // these items are what Generate reads.
            this.GroupItems = new List<ReportGroupItem>();
            foreach (var x in config.ReportGroups)
            {
                this.GroupItems.Add(new ReportGroupItem(x));
            }
        }

        public List<ReportGroupItem> GroupItems { get; private set; }
        public Visibility ProgressVisibility { get; set; }
        public double ProgressValue { get; set; }
        public string ErrorMessage { get; set; }

        public event Action Closed;
        public ICommand CloseCommand { get; private set; }
        public ICommand CheckAllCommand { get; set; }
        public ICommand UnCheckAllCommand { get; set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand GenerateCommand { get; set; }

        private void ReportGenerateState_StateChanged(IReportGenerateState state)
        {
            if (state.IsCanceled == true)
            {
                // Clearing the state re-enables Generate and disables Cancel.
                this.reportGenerateState = null;
                this.ProgressVisibility = Visibility.Collapsed;
                this.RaisePropertyChanged("ProgressVisibility");
                return;
            }

            if (state.IsError == true)
            {
                // On error the dialog is closed first, then the message is shown.
                this.Closed();
                Locator.VisualController.ShowMessageBox(state.ErrorMessage, MessageBoxButton.OK, MessageBoxIcon.Stop, null);
                return;
            }

            if (state.IsSuccess == true)
            {
                state.ShowResult();
                this.Closed();
                return;
            }

            // None of the end states is set, so the run is still going and only progress is
            // updated.
            this.ProgressValue = state.PercentageProgress;
            this.RaisePropertyChanged("ProgressValue");
        }
    }
}
