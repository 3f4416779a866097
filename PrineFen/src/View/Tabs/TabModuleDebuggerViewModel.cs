/*
 * View model for the debugger tab. It wraps a ModuleDebuggerViewModel as its Content. One close
 * action is given to both the model and CloseCommand. Checking works the same way as on the
 * configuration tab. CheckWithNotification and MultiCheckWithNotification set the field directly
 * and raise CheckedChanged, and the IsChecked setter will not uncheck the last checked tab.
 * Dispose disconnects an open connection and does not close the tab.
 */
using System;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.ViewModel;

namespace PrineFen.View.Tabs
{
    public class TabModuleDebuggerViewModel : ViewModelBase, ITab, IDisposable
    {
        private readonly TabsPanelViewModel tabsPanelViewModel;

        public TabModuleDebuggerViewModel(Action close, TabsPanelViewModel _tabsPanelViewModel)
        {
            tabsPanelViewModel = _tabsPanelViewModel;
            // The same close action reaches the model here and CloseCommand below, so both close
            // the tab the same way.
            Model = new ModuleDebuggerViewModel(close, null, null);
            CloseCommand = new RelayCommand(close);
        }
        
        public ModuleDebuggerViewModel Model { get; set; }

        public ICommand CloseCommand { get; set; }

        public void CheckWithNotification()
        {
            _isChecked = true;
            CheckedChanged?.Invoke(this);
            RaisePropertyChanged(nameof(IsChecked));
        }

        public void MultiCheckWithNotification(bool value)
        {
            _isChecked = value;
            CheckedChanged?.Invoke(null);
            RaisePropertyChanged(nameof(IsChecked));
        }

        #region IMenuItem
        
        public event Action<ITab> CheckedChanged;

        public object Content => Model;

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // When the panel counts exactly one checked tab, unchecking is ignored, so at
                // least one tab stays checked.
                if (!value && tabsPanelViewModel.GetCheckedTabs() == 1)
                    return;

                _isChecked = value;
                RaisePropertyChanged();
            }
        }

        private bool _isAccented;
        public bool IsAccented
        {
            get => _isAccented;
            set
            {
                _isAccented = value;
                RaisePropertyChanged();
            }
        }

        #endregion
        
        public void Dispose()
        {
            // Returns when no communicator is selected, when its Communicator is null, or when it
            // is not connected. Only a live connection is disconnected.
            if (Model.SelectedCommunicator is not { Communicator.IsConnected: true })
                return;

            Model.DisconnectCommand.Execute(null);
        }
    }
}
