namespace PrineFen.Interfaces
{
    using PrineFen.Interfaces.Configurations;
    using System.Windows;

    public interface IConfigurationProviderSettingsWidget
    {
        ResourceDictionary ResourceDictionary { get; }

        IModuleLayoutsProvider ConfigurationProvider { get; }

        IConfigurationProviderSettingsViewModel ConfigurationProviderSettingsViewModel { get; }

        /// <summary>
        /// Позволяет задать контроллер графического представления
        /// </summary>
        /// <param name="visualController">Визуальный контроллер, управляющий графическим представлением</param>
        void SetVisualController(IVisualController visualController);
    }
}
