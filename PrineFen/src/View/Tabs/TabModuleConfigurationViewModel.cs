/*
 * View model for one configuration tab. It wraps a ModuleLayoutViewModel, which is also the tab's
 * Content, and it tracks check and accent state for the tabs panel. Closing goes through
 * CloseConfiguration whether it starts from CloseCommand or from the model, because the model
 * receives that method as its close callback. CloseConfiguration may ask the user to save through
 * a message box. The tab is removed only by calling the supplied close action, after a save
 * finishes or the user declines to save.
 */
using System;
using System.Windows.Input;
using System.Windows.Forms;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;
using PrineFen.Properties;
using PrineFen.Storage;
using PrineFen.ViewModel;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace PrineFen.View.Tabs
{
    public class TabModuleConfigurationViewModel : ViewModelBase, ITab, IDisposable
    {
        /// <summary>
        /// Removes this tab from its owner. It is called only once CloseConfiguration has decided
        /// the tab may go.
        /// </summary>
        private readonly Action<TabModuleConfigurationViewModel> close;
        /// <summary>
        /// Queried by the IsChecked setter for the number of checked tabs.
        /// </summary>
        private readonly TabsPanelViewModel configurationsViewModel;

        public TabModuleConfigurationViewModel(Action<TabModuleConfigurationViewModel> _close, IModuleLayout moduleConfiguration, TabsPanelViewModel _configurationsViewModel, string fileName = null)
        {
            // The model gets CloseConfiguration, so any close it requests also passes the
            // unsaved-changes prompt.
            Model = new ModuleLayoutViewModel(CloseConfiguration, moduleConfiguration, fileName);
            close = _close;
            configurationsViewModel = _configurationsViewModel;
            CloseCommand = new RelayCommand(CloseConfiguration);
        }

        public ModuleLayoutViewModel Model { get; }

        public ICommand CloseCommand { get; set; }

        public event Action<ITab> CheckedChanged;

        public object Content => Model;

        /// <summary>
        /// Writes the field directly and skips the IsChecked setter's guard. It passes itself to
        /// CheckedChanged, while MultiCheckWithNotification passes null.
        /// </summary>
        public void CheckWithNotification()
        {
            isChecked = true;
            CheckedChanged?.Invoke(this);
            RaisePropertyChanged(nameof(IsChecked));
        }

        public void MultiCheckWithNotification(bool value)
        {
            isChecked = value;
            CheckedChanged?.Invoke(null);
            RaisePropertyChanged(nameof(IsChecked));
        }

        #region IMenuItem

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                // Unchecking is refused when the panel reports exactly one checked tab. The field
                // keeps its value and no change is raised.
                if (!value && configurationsViewModel.GetCheckedTabs() == 1)
                    return;

                isChecked = value;
                RaisePropertyChanged();
            }
        }

        private bool isAccented;
        public bool IsAccented
        {
            get => isAccented;
            set
            {
                isAccented = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        public void Dispose()
        {
            Model.Dispose();
        }

        #region Вспомогательные методы

        /// <summary>
        /// Chooses a prompt by saved state. Unsaved changes to an existing file name that file, a
        /// configuration never saved asks for a new file, and otherwise the tab closes at once with
        /// no prompt.
        /// </summary>
        private void CloseConfiguration()
        {
            // The existing-file case is checked first, so the new-file check runs only when this
            // one is false.
            var isSavedConfigInFile = Model.IsRequiredSaveConfigurationToExistFile();
            string messageText;
            if (isSavedConfigInFile)
            {
                messageText = string.Format(Resources.TabModuleConfigurationViewModel_SaveChangesInFile, Model.FileName);
            }
            else
            {
                if (Model.IsRequiredSaveConfigurationToNewFile())
                {
                    messageText = Resources.TabModuleConfigurationViewModel_SaveSettingsInFile;
                }
                else
                {
                    close(this);
                    return;
                }
            }

            // The answer comes back in the callback. Yes saves and then closes, No closes without
            // saving, and Cancel or any other result keeps the tab open.
            Locator.VisualController.ShowMessageBox(messageText,
                MessageBoxButton.YesNoCancel,
                MessageBoxIcon.Question,
                r =>
                {
                    switch (r)
                    {
                        case DialogResult.Yes:
                        {
                            if (isSavedConfigInFile)
                                XmlConfigurationsStorage.SaveToFile(Model.FileName, Model.ModuleConfiguration, info =>
                                {
                                    // Records the saved file name before closing, inside the
                                    // storage callback, so the tab closes only once the save
                                    // reports back.
                                    Model.UpdateLastSavedParameters(info.FileName);
                                    close(this);
                                });
                            else
                            {
                                XmlConfigurationsStorage.SaveAs(Model.ModuleConfiguration, info =>
                                {
                                    Model.UpdateLastSavedParameters(info.FileName);
                                    close(this);
                                });
                            }
                            break;
                        }
                        case DialogResult.No:
                        {
                            close(this);
                            break;
                        }
                    }
                }
            );
        }
        #endregion
    }
}
