namespace PrineFen.Interfaces.Plugins
{
    using PrineFen.Interfaces.Communicators;
    using PrineFen.Interfaces.Configurations;

    /// <summary>
    /// Представляет собой прокси для получения хост-функционала (эмуляция переменной в глобальном контексте)
    /// Предоставляет средства для оборадки пришедших данных
    /// </summary>
    public interface IHostSupervisor
    {
        /// <summary>
        /// Визуальный контроллер, предоставляющий упрваление различными аспектами графического интерфейса
        /// </summary>
        IVisualController VisualController { get; }

        /// <summary>
        /// Конфигурация устройства, предоставляющая описание его состояний
        /// </summary>
        IModuleLayout ModuleConfiguration { get; }

        /// <summary>
        /// Коммуникатор для связи с устройством
        /// </summary>
        ICommunicator Communicator { get; }

        /// <summary>
        /// Редактор, используемый по-умолчанию для отображения текущей группы
        /// </summary>
        IDefaultNodeEditor DefaultNodeEditor { get; }
    }
}
