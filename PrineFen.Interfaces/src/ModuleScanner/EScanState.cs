namespace PrineFen.Interfaces.ModuleScanner
{
    public enum EScanState
    {
        /// <summary>
        /// Идет сканирование
        /// </summary>
        InProcess,

        /// <summary>
        /// Сканирование было отменено пользователем
        /// </summary>
        IsCanceled,

        /// <summary>
        /// Произошла ошибка при сканировании
        /// </summary>
        IsError,

        /// <summary>
        /// Сканирование завершено
        /// </summary>
        IsSuccess

    }
}
