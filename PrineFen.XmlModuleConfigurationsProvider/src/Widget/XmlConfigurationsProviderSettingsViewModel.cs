/*
 * Exposes the provider's directory for binding and keeps no copy of its own. Every assignment
 * writes through to the provider, raises PropertyChanged and then SettingsChanged, even when the
 * value is unchanged.
 */
using System;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;

namespace PrineFen.XmlModuleConfigurationsProvider.Widget
{
    public class XmlConfigurationsProviderSettingsViewModel: ViewModelBase, IConfigurationProviderSettingsViewModel
    {
        private readonly XmlConfigurationsProvider xmlConfigurationsProvider;

        public XmlConfigurationsProviderSettingsViewModel(XmlConfigurationsProvider xmlConfigurationsProvider)
        {
            // A null provider is rejected here, so the FullDir accessors can rely on it.
            this.xmlConfigurationsProvider = xmlConfigurationsProvider ?? throw new ArgumentNullException(nameof(xmlConfigurationsProvider));
        }

        public string FullDir
        {
            get => xmlConfigurationsProvider.FullDir;
            set
            {
                xmlConfigurationsProvider.FullDir = value;
                RaisePropertyChanged(nameof(FullDir));
                SettingsChanged?.Invoke();
            }
        }

        public event Action SettingsChanged;
    }
}
