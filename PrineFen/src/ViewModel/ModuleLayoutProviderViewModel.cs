/*
 * Presents one layout provider: its name, its settings editor object and its module layouts
 * grouped by equipment. UpdateConfigInfos rebuilds the groups on a worker thread and then raises
 * the change for EquipmentGroups on the application dispatcher. OpenConfiguration asks Locator to
 * confirm if needed, shows a loading dialog, builds the chosen layout through the provider on a
 * worker thread and hands it to the openConfiguration callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.XmlModuleConfigurationsProvider.Properties;

namespace PrineFen.ViewModel
{
    public class ModuleLayoutProviderViewModel : ViewModelBase
    {
        readonly Action<bool, IModuleLayoutInfo> selectedConfigurationChanged;

        public ModuleLayoutProviderViewModel(IModuleLayoutsProvider provider, object providerSettingsEditor, Action<IModuleLayout> openConfiguration, Action<bool, IModuleLayoutInfo> selectedConfigurationChanged)
        {
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.selectedConfigurationChanged = selectedConfigurationChanged;
            OpenConfiguration = new RelayCommand<ModuleConfigurationInfoViewModel>(configInfo =>
              {
                  Locator.OpenConfigurationWithConfirmIfRequired(() =>
                  {
                      var closeShowLoadingDialog = Locator.VisualController.ShowLoadingDialog();
                      // Layout creation runs off the UI thread. A failure is shown as an error
                      // message box with an empty result handler, and the loading dialog is closed
                      // in finally whether creation worked or not.
                      Task.Factory.StartNew(() =>
                      {
                          try
                          {
                              openConfiguration(provider.CreateModuleLayout(configInfo.ModuleConfigurationInfo));
                          }
                          catch (Exception exception)
                          {
                              Locator.VisualController.ShowMessageBox(exception.Message, MessageBoxButton.OK,
                                  System.Windows.Forms.MessageBoxIcon.Hand, r =>
                                  {
                                  });
                          }
                          finally
                          {
                              closeShowLoadingDialog();
                          }
                      });
                  });
              });
            this.SettingsEditor = providerSettingsEditor;
        }
        public string Name => Provider.Name;
        public IModuleLayoutsProvider Provider { get; }
        public List<EquipmentGroup> EquipmentGroups { get; private set; }
        public ICommand OpenConfiguration { get; set; }
        public object SettingsEditor { get; }

        public void UpdateConfigInfos()
        {
            Task.Factory.StartNew(() =>
            {
                // Built in a local list and published whole, so a reader or a second run never sees it half-built
                var equipmentGroups = new List<EquipmentGroup>();
                var infoViewModels = Provider.GetModuleLayoutInfos()
                    .Select(info => new ModuleConfigurationInfoViewModel(info, selectedConfigurationChanged)).ToList();
                // Sorting by name before grouping keeps each group's items in name order, since
                // GroupBy keeps the source order within a group.
                infoViewModels.Sort((x1, x2) => String.Compare(x1.Name, x2.Name, StringComparison.Ordinal));
                foreach (var configurationInfosGroup in infoViewModels.GroupBy(x => x.ModuleConfigurationInfo.EquipmentName))
                {
                    equipmentGroups.Add(new EquipmentGroup
                    {
                        GroupName = configurationInfosGroup.Key,
                        ConfigurationInfos = configurationInfosGroup.ToList()
                    });
                }
                equipmentGroups.Sort((x1, x2) => String.Compare(x1.GroupName, x2.GroupName, StringComparison.Ordinal));
                // The NoCategory group is moved to the end after the sort; IndexOf of null gives
                // -1 when there is no such group. Example: groups B, A and NoCategory end up as A,
                // B, NoCategory.
                var index = equipmentGroups.IndexOf(equipmentGroups.FirstOrDefault(b => b.GroupName == Resources.NoCategory));
                if (index >= 0)
                {
                    var x = equipmentGroups[index];
                    equipmentGroups.RemoveAt(index);
                    equipmentGroups.Add(x);
                }
                // An All group holding every layout goes first, so the final order is All, then
                // the named groups, then NoCategory.
                equipmentGroups.Insert(0, new EquipmentGroup { GroupName = Properties.Resources.All, ConfigurationInfos = infoViewModels });
                EquipmentGroups = equipmentGroups;
                // The list is built on a worker thread, so the change notice is posted to the UI
                // dispatcher at ApplicationIdle priority.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                  {
                      RaisePropertyChanged(nameof(EquipmentGroups));
                  }));
            }).ContinueWith(t => Locator.VisualController.ShowInfoMessage(new InfoMessageData(t.Exception.InnerException.Message)),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
