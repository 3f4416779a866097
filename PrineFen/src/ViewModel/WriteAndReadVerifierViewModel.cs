/*
 * Checks whether the values read back from the module match the current parameter values and lists
 * the parameters that differ. The verify command starts a group read and clears the previous
 * result. A background task then waits until the communicator is no longer reading or writing and
 * collects the mismatching parameter view models. UpdateView posts the property notifications
 * through the visual controller's dispatcher. The two visibility properties switch between a table
 * of mismatches and a nothing-found message, and both stay collapsed while a check is pending.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.ViewModel;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PrineFen.ViewModel
{
    public class WriteAndReadVerifierViewModel:ViewModelBase
    {
        #region Constructor =================================================================

        public WriteAndReadVerifierViewModel(CommunicationViewModel communicationViewModel)
        {
            // Can run only while a communicator is selected, connected and not busy reading or
            // writing.
            VerifyWriteAndReadCommand = new RelayCommand<string>(s =>
            {
                // Invoked with the argument "ToggleButton" while the panel is closed, the command
                // does nothing; any other argument runs the check.
                if(s == "ToggleButton" && !isOpen)
                    return;

                communicationViewModel.ReadGroup(communicationViewModel.ConfigurationViewModel.ParameterGroupViewModel, true,false, true, false);
                // Null, rather than an empty sequence, marks a check in progress: both visibility
                // properties report Collapsed until the task stores a result.
                AllNotWriteParameters = null;
                UpdateView();
                Task.Factory.StartNew(() =>
                                      {
                                          // Spins without pausing until ReadOrWriteNow is false,
                                          // so the filter below runs only once no read or write is
                                          // in progress.
                                          do
                                          {
                                          } while(communicationViewModel.ReadOrWriteNow);

                                          // Where is deferred, so the filter is evaluated again
                                          // each time the view or the visibility properties
                                          // enumerate the sequence, using the parameter values at
                                          // that moment.
                                          AllNotWriteParameters =
                                              communicationViewModel.ConfigurationViewModel.ParameterGroupViewModel.GetAllParameterViewModels(false).Where(
                                                  x => x.Parameter.ModuleValueIsNotEqualCurrentValue);
                                          UpdateView();
                                      });
            }, s => communicationViewModel.SelectedCommunicator != null && communicationViewModel.SelectedCommunicator.Communicator.IsConnected && !communicationViewModel.ReadOrWriteNow);

            ShowParameterCommand = new RelayCommand<ParameterViewModel>(p =>
            {
                p.ShowAccent();
            });

            Close = new RelayCommand(() =>
            {
                IsOpen = false;
            });
        }

        #endregion Constructor

        #region Properties & fields - Non-Public ----------------------------------------------

        bool isOpen;

        #endregion Properties & fields - Non-Public

        #region Properties & fields - Public -------------------------------------------------

        public IEnumerable<ParameterViewModel> AllNotWriteParameters { get; set; }

        public ICommand VerifyWriteAndReadCommand { get; private set; }

        public ICommand ShowParameterCommand { get; private set; }

        public ICommand Close { get; private set; }

        public Visibility ParametersTableVisibility
        {
            get { return AllNotWriteParameters != null && AllNotWriteParameters.Any()
                    ? Visibility.Visible: Visibility.Collapsed; }
        }

        public Visibility NoFoundParametersVisibility
        {
            get
            {
                // Visible only when a finished check found no mismatches, meaning the result is
                // non-null but empty. Example: null collapses both; an empty result collapses the
                // table and shows this message.
                return AllNotWriteParameters != null && ParametersTableVisibility == Visibility.Collapsed
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        #endregion  Properties & fields - Public

        #region Methods - Non-Public ---------------------------------------------------------

        /// <summary>
        /// Called from the background task as well as from the command, so the notifications are
        /// queued on the dispatcher rather than raised on the calling thread.
        /// </summary>
        void UpdateView()
        {
            Locator.VisualController.Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged("AllNotWriteParameters");
                RaisePropertyChanged("ParametersTableVisibility");
                RaisePropertyChanged("NoFoundParametersVisibility");
            });
        }
        #endregion Methods - Non-Public
    }
}
