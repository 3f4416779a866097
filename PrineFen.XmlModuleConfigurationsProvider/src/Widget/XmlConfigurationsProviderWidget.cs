/*
 * Connects the XML configuration provider to the host's settings widget contract. One provider is
 * created, rooted at a Configs folder next to the executing assembly, and the settings view model
 * wraps that same instance. The widget hands out the provider, the view model and a settings view,
 * and it forwards the visual controller to the provider.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.XmlModuleConfigurationsProvider.Widget
{
    public class XmlConfigurationsProviderWidget: IConfigurationProviderSettingsWidget
    {
        private readonly XmlConfigurationsProvider provider;
        private readonly XmlConfigurationsProviderSettingsViewModel settingsViewModel;

        public XmlConfigurationsProviderWidget()
        {
            // CodeBase is a URI, so LocalPath turns it into a file path. An assembly at
            // C:\App\Plugin.dll gives C:\App, and appending the suffix gives C:\App\Configs.
            provider = new XmlConfigurationsProvider(
                Path.GetDirectoryName(
                    new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath
                ) + "\\Configs");
            settingsViewModel = new XmlConfigurationsProviderSettingsViewModel(provider);
        }
        /// <summary>
        /// Each read creates a new view instance; the view model, by contrast, is created once in
        /// the constructor.
        /// </summary>
        public ResourceDictionary ResourceDictionary => new XmlConfigurationsProviderSettingsView();
        public IModuleLayoutsProvider ConfigurationProvider => provider;
        public IConfigurationProviderSettingsViewModel ConfigurationProviderSettingsViewModel => settingsViewModel;

        public void SetVisualController(IVisualController visualController)
        {
            provider.SetVisualController(visualController);
        }
    }
}
