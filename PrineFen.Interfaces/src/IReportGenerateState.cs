namespace PrineFen.Interfaces
{
    using System;

    /// <summary>
    /// Состояние создания отчета
    /// </summary>
    public interface IReportGenerateState
    {
        /// <summary>
        /// Процент выполнения создания отчета
        /// </summary>
        int PercentageProgress { get; }

        /// <summary>
        /// Создание отчета отменено пользователем
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// Возникла ошибка при создании отчета
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Сообщение об ошибке при создании отчета
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Отчет успешно создан
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// Отменяет создание отчета
        /// </summary>
        void Cancel();

        /// <summary>
        /// Отображает окно с результатом создания отчета
        /// </summary>
        void ShowResult();

        /// <summary>
        /// Событие изменения состояний создания отчета
        /// </summary>
        event Action<IReportGenerateState> StateChanged;
    }
}
