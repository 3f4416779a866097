namespace PrineFen.Interfaces.Storages
{
    using PrineFen.Interfaces.Configurations;

    /// <summary>
    /// Хранилище удаленных конфигураций
    /// </summary>
    public interface IModuleConfigurationsStorage
    {
        /// <summary>
        /// Сохраняет конфигурацию в хранилище
        /// </summary>
        /// <param name="configuration">Сохраняемая конфигурация</param>
        void Save(IModuleLayout configuration);

        /// <summary>
        /// Загружает конфигурацию из хранилища
        /// </summary>
        /// <returns>Загруженная конфигурация</returns>
        IModuleLayout Load();

        /// <summary>
        /// Загружает конфигурацию из хранилища и обновляет априори переданную конфигурацию
        /// </summary>
        void ImportTo(IModuleLayout configuration);
    }
}
