/*
 * Settings model of a configuration provider; SettingsChanged carries no arguments.
 */
namespace PrineFen.Interfaces
{
    using System;
    using PrineFen.Interfaces.Configurations;

    public interface IConfigurationProviderSettingsViewModel
    {
        event Action SettingsChanged;
    }
}
