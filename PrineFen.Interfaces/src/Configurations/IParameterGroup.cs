namespace PrineFen.Interfaces.Configurations
{
    using System.Collections.Generic;

    /// <summary>
    /// группа параметров (возможно вложенная)
    /// </summary>
    public interface IParameterGroup
    {
        /// <summary>
        /// имя группы
        /// </summary>
        string Name { get; }

        string Tag { get; }

        /// <summary>
        /// имя компонента, который необходимо подставить, вместо таблицы хранения параметров
        /// </summary>
        string GuiPluginName { get; }

        /// <summary>
        /// Отображение группы в виде списка или в виде таблицы
        /// </summary>
        ETableView TableView { get; }

        /// <summary>
        /// Число колонок для разбивки в представлении списком
        /// </summary>
        int? SplitColumnsNumber { get; }

        /// <summary>
        /// определяет, каким образом отображать в представлении списком
        /// </summary>
        ESplitColumnsView SplitColumnsView { get; }

        /// <summary>
        /// Ширина колонки при ручном разбиении (пример, если 2 колонки и ширина 150, то получим ширину ячейки в 300)
        /// </summary>
        int? ColumnWidth { get; }

        /// <summary>
        /// параметры группы
        /// </summary>
        IEnumerable<IParameter> Parameters { get; }

        /// <summary>
        /// группа,к которой относится данная группа
        /// </summary>
        IParameterGroup ParentGroup { get; }

        /// <summary>
        /// под-группы
        /// </summary>
        IEnumerable<IParameterGroup> ChildGroups { get; }

        /// <summary>
        /// Группа команд
        /// </summary>
        IEnumerable<IModuleCommand> Commands { get; }

        /// <summary>
        /// В каком режиме показывать группу
        /// </summary>
        EDisplayMode DisplayMode { get; }

        /// <summary>
        /// коллекция контроллеров версий (используется для отображения соответствующих полей для текущей версии прошивки)
        /// Подробнее пример  в ModuleLayout
        /// </summary>
        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        /// <summary>
        /// возможность записи в режиме секретный
        /// </summary>
        bool IsPrivateWriteAccess { get; }

        /// <summary>
        /// возможность видеть только групп у которых получен доступ
        /// </summary>
        bool IsPrivateVisibleOnly { get; }

        /// <summary>
        /// Определяет можно ли обновлять состояние узла.
        /// (Необходимо в случаях если необходимо считать только с конкретное подписанное устройство)
        /// </summary>
        bool IsRefreshing { get; }

        /// <summary>
        /// Адрес группы
        /// </summary>
        int? Address { get; }

        /// <summary>
        /// В каком формате отображать адрес группы
        /// </summary>
        bool AddressUseHex { get; set; }

        /// <summary>
        /// для query-размер группы
        /// </summary>
        int? Length { get; }

        /// <summary>
        /// Не обрабатывать команды в группе
        /// </summary>
        bool SkipGlobalCommands { get; }

        /// <summary>
        /// ref-путь
        /// </summary>
        string TagsPath { get; }
    }
}
