namespace PrineFen.Interfaces.Configurations
{
    using System.Collections.Generic;

    /// <summary>
    /// Предоставляет перечень конфигураций модулей и доступ к ним
    /// </summary>
    public interface IModuleLayoutsProvider
    {
        /// <summary>
        /// Название провайдера
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Предоставляет общую информацию для всех существующих конфигураций
        /// </summary>
        /// <returns>Перечень общей информации о конфигурациях</returns>
        IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfos();

        /// <summary>
        /// Возвращает полное описание для запрашиваемой конфигурации
        /// </summary>
        /// <param name="moduleConfigurationInfo">Запрашиваемая конфигурация</param>
        /// <returns>Полное описание конфигурации</returns>
        IModuleLayout CreateModuleLayout(IModuleLayoutInfo moduleConfigurationInfo);

        /// <summary>
        /// Возвращает полное описание для конфигурации по указанному пути
        /// </summary>
        /// <param name="path">Путь в котором провайдер конфигурации ищет требуемую</param>
        /// <returns>Полное описание конфигурации</returns>
        IModuleLayout GetModuleLayout(string path);
    }
}
