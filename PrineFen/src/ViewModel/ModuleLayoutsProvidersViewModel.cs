/*
 * Finds the settings widgets of layout providers in plugin DLLs beside the running assembly and
 * turns each one into a ModuleLayoutProviderViewModel. For each widget, its resource dictionary is
 * merged into the application resources, and the provider's selection changes are forwarded to
 * SelectedConfigurationChanged. A settings change reloads that provider's layout groups, and the
 * widget gets the shared visual controller. The first provider found becomes the selected one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;

namespace PrineFen.ViewModel
{
    public class ModuleLayoutsProvidersViewModel : ViewModelBase
    {
        public event Action<bool, IModuleLayoutInfo> SelectedConfigurationChanged;

        public List<ModuleLayoutProviderViewModel> Providers { get; }

        public ModuleLayoutProviderViewModel ProviderTemp { get; set; }
        public IModuleLayoutsProvider SelectedProvider { get; set; }

        readonly ICommand closeCommand;
        public ICommand CloseCommand => closeCommand;
        /// <summary>
        /// CodeBase is a URI, so its local path (unescaped, drive first) is taken before the
        /// directory.
        /// </summary>
        public static string AssemblyDirectory => Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

        public ModuleLayoutsProvidersViewModel(Action closeAction, Action<IModuleLayout> openConfiguration)
        {
            if (closeAction == null) throw new ArgumentNullException(nameof(closeAction));
            closeCommand = new RelayCommand(closeAction);
            Providers = new List<ModuleLayoutProviderViewModel>();

            foreach (var configurationProviderSettingsWidget in InstanceFromDllCreator<IConfigurationProviderSettingsWidget>.GetInstancesFromFile(AssemblyDirectory))
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(configurationProviderSettingsWidget.ResourceDictionary);

                var moduleLayoutProvider = new ModuleLayoutProviderViewModel(configurationProviderSettingsWidget.ConfigurationProvider,
                    configurationProviderSettingsWidget.ConfigurationProviderSettingsViewModel, openConfiguration,
                    (b, c) => SelectedConfigurationChanged?.Invoke(b, c));
                configurationProviderSettingsWidget.ConfigurationProviderSettingsViewModel.SettingsChanged +=
                    moduleLayoutProvider.UpdateConfigInfos;

                configurationProviderSettingsWidget.SetVisualController(Locator.VisualController);
                Providers.Add(moduleLayoutProvider);
            }
            // With no plugin found, SelectedProvider and ProviderTemp stay null.
            if (Providers.Count <= 0) return;
            SelectedProvider = Providers[0].Provider;
            ProviderTemp = Providers[0];
        }
    }
}
