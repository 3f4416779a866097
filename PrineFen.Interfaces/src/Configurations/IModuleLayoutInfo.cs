namespace PrineFen.Interfaces.Configurations
{
    using System.Collections.Generic;

    /// <summary>
    /// Информация о конфигурации модуля
    /// </summary>
    public interface IModuleLayoutInfo
    {
        /// <summary>
        /// Название конфигурации модуля
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Название оборудования, к которому относится текущая конфигурация 
        /// </summary>
        string EquipmentName { get; }

        /// <summary>
        /// Описание устройства
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Картинка устройства
        /// Картинка может иметь тип string или Item (Если кастомно создавали как UIElement)
        /// </summary>
        object IconName { get; }

        /// <summary>
        /// Версия конфигурации
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Поддерживаемые модулем коммункации
        /// </summary>
        IEnumerable<ICommunicationInfo> Communications { get; }

        /// <summary>
        /// Выбранная пользователем коммуникация для работы с устройством в режиме Online
        /// </summary>
        ICommunicationInfo SelectedCommunication { set; get; }
    }
}
