namespace PrineFen.Interfaces.ModuleScanner
{
    using System.Collections.Generic;
    using PrineFen.Interfaces.Configurations;

    public interface IScanningState
    {
        /// <summary>
        /// Коллекция найденных конфигураций
        /// </summary>
        IEnumerable<IModuleLayout> FoundModules { get; }

        /// <summary>
        /// Процент выполнения сканирования
        /// </summary>
        int Progress { get; }

        /// <summary>
        /// Сканирование завершено пользователем
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// Возникла ошибка в процессе выполнения сканирования
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Сообщение об ошибке в процессе выполнения сканирования
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Сканирование выполнено успешно
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// Прерывает выполнение сканирования
        /// </summary>
        void Cancel();
    }
}
